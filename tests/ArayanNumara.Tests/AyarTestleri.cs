/*
 * Tests the saving and loading of settings through an INI file, the call history kept in a
 * semicolon-separated CSV file, and the scroll limit of the call list. All tests work on the
 * static Ayar state and on files in the temporary settings folder that Ortam points to. Tests run
 * one at a time, so each one seeds its own values or files first.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ArayanNumara.Tests
{
    public class AyarTestleri
    {
        /// <summary>
        /// Runs before every test and creates Ayar.Klasor, so that Kaydet and the history writes
        /// have a folder to write into.
        /// </summary>
        public AyarTestleri() { Ortam.Hazirla(); }

        [Fact]
        public void Ayarlar_KaydedilipGeriOkunur()
        {
            Ayar.Ses = false; Ayar.Pano = true; Ayar.PencereX = 12; Ayar.PencereGenislik = 1111; Ayar.Buyutulmus = true;
            Ayar.SutunGenislik["numara"] = 230;
            Ayar.Kaydet();
            Assert.Contains("ses = 0", File.ReadAllText(Ayar.IniYolu));

            // Overwrites every saved value before Yukle, so each assertion proves the value came
            // back from the file.
            Ayar.Ses = true; Ayar.Pano = false; Ayar.PencereX = -1; Ayar.PencereGenislik = 1000; Ayar.Buyutulmus = false;
            Ayar.SutunGenislik.Clear();
            Ayar.Yukle();
            Assert.False(Ayar.Ses);
            Assert.True(Ayar.Pano);
            Assert.Equal(12, Ayar.PencereX);
            Assert.Equal(1111, Ayar.PencereGenislik);
            Assert.True(Ayar.Buyutulmus);
            Assert.Equal(230, Ayar.SutunGenislik["numara"]);
        }

        [Fact]
        public void IniOkuma_YorumBolumVeHataliDegerKurallari()
        {
            // Each line tests one reading rule: comment lines, section names with spaces, an empty
            // value, unknown boolean text, an upper-case key, a line with no '=', a negative
            // count, and numbers that do not parse.
            File.WriteAllText(Ayar.IniYolu, string.Join("\n",
                "; yorum", "# yorum", "[Genel]", "ses =", "pano = yes", "ONE_GETIR = Evet", "=1", "tepsiye_in",
                "cagri_sayisi = -5", "x = abc", "[ Sutunlar ]", "hat = genis", "zaman = 140"), new UTF8Encoding(false));
            // These preset values show which INI lines were applied and which were ignored.
            Ayar.Ses = false; Ayar.Pano = true; Ayar.OneGetir = false; Ayar.TepsiyeIn = true; Ayar.PencereX = 7;
            Ayar.Yukle();
            Assert.True(Ayar.Ses);          // boş değer varsayılanı alır
            Assert.False(Ayar.Pano);        // listede olmayan metin false okunur
            Assert.True(Ayar.OneGetir);     // anahtar ve değer büyük/küçük harf ayırmaz
            Assert.True(Ayar.TepsiyeIn);    // '=' olmayan satır atlanır
            Assert.Equal(0, Ayar.CagriSayisi);
            // After "x = abc", PencereX is -1 rather than the preset 7.
            Assert.Equal(-1, Ayar.PencereX);
            // The unparsable width "genis" comes back as 0.
            Assert.Equal(0, Ayar.SutunGenislik["hat"]);
            Assert.Equal(140, Ayar.SutunGenislik["zaman"]);
        }

        /// <summary>
        /// HamZaman only pads single-digit minutes correctly, for example 2 gives "05-01 09:02".
        /// </summary>
        static AramaKaydi Kayit(int dakika, string numara, string ek)
        {
            return new AramaKaydi { Zaman = new DateTime(2026, 5, 1, 9, dakika, 0), Hat = 2, Numara = numara, Seri = "0123456789AB", Ek = ek, HamZaman = "05-01 09:0" + dakika };
        }

        [Fact]
        public void Gecmis_EklenirEnYeniBastaOkunurVeSilinir()
        {
            Ayar.GecmisiSil();
            Ayar.GecmiseEkle(Kayit(1, "02120000001", ""));
            // The semicolon and quotes in Ek check that CSV quoting survives a save and reload.
            Ayar.GecmiseEkle(Kayit(2, "02120000002", "a;\"b\""));
            Ayar.GecmiseEkle(Kayit(3, "02120000003", ""));

            // Asking for two records returns the newest two, with the latest first.
            var l = Ayar.GecmisiOku(2);
            Assert.Equal(new[] { "02120000003", "02120000002" }, l.Select(k => k.Numara).ToArray());
            Assert.Equal("a;\"b\"", l[1].Ek);
            Assert.Equal(new DateTime(2026, 5, 1, 9, 2, 0), l[1].Zaman);
            Assert.Equal(2, l[1].Hat);
            Assert.Equal("05-01 09:02", l[1].HamZaman);
            // After three appends, the header line appears exactly once.
            Assert.Equal(1, File.ReadAllLines(Ayar.CsvYolu).Count(s => s.StartsWith("zaman;")));

            Ayar.GecmisiSil();
            Assert.False(File.Exists(Ayar.CsvYolu));
            Assert.Empty(Ayar.GecmisiOku(200));
        }

        [Fact]
        public void GecmisListesi_UzayincaEnAlttakiKaydirmaSinirdaKalir()
        {
            var l = new AramaListesi { Width = 600, Height = Dpi.P(34) * 6 };
            for (int i = 0; i < 20; i++) l.Ekle(new ListeSatiri(i.ToString()));
            l.SeciliSira = 19;                  // en alta kaydırır
            l.Height = Dpi.P(34) * 30;          // artık 20 satırın hepsi sığar
            // OnMouseDown is protected, so it is called through reflection. A click at one row
            // height plus 1 lands on the first body row under the top row.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(l, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, Dpi.P(34) + 1, 0) });
            Assert.Equal(0, l.SeciliSira);      // ilk gövde satırı ilk kayıttır
            l.Dispose();
        }

        [Fact]
        public void GecmisOkuma_BozukSatirlarAtlanir()
        {
            // Rows are kept only with a parsable date and at least five fields, so rows 022 and
            // 023 and the repeated header are dropped. Row 021 lacks ham_zaman and reads as "".
            // Row 024 has a non-numeric hat, which reads as 0.
            File.WriteAllLines(Ayar.CsvYolu, new[]
            {
                "zaman;hat;numara;seri;ek;ham_zaman",
                "\"2026-05-01 09:01:00\";\"1\";\"021\";\"S\";\"\"",
                "",
                "\"2026-05-01 09:02:00\";\"1\";\"022\";\"S\"",
                "\"01.05.2026 09:03\";\"1\";\"023\";\"S\";\"\";\"\"",
                "zaman;hat;numara;seri;ek;ham_zaman",
                "\"2026-05-01 09:04:00\";\"iki\";\"024\";\"S\";\"\";\"\"",
            });
            var l = Ayar.GecmisiOku(200);
            Assert.Equal(new[] { "024", "021" }, l.Select(k => k.Numara).ToArray());
            Assert.Equal(0, l[0].Hat);
            Assert.Equal("", l[1].HamZaman);
            // Deletes the hand-written CSV so later tests start with empty history.
            Ayar.GecmisiSil();
        }
    }
}
