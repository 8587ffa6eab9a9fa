using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>
    /// Kablo kılavuzunun çizimi: kutunun ön yüzü, dört etiketli girişi (HAT 1, TELEFON 1, HAT 2,
    /// TELEFON 2) ve fişleri sabit sayıda karede girişlerine giden kablolar.
    /// </summary>
    public static class KabloCizim
    {
        public const int KareSayisi = 30;

        // Sahne 560 × 300 birimlik bir tuvalde kurulur ve verilen dikdörtgene ölçeklenir.
        const float TuvalG = 560f, TuvalY = 300f;
        static readonly float[] GirisX = { 110f, 220f, 340f, 450f };
        static readonly string[] GirisAdi = { "HAT 1", "TELEFON 1", "HAT 2", "TELEFON 2" };
        const float GirisUst = 206f, FisG = 30f, FisY = 24f, FisTakili = 212f, FisUstte = 96f;

        /// <summary>Sahnenin n. karesini r'ye çizer.</summary>
        public static void Kare(Graphics g, Rectangle r, KabloSahnesi s, int n)
        {
            float u = Math.Min(r.Width / TuvalG, r.Height / TuvalY);
            PointF o = new PointF(r.X + (r.Width - TuvalG * u) / 2, r.Y + (r.Height - TuvalY * u) / 2);
            Func<float, float, float, float, Rectangle> R = (x, y, w, h) =>
                Rectangle.Round(new RectangleF(o.X + x * u, o.Y + y * u, w * u, h * u));
            float t = Math.Max(0, Math.Min(KareSayisi - 1, n)) / (float)(KareSayisi - 1);

            SmoothingMode eski = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Kutunun ön yüzü ve girişleri; hedef girişler vurgulanır.
            Ciz.YuvarlakKutu(g, R(40, 170, 480, 110), Dpi.P(6), Tema.Panel, Tema.Cizgi);
            Ciz.YaziSol(g, Marka.Model, Tema.Kucuk, Tema.Soluk, R(54, 174, 120, 24));
            for (int i = 0; i < 4; i++)
            {
                bool hedef = Hedef(s, i);
                Ciz.YuvarlakKutu(g, R(GirisX[i] - 28, GirisUst, 56, 36), Dpi.P(3), Tema.PanelKoyu, hedef ? Tema.Vurgu : Tema.Cizgi);
                Ciz.YaziOrta(g, GirisAdi[i], Tema.Kucuk, hedef ? Tema.Vurgu : Tema.Soluk, R(GirisX[i] - 50, 246, 100, 24));
            }

            // Kablolar: duvar hattı (ikinci hat) solda, telefon sağda başlar.
            Kaynak(g, R(60, 14, 110, 38), "DUVAR PRİZİ");
            if (s.Ikisi)
            {
                Kaynak(g, R(190, 14, 110, 38), "2. HAT");
                Kablo(g, u, o, new PointF(115, 52), FisKonumu(0, -1, t));
                Kablo(g, u, o, new PointF(245, 52), FisKonumu(2, -1, t));
            }
            else
            {
                Kablo(g, u, o, new PointF(115, 52), FisKonumu(Giris(s.Hat, false), s.Tasi > 0 ? Giris(s.Tasi, false) : -1, t));
            }
            if (s.Ikili)
            {
                Kaynak(g, R(410, 14, 110, 38), "TELEFON");
                // Telefonun fişi hattınkinden biraz sonra yola çıkar.
                Kablo(g, u, o, new PointF(465, 52), FisKonumu(Giris(s.Hat, true), -1, Math.Max(0f, t * 1.4f - 0.4f)));
            }
            g.SmoothingMode = eski;
        }

        /// <summary>
        /// Her kareyi klasöre ad + kare numarası adıyla PNG olarak yazar; boyut ölçekle büyür.
        /// </summary>
        public static void KareleriYaz(string klasor, KabloSahnesi s, float olcek, string ad)
        {
            Directory.CreateDirectory(klasor);
            if (olcek <= 0f) olcek = 1f;
            Size boy = new Size((int)Math.Round(TuvalG * olcek), (int)Math.Round(TuvalY * olcek));
            for (int n = 0; n < KareSayisi; n++)
            {
                using (Bitmap b = new Bitmap(boy.Width, boy.Height))
                {
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        using (SolidBrush z = new SolidBrush(Tema.Zemin)) g.FillRectangle(z, 0, 0, boy.Width, boy.Height);
                        Kare(g, new Rectangle(Point.Empty, boy), s, n);
                    }
                    b.Save(Path.Combine(klasor, ad + n.ToString("D2", CultureInfo.InvariantCulture) + ".png"), ImageFormat.Png);
                }
            }
        }

        // HAT h girişi 2(h-1), TELEFON h girişi 2(h-1)+1.
        static int Giris(int hat, bool telefon) { return (Math.Max(1, Math.Min(2, hat)) - 1) * 2 + (telefon ? 1 : 0); }

        static bool Hedef(KabloSahnesi s, int i)
        {
            if (s.Ikisi) return i == 0 || i == 2;
            return i == Giris(s.Hat, false) || (s.Ikili && i == Giris(s.Hat, true));
        }

        /// <summary>
        /// Fişin sol üst köşesi (tuval biriminde). Taşımada fiş önce eski girişinden çıkar, yeni
        /// girişin üstüne gelir, sonra girer; yoksa yukarıdan girişine iner.
        /// </summary>
        static PointF FisKonumu(int giris, int eski, float t)
        {
            PointF ustte = new PointF(GirisX[giris] - FisG / 2, FisUstte);
            PointF takili = new PointF(GirisX[giris] - FisG / 2, FisTakili);
            if (eski < 0) return Ara(ustte, takili, Yumusak(t / 0.8f));
            PointF eskiTakili = new PointF(GirisX[eski] - FisG / 2, FisTakili);
            PointF eskiUstte = new PointF(GirisX[eski] - FisG / 2, FisUstte);
            if (t < 0.3f) return Ara(eskiTakili, eskiUstte, Yumusak(t / 0.3f));
            if (t < 0.6f) return Ara(eskiUstte, ustte, Yumusak((t - 0.3f) / 0.3f));
            return Ara(ustte, takili, Yumusak((t - 0.6f) / 0.3f));
        }

        static float Yumusak(float t)
        {
            t = Math.Max(0f, Math.Min(1f, t));
            return t * t * (3f - 2f * t);
        }

        static PointF Ara(PointF a, PointF b, float t) { return new PointF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t); }

        static void Kaynak(Graphics g, Rectangle r, string ad)
        {
            Ciz.YuvarlakKutu(g, r, Dpi.P(4), Tema.PanelUst, Tema.Cizgi);
            Ciz.YaziOrta(g, ad, Tema.Kucuk, Tema.Metin, r);
        }

        static void Kablo(Graphics g, float u, PointF o, PointF bas, PointF fis)
        {
            PointF a = new PointF(o.X + bas.X * u, o.Y + bas.Y * u);
            PointF b = new PointF(o.X + (fis.X + FisG / 2) * u, o.Y + fis.Y * u);
            using (Pen p = new Pen(Tema.Soluk, Math.Max(1f, 4f * u)))
                g.DrawBezier(p, a, new PointF(a.X, a.Y + 60 * u), new PointF(b.X, b.Y - 60 * u), b);
            RectangleF fr = new RectangleF(o.X + fis.X * u, o.Y + fis.Y * u, FisG * u, FisY * u);
            Ciz.YuvarlakKutu(g, Rectangle.Round(fr), Dpi.P(3), Tema.Vurgu, Tema.Karis(Tema.Vurgu, Color.White, 0.3));
        }
    }

    /// <summary>Kablo kılavuzunun canlandırmalı penceresi: sahne, ne yapılacağını söyleyen bir cümle ve Kapat.</summary>
    public class KabloPenceresi : CerceveSizForm
    {
        static KabloPenceresi _acik;

        readonly KabloSahnesi _sahne;
        readonly Timer _zaman = new Timer();
        readonly string _cumle;
        int _kare;

        // Son kare bir süre ekranda kalır, sonra canlandırma baştan başlar.
        const int BeklemeKaresi = 20;

        public KabloPenceresi(KabloSahnesi sahne, Rectangle alan)
        {
            _sahne = sahne;
            _cumle = Cumle(sahne);
            FormBorderStyle = FormBorderStyle.None;
            BoyutlanabilirKenar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Kablo bağlantısı";
            ClientSize = new Size(Math.Min(Dpi.P(600), alan.Width), Math.Min(Dpi.P(470), alan.Height));
            Location = new Point(alan.Left + (alan.Width - Width) / 2, alan.Top + (alan.Height - Height) / 2);

            BaslikCubugu tb = new BaslikCubugu();
            tb.Urun = Text;
            tb.Menuler = new string[0];
            tb.BuyutmeDugmesi = false;
            tb.KucultmeDugmesi = false;
            tb.Kapat += delegate { Close(); };
            tb.SetBounds(0, 0, ClientSize.Width, Dpi.P(36));
            Controls.Add(tb);

            KoyuDugme kapat = new KoyuDugme();
            kapat.Text = "Kapat";
            kapat.Tur = DugmeTuru.Birincil;
            kapat.Height = Dpi.P(34);
            kapat.Width = kapat.TercihEdilenGenislik(44);
            kapat.Location = new Point(ClientSize.Width - Dpi.P(20) - kapat.Width, ClientSize.Height - Dpi.P(46));
            kapat.Click += delegate { Close(); };
            Controls.Add(kapat);
            AcceptButton = kapat;

            _zaman.Interval = 70;
            _zaman.Tick += delegate
            {
                _kare = (_kare + 1) % (KabloCizim.KareSayisi + BeklemeKaresi);
                Invalidate(Sahne());
            };
            _zaman.Start();
        }

        /// <summary>
        /// o'nun sahnesini sahibin üstünde, onu bekletmeden gösterir; açık kalmış eski bir
        /// pencerenin yerini yenisi alır.
        /// </summary>
        public static void Goster(KabloOlayi o, Form sahip)
        {
            if (o == null) return;
            if (_acik != null && !_acik.IsDisposed) _acik.Close();
            bool gorunur = sahip != null && sahip.Visible && sahip.WindowState != FormWindowState.Minimized;
            KabloPenceresi p = new KabloPenceresi(o.Sahne, gorunur ? sahip.Bounds : Screen.PrimaryScreen.WorkingArea);
            _acik = p;
            p.FormClosed += delegate { if (_acik == p) _acik = null; };
            if (gorunur) p.Show(sahip); else p.Show();
        }

        static string Cumle(KabloSahnesi s)
        {
            if (s.Tasi > 0)
                return "Telefon hattının kablosunu HAT " + s.Tasi + " girişinden çıkarıp HAT " + s.Hat + " girişine takın.";
            if (s.Ikisi)
                return "Birinci hattın kablosunu HAT 1, ikinci hattın kablosunu HAT 2 girişine takın.";
            if (s.Ikili)
                return "Duvardaki prizden gelen kabloyu HAT " + s.Hat + ", telefon makinesinin kablosunu TELEFON " + s.Hat + " girişine takın.";
            return "Duvardaki prizden gelen kabloyu cihazın HAT " + s.Hat + " girişine takın.";
        }

        Rectangle Sahne() { return new Rectangle(Dpi.P(20), Dpi.P(48), ClientSize.Width - Dpi.P(40), ClientSize.Height - Dpi.P(170)); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush b = new SolidBrush(Tema.Zemin)) g.FillRectangle(b, ClientRectangle);
            using (Pen p = new Pen(Tema.Cizgi, Dpi.K(1)))
            {
                g.DrawRectangle(p, 0, 0, ClientSize.Width - Dpi.K(1), ClientSize.Height - Dpi.K(1));
                g.DrawLine(p, 0, ClientSize.Height - Dpi.P(58), ClientSize.Width, ClientSize.Height - Dpi.P(58));
            }
            Rectangle r = Sahne();
            KabloCizim.Kare(g, r, _sahne, _kare);
            Ciz.YaziSar(g, _cumle, Tema.GovdeKalin, Tema.Metin,
                new Rectangle(Dpi.P(28), r.Bottom + Dpi.P(14), ClientSize.Width - Dpi.P(56), Dpi.P(48)));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _zaman.Stop();
            _zaman.Dispose();
            base.OnFormClosed(e);
        }

        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            if (k == Keys.Escape) { Close(); return true; }
            return base.ProcessCmdKey(ref m, k);
        }
    }
}
