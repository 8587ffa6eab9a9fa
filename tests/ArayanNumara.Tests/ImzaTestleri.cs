/*
 * Tests ImzaIzleyici and its ImzaYolDefteri. On each Tur, the izleyici asks the defter what to do,
 * reads the signature string through Okuyucu off the calling thread, and reports through
 * CihazSonucu. It also reports the integrity check once through ButunlukSonucu. The defter tracks
 * one device path, its serial and a generation number, so late replies for an older path are
 * dropped. Results arrive on other threads, so the lists are locked and Ortam.Bekle polls for
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using Islem = ArayanNumara.ImzaYolDefteri.Islem;

namespace ArayanNumara.Tests
{
    public class ImzaTestleri
    {
        const string Yol = @"\\?\hid#a", Seri = "0123456789AB";

        [Fact]
        public void Izleyici_DizeyiOkurKararVerirVeButunluguBirKezBildirir()
        {
            var sonuclar = new List<CihazImzaSonucu>();
            var butunluk = new List<ButunlukSonucu>();
            var z = new ImzaIzleyici
            {
                Okuyucu = y => { if (y != Yol) throw new InvalidOperationException(); return "0"; },
                ButunlukDenetle = t => new ButunlukSonucu { Kod = "Y1" },
            };
            z.CihazSonucu = s => { lock (sonuclar) sonuclar.Add(s); };
            z.ButunlukSonucu = b => { lock (butunluk) butunluk.Add(b); };

            z.Tur(true, Yol, Seri, "P890N", 0x0150, true, true, new[] { Yol });
            // A second identical turn adds nothing, so only one result is expected.
            z.Tur(true, Yol, Seri, "P890N", 0x0150, true, true, new[] { Yol });
            Assert.True(Ortam.Bekle(() => { lock (sonuclar) return sonuclar.Count == 1; }));
            Assert.Equal(CihazImza.ImzasizListedeDegil, sonuclar[0].Durum);
            Assert.Equal("bcd 0150, dize 5 1 karakter", sonuclar[0].Ayrinti);
            Assert.True(Ortam.Bekle(() => { lock (butunluk) return butunluk.Count == 1; }));
            Assert.Equal("Y1", butunluk[0].Kod);

            // Cihaz tam bir taramada görünmez: gösterge silinir. Başka yolda okuyucu hata verir.
            z.Tur(false, null, null, null, 0, false, true, new string[0]);
            // The clear is reported at once as a null result, without waiting.
            Assert.Null(sonuclar[1]);
            // Başarısız okuma her turda yeniden istenir; karar üçüncü denemeden sonra bildirilir.
            Assert.True(Ortam.Bekle(() =>
            {
                // Tur is called again and again because each failed read is retried only on a
                // later turn.
                z.Tur(true, Yol + "b", Seri, "P890N", 0x0160, true, true, null);
                lock (sonuclar) return sonuclar.Count == 3;
            }));
            Assert.Equal(CihazImza.IstekBasarisiz, sonuclar[2].Durum);
            Assert.Equal("bcd 0160, dize 5 istegi 3/3 basarisiz (InvalidOperationException)", sonuclar[2].Ayrinti);
            // The pause gives any second integrity report time to appear; there must be none.
            Thread.Sleep(300);
            Assert.Single(butunluk);
        }

        [Fact]
        public void Izleyici_ButunlukDenetimiHatasiY6Olur()
        {
            ButunlukSonucu r = null;
            // A check that throws still yields a result: Y6, with the exception's short type name.
            var z = new ImzaIzleyici { ButunlukDenetle = t => { throw new IOException(); } };
            z.ButunlukSonucu = b => r = b;
            z.Tur(false, null, null, null, 0, false);
            Assert.True(Ortam.Bekle(() => r != null));
            Assert.Equal("Y6", r.Kod);
            Assert.Equal("denetim hatasi: IOException", r.Ayrinti);
        }

        /// <summary>
        /// Supplies the type name that appears in the detail; System.IO is not imported here.
        /// </summary>
        sealed class IOException : Exception { }

        [Fact]
        public void Defter_UcDenemeTekIstek()
        {
            var d = new ImzaYolDefteri();
            for (int i = 1; i <= 3; i++)
            {
                // Each round asks once and refuses a second request while one is pending.
                // IstekBitti with a null string returns true only on the third failure, when the
                // decision is due.
                Assert.Equal(Islem.Iste, d.Tur(true, Yol, Seri, "P890N", 0x150, true));
                Assert.Equal(Islem.Yok, d.Tur(true, Yol, Seri, "P890N", 0x150, true));   // istek sürerken yenisi yok
                Assert.Equal(i == 3, d.IstekBitti(d.Nesil, null));
            }
            // After three failures the path gets no more requests and no string is stored.
            Assert.Equal(Islem.Yok, d.Tur(true, Yol, Seri, "P890N", 0x150, true));
            Assert.Null(d.Dize);
        }

        [Fact]
        public void Defter_YeniYolYeniNesil_EskiSonucYazilmaz()
        {
            var d = new ImzaYolDefteri();
            Assert.Equal(Islem.Iste, d.Tur(true, Yol, Seri, "P890N", 0x150, true));
            int eski = d.Nesil;
            // Eski istek uçuşta kaldıkça yeni yol yalnız temizler.
            Assert.Equal(Islem.Temizle, d.Tur(true, Yol + "b", Seri, "P890N", 0x150, true));
            Assert.False(d.IstekBitti(eski, "0"));
            Assert.Null(d.Dize);
            // The next turn on the new path starts its own request, and a reply under the current
            // Nesil is stored.
            Assert.Equal(Islem.Iste, d.Tur(true, Yol + "b", Seri, "P890N", 0x150, true));
            Assert.True(d.IstekBitti(d.Nesil, "0"));
            Assert.Equal("0", d.Dize);
            // Aynı yolda geçerli yeni bir seri yeni kayıttır; geçersiz seri kaydı bozmaz.
            Assert.Equal(Islem.Yok, d.Tur(true, Yol + "b", "bozuk", "P890N", 0x150, true));
            // The flags combine: the record is cleared and a request for the new serial starts in
            // the same turn.
            Assert.Equal(Islem.Temizle | Islem.Iste, d.Tur(true, Yol + "b", "00000000F00D", "P890N", 0x150, true));
            Assert.Equal("00000000F00D", d.Seri);
        }

        [Fact]
        public void Defter_EksikTaramaKaydiKorur_IstekYoksaBirKezDegerlendirir()
        {
            var d = new ImzaYolDefteri();
            // With iste false nothing is read. The first turn asks for one evaluation, and later
            // turns ask for none.
            Assert.Equal(Islem.Degerlendir, d.Tur(true, Yol, Seri, "P890N", 0x120, false));
            Assert.Equal(Islem.Yok, d.Tur(true, Yol, Seri, "P890N", 0x120, false));
            // An incomplete scan keeps the record. A full scan keeps it while the path appears,
            // compared without regard to case, and clears it otherwise.
            Assert.Equal(Islem.Yok, d.Tur(false, null, null, null, 0, false, false, null));
            Assert.Equal(Islem.Yok, d.Tur(false, null, null, null, 0, false, true, new[] { Yol.ToUpperInvariant() }));
            Assert.Equal(Islem.Temizle, d.Tur(false, null, null, null, 0, false, true, new[] { Yol + "b" }));
            // Back on the same path with iste false, no further evaluation is asked for.
            Assert.Equal(Islem.Yok, d.Tur(true, Yol, Seri, "P890N", 9, false));
            // A different path, here with another product, clears the record.
            Assert.Equal(Islem.Temizle, d.Tur(true, Yol + "c", Seri, "CID-X2", 0x120, false));
        }
    }
}
