/*
 * Builds the two-part status line from the software check and the device signature result. Codes,
 * texts and colours come from Dogrulama, and any part left unset keeps empty text and Tema.Soluk.
 */
using System.Drawing;

namespace ArayanNumara
{
    /// <summary>Yazilim ve cihaz denetimlerinden kurulan durum satiri: kodlar, metinler ve renkler.</summary>
    public sealed class DurumSatiri
    {
        public string YazilimKodu = "";
        public string CihazKodu = "";
        public string Yazilim = "";
        public string Cihaz = "";
        public string IptalNedeni = "";
        public Color YazilimRengi = Tema.Soluk;
        public Color CihazRengi = Tema.Soluk;

        public string TamMetin
        {
            get
            {
                // The separator appears only when both parts have text; otherwise the non-empty
                // part, or an empty string, is returned.
                if (Yazilim.Length > 0 && Cihaz.Length > 0) return Yazilim + " · " + Cihaz;
                return Yazilim + Cihaz;
            }
        }

        public static DurumSatiri Kur(ButunlukSonucu b, CihazImzaSonucu c)
        {
            DurumSatiri d = new DurumSatiri();
            if (b != null && !string.IsNullOrEmpty(b.Kod))
            {
                d.YazilimKodu = b.Kod;
                d.Yazilim = Dogrulama.Metin(b.Kod);
                d.YazilimRengi = Dogrulama.Renk(b.Kod);
            }
            if (c != null)
            {
                // listedeki iptaller cihaz kararina uygulanir
                string neden;
                // b.Liste is null when b is null or the list did not verify, so IptalUygula then
                // receives null.
                CihazImza durum = Dogrulama.IptalUygula(c.Durum, c.Seri, c.Anahtar, b != null ? b.Liste : null, out neden);
                d.IptalNedeni = neden;
                d.CihazKodu = Dogrulama.CihazKodu(durum);
                d.Cihaz = Dogrulama.Metin(d.CihazKodu);
                d.CihazRengi = Dogrulama.Renk(d.CihazKodu);
            }
            return d;
        }
    }
}
