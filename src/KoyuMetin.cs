/*
 * A scrollable, owner-drawn view that lays out blocks top to bottom and draws its own vertical
 * bar. Ayarla replaces the content and scrolls back to the top. OnPaint walks the blocks, moving y
 * down by each type's measured height, and stores the total in _toplam. Wheel, keyboard and
 * thumb-drag input change the offset _kaydir, clamp it through Kirp against that total, and
 * repaint. Because showing or hiding the bar narrows or widens the text column, a change in bar
 * visibility queues one more repaint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>Tüm metin dialogları için tek özel kaydırma çubuğu (native sistem çubuğu kullanılmaz).</summary>
    public class KoyuMetin : Control
    {
        readonly List<Blok> _bloklar = new List<Blok>();
        /// <summary>
        /// Scroll offset in pixels from the top; Kirp keeps it between 0 and EnFazla.
        /// </summary>
        int _kaydir;
        int _toplam;
        /// <summary>
        /// _surukle is the mouse Y where a thumb drag began, or -1 when no drag is in progress;
        /// _surukleBas is the offset at that moment.
        /// </summary>
        int _surukle = -1, _surukleBas;
        bool _cubukUstunde;
        /// <summary>
        /// Whether the bar was visible at the last paint. OnPaint compares this with CubukVar to
        /// detect that visibility has flipped.
        /// </summary>
        bool _cizilenCubuk;

        public KoyuMetin()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = true;
            BackColor = Tema.Panel;
        }

        /// <summary>
        /// Copies the sequence into the control's own list and returns to the top. _toplam keeps
        /// the old content's height until the next paint.
        /// </summary>
        public void Ayarla(IEnumerable<Blok> b) { _bloklar.Clear(); _bloklar.AddRange(b); _kaydir = 0; Invalidate(); }

        /// <summary>
        /// Width of the bar strip. The text column gives up this width only while the bar is
        /// visible.
        /// </summary>
        int CG { get { return Dpi.P(10); } }
        bool CubukVar { get { return _toplam > Height; } }
        /// <summary>
        /// Largest allowed offset. It is zero when the content fits, which pins the view at the
        /// top.
        /// </summary>
        int EnFazla { get { return Math.Max(0, _toplam - Height); } }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Delta/120 counts wheel notches, and a positive delta (wheel up) lowers the offset.
            // Example: delta 240 gives 2 notches, so the offset drops by 2 × Dpi.P(54). Integer
            // division turns any delta below 120 into no movement.
            _kaydir -= (e.Delta / 120) * Dpi.P(54);
            Kirp(); Invalidate();
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Clamps the upper bound first, then the lower, so an EnFazla of 0 always ends at 0.
        /// </summary>
        void Kirp() { if (_kaydir > EnFazla) _kaydir = EnFazla; if (_kaydir < 0) _kaydir = 0; }

        /// <summary>
        /// Without this, the form would treat these keys as navigation; returning true routes them
        /// to OnKeyDown.
        /// </summary>
        protected override bool IsInputKey(Keys k)
        {
            switch (k)
            {
                case Keys.Up: case Keys.Down: case Keys.PageUp: case Keys.PageDown:
                case Keys.Home: case Keys.End: return true;
            }
            return base.IsInputKey(k);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up: _kaydir -= Dpi.P(40); break;
                case Keys.Down: _kaydir += Dpi.P(40); break;
                // A page step is the height minus 40, so 40 units of the previous view stay
                // visible after paging.
                case Keys.PageUp: _kaydir -= Height - Dpi.P(40); break;
                case Keys.PageDown: _kaydir += Height - Dpi.P(40); break;
                case Keys.Home: _kaydir = 0; break;
                case Keys.End: _kaydir = EnFazla; break;
                // Other keys fall through to base unhandled and do not trigger a repaint.
                default: base.OnKeyDown(e); return;
            }
            Kirp(); Invalidate(); e.Handled = true;
        }

        Rectangle CubukAlani() { return new Rectangle(Width - CG, 0, CG, Height); }

        /// <summary>
        /// Thumb height is the visible fraction of the track, but never less than 30. Its top maps
        /// the offset range 0..EnFazla onto the free travel. Taking Dpi values as their arguments,
        /// with Height 400 and a total of 1000: yuk = 160, yol = 240, EnFazla = 600. An offset of
        /// 300 then places the thumb at 300/600 × 240 = 120.
        /// </summary>
        Rectangle Tutamak()
        {
            if (!CubukVar) return Rectangle.Empty;
            Rectangle cg = CubukAlani();
            int yuk = Math.Max(Dpi.P(30), (int)((double)Height / _toplam * cg.Height));
            int yol = cg.Height - yuk;
            int konum = EnFazla == 0 ? 0 : (int)((double)_kaydir / EnFazla * yol);
            return new Rectangle(cg.X + Dpi.P(2), konum, Math.Max(Dpi.P(4), cg.Width - Dpi.P(4)), yuk);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focus is taken so the keyboard scrolling works after a click.
            Focus();
            // A drag starts only on the thumb itself; clicking elsewhere on the track does not
            // move the view.
            if (CubukVar && Tutamak().Contains(e.Location)) { _surukle = e.Y; _surukleBas = _kaydir; }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Maps mouse travel along the track onto the offset range. Example: with yol 240 and
            // EnFazla 600, moving down 40 adds 40/240 × 600 = 100 to the starting offset. The
            // Max(1, …) guard avoids dividing by zero when the thumb fills the whole track.
            if (_surukle >= 0)
            {
                Rectangle cg = CubukAlani(), t = Tutamak();
                int yol = Math.Max(1, cg.Height - t.Height);
                _kaydir = _surukleBas + (int)Math.Round(((double)(e.Y - _surukle) / yol) * EnFazla);
                Kirp(); Invalidate(); base.OnMouseMove(e); return;
            }
            // Repaints only when the hover state flips, not on every move.
            bool ustunde = CubukVar && CubukAlani().Contains(e.Location);
            if (ustunde != _cubukUstunde) { _cubukUstunde = ustunde; Invalidate(); }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) { _surukle = -1; base.OnMouseUp(e); }

        protected override void OnMouseLeave(EventArgs e)
        {
            _cubukUstunde = false; Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Everything is drawn here, including the background, because OnPaintBackground does
        /// nothing. All blocks are measured and drawn on every paint, including those scrolled out
        /// of view.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush b = new SolidBrush(Tema.Zemin)) g.FillRectangle(b, ClientRectangle);

            int yanp = Dpi.P(28);
            int cubukG = CubukVar ? CG : 0;
            int cizgi = Width - yanp - Dpi.P(28) - cubukG;   // her zaman sağ kenara bitir
            // The column never gets narrower than 120 units, even when the control is.
            if (cizgi < Dpi.P(120)) cizgi = Dpi.P(120);

            // Content starts 20 below the top and is shifted up by the scroll offset.
            int y = Dpi.P(20) - _kaydir;
            int baslangicY = y;
            foreach (Blok blok in _bloklar)
            {
                switch (blok.Tip)
                {
                    // A section heading adds a 14 gap and spaced accent text, then draws a rule 8
                    // above the next y across the column width.
                    case BlokTipi.Bolum:
                        y += Dpi.P(14);
                        Ciz.YaziAralikli(g, Tema.Buyut(blok.Metin), Tema.KartBaslik, Tema.Vurgu, new Point(yanp, y), Dpi.K(2));
                        y += Dpi.P(26);
                        using (Pen p = new Pen(Tema.Cizgi, Dpi.K(1)))
                            g.DrawLine(p, yanp, y - Dpi.P(8), yanp + cizgi, y - Dpi.P(8));
                        break;
                    // A heading is one unwrapped line in a fixed box 24 high; y then advances by
                    // 28.
                    case BlokTipi.Baslik:
                        y += Dpi.P(8);
                        Ciz.YaziSol(g, blok.Metin, Tema.AltBaslik, Tema.Metin,
                            new Rectangle(yanp, y, cizgi, Dpi.P(24)));
                        y += Dpi.P(28);
                        break;
                    // The paragraph height is measured at the column width before drawing, so y
                    // advances by exactly the wrapped height plus 10. Its color is Tema.Soluk when
                    // Renk is Color.Empty.
                    case BlokTipi.Paragraf:
                        int ph = Ciz.SarYukseklik(g, blok.Metin, Tema.Govde, cizgi);
                        Ciz.YaziSar(g, blok.Metin, Tema.Govde, blok.Renk == Color.Empty ? Tema.Soluk : blok.Renk,
                            new Rectangle(yanp, y, cizgi, ph));
                        y += ph + Dpi.P(10);
                        break;
                    // A bullet item draws a dot and wraps its text 20 further right. Its height is
                    // measured at the correspondingly narrower width.
                    case BlokTipi.Madde:
                        int girinti = Dpi.P(20);
                        int mh = Ciz.SarYukseklik(g, blok.Metin, Tema.Govde, cizgi - girinti);
                        using (SolidBrush b = new SolidBrush(Tema.Vurgu))
                            g.FillEllipse(b, yanp + Dpi.P(4), y + Dpi.P(7), Dpi.P(5), Dpi.P(5));
                        Ciz.YaziSar(g, blok.Metin, Tema.Govde, Tema.Soluk,
                            new Rectangle(yanp + girinti, y, cizgi - girinti, mh));
                        y += mh + Dpi.P(8);
                        break;
                    // A code block is a single line in a rounded box fixed at 30 high; its text is
                    // never wrapped.
                    case BlokTipi.Kod:
                        int kh = Dpi.P(30);
                        Rectangle krk = new Rectangle(yanp, y, cizgi, kh);
                        Ciz.YuvarlakKutu(g, krk, Dpi.P(3), Tema.PanelKoyu, Tema.Cizgi);
                        Ciz.YaziSol(g, blok.Metin, Tema.Mono, Tema.Metin,
                            new Rectangle(krk.X + Dpi.P(12), krk.Y, krk.Width - Dpi.P(24), krk.Height));
                        y += kh + Dpi.P(12);
                        break;
                    case BlokTipi.Bilgi:
                        {
                            // Vurgulu blok: bölüm çubuğu yerine renkli sol şerit
                            Color rt = blok.Renk == Color.Empty ? Tema.Uyari : blok.Renk;
                            // Both texts are measured 36 narrower than the column, which leaves 18
                            // padding on each side. The padding is 26 when a second text exists
                            // (10 above, 4 between) and 20 otherwise. Example: i1 = 20 and i2 = 40
                            // gives ih = 86; with no second text, ih = 40.
                            int i1 = Ciz.SarYukseklik(g, blok.Metin, Tema.GovdeKalin, cizgi - Dpi.P(36));
                            int i2 = string.IsNullOrEmpty(blok.Ikinci) ? 0
                                : Ciz.SarYukseklik(g, blok.Ikinci, Tema.Govde, cizgi - Dpi.P(36));
                            int ih = i1 + i2 + Dpi.P(i2 > 0 ? 26 : 20);
                            Rectangle ik = new Rectangle(yanp, y, cizgi, ih);
                            Ciz.YuvarlakKutu(g, ik, Dpi.P(4),
                                Tema.Karis(Tema.Panel, rt, 0.10), Tema.Karis(Tema.Cizgi, rt, 0.35));
                            // The strip is clipped to the rounded box outline so it follows the
                            // corners. The saved clip is restored afterwards, so later blocks are
                            // not clipped.
                            using (GraphicsPath yol = Ciz.Yol(ik, Dpi.P(4)))
                            {
                                Region eski = g.Clip;
                                g.SetClip(yol, CombineMode.Intersect);
                                using (SolidBrush b = new SolidBrush(rt))
                                    g.FillRectangle(b, new Rectangle(ik.X, ik.Y, Dpi.P(3), ik.Height));
                                g.Clip = eski; eski.Dispose();
                            }
                            Ciz.YaziSar(g, blok.Metin, Tema.GovdeKalin, rt,
                                new Rectangle(ik.X + Dpi.P(18), ik.Y + Dpi.P(10), cizgi - Dpi.P(36), i1));
                            if (i2 > 0)
                                Ciz.YaziSar(g, blok.Ikinci, Tema.Govde, Tema.Soluk,
                                    new Rectangle(ik.X + Dpi.P(18), ik.Y + Dpi.P(14) + i1, cizgi - Dpi.P(36), i2));
                            y += ih + Dpi.P(12);
                        }
                        break;
                    // A separator draws a rule 8 below y and moves down 20; unknown types only add
                    // a 10 gap.
                    case BlokTipi.Ayrac:
                        using (Pen p = new Pen(Tema.Cizgi, Dpi.K(1)))
                            g.DrawLine(p, yanp, y + Dpi.P(8), yanp + cizgi, y + Dpi.P(8));
                        y += Dpi.P(20);
                        break;
                    default:
                        y += Dpi.P(10);
                        break;
                }
            }
            // _toplam is measured only while painting. It does not depend on the scroll offset,
            // because both y and baslangicY include it. CubukVar, EnFazla and the thumb use the
            // height from the last paint, so before the first paint the total is zero and no bar
            // shows.
            _toplam = y - baslangicY + Dpi.P(24);

            // Çubuğun görünürlüğü değiştiyse metin genişliği değişir; yeniden çizilir
            if (CubukVar != _cizilenCubuk)
            {
                // The flag is updated before the queued repaint, so the next paint with the same
                // bar state does not queue another. BeginInvoke runs the repaint after this paint
                // finishes, and its exceptions are ignored.
                _cizilenCubuk = CubukVar;
                try { BeginInvoke((MethodInvoker)(() => Invalidate())); }
                catch { }
            }

            // The bar is drawn last so it covers any text beneath it. The thumb is accent-colored
            // while dragging, blended while hovered, and plain otherwise.
            if (CubukVar)
            {
                Rectangle ca = CubukAlani();
                using (SolidBrush b = new SolidBrush(Tema.PanelKoyu)) g.FillRectangle(b, ca);
                Rectangle tt = Tutamak();
                Ciz.YuvarlakKutu(g, tt, tt.Width / 2,
                    _surukle >= 0 ? Tema.Vurgu : _cubukUstunde ? Tema.Karis(Tema.Cizgi, Tema.Vurgu, 0.6) : Tema.Cizgi,
                    Color.Empty);
            }
        }

        /// <summary>
        /// Empty, because OnPaint already fills the whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }
    }
}
