using System;

namespace ArayanNumara
{
    public static class Numara
    {
        /// <summary>
        /// Yalniz GORUNUM icin bosluklu yazar; kaydedilen numaraya DOKUNULMAZ.
        ///
        /// Kurallar:
        ///  - bos: bos,
        ///  - rakam disi karakter iceriyorsa: kirpilmis haliyle oldugu gibi,
        ///  - 0 ile baslayan 11 hane, 10 hane ve 7 hane: gruplanarak yazilir,
        ///  - digerleri: oldugu gibi.
        /// </summary>
        public static string Gruplu(string n)
        {
            if (string.IsNullOrEmpty(n)) return "";

            string d = n.Trim();
            bool hepsiRakam = true;
            for (int i = 0; i < d.Length; i++)
                if (!char.IsDigit(d[i])) { hepsiRakam = false; break; }

            if (!hepsiRakam) return d; // "PRIVATE-CALL" tireyi parcalamasin

            // Example: "05321234567" becomes "0532 123 45 67".
            if (d.Length == 11 && d[0] == '0')
                return d.Substring(0, 4) + " " + d.Substring(4, 3) + " " + d.Substring(7, 2) + " " + d.Substring(9, 2);
            // Example: "5321234567" becomes "532 123 45 67".
            if (d.Length == 10)
                return d.Substring(0, 3) + " " + d.Substring(3, 3) + " " + d.Substring(6, 2) + " " + d.Substring(8, 2);
            // Example: "1234567" becomes "123 45 67".
            if (d.Length == 7)
                return d.Substring(0, 3) + " " + d.Substring(3, 2) + " " + d.Substring(5, 2);

            return d;
        }
    }
}
