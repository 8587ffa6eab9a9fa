/*
 * Owner-drawn WinForms controls for the main screen, all painted with the shared Ciz, Tema and Dpi
 * helpers. HeroPaneli draws the latest call, or a reason there is no number, and picks its branch
 * from Hal. CihazKarti, SinyalKarti, BugunKarti and AltCubuk derive from KoyuPanel and draw their
 * content in an IcCiz override. UyariSeridi draws a warning and raises AyrintiTiklandi when its
 * link is pressed. The controls keep their state in public fields that the caller sets. Changing a
 * field does not repaint anything; only SinyalKarti's methods and UyariSeridi's hover handling
 * call Invalidate themselves.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>
    /// Üst şeritteki büyük panel. Yeni arama numara ile dolar; numara yoksa neden
    /// olmadığı yazar. Eski arama soluk renkle gösterilir.
    /// </summary>
    public class HeroPaneli : Control
    {
        /// <summary>
        /// Drawn exactly as given, and only in the Yeni and Eski states. OnPaint steps its font
        /// down until it fits the inner width.
        /// </summary>
        public string NumaraGruplu = "";
        /// <summary>
        /// Chooses the strip colour, the badge and which of the three body branches OnPaint draws.
        /// </summary>
        public Durum Hal;
        public int Hat;
        public string Saat = "";
        public string Tarih = "";
        public string Model = "";
        public string Seri = "";
        /// <summary>
        /// When non-empty, replaces the badge in every state except Yeni and Zil. It replaces the
        /// body message only in the no-number branch, so an Eski call with OzelDurum set shows its
        /// number under a setup-missing badge.
        /// </summary>
        public string OzelDurum = "";
        /// <summary>
        /// Read only by GecenSure, which fills the badge for states that have no case of their own
        /// in Rozet's switch.
        /// </summary>
        public DateTime AramaAni;
        /// <summary>
        /// Switches OnPaint to the taller row positions and the larger number font.
        /// </summary>
        public bool Genis;
        /// <summary>
        /// Only matters when Hal is CihazYok. It changes the strip colour, the badge and the
        /// message.
        /// </summary>
        public bool BaskaCihaz;

        public HeroPaneli()
        {
            // User painting with double buffering. OnPaintBackground is empty, so OnPaint must
            // cover the whole client area itself.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // The panel is display-only, so it never takes focus or joins the tab order.
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            BackColor = Tema.Panel;
        }

        /// <summary>Sol serit: durum hangisi olursa olsun gorunur tek renk siniri.</summary>
        private Color SeritRengi()
        {
            // Yeni and Zil share the accent colour. Every state not listed, Eski included, falls
            // back to the plain line colour.
            switch (Hal)
            {
                case Durum.CihazYok: return BaskaCihaz ? Tema.Uyari : Tema.Hata;
                case Durum.HatYok:   return Tema.Uyari;
                case Durum.Zil:      return Tema.Vurgu;
                case Durum.Yeni:     return Tema.Vurgu;
                default:             return Tema.Cizgi;
            }
        }

        /// <summary>
        /// Draws the status badge anchored at right edge sag and top ust. Both values are passed to
        /// Ciz.Rozet, whose last argument is true in every call here.
        /// </summary>
        private void Rozet(Graphics g, int sag, int ust)
        {
            string yazi;
            Color n, z;
            // Priority order: a non-empty OzelDurum wins unless the state is Yeni or Zil. Next
            // comes the other-device case. Last comes the per-state switch.
            if (!string.IsNullOrEmpty(OzelDurum) && Hal != Durum.Yeni && Hal != Durum.Zil)
                Ciz.Rozet(g, "KURULUM EKSİK", Tema.HeroRozet, Tema.Hata,
                    Tema.Karis(Tema.Panel, Tema.Hata, 0.22), sag, ust, Dpi.P(26), Dpi.P(1), true);
            else if (Hal == Durum.CihazYok && BaskaCihaz)
                Ciz.Rozet(g, "BAŞKA CİHAZ", Tema.HeroRozet, Tema.Uyari,
                    Tema.Karis(Tema.Panel, Tema.Uyari, 0.22), sag, ust, Dpi.P(26), Dpi.P(1), true);
            else
            {
                switch (Hal)
                {
                    case Durum.CihazYok: yazi = "CİHAZ YOK";      n = Tema.Hata;   z = Tema.Karis(Tema.Panel, Tema.Hata, 0.22);   break;
                    case Durum.HatYok:   yazi = "HAT YOK";        n = Tema.Uyari;  z = Tema.Karis(Tema.Panel, Tema.Uyari, 0.22);  break;
                    case Durum.Bosta:    yazi = "HAT BEKLİYOR";   n = Tema.Soluk;  z = Tema.PanelUst;                            break;
                    case Durum.Zil:      yazi = "ÇALIYOR";        n = Tema.Vurgu;  z = Tema.Karis(Tema.Panel, Tema.Vurgu, 0.22);  break;
                    case Durum.Yeni:     yazi = "YENİ";           n = Tema.Basari; z = Tema.Karis(Tema.Panel, Tema.Basari, 0.22); break;
                    // Covers Eski and any other unlisted state, so the badge becomes relative
                    // elapsed time.
                    default:             yazi = GecenSure();       n = Tema.Soluk;  z = Tema.PanelUst;                            break;
                }
                Ciz.Rozet(g, yazi, Tema.HeroRozet, n, z, sag, ust, Dpi.P(26), Dpi.P(1), true);
            }
        }

        /// <summary>
        /// Truncates toward zero at each unit. For example, 90 minutes gives TotalHours 1.5, which
        /// becomes "1 sa önce". 59.9 minutes gives "59 dk önce". An AramaAni in the future makes
        /// the span negative, so it reads "az önce".
        /// </summary>
        private string GecenSure()
        {
            TimeSpan t = DateTime.Now - AramaAni;
            if (t.TotalMinutes < 1)  return "az önce";
            if (t.TotalMinutes < 60) return ((int)t.TotalMinutes) + " dk önce";
            if (t.TotalHours   < 24) return ((int)t.TotalHours)   + " sa önce";
            return ((int)t.TotalDays) + " gün önce";
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Fills with the parent's colour first so the area outside the rounded corners matches
            // the parent, since background painting is suppressed.
            using (SolidBrush pb = new SolidBrush(Parent != null ? Parent.BackColor : Tema.Zemin))
                e.Graphics.FillRectangle(pb, ClientRectangle);
            Graphics g = e.Graphics;
            Rectangle r = new Rectangle(0, 0, Width, Height);
            // The border turns to the accent colour only while ringing.
            Ciz.YuvarlakKutu(g, r, Dpi.P(4), Tema.Panel, Hal == Durum.Zil ? Tema.Vurgu : Tema.Cizgi);

            using (GraphicsPath yol = Ciz.Yol(r, Dpi.P(4)))
            {
                // Clipping to the rounded path makes the left strip follow the corners. The
                // previous clip is put back and its Region disposed, so later drawing is not
                // clipped.
                Region eski = g.Clip;
                g.SetClip(yol, CombineMode.Intersect);
                using (SolidBrush sr = new SolidBrush(SeritRengi()))
                    g.FillRectangle(sr, new Rectangle(0, 0, Dpi.P(4), Height));
                g.Clip = eski; eski.Dispose();
            }

            int bosluk = Dpi.P(24);
            int icGen = Width - bosluk * 2;
            bool zilMi = Hal == Durum.Zil;

            string ustMetin = zilMi ? ("HAT " + Hat) : "SON GELEN ARAMA";
            Ciz.YaziAralikli(g, ustMetin, Tema.HeroEtiket, zilMi ? Tema.Vurgu : Tema.Soluk,
                new Point(bosluk, Dpi.P(18)), Dpi.K(2));
            Rozet(g, Width - Dpi.P(20), Dpi.P(18));

            // Row positions for the label, number and meta lines, taller in the wide layout.
            int ustY = Dpi.P(Genis ? 44 : 40);
            int numYuk = Dpi.P(Genis ? 98 : 76);
            int altY = Dpi.P(Genis ? 148 : 128);

            Rectangle numAlani = new Rectangle(bosluk, ustY, icGen, numYuk);
            Rectangle altSatir = new Rectangle(bosluk, altY, icGen, Dpi.P(28));

            // A known number is shown in bright text for Yeni and dim text for Eski.
            if (Hal == Durum.Yeni || Hal == Durum.Eski)
            {
                Font numFont = Genis ? Tema.HeroNumaraBuyuk : Tema.HeroNumara;
                Color renk = Hal == Durum.Yeni ? Tema.Metin : Tema.Soluk;
                Font yerFont = numFont;
                // Font fallback in two measured steps: the chosen number font, then HeroNumara,
                // then Baslik. Baslik is the last step and is used without measuring.
                if (TextRenderer.MeasureText(g, NumaraGruplu, yerFont).Width > icGen)
                    yerFont = Tema.HeroNumara;
                if (TextRenderer.MeasureText(g, NumaraGruplu, yerFont).Width > icGen)
                    yerFont = Tema.Baslik;
                Ciz.Yazi(g, NumaraGruplu, yerFont, renk, numAlani,
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                MetaCiz(g, altSatir);
            }
            else if (zilMi)
            {
                Ciz.Yazi(g, "Zil çalıyor…", Genis ? Tema.HeroNumaraBuyuk : Tema.HeroNumara, Tema.Vurgu, numAlani,
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                Ciz.YaziSol(g, "Numara çözülüyor…", Tema.HeroDurum, Tema.Soluk, altSatir);
            }
            else
            {
                // A short bar sits where the number would be, and the reason text goes on the line
                // below.
                using (SolidBrush fb = new SolidBrush(Tema.PasifMetin))
                    g.FillRectangle(fb, new Rectangle(bosluk, ustY + numYuk / 2 + Dpi.P(10), Dpi.P(64), Dpi.K(3)));
                string mesaj;
                Color renk = Tema.Soluk;
                // Message priority matches the badge: OzelDurum first, then another device, then
                // the per-state text.
                if (!string.IsNullOrEmpty(OzelDurum))
                {
                    mesaj = OzelDurum;
                    renk = Tema.Hata;
                }
                else if (Hal == Durum.CihazYok && BaskaCihaz)
                {
                    mesaj = "Başka bir firmanın Caller ID cihazı takılı — lütfen P890N cihazınızı takın";
                    renk = Tema.Uyari;
                }
                else if (Hal == Durum.CihazYok) mesaj = "Cihaz bulunamadı — USB kablosunu takın";
                else if (Hal == Durum.HatYok)   mesaj = "Cihaz bağlı, telefon hattı algılanmıyor — RJ11 kablosunu kontrol edin";
                else                            mesaj = "Hazır — gelen ilk arama burada görünecek";
                Ciz.YaziSol(g, mesaj, Tema.HeroDurum, renk, altSatir);
            }
        }

        /// <summary>
        /// Draws a rounded pill holding "HAT n", then the time, date, model and serial to its
        /// right. The meta width is clamped at zero when the pill fills the row.
        /// </summary>
        private void MetaCiz(Graphics g, Rectangle r)
        {
            int x = r.X;
            string hatYazi = "HAT " + Hat;
            Size s = TextRenderer.MeasureText(g, hatYazi, Tema.HeroHat);
            int rozetGen = s.Width + Dpi.P(24);
            Rectangle rozetAlani = new Rectangle(x, r.Y, rozetGen, r.Height);
            Ciz.YuvarlakKutu(g, rozetAlani, Dpi.P(3), Tema.Karis(Tema.Panel, Tema.Vurgu, .26), Color.Empty);
            Ciz.YaziOrta(g, hatYazi, Tema.HeroHat, Tema.Vurgu, rozetAlani);
            x = rozetAlani.Right + Dpi.P(14);

            // Separators are fixed, so empty fields still leave their spacing and dots in place.
            string meta = Saat + "   " + Tarih + "   " + Model + "  ·  " + Seri;
            Ciz.YaziSol(g, meta, Tema.HeroMeta, Tema.Soluk, new Rectangle(x, r.Y, Math.Max(0, r.Right - x), r.Height));
        }

        /// <summary>
        /// Left empty so the default background erase does not flicker. OnPaint fills the whole
        /// area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }
    }

    // ---------------------------------------------------------------------
    // Alttaki uc panel
    // ---------------------------------------------------------------------

    /// <summary>Model, seri no, cihaz durumu.</summary>
    public class CihazKarti : KoyuPanel
    {
        /// <summary>
        /// Dashes show until the caller sets real values.
        /// </summary>
        public string Model = "—";
        public string Seri = "—";
        public string DurumMetni = "Bulunamadı";
        public Color DurumRengi = Tema.Hata;

        /// <summary>
        /// Three label/value rows at fixed offsets under the card title. Only the status row
        /// carries a coloured dot.
        /// </summary>
        protected override void IcCiz(Graphics g)
        {
            int x = Dpi.P(16), gen = Width - Dpi.P(32);
            Ciz.YaziAralikli(g, "CİHAZ", Tema.KartBaslik, Tema.Soluk, new Point(x, Dpi.P(14)), Dpi.K(2));

            Satir(g, x, Dpi.P(42),  gen, "Model",    Model,       false, Color.Empty);
            Satir(g, x, Dpi.P(76),  gen, "Seri no",  Seri,        false, Color.Empty);
            Satir(g, x, Dpi.P(110), gen, "Durum",    DurumMetni,  true,  DurumRengi);
        }

        /// <summary>
        /// Draws the label left-aligned and the value right-aligned in one row rectangle, then a
        /// thin rule just below it. With nokta set, a dot of colour nr is drawn left of the value.
        /// </summary>
        private void Satir(Graphics g, int x, int y, int w, string etiket, string deger, bool nokta, Color nr)
        {
            Rectangle r = new Rectangle(x, y, w, Dpi.P(30));
            Ciz.YaziSol(g, etiket, Tema.KartEtiket, Tema.Soluk, r);
            int sag = r.Right;
            if (nokta)
            {
                // The dot is placed by measuring the value in KartEtiket, the same font it is
                // drawn with, so it sits just left of the text.
                int dGen = TextRenderer.MeasureText(g, deger, Tema.KartEtiket).Width;
                Ciz.YaziSag(g, deger, Tema.KartEtiket, Tema.Metin, r);
                int d = Dpi.P(9);
                // Anti-aliasing gives the dot smooth edges. The previous mode is restored so the
                // rest of the drawing is unchanged.
                SmoothingMode es = g.SmoothingMode; g.SmoothingMode = SmoothingMode.AntiAlias;
                using (SolidBrush f = new SolidBrush(nr))
                    g.FillEllipse(f, sag - dGen - Dpi.P(14), r.Y + (r.Height - d) / 2, d, d);
                g.SmoothingMode = es;
            }
            else
            {
                Ciz.YaziSag(g, deger, Tema.KartDeger, Tema.Metin, r);
            }
            using (Pen p = new Pen(Tema.Karis(Tema.Panel, Tema.Cizgi, .8), Dpi.K(1)))
                g.DrawLine(p, r.X, r.Bottom + Dpi.P(2), r.Right, r.Bottom + Dpi.P(2));
        }
    }

    /// <summary>
    /// Hat sinyalleri. Cubuk hattin sinyal etkinligini gosterir.
    /// Ham deger degisince cubuk hemen yenilenir.
    /// </summary>
    public class SinyalKarti : KoyuPanel
    {
        /// <summary>
        /// Ayarla uses this as the upper bound and IcCiz uses it as the row count. Both index
        /// _seviye, which has two slots.
        /// </summary>
        public int HatSayisi = 2;
        /// <summary>
        /// Upper clamp for levels and the divisor when the bar fill is scaled.
        /// </summary>
        public int EnYuksek = 100;

        /// <summary>
        /// One activity flag for the whole card. When it is false, every row shows a dash and an
        /// empty bar.
        /// </summary>
        private int[] _seviye = new int[2];
        private bool _aktif;

        /// <summary>
        /// Clamps the level to 0..EnYuksek and stores it for the given line; out-of-range line
        /// numbers are ignored. For example, seviye 150 with EnYuksek 100 is stored as 100.
        /// </summary>
        public void Ayarla(int hat, int seviye, bool aktif)
        {
            if (hat < 1 || hat > HatSayisi) return;
            if (seviye < 0) seviye = 0;
            if (seviye > EnYuksek) seviye = EnYuksek;
            // Skips the repaint when neither this line's level nor the flag changed.
            if (_seviye[hat - 1] == seviye && _aktif == aktif) return;
            bool aktifDegisti = _aktif != aktif;
            _seviye[hat - 1] = seviye;
            _aktif = aktif;
            // A change of the flag alters every row, so the whole card is repainted; otherwise
            // only this line's row is.
            if (aktifDegisti) { Invalidate(); return; }
            Invalidate(SatirAlani(hat));
        }

        /// <summary>Tüm hatları sıfırlar ve kartı pasif gösterir.</summary>
        public void Pasiflestir()
        {
            // Returns early when the card is already passive and zeroed, so no needless repaint is
            // done.
            if (!_aktif && _seviye[0] == 0 && _seviye[1] == 0) return;
            _seviye[0] = 0; _seviye[1] = 0; _aktif = false;
            Invalidate();
        }

        public bool Aktif { get { return _aktif; } }

        /// <summary>
        /// Row bands start at 40 and 100 scaled and are 60 tall, covering the label at 44 or 104
        /// and the bar 22 below it.
        /// </summary>
        private Rectangle SatirAlani(int hat)
        {
            return new Rectangle(0, Dpi.P(hat == 1 ? 40 : 100), Width, Dpi.P(60));
        }

        protected override void IcCiz(Graphics g)
        {
            int x = Dpi.P(16), gen = Width - Dpi.P(32);
            Ciz.YaziAralikli(g, "HAT SİNYALLERİ", Tema.KartBaslik, Tema.Soluk, new Point(x, Dpi.P(14)), Dpi.K(2));

            for (int i = 0; i < HatSayisi; i++)
            {
                int y = Dpi.P(i == 0 ? 44 : 104);
                Ciz.YaziAralikli(g, "HAT " + (i + 1), Tema.SinyalHat, Tema.Metin, new Point(x, y), Dpi.K(1));
                // A passive card shows a dash in the muted colour instead of the number.
                string deger = _aktif ? _seviye[i].ToString() : "—";
                Ciz.YaziSag(g, deger, Tema.SinyalDeger, _aktif ? Tema.Metin : Tema.PasifMetin, new Rectangle(x, y - Dpi.P(3), gen, Dpi.P(20)));

                Rectangle bar = new Rectangle(x, y + Dpi.P(22), gen, Dpi.P(14));
                Ciz.YuvarlakKutu(g, bar, bar.Height / 2, Tema.PanelKoyu, Tema.Cizgi);
                if (_aktif && _seviye[i] > 0)
                {
                    // The fill width is the inner bar width times the ratio. For example, with an
                    // inner width of 200 and a level of 50 out of 100, the ratio is 0.5 and dolu
                    // is 100. Above a ratio of .35 the full accent colour is used.
                    double oran = (double)_seviye[i] / EnYuksek;
                    int dolu = (int)Math.Round((bar.Width - Dpi.P(4)) * oran);
                    if (dolu > 0)
                    {
                        // Non-zero fills get at least a minimum width so the rounded ends stay
                        // visible.
                        Rectangle doluAlan = new Rectangle(bar.X + Dpi.P(2), bar.Y + Dpi.P(2), Math.Max(Dpi.P(10), dolu), bar.Height - Dpi.P(4));
                        Ciz.YuvarlakKutu(g, doluAlan, doluAlan.Height / 2, oran > .35 ? Tema.Vurgu : Tema.Karis(Tema.Dugme, Tema.Vurgu, .5), Color.Empty);
                    }
                }
            }

            // The footnote and separator are drawn only when the card is tall enough to leave room
            // below the second bar.
            int ayracY = Height - Dpi.P(52);
            if (ayracY <= Dpi.P(104) + Dpi.P(40)) return;
            using (Pen p = new Pen(Tema.Cizgi, Dpi.K(1)))
                g.DrawLine(p, x, ayracY, x + gen, ayracY);
            Ciz.YaziSol(g, "Çubuk, hattaki sinyal etkinliğidir.", Tema.SinyalNot, Tema.IpucuMetin, new Rectangle(x, Height - Dpi.P(44), gen, Dpi.P(17)));
            Ciz.YaziSol(g, "P890N iki hatlıdır; 3–4 gösterilmez.", Tema.SinyalNot, Tema.IpucuMetin, new Rectangle(x, Height - Dpi.P(27), gen, Dpi.P(17)));
        }
    }

    /// <summary>Günlük sayaçlar.</summary>
    public class BugunKarti : KoyuPanel
    {
        /// <summary>
        /// Drawn in two half-width columns. Setting them does not repaint the card.
        /// </summary>
        public int Toplam;
        public int FarkliNumara;

        protected override void IcCiz(Graphics g)
        {
            int x = Dpi.P(16), gen = Width - Dpi.P(32);
            Ciz.YaziAralikli(g, "BUGÜN", Tema.KartBaslik, Tema.Soluk, new Point(x, Dpi.P(12)), Dpi.K(2));

            int sayiY = Dpi.P(32), yari = gen / 2;
            Ciz.YaziSol(g, Toplam.ToString(), Tema.BugunSayi, Tema.Metin, new Rectangle(x, sayiY, yari, Dpi.P(32)));
            Ciz.YaziSol(g, "arama", Tema.SinyalNot, Tema.IpucuMetin, new Rectangle(x, sayiY + Dpi.P(30), yari, Dpi.P(16)));
            Ciz.YaziSol(g, FarkliNumara.ToString(), Tema.BugunSayi, Tema.Metin, new Rectangle(x + yari, sayiY, yari, Dpi.P(32)));
            Ciz.YaziSol(g, "farklı numara", Tema.SinyalNot, Tema.IpucuMetin, new Rectangle(x + yari, sayiY + Dpi.P(30), yari, Dpi.P(16)));
        }
    }

    // ---------------------------------------------------------------------
    // Alt çubuk
    // ---------------------------------------------------------------------

    /// <summary>Sağda çağrı sayacı, solda yazılım ve cihaz durumu.</summary>
    public class AltCubuk : KoyuPanel
    {
        /// <summary>
        /// Drawn right-aligned at the far right, with its label just left of it.
        /// </summary>
        public int Sayac;
        public string DurumYazilim;
        public string DurumCihaz;
        public Color RenkYazilim;
        public Color RenkCihaz;

        /// <summary>
        /// Lays out from the right edge: first the count, then the spaced label, then the status
        /// text in the space left between the child controls and the label.
        /// </summary>
        protected override void IcCiz(Graphics g)
        {
            string etiket = "ÇAĞRI SAYISI";
            string sayi = Sayac.ToString();
            int sayiGen = TextRenderer.MeasureText(g, sayi, Tema.AltSayac).Width;
            int sag = Width - Dpi.P(16);
            Ciz.YaziSag(g, sayi, Tema.AltSayac, Tema.Metin, new Rectangle(0, 0, sag, Height));
            // The label's spaced width is measured so it can be placed against the count, with a
            // fixed gap between them.
            int etiketGen = Ciz.AralikliGenislik(g, etiket, Tema.AltCagri, Dpi.K(1));
            Ciz.AralikliOrtaSol(g, etiket, Tema.AltCagri, Tema.Soluk,
                new Rectangle(sag - sayiGen - Dpi.P(14) - etiketGen, 0, etiketGen, Height), Dpi.K(1));
            DurumCiz(g, sag - sayiGen - Dpi.P(14) - etiketGen);
        }

        /// <summary>
        /// The status starts right of the rightmost visible child control and stops before the
        /// label. It is skipped when that gap is narrower than 40 scaled pixels or both texts are
        /// empty.
        /// </summary>
        private void DurumCiz(Graphics g, int etiketSol)
        {
            bool yazilimVar = !string.IsNullOrEmpty(DurumYazilim);
            bool cihazVar = !string.IsNullOrEmpty(DurumCihaz);
            if (!yazilimVar && !cihazVar) return;

            int sol = 0;
            foreach (Control c in Controls)
                if (c.Visible && c.Right > sol) sol = c.Right;
            sol += Dpi.P(20);

            int sinir = etiketSol - Dpi.P(20);
            if (sinir - sol < Dpi.P(40)) return;

            int x = sol;
            // The separator appears only when both texts exist. Null slots are skipped, and each
            // text keeps its own colour through the matching renkler index.
            string[] parcalar = { yazilimVar ? DurumYazilim : null, yazilimVar && cihazVar ? " · " : null, cihazVar ? DurumCihaz : null };
            Color[] renkler = { RenkYazilim, Tema.Soluk, RenkCihaz };
            // Each part is clipped to the remaining width. The loop stops once x reaches the
            // limit.
            for (int i = 0; i < parcalar.Length && x < sinir; i++)
            {
                if (parcalar[i] == null) continue;
                int kalan = sinir - x;
                int gen = TextRenderer.MeasureText(g, parcalar[i], Tema.AltOnay, new Size(int.MaxValue, int.MaxValue),
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width;
                Ciz.YaziSol(g, parcalar[i], Tema.AltOnay, renkler[i], new Rectangle(x, 0, Math.Min(gen, kalan), Height));
                x += gen;
            }
        }
    }

    /// <summary>
    /// Uyarı şeridi: metni uyarı renginde gösterir; sağdaki "Ayrıntılı bilgi"
    /// bağlantısına tıklanınca AyrintiTiklandi olayı doğar.
    /// </summary>
    public class UyariSeridi : Control
    {
        /// <summary>
        /// Drawn in the warning colour to the left of the link and cut off by its rectangle.
        /// </summary>
        public string Metin = "";

        /// <summary>
        /// Raised on mouse down, with any button, inside the link rectangle.
        /// </summary>
        public event EventHandler AyrintiTiklandi;

        public UyariSeridi()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            BackColor = Tema.Panel;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Computed during each paint. Before the first paint it is empty, so hover and click tests
        /// fail until then.
        /// </summary>
        private Rectangle _bag;
        private bool _bagUstunde;

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush pb = new SolidBrush(Parent != null ? Parent.BackColor : Tema.Zemin))
                g.FillRectangle(pb, ClientRectangle);
            Rectangle r = new Rectangle(0, 0, Width, Height);
            Ciz.YuvarlakKutu(g, r, Dpi.P(4), Tema.Karis(Tema.Panel, Tema.Uyari, .14), Tema.Karis(Tema.Cizgi, Tema.Uyari, .4));
            using (GraphicsPath yol = Ciz.Yol(r, Dpi.P(4)))
            {
                Region eski = g.Clip;
                g.SetClip(yol, CombineMode.Intersect);
                using (SolidBrush sr = new SolidBrush(Tema.Uyari))
                    g.FillRectangle(sr, new Rectangle(0, 0, Dpi.P(3), Height));
                g.Clip = eski; eski.Dispose();
            }
            // The link is right-aligned with a margin, and the message width ends short of it.
            int bagGen = TextRenderer.MeasureText(g, "Ayrıntılı bilgi", Tema.Govde).Width;
            _bag = new Rectangle(Width - Dpi.P(16) - bagGen, 0, bagGen, Height);
            Ciz.YaziSol(g, Metin, Tema.Govde, Tema.Uyari,
                new Rectangle(Dpi.P(18), 0, Math.Max(0, _bag.X - Dpi.P(28)), Height));
            Ciz.YaziSol(g, "Ayrıntılı bilgi", Tema.Govde, _bagUstunde ? Tema.Metin : Tema.Vurgu, _bag);
            // The underline is drawn only on hover, matching the hand cursor.
            if (_bagUstunde)
                using (Pen p = new Pen(Tema.Metin, Dpi.K(1)))
                    g.DrawLine(p, _bag.X, Height / 2 + Dpi.P(9), _bag.Right, Height / 2 + Dpi.P(9));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The cursor and a repaint change only when the hover state flips, not on every move.
            bool ust = _bag.Contains(e.Location);
            if (ust != _bagUstunde)
            {
                _bagUstunde = ust;
                Cursor = ust ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears the hover look when the pointer leaves, because no further move events
            // arrive.
            if (_bagUstunde) { _bagUstunde = false; Cursor = Cursors.Default; Invalidate(); }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (_bag.Contains(e.Location) && AyrintiTiklandi != null) AyrintiTiklandi(this, EventArgs.Empty);
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area first.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }
    }
}
