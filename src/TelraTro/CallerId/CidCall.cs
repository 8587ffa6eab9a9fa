using System;
using System.Globalization;

namespace TelraTro.CallerId
{
    /// <summary>Bkz. Cidv5Surucu.Baslat.</summary>
    public enum SurucuSonucu
    {
        Tamam,
        KayitYok,    // HKCR\CLSID\<g>\InprocServer32 yok
        DosyaYok,    // kayitli dosya diskte yok
        Yuklenemedi, // COM instance olusturulamadi
    }

    /// <summary>
    /// Surucuden gelen tek bir arama kaydi.
    /// </summary>
    public sealed class CidCall
    {
        public string DeviceSerial;
        public string RawLine;
        public int Line;              // 1..4
        public bool LineFromDriver;   // hat surucuden geldiyse true
        public string Number;
        public string RawDateTime;    // surucunun ham tarih/saat metni
        public DateTime Stamp;        // ayristirilamazsa ReceivedAt
        public bool StampParsed;
        public string Other;
        public DateTime ReceivedAt;

        /// <summary>
        /// Both "-" and empty display as nothing.
        /// </summary>
        public string OtherDisplay { get { return (Other == null || Other == "-" || Other.Length == 0) ? "" : Other; } }

        /// <summary>
        /// "MM-dd HH:mm" bicimindeki zamani yil verilerek DateTime'a cevirir.
        /// Cozulemezse false.
        /// </summary>
        public static bool TryParseStamp(string raw, DateTime now, out DateTime value)
        {
            value = DateTime.MinValue;
            if (string.IsNullOrEmpty(raw)) return false;

            DateTime parsed;
            // The third format accepts seconds, but they are dropped below.
            string[] bicimler = { "MM-dd HH:mm", "M-d H:m", "MM-dd HH:mm:ss" };
            if (!DateTime.TryParseExact(raw.Trim(), bicimler, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                return false;

            try
            {
                // The year comes from now. A date that does not exist in that year makes the
                // constructor throw, which returns false.
                value = new DateTime(now.Year, parsed.Month, parsed.Day, parsed.Hour, parsed.Minute, 0);
                // Bir gunden fazla ilerideki zaman gecen yila aittir.
                if (value > now.AddDays(1)) value = value.AddYears(-1);
                return true;
            }
            catch { return false; }
        }
    }

    public sealed class CidStatus
    {
        public string Model;
        public string Serial;
        public int S1, S2, S3, S4;

        // Surucu bir seri dondurduyse cihaz gorunuyor sayilir.
        public bool DllSeesDevice { get { return !string.IsNullOrEmpty(Serial); } }

        /// <summary>
        /// Lines outside 1..4 give 0.
        /// </summary>
        public int Level(int line1Based)
        {
            switch (line1Based) { case 1: return S1; case 2: return S2; case 3: return S3; case 4: return S4; default: return 0; }
        }

        public int BusiestLine(int threshold)
        {
            // A line must be strictly above the threshold, and ties keep the lower line. Example:
            // with threshold 8, S1 = 10 and S2 = 10 give 1; none above 8 gives 0.
            int hat = 0, en = threshold;
            if (S1 > en) { en = S1; hat = 1; }
            if (S2 > en) { en = S2; hat = 2; }
            if (S3 > en) { en = S3; hat = 3; }
            if (S4 > en) { en = S4; hat = 4; }
            return hat;
        }
    }
}
