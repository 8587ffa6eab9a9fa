/*
 * Starts the application as a separate process with Ortam.Baslat, giving it its own settings
 * folder, a device list file and command-line flags. It then judges the program only by the files
 * it writes under that folder and by whether it is still running.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace ArayanNumara.Tests
{
    /// <summary>Program, kullanıcının başlattığı gibi ayrı bir süreçte (Mono, Windows yerine stubs/).</summary>
    public class ProgramTestleri
    {
        /// <summary>
        /// One device line in the same semicolon format as the device tests: path, vid, pid, bcd,
        /// serial, product, and signature string 0.
        /// </summary>
        const string P890N = @"\\?\hid#vid_2a1f&pid_0890#7&1&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030};2A1F;0890;0150;0123456789AB;P890N;0";

        /// <summary>
        /// The files may not exist yet or may be in use by the running program. Either case reads
        /// as empty, so polling simply goes on.
        /// </summary>
        static string Oku(string yol) { try { return File.ReadAllText(yol); } catch (IOException) { return ""; } }

        [Fact]
        public void NormalBaslangicta_SahteArama_GecmiseYazilir_ImzaVeButunlukGunlugeDuser()
        {
            string ayar = Path.Combine(Ortam.Kok, "surec-ayar");
            string cihazlar = Ortam.Dosya("surec-cihazlar.txt", P890N + "\n");
            string klasor = Path.Combine(ayar, "TelraTro");
            Process p = Ortam.Baslat(ayar, cihazlar, "--sahte-arama", "--uyari-yok");
            try
            {
                Assert.True(Ortam.Bekle(() => Oku(Path.Combine(klasor, "aramalar.csv")).Contains("\"02120000012\""), 60000));
                Assert.Contains("\"2\";\"02120000012\";\"0123456789AB\"", Oku(Path.Combine(klasor, "aramalar.csv")));
                Assert.True(Ortam.Bekle(() => Oku(Path.Combine(klasor, "hata.log")).Contains("· Cihaz imzasız"), 30000));
                string log = Oku(Path.Combine(klasor, "hata.log"));
                // The fresh settings folder has no integrity list, so the software code is Y3.
                // Signature string 0 gives ImzasizListedeDegil, and the driver class is logged as
                // not registered.
                Assert.Contains("[butunluk] Y3", log);
                Assert.Contains("[imza] seri 0123456789AB: ImzasizListedeDegil (bcd 0150, dize 5 1 karakter)", log);
                Assert.Contains("sinif kayitli degil", log);
                // None of these logged problems may stop the program.
                Assert.False(p.HasExited);
            }
            finally
            {
                if (!p.HasExited) p.Kill();
            }
        }

        [Theory]
        [InlineData("--demo --kablo-oynat coz")]
        [InlineData("--durum zil")]
        public void DemoVeSahne_AcilirVeHataYazmaz(string argumanlar)
        {
            // Each argument set gets its own folder, so the two cases do not see each other's
            // files.
            string ayar = Path.Combine(Ortam.Kok, "sahne-" + argumanlar.GetHashCode());
            Process p = Ortam.Baslat(ayar, "", argumanlar);
            try
            {
                // The process must still be running after eight seconds, and neither mode may
                // write an error log or a call history.
                Assert.False(p.WaitForExit(8000));
                Assert.False(File.Exists(Path.Combine(ayar, "TelraTro", "hata.log")));
                Assert.False(File.Exists(Path.Combine(ayar, "TelraTro", "aramalar.csv")));
            }
            finally
            {
                if (!p.HasExited) p.Kill();
            }
        }

        [Fact]
        public void KabloKilavuzu_KarelerKlasoreYazilir_PencereAcilmaz()
        {
            string dir = Path.Combine(Ortam.Kok, "kareler");
            // The KABLO1 guide window is rendered as frames into the folder instead of being
            // shown, and the process then exits with code 0.
            Process p = Ortam.Baslat(Path.Combine(Ortam.Kok, "kare-ayar"), "", "--pencere", "KABLO1", "--kareler", dir);
            Assert.True(p.WaitForExit(60000));
            Assert.Equal(0, p.ExitCode);
            // There is one PNG per frame at 96 dpi, each 560 by 300.
            Assert.Equal(KabloCizim.KareSayisi, Directory.GetFiles(dir, "kablo1_96dpi*.png").Length);
            using (var b = new Bitmap(Path.Combine(dir, "kablo1_96dpi00.png")))
                Assert.Equal(new Size(560, 300), b.Size);
            // Son karede fiş HAT 1 girişine takılıdır: ilk kareyle aynı değildir.
            Assert.NotEqual(File.ReadAllBytes(Path.Combine(dir, "kablo1_96dpi00.png")),
                File.ReadAllBytes(Path.Combine(dir, "kablo1_96dpi" + (KabloCizim.KareSayisi - 1) + ".png")));
        }
    }
}
