/*
 * Covers the driver side. Cidv5OlayAlici turns the driver's string callbacks into CidCall and
 * CidStatus objects raised on the static Cidv5Surucu events. KayitDenetle reads the COM class
 * registration. The remaining tests cover the helpers for stamps, the busiest line and number
 * grouping.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using TelraTro.CallerId;
using Xunit;

namespace ArayanNumara.Tests
{
    public class SurucuTestleri
    {
        [Fact]
        public void OlayAlicisi_AramayiVeSinyaliHatZamanVeSeviyeleriyleIletir()
        {
            var aramalar = new List<CidCall>();
            var sinyaller = new List<CidStatus>();
            Action<CidCall> a = aramalar.Add;
            Action<CidStatus> s = sinyaller.Add;
            // The events are static, so the handlers are removed in finally to keep them from
            // receiving other tests' calls.
            Cidv5Surucu.CallerId += a;
            Cidv5Surucu.Signal += s;
            try
            {
                var alici = new Cidv5OlayAlici();
                // The line text is trimmed before parsing, and an other-display value of - is
                // stored as empty.
                alici.OnCallerID("0123456789AB", " 2 ", "05321234567", "03-04 10:20", "-");
                // The first four values fill S1 to S4, and the non-numeric x reads as 0.
                alici.OnSignalA("3", "30", "x", "0", "99", "99", "99", "99");
                // Sürücü geçerli hat vermezse son sinyalin en yoğun hattı kullanılır.
                alici.OnCallerID("0123456789AB", "9", "02120000012", "bozuk", "gizli");

                Assert.Equal(2, aramalar.Count);
                CidCall c = aramalar[0];
                Assert.Equal(2, c.Line);
                Assert.True(c.LineFromDriver);
                Assert.Equal("05321234567", c.Number);
                Assert.True(c.StampParsed);
                Assert.Equal(new[] { 3, 4, 10, 20 }, new[] { c.Stamp.Month, c.Stamp.Day, c.Stamp.Hour, c.Stamp.Minute });
                Assert.Equal("", c.OtherDisplay);

                Assert.Equal(new[] { 3, 30, 0, 0 }, new[] { sinyaller[0].S1, sinyaller[0].S2, sinyaller[0].S3, sinyaller[0].S4 });

                c = aramalar[1];
                Assert.Equal(2, c.Line);
                Assert.False(c.LineFromDriver);
                Assert.False(c.StampParsed);
                Assert.Equal(c.ReceivedAt, c.Stamp);
                Assert.Equal("gizli", c.OtherDisplay);
            }
            finally
            {
                Cidv5Surucu.CallerId -= a;
                Cidv5Surucu.Signal -= s;
            }
        }

        [Fact]
        public void KurulumDenetimi_KayitYok_DosyaYok_Tamam()
        {
            // A new GUID has no registration and gives KayitYok; a string that is not a GUID gives
            // the same.
            string g = Guid.NewGuid().ToString("B");
            Assert.Equal(SurucuSonucu.KayitYok, Cidv5Surucu.KayitDenetle(g));
            Assert.Equal(SurucuSonucu.KayitYok, Cidv5Surucu.KayitDenetle("sinif degil"));
            string anahtar = "CLSID\\" + g + "\\InprocServer32";
            try
            {
                // Writes the class's InprocServer32 default value under HKEY_CLASSES_ROOT; finally
                // removes the whole CLSID subtree again.
                using (RegistryKey k = Registry.ClassesRoot.CreateSubKey(anahtar))
                    k.SetValue("", "/olmayan/klasor/cidv5callerid.dll");
                // A full path to a file that does not exist gives DosyaYok.
                Assert.Equal(SurucuSonucu.DosyaYok, Cidv5Surucu.KayitDenetle(g));
                // Yalın dosya adı DLL arama yolunda bulunabilir; eksik sayılmaz.
                using (RegistryKey k = Registry.ClassesRoot.CreateSubKey(anahtar))
                    k.SetValue("", "cidv5callerid.dll");
                Assert.Equal(SurucuSonucu.Tamam, Cidv5Surucu.KayitDenetle(g));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + g, false);
            }
        }

        [Fact]
        public void ZamanDamgasi_YilGeriAlinir_GecersizTarihReddedilir()
        {
            // The clock sits early in a year, so a stamp from the last day of the previous year
            // can be tested.
            DateTime simdi = new DateTime(2026, 1, 2, 10, 0, 0);
            DateTime d;
            // A stamp carries no year. A December stamp seen in January goes back one year, while
            // a stamp one day ahead in the same month keeps the current year.
            Assert.True(CidCall.TryParseStamp("12-31 23:00", simdi, out d));
            Assert.Equal(new DateTime(2025, 12, 31, 23, 0, 0), d);
            Assert.True(CidCall.TryParseStamp("01-03 09:59", simdi, out d));
            Assert.Equal(new DateTime(2026, 1, 3, 9, 59, 0), d);
            // Spaces around the text and single-digit fields are accepted.
            Assert.True(CidCall.TryParseStamp(" 1-2 9:5 ", simdi, out d));
            Assert.Equal(new DateTime(2026, 1, 2, 9, 5, 0), d);
            // Seconds are dropped.
            Assert.True(CidCall.TryParseStamp("01-02 08:30:45", simdi, out d));
            Assert.Equal(0, d.Second);
            // A leap day is refused because the assumed year has none, as are month 13 and an
            // empty text.
            Assert.False(CidCall.TryParseStamp("02-29 10:00", simdi, out d));
            Assert.False(CidCall.TryParseStamp("13-01 10:00", simdi, out d));
            Assert.False(CidCall.TryParseStamp("", simdi, out d));
        }

        [Fact]
        public void EnYogunHat_EsigiAsmaliBeraberlikteKucukHat()
        {
            // BusiestLine returns the line with the highest level strictly above the threshold,
            // taking the lower number on a tie, or 0 when no line exceeds it. So 10 and 10 give 1,
            // 12 on S4 gives 4, and 8 and 8 at threshold 8 give 0.
            Assert.Equal(1, new CidStatus { S1 = 10, S2 = 10 }.BusiestLine(8));
            Assert.Equal(4, new CidStatus { S1 = 5, S2 = 9, S4 = 12 }.BusiestLine(8));
            Assert.Equal(0, new CidStatus { S1 = 8, S2 = 8 }.BusiestLine(8));
        }

        [Fact]
        public void NumaraGruplu_YalnizBilinenUzunluklarGruplanir()
        {
            // After trimming, 11 digits starting with 0 are grouped 4-3-2-2, 10 digits 3-3-2-2 and
            // 7 digits 3-2-2. Eleven digits starting with any other digit, and text that is not
            // all digits, are returned unchanged; null becomes an empty string.
            Assert.Equal("0532 123 45 67", Numara.Gruplu(" 05321234567 "));
            Assert.Equal("532 123 45 67", Numara.Gruplu("5321234567"));
            Assert.Equal("123 45 67", Numara.Gruplu("1234567"));
            Assert.Equal("15321234567", Numara.Gruplu("15321234567"));
            Assert.Equal("PRIVATE-CALL", Numara.Gruplu("PRIVATE-CALL"));
            Assert.Equal("", Numara.Gruplu(null));
        }
    }
}
