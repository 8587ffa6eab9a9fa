/*
 * Defines the data a list check works with: entries named in a list, the check result and the key
 * table used to verify signatures. ListeSonucu carries a status plus collected entries and
 * revocations, and Yaz turns the status into a fixed text code. AnahtarTablosu pairs parallel
 * arrays of numeric key ids with key blobs and looks a blob up by id. It also tests whether a
 * digest appears in its EskiKartOzeti list.
 */
using System.Collections.Generic;

namespace ArayanNumara
{
    /// <summary>Liste dosyasinda adi gecen tek bir ikili.</summary>
    public sealed class ListeDosyasi
    {
        public string Ad;
        public string Konum;
        public string Surum;
        public string Sha;
        public long Boy;
    }

    /// <summary>Liste denetiminin sonucu.</summary>
    public sealed class ListeSonucu
    {
        /// <summary>
        /// Chooses what Yaz returns; Satir only appears in the output when this is BicimHatasi.
        /// </summary>
        public ListeDurum Durum;
        /// <summary>Gecersiz bicim satirinin numarasi.</summary>
        public int Satir;
        public bool Ayrintili;
        public string Surum;
        public string Sira;
        public string Anahtar;

        /// <summary>
        /// The three lists are readonly and start empty, so callers fill them in place and never
        /// replace them.
        /// </summary>
        public readonly List<ListeDosyasi> Dosyalar = new List<ListeDosyasi>();
        public readonly List<int> IptalAnahtarlar = new List<int>();
        public readonly List<string> Iptaller = new List<string>();

        public string Yaz()
        {
            switch (Durum)
            {
                case ListeDurum.Gecerli: return "GECERLI";
                // Satir 7 gives "BICIM_HATASI:7"; the invariant culture keeps the number in plain
                // digits whatever the machine locale.
                case ListeDurum.BicimHatasi: return "BICIM_HATASI:" + Satir.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case ListeDurum.TurRed: return "TUR_RED";
                case ListeDurum.TestRed: return "TEST_RED";
                case ListeDurum.AnahtarYok: return "ANAHTAR_YOK";
                case ListeDurum.ImzaGecersiz: return "IMZA_GECERSIZ";
                // Any other value, including an integer cast to ListeDurum that names no member,
                // is reported as DENETIM_HATASI.
                default: return "DENETIM_HATASI";
            }
        }
    }

    /// <summary>
    /// Liste/ikili imzalarini hangi anahtarlarla denetleyecegimizi tasiyan tablo.
    /// </summary>
    public sealed class AnahtarTablosu
    {
        public bool Release;
        public int EnAzSira;
        /// <summary>
        /// CihazNo and CihazBlob are parallel arrays: the id at index i selects the blob at index
        /// i, and SurumNo and SurumBlob work the same way.
        /// </summary>
        public byte[] CihazNo;
        public byte[] SurumNo;
        public byte[][] CihazBlob;
        public byte[][] SurumBlob;
        public byte[][] EskiKartOzeti;

        /// <summary>Urun ikilisinde gommulu tablo.</summary>
        public static AnahtarTablosu Urun()
        {
            // The returned table shares the arrays held by ImzaAnahtarlari rather than copying
            // them, so changing an element through the table changes it for every table built
            // here.
            return new AnahtarTablosu
            {
                Release = true,
                EnAzSira = 1,
                CihazNo = ImzaAnahtarlari.CihazNo,
                CihazBlob = ImzaAnahtarlari.CihazBlob,
                SurumNo = ImzaAnahtarlari.SurumNo,
                SurumBlob = ImzaAnahtarlari.SurumBlob,
                EskiKartOzeti = ImzaAnahtarlari.EskiKartOzeti,
            };
        }

        public byte[] CihazBlobu(int no)
        {
            return Bul(CihazNo, CihazBlob, no);
        }

        public byte[] SurumBlobu(int no)
        {
            return Bul(SurumNo, SurumBlob, no);
        }

        public bool EskiKartta(byte[] ozet)
        {
            // A missing digest list or a null digest counts as not found.
            if (EskiKartOzeti == null || ozet == null) return false;
            foreach (byte[] a in EskiKartOzeti)
                if (Dogrulama.Esit(a, ozet)) return true;
            return false;
        }

        private static byte[] Bul(byte[] nolar, byte[][] bloblar, int no)
        {
            // With either array unset, every lookup returns null.
            if (nolar == null || bloblar == null) return null;
            // The scan stops at the shorter array and returns the first matching id. With nolar
            // {3,5} and bloblar {A,B}, id 5 gives B and id 7 gives null. Ids are bytes, so a
            // negative id or one above 255 never matches.
            for (int i = 0; i < nolar.Length && i < bloblar.Length; i++)
                if (nolar[i] == no) return bloblar[i];
            return null;
        }
    }
}
