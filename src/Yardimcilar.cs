/*
 * Text helpers and a lazily read settings file. Metinler drops control characters and shortens
 * text, turning null into an empty string. CallerIdIni reads the Length key of the [Caller_ID]
 * section from an ini file in the user's Personal folder, or from ZorlananYol. It caches the
 * length, path, status text and source in static fields until Yenile is called. Kirp uses that
 * length to keep the last digits of a number.
 */
using System;
using System.IO;
using System.Text;

namespace ArayanNumara
{
    public static class Metinler
    {
        /// <summary>
        /// Kontrol karakterlerini (32 altı ve 127) atar; null için boş metin döner.
        /// </summary>
        public static string Temiz(string s)
        {
            // Null and empty input both return "".
            if (string.IsNullOrEmpty(s)) return s ?? "";
            StringBuilder t = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                // Tab, carriage return and line feed are below 32 and are dropped. Characters
                // above 127 are kept.
                if (c >= 32 && c != 127) t.Append(c);
            }
            return t.ToString();
        }

        /// <summary>Uzun metni güvenli kısalt; null dönmez.</summary>
        public static string Kis(string s, int enFazla)
        {
            s = Temiz(s);
            // The ellipsis is appended, so the result is one character longer than enFazla. For
            // example, "ABCDEF" with 4 gives "ABCD…".
            return s.Length > enFazla ? s.Substring(0, enFazla) + "…" : s;
        }
    }

    /// <summary>
    /// caller_id.ini — Belgeler klasöründe; [Caller_ID] bölümündeki Length numara uzunluğunu belirler.
    /// </summary>
    public static class CallerIdIni
    {
        public const int VARSAYILAN = 11;
        public const string DOSYA = "caller_id.ini";

        /// <summary>Test için açık yol; boşsa VarsayilanYol kullanılır.</summary>
        public static string ZorlananYol;

        private static int _uzunluk = VARSAYILAN;
        private static string _yol = "";
        private static string _durum = "";
        private static string _kaynak = "";
        /// <summary>
        /// Gate for the one-time read; the first property access triggers it.
        /// </summary>
        private static bool _okundu;

        public static int Uzunluk { get { Oku(); return _uzunluk; } }
        public static string Yol { get { Oku(); return _yol; } }
        public static string Durum { get { Oku(); return _durum; } }
        public static string Kaynak { get { Oku(); return _kaynak; } }

        public static string VarsayilanYol
        {
            get
            {
                // If the folder lookup throws, the bare file name is used, which resolves against
                // the current directory.
                try
                {
                    return Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        DOSYA);
                }
                catch { return DOSYA; }
            }
        }

        /// <summary>
        /// Only clears the flag. Old values stay until the next property access reads the file
        /// again.
        /// </summary>
        public static void Yenile() { _okundu = false; }

        private static void Oku()
        {
            if (_okundu) return;
            // Set before reading, so a failed read is not retried on every access.
            _okundu = true;
            _uzunluk = VARSAYILAN;
            _yol = string.IsNullOrEmpty(ZorlananYol) ? VarsayilanYol : ZorlananYol;
            try
            {
                if (!File.Exists(_yol))
                {
                    _durum = "Dosya yok — varsayılan " + VARSAYILAN + " hane uygulanıyor.";
                    _kaynak = "varsayılan";
                    return;
                }
                string bolum = "";
                foreach (string ham in File.ReadAllLines(_yol))
                {
                    string satir = ham.Trim();
                    if (satir.Length == 0 || satir[0] == ';' || satir[0] == '#') continue;
                    if (satir[0] == '[')
                    {
                        // The section name is trimmed and lower-cased, so "[ Caller_ID ]" matches
                        // "caller_id".
                        bolum = satir.Trim(new char[] { '[', ']' }).Trim().ToLowerInvariant();
                        continue;
                    }
                    int e = satir.IndexOf('=');
                    // Lines without '=' or with an empty key are skipped.
                    if (e <= 0) continue;
                    string anahtar = satir.Substring(0, e).Trim().ToLowerInvariant();
                    // Only the first Length line in the section counts. Valid or not, it ends the
                    // read.
                    if (bolum != "caller_id" || anahtar != "length") continue;
                    int deger;
                    // Accepts 1 to 40. For example, "12" gives 12, while "0" or "abc" sets the
                    // invalid-line status and keeps 11.
                    if (int.TryParse(satir.Substring(e + 1).Trim(),
                                     System.Globalization.NumberStyles.Integer,
                                     System.Globalization.CultureInfo.InvariantCulture, out deger)
                        && deger >= 1 && deger <= 40)
                    {
                        _uzunluk = deger;
                        _durum = "Length = " + deger + " hane (dosyadan okundu).";
                        _kaynak = "dosya";
                        return;
                    }
                    _durum = "Length satırı geçersiz — varsayılan " + VARSAYILAN + " hane uygulanıyor.";
                    _kaynak = "varsayılan";
                    return;
                }
                _durum = "Dosyada [Caller_ID] Length satırı yok — varsayılan " + VARSAYILAN + " hane.";
                _kaynak = "varsayılan";
            }
            catch (Exception ex)
            {
                // Any exception leaves the default length and records the exception type in the
                // status text.
                _durum = "Dosya okunamadı (" + ex.GetType().Name + ") — varsayılan " + VARSAYILAN + " hane.";
                _kaynak = "varsayılan";
            }
        }

        /// <summary>
        /// Numarayı temizler; Uzunluk'tan uzunsa son haneleri korur.
        /// </summary>
        public static string Kirp(string numara)
        {
            if (string.IsNullOrEmpty(numara)) return numara ?? "";
            string t = Metinler.Temiz(numara).Trim();
            int u = Uzunluk;
            // Keeps the trailing digits. For example, with Uzunluk 11, "123456789012" becomes
            // "23456789012".
            if (t.Length > u) t = t.Substring(t.Length - u);
            return t;
        }
    }
}
