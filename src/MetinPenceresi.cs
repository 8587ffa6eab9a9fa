/*
 * A borderless window that shows blocks in a KoyuMetin, with a title bar on top and a
 * right-aligned row of buttons at the bottom. Callers add buttons through DugmeEkle after
 * construction. Yerlestir recomputes every position on each add, on load and on each resize.
 * Escape or the title bar's close action closes the window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>Yardım/kurulum gibi metinleri gösteren, altında düğme şeridi olan pencere.</summary>
    public class MetinPenceresi : CerceveSizForm
    {
        readonly KoyuMetin _govde;
        readonly BaslikCubugu _cubuk;
        readonly List<KoyuDugme> _dugmeler = new List<KoyuDugme>();

        public MetinPenceresi(string baslik, IEnumerable<Blok> bloklar)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Text = baslik;
            // Both sizes are clamped to the primary screen's working area, even when the owner is
            // on another screen.
            MinimumSize = Sigdir(Dpi.S(620, 420));
            // Setting ClientSize here raises OnResize before _cubuk and _govde exist, which is why
            // Yerlestir checks them for null.
            ClientSize = Sigdir(Dpi.S(760, 620));

            _cubuk = new BaslikCubugu();
            _cubuk.Urun = baslik;
            _cubuk.Menuler = new string[0];
            _cubuk.BuyutmeDugmesi = false;
            _cubuk.KucultmeDugmesi = false;
            _cubuk.Kapat += delegate { Close(); };
            Controls.Add(_cubuk);

            _govde = new KoyuMetin();
            _govde.Ayarla(bloklar);
            Controls.Add(_govde);
            _govde.Select();
        }

        /// <summary>
        /// Takes each dimension separately: 760×620 on a 1366×600 working area becomes 760×600.
        /// </summary>
        static Size Sigdir(Size s)
        {
            Rectangle c = Screen.PrimaryScreen.WorkingArea;
            return new Size(Math.Min(s.Width, c.Width), Math.Min(s.Height, c.Height));
        }

        /// <summary>
        /// Buttons appear left to right in the order they are added; the button is returned so the
        /// caller can keep it. A null handler adds a button with no click action.
        /// </summary>
        public KoyuDugme DugmeEkle(string metin, DugmeTuru tur, EventHandler tikla)
        {
            KoyuDugme d = new KoyuDugme();
            d.Text = metin;
            d.Tur = tur;
            d.Height = Dpi.P(34);
            d.Width = d.TercihEdilenGenislik(36);
            if (tikla != null) d.Click += tikla;
            _dugmeler.Add(d);
            Controls.Add(d);
            Yerlestir();
            return d;
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); Yerlestir(); }
        protected override void OnLoad(EventArgs e) { base.OnLoad(e); Yerlestir(); }

        void Yerlestir()
        {
            if (_cubuk == null || _govde == null) return;

            // The bottom strip is 58 high. The body fills the space between the 37-high title bar
            // and the strip, never less than 60, and is inset 1 at each side so the border stays
            // visible.
            int duseme = Dpi.P(58);
            _cubuk.SetBounds(0, 0, ClientSize.Width, Dpi.P(36));
            _govde.SetBounds(Dpi.K(1), Dpi.P(37), ClientSize.Width - Dpi.K(2),
                Math.Max(Dpi.P(60), ClientSize.Height - Dpi.P(37) - duseme));

            int sag = ClientSize.Width - Dpi.P(20);
            // Places buttons from the right edge leftward, last-added first. Example with Dpi
            // values as their arguments, a client 760 wide and widths 90 then 120: the second
            // button lands at 620, the first at 520. Buttons 34 high are centered at client height
            // − 46.
            for (int i = _dugmeler.Count - 1; i >= 0; i--)
            {
                KoyuDugme d = _dugmeler[i];
                sag -= d.Width;
                d.Location = new Point(sag, ClientSize.Height - duseme + (duseme - d.Height) / 2);
                sag -= Dpi.P(10);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush b = new SolidBrush(Tema.Zemin)) g.FillRectangle(b, ClientRectangle);
            using (Pen p = new Pen(Tema.Cizgi, Dpi.K(1)))
            {
                g.DrawRectangle(p, 0, 0, ClientSize.Width - Dpi.K(1), ClientSize.Height - Dpi.K(1));
                // This line sits at the same 58 offset as the button strip in Yerlestir.
                g.DrawLine(p, 0, ClientSize.Height - Dpi.P(58), ClientSize.Width, ClientSize.Height - Dpi.P(58));
            }
        }

        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            // Escape closes without setting a DialogResult.
            if (k == Keys.Escape) { Close(); return true; }
            return base.ProcessCmdKey(ref m, k);
        }
    }
}
