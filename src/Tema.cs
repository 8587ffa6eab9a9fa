/*
 * Central palette and font set used by the owner-drawn controls. Colours are built once from
 * 24-bit RGB integers at full alpha. Fonts are public static fields rebuilt by FontlariKur: the
 * static constructor runs it with factor 1, and Dpi.Baslat runs it again with the ratio of forced
 * DPI to real DPI. Each font is a fixed point size times that factor, in a family chosen by
 * checking which families are installed. Also provides Turkish-culture uppercasing and linear
 * colour blending.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>Uygulamanın tamamının üzerine oturduğu zemin, palet ve yazı tiplerini verir.</summary>
    public static class Tema
    {
        public static readonly Color Zemin = Renk(0x0E1620);       public static readonly Color Panel = Renk(0x152232);
        public static readonly Color PanelKoyu = Renk(0x101B28);   public static readonly Color SatirYeni = Renk(0x16293C);
        public static readonly Color Cizgi = Renk(0x24344A);       public static readonly Color Metin = Renk(0xE6EDF3);
        public static readonly Color Soluk = Renk(0x8FA3B8);       public static readonly Color Vurgu = Renk(0x3FB4C4);
        public static readonly Color Basari = Renk(0x7FD1B9);      public static readonly Color Dugme = Renk(0x0B7A8A);
        public static readonly Color Uyari = Renk(0xF0B060);       public static readonly Color Hata = Renk(0xE0685F);
        public static readonly Color PasifMetin = Renk(0x33465E);  public static readonly Color IpucuMetin = Renk(0x5E7490);
        public static readonly Color BosListe = Renk(0x4A5F78);    public static readonly Color OnayKenar = Renk(0x3B506B);
        public static readonly Color KapatUstu = Renk(0xC0392B);
        public static readonly Color PanelUst    = Renk(0x1A2A3D);
        public static readonly Color SatirTek    = PanelKoyu;
        public static readonly Color SatirSecili = Renk(0x1E3D49);
        public static readonly Color DugmeUst    = Renk(0x0E93A6);
        public static readonly Color DugmeBas    = Renk(0x086070);
        public static readonly Color IkincilUst  = Renk(0x1D3047);
        public static readonly Color IkincilBas  = Renk(0x122031);
        public static readonly Color Pasif = Renk(0x56697E);

        /// <summary>
        /// These fields are replaced each time FontlariKur runs. A control that copied one earlier,
        /// as KoyuDugme does in its constructor, keeps the old instance.
        /// </summary>
        public static Font HeroEtiket, HeroRozet, HeroNumara, HeroNumaraBuyuk, HeroHat, HeroMeta, HeroDurum;
        public static Font ListeBaslik, ListeSira, ListeNumara, ListeNumaraBuyuk, ListeNumaraKalin, ListeNumaraBuyukKalin, ListeMono, ListeHat;
        public static Font KartBaslik, KartEtiket, KartDeger, SinyalHat, SinyalDeger, SinyalNot;
        public static Font BugunSayi, AltOnay, AltCagri, AltSayac, CubukUrun, CubukMenu;
        public static Font UyariUst, UyariBaslik, UyariGovde, UyariKart, UyariLcd, UyariKartAcik, UyariTelefon, UyariDugme;
        public static Font Govde, GovdeKalin, Mono, Baslik, AltBaslik, Kucuk;

        /// <summary>
        /// Default family names, overwritten by FontlariKur after it checks which families are
        /// installed.
        /// </summary>
        static string _ad = "Segoe UI", _yari = "Segoe UI Semibold", _mono = "Consolas";
        static readonly CultureInfo TR = CultureInfo.GetCultureInfo("tr-TR");

        /// <summary>
        /// The static constructor guarantees the fonts exist before any member is first used.
        /// </summary>
        static Tema() { FontlariKur(1f); }

        /// <summary>
        /// Yazı tiplerini kurar. Tüm boyutlar <paramref name="duzeltme"/> ile çarpılır;
        /// sıfır ya da eksi değer 1 sayılır.
        /// </summary>
        public static void FontlariKur(float duzeltme)
        {
            if (duzeltme <= 0f)
            {
                duzeltme = 1f;
            }
            // Each family falls back to a second name when it is not installed, and the semibold
            // family falls back to the regular one.
            _ad = Var("Segoe UI") ? "Segoe UI" : "Tahoma";
            _yari = Var("Segoe UI Semibold") ? "Segoe UI Semibold" : _ad;
            _mono = Var("Consolas") ? "Consolas" : "Courier New";

            // Every size is multiplied by k. Forcing 96 dpi on a 144-dpi screen gives k = 0.667,
            // so 9.75 pt becomes about 6.5 pt.
            float k = duzeltme;
            HeroEtiket = Y(_yari, 8.25f * k);
            HeroRozet = Y(_ad, 9f * k, FontStyle.Bold);
            HeroNumara = Y(_yari, 48f * k);
            HeroNumaraBuyuk = Y(_yari, 63f * k);
            HeroHat = Y(_yari, 9.75f * k);
            HeroMeta = Y(_mono, 10.5f * k);
            HeroDurum = Y(_ad, 10.5f * k);
            ListeBaslik = Y(_yari, 9f * k);
            ListeSira = Y(_ad, 9.75f * k);
            ListeNumara = Y(_mono, 12f * k);
            ListeNumaraBuyuk = Y(_mono, 13.5f * k);
            ListeNumaraKalin = Y(_mono, 12f * k, FontStyle.Bold);
            ListeNumaraBuyukKalin = Y(_mono, 13.5f * k, FontStyle.Bold);
            ListeMono = Y(_mono, 9.75f * k);
            ListeHat = Y(_ad, 9f * k, FontStyle.Bold);
            KartBaslik = Y(_yari, 8.25f * k);
            KartEtiket = Y(_ad, 9.75f * k);
            KartDeger = Y(_mono, 10.5f * k);
            SinyalHat = Y(_yari, 9f * k);
            SinyalDeger = Y(_mono, 10.5f * k);
            SinyalNot = Y(_ad, 8.25f * k);
            BugunSayi = Y(_mono, 18f * k, FontStyle.Bold);
            AltOnay = Y(_ad, 9.75f * k);
            AltCagri = Y(_ad, 9f * k);
            AltSayac = Y(_mono, 15f * k, FontStyle.Bold);
            CubukUrun = Y(_yari, 9.75f * k);
            CubukMenu = Y(_ad, 9.75f * k);
            UyariUst = Y(_yari, 8.25f * k);
            UyariBaslik = Y(_yari, 18.75f * k);
            UyariGovde = Y(_ad, 10.5f * k);
            UyariKart = Y(_ad, 9f * k, FontStyle.Bold);
            UyariLcd = Y(_mono, 16.5f * k);
            UyariKartAcik = Y(_ad, 9.4f * k);
            UyariTelefon = Y(_mono, 15f * k, FontStyle.Bold);
            UyariDugme = Y(_yari, 10.5f * k);
            Govde = Y(_ad, 9.75f * k);
            GovdeKalin = Y(_yari, 9.75f * k);
            Mono = Y(_mono, 9.75f * k);
            Baslik = Y(_yari, 15f * k);
            AltBaslik = Y(_yari, 12f * k);
            Kucuk = Y(_ad, 8.25f * k);
        }

        static Font Y(string ad, float pt) => Y(ad, pt, FontStyle.Regular);

        static Font Y(string ad, float pt, FontStyle s)
        {
            // The Font constructor rejects sizes that are zero or below, so very small scaled
            // sizes are raised to 1 pt.
            if (pt < 1f)
            {
                pt = 1f;
            }
            try
            {
                return new Font(ad, pt, s, GraphicsUnit.Point);
            }
            catch
            {
                // If the named family cannot be created, the generic sans-serif family is used at
                // the same size and style.
                return new Font(FontFamily.GenericSansSerif, pt, s, GraphicsUnit.Point);
            }
        }

        static bool Var(string aile)
        {
            try
            {
                // The FontFamily constructor throws for a family that is not installed, and the
                // catch turns that into false.
                using (FontFamily f = new FontFamily(aile))
                {
                    return f != null;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Metni Türkçe kurallarına göre büyük harfe çevirir.</summary>
        public static string Buyut(string s) => string.IsNullOrEmpty(s) ? s : s.ToUpper(TR);

        /// <summary>
        /// Shifts and masks take out the red, green and blue bytes, and alpha is always 255. For
        /// example, 0x112233 gives R 17, G 34, B 51; bits above the low 24 are ignored.
        /// </summary>
        public static Color Renk(int rgb) => Color.FromArgb(255, (rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255);

        /// <summary>
        /// Blends each channel, alpha included, linearly from a toward b, with t clamped to 0–1.
        /// Red 0 blended toward 200 at t = 0.25 gives 50.
        /// </summary>
        public static Color Karis(Color a, Color b, double t)
        {
            if (t < 0d)
            {
                t = 0d;
            }
            if (t > 1d)
            {
                t = 1d;
            }
            return Color.FromArgb(
                (int)Math.Round(a.A + (b.A - a.A) * t),
                (int)Math.Round(a.R + (b.R - a.R) * t),
                (int)Math.Round(a.G + (b.G - a.G) * t),
                (int)Math.Round(a.B + (b.B - a.B) * t));
        }
    }
}
