/*
 * Drives CidDevice through a device list file whose path the tests put in the ARAYAN_CIHAZLAR
 * environment variable. Cihazlar rewrites that file before each scan, and Tara forwards all nine
 * out values of IsPresent. The tests rely on state CidDevice keeps between scans: a plug-in
 * counter and the last signature string read. The steps within a test must therefore run in the
 * order written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelraTro.CallerId;
using Xunit;

namespace ArayanNumara.Tests
{
    /// <summary>CidDevice, stubs/ içindeki cihaz dosyasının listelediği aygıtları okur.</summary>
    public class CihazTestleri
    {
        /// <summary>
        /// Baska has the same vid and pid as P890N and differs only in its instance part, so
        /// telling them apart rests on the other fields of each device line.
        /// </summary>
        const string P890N = @"\\?\hid#vid_2a1f&pid_0890#7&1&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        const string Baska = @"\\?\hid#vid_2a1f&pid_0890#7&2&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        const string Fare = @"\\?\hid#vid_046d&pid_c077#7&3&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";

        /// <summary>
        /// The environment variable is written only on the first call; later calls just overwrite
        /// the same file.
        /// </summary>
        static string dosya;

        static void Cihazlar(params string[] satirlar)
        {
            if (dosya == null)
            {
                dosya = Path.Combine(Ortam.Kok, "cihazlar.txt");
                Environment.SetEnvironmentVariable("ARAYAN_CIHAZLAR", dosya);
            }
            // Each line is one device: path, vid, pid, bcd, serial, product and signature string,
            // separated by semicolons. An empty field, such as the serial of the Fare line, means
            // that value is absent.
            File.WriteAllLines(dosya, satirlar);
        }

        static bool Tara(out string seri, out string urun, out bool baska, out int takilis, out string yol,
            out ushort bcd, out bool iste, out bool tam, out List<string> gorulen)
        {
            return CidDevice.IsPresent(out seri, out urun, out baska, out takilis, out yol, out bcd, out iste, out tam, out gorulen);
        }

        [Fact]
        public void Yoklama_P890NiBaskaKutuyuVeImzaDizesiniOkur()
        {
            Cihazlar(Fare + ";046D;C077;0110;;Mouse;", P890N + ";2A1F;0890;0150;0123456789AB;P890N;0");
            string seri, urun, yol; bool baska, iste, tam; int takilis0, takilis; ushort bcd; List<string> gorulen;

            // takilis0 records the counter before any other box is seen, so later asserts compare
            // against it rather than a fixed number.
            Assert.True(Tara(out seri, out urun, out baska, out takilis0, out yol, out bcd, out iste, out tam, out gorulen));
            Assert.Equal("0123456789AB", seri);
            Assert.Equal("P890N", urun);
            Assert.Equal(P890N, yol);
            Assert.Equal(0x0150, bcd);
            Assert.True(iste);
            Assert.True(tam);
            Assert.False(baska);
            Assert.Equal(new[] { Fare, P890N }, gorulen);
            Assert.Equal("0", CidDevice.ImzaDizesiOku(P890N));
            Assert.False(CidDevice.BaskaKutuYolu(P890N));

            // Başka firmanın kutusu takılır: sayaç bir artar, aynı kutu sayacı yeniden artırmaz.
            Cihazlar(Baska + ";2A1F;0890;0120;;CID-X2;", P890N + ";2A1F;0890;0149;0123456789AB;P890N;");
            // With the product field CID-X2 the box counts as another make although its vid and
            // pid match. The P890N line now has an empty signature field, so ImzaDizesiOku returns
            // null.
            Assert.True(Tara(out seri, out urun, out baska, out takilis, out yol, out bcd, out iste, out tam, out gorulen));
            Assert.True(baska);
            Assert.False(iste);                    // bcd 0149 dize 5'i taşımaz
            Assert.Equal(takilis0 + 1, takilis);
            Assert.True(CidDevice.BaskaKutuYolu(Baska));
            Assert.Null(CidDevice.ImzaDizesiOku(P890N));
            Tara(out seri, out urun, out baska, out takilis, out yol, out bcd, out iste, out tam, out gorulen);
            Assert.Equal(takilis0 + 1, takilis);

            // Çıkarılır ve yeniden takılır.
            Cihazlar();
            // An empty file makes IsPresent false and clears the path, the seen list and the
            // stored signature string.
            Assert.False(Tara(out seri, out urun, out baska, out takilis, out yol, out bcd, out iste, out tam, out gorulen));
            Assert.Null(yol);
            Assert.Empty(gorulen);
            Assert.Null(CidDevice.ImzaDizesiOku(P890N));
            Cihazlar(Baska + ";2A1F;0890;0120;;CID-X2;");
            Tara(out seri, out urun, out baska, out takilis, out yol, out bcd, out iste, out tam, out gorulen);
            // Removing the box and plugging it back counts as a new plug-in, raising the counter
            // to takilis0 + 2.
            Assert.Equal(takilis0 + 2, takilis);
        }

        [Fact]
        public void UrunDizesiOkunamayanAileKutusu_TaramayiEksikBirakir()
        {
            Cihazlar(Baska + ";2A1F;0890;0150;00000000F00D;;", Fare + ";046D;C077;0110;;;");
            string seri, urun, yol; bool baska, iste, tam; int takilis; ushort bcd; List<string> gorulen;
            // The same-family box has an empty product field, so the scan is marked incomplete
            // (tam false) and no box is reported, not even as another make.
            Assert.False(Tara(out seri, out urun, out baska, out takilis, out yol, out bcd, out iste, out tam, out gorulen));
            Assert.False(tam);
            Assert.False(baska);
            // UrunP890N needs both a true flag and the product name; if either is missing it
            // returns false.
            Assert.False(CidDevice.UrunP890N(false, "P890N"));
            Assert.False(CidDevice.UrunP890N(true, null));
        }
    }
}
