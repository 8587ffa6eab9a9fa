/*
 * Holds one call record: parsed time, line number and number fields next to their raw text, plus a
 * helper that clamps a line number into 1–2.
 */
using System;

namespace ArayanNumara
{
    /// <summary>
    /// Tek bir arama kaydı.
    /// </summary>
    public class AramaKaydi
    {
        public DateTime Zaman;
        public int Hat;
        public string Numara = "";
        public string Seri = "";
        public string Ek = "";
        public string HamZaman = "";
        public string HamHat = "";
        public string HamNumara = "";

        /// <summary>Hat numarasını 1–2 aralığına sıkıştırır.</summary>
        public static int HatKis(int h) { return h < 1 ? 1 : (h > 2 ? 2 : h); }
    }
}
