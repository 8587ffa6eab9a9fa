/*
 * Exercises Dogrulama's parsers and decision functions and the layers built on them. ListeCoz
 * turns an integrity list into a ListeSonucu checked against an AnahtarTablosu. CihazKarar decides
 * a device signature state from the serial and the signature string, and IptalUygula applies the
 * list's revocations to that state. YazilimKodu, ButunlukDenetimi and DurumSatiri then turn these
 * results into Y and C codes and status text. The helpers build a well-formed list and signatures,
 * so each test changes one field and reads the status or line number reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ArayanNumara.Tests
{
    public class DogrulamaTestleri
    {
        const string Seri = "0123456789AB";

        /// <summary>
        /// Base64url without padding: 64 bytes give 88 standard characters, and dropping the two
        /// trailing '=' leaves the 86 that B64Coz86 expects.
        /// </summary>
        static string B64(byte[] b) { return Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }
        /// <summary>
        /// Builds a 64-byte signature from one repeated byte. The asserts show that the fill value
        /// matters: 1 parses but 0xFF is refused.
        /// </summary>
        static string Imza(byte dolgu) { return B64(Enumerable.Repeat(dolgu, 64).ToArray()); }
        /// <summary>
        /// Builds a 64-character digest from one letter. Only uppercase is accepted; a lowercase
        /// digest makes its line malformed.
        /// </summary>
        static string Ozet(char c) { return new string(c, 64); }

        /// <summary>
        /// Returns a fresh table on each call so tests can change it. It holds device key 1 and
        /// list key 17, each with a 72-byte blob, and one old-card digest for serial 00000000F00D.
        /// In lists, key 17 is written as hex 11.
        /// </summary>
        static AnahtarTablosu Tablo()
        {
            return new AnahtarTablosu
            {
                Release = true, EnAzSira = 1,
                CihazNo = new byte[] { 1 }, CihazBlob = new[] { new byte[72] },
                SurumNo = new byte[] { 17 }, SurumBlob = new[] { new byte[72] },
                EskiKartOzeti = new[] { Dogrulama.SeriOzeti("00000000F00D") },
            };
        }

        static string Liste(string anahtar = "11", string sira = "3", params string[] ekler)
        {
            var s = new List<string> { "P890N-BUTUNLUK-1", "surum 1.4.1", "sira " + sira, "anahtar " + anahtar,
                "dosya ArayanNumara.exe app 1.4.1.0 1234 " + Ozet('A') };
            s.AddRange(ekler);
            return string.Join("\n", s) + "\n";
        }

        static ListeSonucu Coz(string metin, AnahtarTablosu t = null)
        {
            // Lists are parsed as ASCII bytes rather than text, so line endings and size are
            // judged on the raw bytes.
            return Dogrulama.ListeCoz(Encoding.ASCII.GetBytes(metin), t ?? Tablo());
        }

        [Fact]
        public void ListeCoz_BicimHatalariSatirNumarasiyla()
        {
            string imza = "imza " + Imza(1);
            Assert.Equal(7, Coz(Liste("11", "3", "iptal " + Ozet('B'), "dosya b.dll app - 1 " + Ozet('C'), imza)).Satir);
            Assert.Equal(1, Coz("P890N-BUTUNLUK-2\n").Satir);
            Assert.Equal(3, Coz(Liste("11", "03", imza)).Satir);             // baştaki sıfır
            Assert.Equal(7, Coz(Liste("11", "3", imza, "iptal " + Ozet('B'))).Satir);   // imza son satır değil
            Assert.Equal(6, Coz(Liste("11", "3", imza).TrimEnd('\n')).Satir);   // son satır sonu eksik
            Assert.Equal(6, Coz(Liste("11", "3")).Satir);                       // imza satırı yok
            Assert.Equal(6, Coz(Liste("11", "3", "iptal_anahtar 11", imza)).Satir);   // sürüm anahtarı iptal edilemez
            Assert.Equal(6, Coz(Liste("11", "3", "iptal " + Ozet('b'), imza)).Satir);  // küçük harfli özet
            Assert.Equal(7, Coz(Liste("11", "3", "iptal " + Ozet('B'), "iptal " + Ozet('B'), imza)).Satir);
            Assert.Equal(6, Coz(Liste("11", "3", "dosya ArayanNumara.EXE app - 1 " + Ozet('C'), imza)).Satir);
            Assert.Equal(0, Coz(new string('a', 16385)).Satir);
            var iptaller = Enumerable.Range(1, 15).Select(n => "iptal_anahtar " + n.ToString("X2")).ToArray();
            Assert.Equal(5 + 15, Coz(Liste("11", "3", iptaller.Concat(new[] { imza }).ToArray())).Satir);
            var r = Coz("P890N-BUTUNLUK-1\r\n");
            Assert.Equal(ListeDurum.BicimHatasi, r.Durum);
            Assert.Equal(1, r.Satir);
        }

        [Fact]
        public void ListeCoz_AnahtarTurleriVeSira()
        {
            string imza = "imza " + Imza(1);
            var t = Tablo();
            // The key field is hex. 01 is device key 1, the wrong kind for a list (TurRed). 13 is
            // 19, which the table lacks (AnahtarYok). 11 is 17, the list key the other cases use.
            Assert.Equal(ListeDurum.TurRed, Coz(Liste("01", "3", imza), t).Durum);
            Assert.Equal(ListeDurum.TestRed, Coz(Liste("F9", "3", imza), t).Durum);
            Assert.Equal(ListeDurum.AnahtarYok, Coz(Liste("13", "3", imza), t).Durum);
            // Yer tutucu anahtarla imza denetimi kurulamaz: liste bozuk değil, denetim hatası.
            var r = Coz(Liste("11", "3", "iptal_anahtar 05", "iptal " + Ozet('B'), imza), t);
            Assert.Equal(ListeDurum.DenetimHatasi, r.Durum);
            // Even when the check cannot complete, the parsed revocations and file entries are
            // filled in, and Ayrintili marks this.
            Assert.True(r.Ayrintili);
            Assert.Equal(new[] { 5 }, r.IptalAnahtarlar);
            Assert.Equal(new[] { Ozet('B') }, r.Iptaller);
            // Boy comes from the fourth field of the dosya line.
            Assert.Equal(1234, r.Dosyalar[0].Boy);
            t.EnAzSira = 4;
            // Raising EnAzSira above the list's sequence of 3 is reported as a format error on the
            // sira line.
            r = Coz(Liste("11", "3", imza), t);
            Assert.Equal(ListeDurum.BicimHatasi, r.Durum);
            Assert.Equal(3, r.Satir);
        }

        [Fact]
        public void ListeSonucu_Yaz()
        {
            // Only BicimHatasi carries a line number, placed after a colon.
            Assert.Equal("BICIM_HATASI:12", new ListeSonucu { Durum = ListeDurum.BicimHatasi, Satir = 12 }.Yaz());
            Assert.Equal("GECERLI", new ListeSonucu { Durum = ListeDurum.Gecerli }.Yaz());
            Assert.Equal("IMZA_GECERSIZ", new ListeSonucu { Durum = ListeDurum.ImzaGecersiz }.Yaz());
            Assert.Equal("DENETIM_HATASI", new ListeSonucu { Durum = ListeDurum.DenetimHatasi }.Yaz());
        }

        [Fact]
        public void Dize5VeB64_Bicimleri()
        {
            int kk; byte[] imza;
            // Of single characters, only 0 and X are accepted. A signed string is a leading 1, two
            // uppercase hex key digits and the 86-character signature, so 10A gives key 0x0A = 10.
            // A leading 2 or a lowercase digit is a format error.
            Assert.Equal(Dize5Durum.Imzasiz, Dogrulama.Dize5Coz("0", out kk, out imza));
            Assert.Equal(Dize5Durum.Bozuk, Dogrulama.Dize5Coz("X", out kk, out imza));
            Assert.Equal(Dize5Durum.BicimHatasi, Dogrulama.Dize5Coz("Y", out kk, out imza));
            Assert.Equal(Dize5Durum.BicimHatasi, Dogrulama.Dize5Coz(null, out kk, out imza));
            Assert.Equal(Dize5Durum.BicimHatasi, Dogrulama.Dize5Coz("10a" + Imza(1), out kk, out imza));
            Assert.Equal(Dize5Durum.BicimHatasi, Dogrulama.Dize5Coz("20A" + Imza(1), out kk, out imza));
            Assert.Equal(Dize5Durum.BicimHatasi, Dogrulama.Dize5Coz("10A" + Imza(0xFF), out kk, out imza));   // N'den büyük
            // kk is -1 after every failed parse, so callers can tell that no key was read.
            Assert.Equal(-1, kk);
            Assert.Equal(Dize5Durum.Imzali, Dogrulama.Dize5Coz("10A" + Imza(1), out kk, out imza));
            Assert.Equal(10, kk);
            Assert.Equal(Enumerable.Repeat((byte)1, 64), imza);

            // The bytes i*7, wrapping at 256, give a sample that does not repeat, for the round
            // trip.
            byte[] b = Enumerable.Range(0, 64).Select(i => (byte)(i * 7)).ToArray();
            Assert.Equal(b, Dogrulama.B64Coz86(B64(b)));
            // 85 characters are refused; only exactly 86 decode.
            Assert.Null(Dogrulama.B64Coz86(B64(b).Substring(1)));
            // '+' belongs to standard base64 but not to the url-safe alphabet, so it is refused.
            Assert.Null(Dogrulama.B64Coz86("+" + B64(b).Substring(1)));
            // The 86th character holds the last byte's low 2 bits followed by 4 unused bits. 'B'
            // has value 1, so those unused bits are not zero and the string is refused.
            Assert.Null(Dogrulama.B64Coz86(B64(b).Substring(0, 85) + "B"));   // son karakterin boş bitleri dolu
        }

        [Fact]
        public void CihazKarar_KararSirasi()
        {
            var t = Tablo();
            int kk;
            // The serial format is checked first: a lowercase serial gives SeriBicimDisi even with
            // the unsigned marker.
            Assert.Equal(CihazImza.SeriBicimDisi, Dogrulama.CihazKarar("0123456789ab", true, "0", t, out kk));
            // When no read was requested, the string is ignored. A serial whose digest is in
            // EskiKartOzeti gives ImzasizListede, and any other serial gives ImzasizListedeDegil,
            // even with a signed string.
            Assert.Equal(CihazImza.ImzasizListede, Dogrulama.CihazKarar("00000000F00D", false, null, t, out kk));
            Assert.Equal(CihazImza.ImzasizListedeDegil, Dogrulama.CihazKarar(Seri, false, "10A" + Imza(1), t, out kk));
            // A requested read that returned null counts as a failed read.
            Assert.Equal(CihazImza.IstekBasarisiz, Dogrulama.CihazKarar(Seri, true, null, t, out kk));
            // A broken X string on a listed serial falls back to the list, and no key is reported.
            Assert.Equal(CihazImza.ImzasizListede, Dogrulama.CihazKarar("00000000F00D", true, "X", t, out kk));
            Assert.Equal(-1, kk);
            Assert.Equal(CihazImza.BicimHatasi, Dogrulama.CihazKarar(Seri, true, "1", t, out kk));
            Assert.Equal(CihazImza.TestAnahtari, Dogrulama.CihazKarar(Seri, true, "1F1" + Imza(1), t, out kk));
            // 111 names key 17, which is only a list key, and 103 names key 3, which is absent.
            // Both are unknown to the device check.
            Assert.Equal(CihazImza.BilinmeyenAnahtar, Dogrulama.CihazKarar(Seri, true, "111" + Imza(1), t, out kk));
            Assert.Equal(CihazImza.BilinmeyenAnahtar, Dogrulama.CihazKarar(Seri, true, "103" + Imza(1), t, out kk));
            // Key 1 is the table's device key, so the decision goes on to the signature check and
            // reports the key in kk. That check does not complete here, which gives DenetimHatasi.
            Assert.Equal(CihazImza.DenetimHatasi, Dogrulama.CihazKarar(Seri, true, "101" + Imza(1), t, out kk));
            Assert.Equal(1, kk);
        }

        /// <summary>
        /// Builds a list that revokes the test serial's digest, written in hex, and key 5.
        /// </summary>
        static ListeSonucu IptalListesi(ListeDurum d)
        {
            var l = new ListeSonucu { Durum = d };
            l.Iptaller.Add(Dogrulama.HexYaz(Dogrulama.SeriOzeti(Seri)));
            l.IptalAnahtarlar.Add(5);
            return l;
        }

        [Fact]
        public void IptalUygula_YalnizGecerliListeIptalEder()
        {
            var l = IptalListesi(ListeDurum.Gecerli);
            string neden;
            // A Gecerli result becomes IptalEdildi when the serial's digest is listed. For another
            // serial, it also does so when its key 5 is listed. neden says which case applied.
            Assert.Equal(CihazImza.IptalEdildi, Dogrulama.IptalUygula(CihazImza.Gecerli, Seri, 1, l, out neden));
            Assert.Equal("serial revoked", neden);
            Assert.Equal(CihazImza.IptalEdildi, Dogrulama.IptalUygula(CihazImza.Gecerli, "00000000F00D", 5, l, out neden));
            Assert.Equal("key revoked", neden);
            // For an unsigned listed box, a revoked serial gives earlier box revoked, but a
            // revoked key 5 alone leaves the box unchanged.
            Assert.Equal(CihazImza.IptalEdildi, Dogrulama.IptalUygula(CihazImza.ImzasizListede, Seri, -1, l, out neden));
            Assert.Equal("earlier box revoked", neden);
            Assert.Equal(CihazImza.ImzasizListede, Dogrulama.IptalUygula(CihazImza.ImzasizListede, "00000000F00D", 5, l, out neden));
            // An unlisted unsigned box keeps its state here. A list that is not Gecerli revokes
            // nothing and leaves neden empty.
            Assert.Equal(CihazImza.ImzasizListedeDegil, Dogrulama.IptalUygula(CihazImza.ImzasizListedeDegil, Seri, -1, l, out neden));
            Assert.Equal(CihazImza.Gecerli, Dogrulama.IptalUygula(CihazImza.Gecerli, Seri, 5, IptalListesi(ListeDurum.ImzaGecersiz), out neden));
            Assert.Equal("", neden);
        }

        [Fact]
        public void YazilimKodu_Oncelikler()
        {
            // D only turns an array into an IList for the calls below.
            var D = new Func<Dogrulama.Dosya[], IList<Dogrulama.Dosya>>(x => x);
            // Without a file list, 0, 1 and 2 map straight to Y3, Y6 and Y4; only 3 looks at the
            // file states.
            Assert.Equal("Y3", Dogrulama.YazilimKodu(0, null));
            Assert.Equal("Y6", Dogrulama.YazilimKodu(1, null));
            Assert.Equal("Y4", Dogrulama.YazilimKodu(2, null));
            // The precedence shown: any Farkli gives Y2 even beside Bekliyor. Okunamadi gives Y5
            // beside Bekliyor but Y6 beside Uyumlu. Tamam with Uyumlu gives Y7, and Y1 needs every
            // file to be Tamam.
            Assert.Equal("Y2", Dogrulama.YazilimKodu(3, D(new[] { Dogrulama.Dosya.Uyumlu, Dogrulama.Dosya.Bekliyor, Dogrulama.Dosya.Farkli })));
            Assert.Equal("Y5", Dogrulama.YazilimKodu(3, D(new[] { Dogrulama.Dosya.Okunamadi, Dogrulama.Dosya.Bekliyor })));
            Assert.Equal("Y6", Dogrulama.YazilimKodu(3, D(new[] { Dogrulama.Dosya.Uyumlu, Dogrulama.Dosya.Okunamadi })));
            Assert.Equal("Y7", Dogrulama.YazilimKodu(3, D(new[] { Dogrulama.Dosya.Tamam, Dogrulama.Dosya.Uyumlu })));
            Assert.Equal("Y1", Dogrulama.YazilimKodu(3, D(new[] { Dogrulama.Dosya.Tamam })));
        }

        [Fact]
        public void ButunlukDenetimi_ListeYok_Bozuk_DenetlenemezVeBuyuk()
        {
            // Maps each list entry name to a file under the test root.
            Func<ListeDosyasi, string> yol = d => Path.Combine(Ortam.Kok, d.Ad);
            // A missing list file gives Y3, with the path after liste yok.
            var yok = ButunlukDenetimi.Calistir(Tablo(), Path.Combine(Ortam.Kok, "yok.imz"), yol, null, null);
            Assert.Equal("Y3", yok.Kod);
            Assert.StartsWith("liste yok: ", yok.Ayrinti);

            var bozuk = ButunlukDenetimi.Calistir(Tablo(), Ortam.Dosya("bozuk.imz", Liste("11", "3")), yol, null, null);
            Assert.Equal("Y4", bozuk.Kod);
            Assert.Contains("BICIM_HATASI:6", bozuk.Ayrinti);

            var buyuk = ButunlukDenetimi.Calistir(Tablo(), Ortam.Dosya("buyuk.imz", new string('a', 16385)), yol, null, null);
            Assert.Equal("Y4", buyuk.Kod);
            Assert.Contains("BICIM_HATASI:0", buyuk.Ayrinti);

            // A well-formed list whose signature check cannot complete gives Y6. The detail names
            // the key and sequence, and no parsed list is passed on.
            var denetim = ButunlukDenetimi.Calistir(Tablo(), Ortam.Dosya("iyi.imz", Liste("11", "3", "imza " + Imza(1))), yol, null, null);
            Assert.Equal("Y6", denetim.Kod);
            Assert.Contains("DENETIM_HATASI (anahtar 11, sira 3)", denetim.Ayrinti);
            Assert.Null(denetim.Liste);
        }

        [Fact]
        public void DurumSatiri_KodlarMetinlerVeIptal()
        {
            // The list revokes this serial, so the Gecerli device becomes C5 with the warning
            // colour and a reason.
            var b = new ButunlukSonucu { Kod = "Y1", Liste = IptalListesi(ListeDurum.Gecerli) };
            var c = new CihazImzaSonucu { Seri = Seri, Durum = CihazImza.Gecerli, Anahtar = 1 };
            DurumSatiri d = DurumSatiri.Kur(b, c);
            Assert.Equal("Y1", d.YazilimKodu);
            Assert.Equal("C5", d.CihazKodu);
            // TamMetin joins the software text and the device text with a middle dot.
            Assert.Equal("Yazılım doğrulandı · Cihaz kaydı iptal edilmiş: destek.example ile görüşün", d.TamMetin);
            Assert.Equal("serial revoked", d.IptalNedeni);
            Assert.Equal(Tema.Uyari, d.CihazRengi);

            // Without an integrity result the software code is empty and only the device text
            // appears. With neither result the line is empty.
            d = DurumSatiri.Kur(null, new CihazImzaSonucu { Seri = Seri, Durum = CihazImza.IstekBasarisiz });
            Assert.Equal("", d.YazilimKodu);
            Assert.Equal("Cihaz imzası okunamadı", d.TamMetin);
            Assert.Equal("", DurumSatiri.Kur(null, null).TamMetin);
        }
    }
}
