/*
 * Keeps the program's own settings and call history in a per-user application data folder. Yukle
 * reads an INI file into static fields and Kaydet writes them back. GecmiseEkle appends calls to a
 * semicolon-separated CSV, and GecmisiOku reads records from its end. Kaydet writes nothing until
 * Yukle has run. Failed settings writes are kept in YazmaHatasi and announced through
 * YazmaHatasiDegisti, and a successful save clears them, while history and log failures are
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ArayanNumara
{
    /// <summary>
    /// Kullanicinin KENDI ayarlari ve gecmisi.
    ///
    /// Bunlar Arayan Numara'nin kendi dosyalaridir; caller_id.ini ile ilgileri yoktur.
    /// </summary>
    public static class Ayar
    {
        public static string Klasor
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelraTro"); }
        }

        public static string IniYolu { get { return Path.Combine(Klasor, "ayarlar.ini"); } }
        public static string CsvYolu { get { return Path.Combine(Klasor, "aramalar.csv"); } }

        // ----- genel -----
        public static bool Ses = true;
        public static bool Pano = false;
        public static bool UyariGosterme = false;
        public static bool HatDogrulandi = false;

        /// <summary>Her arama geldiginde odaklanip one gelsin mi.</summary>
        public static bool OneGetir = false;

        /// <summary>Tepsiye insin mi.</summary>
        public static bool TepsiyeIn = false;

        public static bool TamEkran = false;

        public static int PencereX = -1, PencereY = -1, PencereGenislik = 1000, PencereYukseklik = 680;
        public static bool Buyutulmus = false;

        /// <summary>
        /// Never negative after loading, because Uygula clamps the stored value with Math.Max(0,
        /// ...).
        /// </summary>
        public static int CagriSayisi = 0;

        /// <summary>Sutun genislikleri, sutun adina gore.</summary>
        public static readonly Dictionary<string, int> SutunGenislik = new Dictionary<string, int>();

        /// <summary>Son olusan yazma hatasi. Bos ise kayit basarili.</summary>
        public static string YazmaHatasi = "";

        /// <summary>YazmaHatasi degistiginde tetiklenir.</summary>
        public static event Action YazmaHatasiDegisti;

        /// <summary>
        /// Written unquoted as the first line of a new history file; GecmisiOku skips it by its
        /// 'zaman;' prefix, which quoted data rows never start with.
        /// </summary>
        const string CsvBaslik = "zaman;hat;numara;seri;ek;ham_zaman";

        static void HataBildir(string dosya, Exception ex)
        {
            // The message holds only the exception type name, e.g. 'Ayarlar yazılamıyor
            // (IOException)', so repeats of the same kind of failure compare equal below.
            string yeni = dosya + " yazılamıyor (" + (ex == null ? "?" : ex.GetType().Name) + ")";
            // An unchanged error is neither logged nor announced again, so a save that keeps
            // failing the same way fires the event only once.
            if (YazmaHatasi == yeni) return;
            YazmaHatasi = yeni; Gunluge(yeni + (ex == null ? "" : " :: " + ex.Message));

            var h = YazmaHatasiDegisti; if (h != null) h();
        }

        /// <summary>
        /// Set at the start of Yukle, even when the file is missing or unreadable, and required by
        /// Kaydet.
        /// </summary>
        static bool _yuklendi;

        // ---------------------------------------------------------------- acilis

        static void HataTemizle()
        {
            // Only a change from an error to no error raises YazmaHatasiDegisti.
            if (YazmaHatasi.Length == 0) return;

            YazmaHatasi = "";
            var h = YazmaHatasiDegisti; if (h != null) h();
        }

        public static void Gunluge(string satir)
        {
            try
            {
                Directory.CreateDirectory(Klasor);
                File.AppendAllText(Path.Combine(Klasor, "hata.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + satir + Environment.NewLine);
            }
            catch { }
        }

        public static void Yukle()
        {
            // Marked before reading, so a later Kaydet writes the current fields even if no file
            // existed or reading failed.
            _yuklendi = true;

            try
            {
                if (!File.Exists(IniYolu)) return;

                string bolum = "";
                foreach (string ham in File.ReadAllLines(IniYolu, Encoding.UTF8))
                {
                    string s = ham.Trim();
                    if (s.Length == 0 || s[0] == ';' || s[0] == '#') continue;
                    // A header like '[Sutunlar]' becomes the lower-case section name 'sutunlar'
                    // for the keys that follow.
                    if (s[0] == '[') { bolum = s.Trim('[', ']').Trim().ToLowerInvariant(); continue; }

                    int esit = s.IndexOf('=');
                    // A line with no '=' or with an empty key before it is skipped; the value may
                    // be empty.
                    if (esit <= 0) continue;
                    string anahtar = s.Substring(0, esit).Trim().ToLowerInvariant();
                    string deger = s.Substring(esit + 1).Trim();
                    Uygula(bolum, anahtar, deger);
                }
            }
            catch { }
        }

        /// <summary>
        /// Only the 'sutunlar' section is treated specially; every other key is matched by name
        /// alone, whatever section it sits in, and unknown keys are ignored.
        /// </summary>
        static void Uygula(string bolum, string a, string d)
        {
            // Column keys arrive lower-cased from Yukle, and an unreadable width is stored as 0.
            if (bolum == "sutunlar") { SutunGenislik[a] = Tam(d, 0); return; }

            switch (a)
            {
                case "ses": Ses = Mantik(d, true); break;
                case "pano": Pano = Mantik(d, false); break;
                case "uyari_gosterme": UyariGosterme = Mantik(d, false); break;
                case "hat_dogrulandi": HatDogrulandi = Mantik(d, false); break;
                case "one_getir": OneGetir = Mantik(d, false); break;
                case "tepsiye_in": TepsiyeIn = Mantik(d, false); break;
                case "tam_ekran": TamEkran = Mantik(d, false); break;
                case "x": PencereX = Tam(d, -1); break;
                case "y": PencereY = Tam(d, -1); break;
                case "genislik": PencereGenislik = Tam(d, 1000); break;
                case "yukseklik": PencereYukseklik = Tam(d, 680); break;
                case "buyutulmus": Buyutulmus = Mantik(d, false); break;
                case "cagri_sayisi": CagriSayisi = Math.Max(0, Tam(d, 0)); break;
            }
        }

        /// <summary>
        /// Returns the default only for an empty value. Any other text except 1, true, evet or acik
        /// is false, so 'ses = hayir' turns sound off while 'ses =' keeps it on.
        /// </summary>
        static bool Mantik(string s, bool v)
        {
            if (string.IsNullOrEmpty(s)) return v;
            s = s.Trim().ToLowerInvariant();
            return s == "1" || s == "true" || s == "evet" || s == "acik";
        }

        static int Tam(string s, int v)
        {
            // Parses with the invariant culture; null, blank or non-integer text gives the
            // default, e.g. 'genislik = abc' yields 1000.
            int n; return int.TryParse((s ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : v;
        }

        public static void Kaydet()
        {
            // Skipped until Yukle has run, so defaults are never written over a file that has not
            // yet been read.
            if (!_yuklendi) return;

            try
            {
                Directory.CreateDirectory(Klasor);
                var s = new StringBuilder();
                s.AppendLine("; Arayan Numara - kullanici ayarlari");
                s.AppendLine("; Bu dosya program tarafindan yazilir. caller_id.ini ile ilgisi yoktur.");
                s.AppendLine("[Genel]");
                s.AppendLine("ses = " + (Ses ? "1" : "0"));
                s.AppendLine("pano = " + (Pano ? "1" : "0"));
                s.AppendLine("uyari_gosterme = " + (UyariGosterme ? "1" : "0"));
                s.AppendLine("hat_dogrulandi = " + (HatDogrulandi ? "1" : "0"));
                s.AppendLine("one_getir = " + (OneGetir ? "1" : "0"));
                s.AppendLine("tepsiye_in = " + (TepsiyeIn ? "1" : "0"));
                s.AppendLine("tam_ekran = " + (TamEkran ? "1" : "0"));
                s.AppendLine("cagri_sayisi = " + CagriSayisi);
                s.AppendLine();
                s.AppendLine("[Pencere]");
                s.AppendLine("x = " + PencereX);
                s.AppendLine("y = " + PencereY);
                s.AppendLine("genislik = " + PencereGenislik);
                s.AppendLine("yukseklik = " + PencereYukseklik);
                s.AppendLine("buyutulmus = " + (Buyutulmus ? "1" : "0"));
                s.AppendLine();
                s.AppendLine("[Sutunlar]");
                foreach (var kv in SutunGenislik) s.AppendLine(kv.Key + " = " + kv.Value);

                // UTF-8 without a byte order mark; the whole file is rewritten on every save, and
                // success clears any earlier error.
                File.WriteAllText(IniYolu, s.ToString(), new UTF8Encoding(false));
                HataTemizle();
            }
            catch (Exception ex)
            { HataBildir("Ayarlar", ex); }
        }

        // ----------------------------------------------------------------- gecmis

        /// <summary>Aramayi CSV gecmisine ekler.</summary>
        public static void GecmiseEkle(AramaKaydi k)
        {
            try
            {
                Directory.CreateDirectory(Klasor);
                bool yeni = !File.Exists(CsvYolu);
                using (var w = new StreamWriter(CsvYolu, true, new UTF8Encoding(false)))
                {
                    if (yeni) w.WriteLine(CsvBaslik);
                    // Every field goes through Hucre, so each one is quoted. A failed append is
                    // silently dropped and leaves YazmaHatasi alone.
                    w.WriteLine(string.Join(";", new[]
                    {
                        Hucre(k.Zaman.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)),
                        Hucre(k.Hat.ToString(CultureInfo.InvariantCulture)),
                        Hucre(k.Numara), Hucre(k.Seri), Hucre(k.Ek), Hucre(k.HamZaman)
                    }));
                }
            }
            catch { }
        }

        /// <summary>Sondan en fazla 'enFazla' kayit okur.</summary>
        public static List<AramaKaydi> GecmisiOku(int enFazla)
        {
            var liste = new List<AramaKaydi>();
            try
            {
                if (!File.Exists(CsvYolu)) return liste;

                // Yalniz son satirlar islenir.
                string[] satirlar = File.ReadAllLines(CsvYolu, Encoding.UTF8);
                int bas = Math.Max(0, satirlar.Length - enFazla - 1);

                for (int i = bas; i < satirlar.Length; i++)
                {
                    string s = satirlar[i];
                    if (string.IsNullOrEmpty(s) || s.StartsWith("zaman;")) continue;

                    string[] p = Coz(s);
                    // A row needs at least five fields; the sixth, ham_zaman, may be absent and
                    // then becomes empty.
                    if (p.Length < 5) continue;
                    var d = new AramaKaydi();
                    DateTime t;
                    // Rows whose first field is not in the exact format GecmiseEkle writes are
                    // dropped, so fewer than enFazla records can come back.
                    if (!DateTime.TryParseExact(p[0], "yyyy-MM-dd HH:mm:ss"
                        , CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) continue;
                    d.Zaman = t;
                    int hat; int.TryParse(p[1], out hat); d.Hat = hat;
                    d.Numara = p[2]; d.Seri = p[3]; d.Ek = p[4];
                    d.HamZaman = p.Length > 5 ? p[5] : "";
                    liste.Add(d);
                }
            }
            catch { liste.Clear(); }

            // En yeni kayit basta olsun.
            liste.Reverse();
            // After Reverse the newest records come first, so trimming from the end drops the
            // oldest.
            if (liste.Count > enFazla) liste.RemoveRange(enFazla, liste.Count - enFazla);
            return liste;
        }

        public static void GecmisiSil()
        {
            try { if (File.Exists(CsvYolu)) File.Delete(CsvYolu); } catch { }
        }

        // CSV hucresi: ic ice gecen ';' ve tirnaklari korur.
        static string Hucre(string s) { return "\"" + (s ?? "").Replace("\"", "\"\"") + "\""; }

        /// <summary>
        /// Splits one row on ';' outside quotes, removing quote marks and turning a doubled quote
        /// inside quotes into one. Example: "a;b";"c""d" gives a;b and c"d.
        /// </summary>
        static string[] Coz(string s)
        {
            var parcalar = new List<string>();
            var hucre = new StringBuilder();
            bool tirnak = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (tirnak)
                {
                    if (c == '"')
                    {
                        // A quote followed by another quote is an escaped quote; a lone quote
                        // closes the quoted part.
                        if (i + 1 < s.Length && s[i + 1] == '"') { hucre.Append('"'); i++; }
                        else tirnak = false;
                    }
                    else hucre.Append(c);
                }
                else if (c == '"') { tirnak = true; }
                else if (c == ';') { parcalar.Add(hucre.ToString()); hucre.Length = 0; }
                else hucre.Append(c);
            }
            // The last cell is added after the loop, so a row with n separators always yields n+1
            // fields, and an empty row yields one empty field.
            parcalar.Add(hucre.ToString());
            return parcalar.ToArray();
        }
    }
}
