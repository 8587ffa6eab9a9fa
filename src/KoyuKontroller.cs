/*
 * Two owner-drawn controls that share one painting pattern. Each skips the default background
 * erase and, in OnPaint, first fills its whole bounds with the parent's BackColor (Tema.Zemin when
 * there is no parent), so the pixels outside the rounded corners match whatever lies behind. It
 * then draws its rounded body through Ciz, with the radius scaled by Dpi.P. KoyuPanel is a
 * non-focusable surface whose subclasses draw content by overriding IcCiz. KoyuDugme is a
 * focusable IButtonControl: its mouse and key handlers only set hover and pressed flags and
 * invalidate, and OnPaint picks its colours from those flags, Tur, Enabled and default-button
 * status.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ArayanNumara
{
    // ====================================================================== ANA PANEL =========

    /// <summary>
    /// Üst zeminin üzerinde yuvarlak köşeli, kenarlı koyu panel.
    /// </summary>
    public class KoyuPanel : Control
    {
        /// <summary>
        /// The setters below do not call Invalidate, so a change shows only at the next repaint.
        /// </summary>
        Color _zemin = Tema.Panel;
        Color _kenar = Tema.Cizgi;
        int _yaricap = 4;

        public KoyuPanel()
            : base()
        {
            // Double buffering with AllPaintingInWmPaint avoids flicker. ResizeRedraw repaints the
            // whole control on resize, because the rounded outline depends on its size.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            BackColor = Tema.Panel;
            ForeColor = Tema.Metin;
        }

        /// <summary>İç dolgu rengi.</summary>
        public Color Zemin { get => _zemin; set => _zemin = value; }

        /// <summary>Kenar çizgisinin rengi.</summary>
        public Color Kenar { get => _kenar; set => _kenar = value; }

        /// <summary>Köşe yarıçapı (96 dpi pikseli).</summary>
        public int Yaricap { get => _yaricap; set => _yaricap = value; }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Painting the parent's colour first makes the area outside the rounded corners blend
            // in.
            using (SolidBrush ustZemin = new SolidBrush(Parent != null ? Parent.BackColor : Tema.Zemin))
            {
                g.FillRectangle(ustZemin, ClientRectangle);
            }
            // The radius is kept in 96-dpi pixels and scaled at every paint.
            Ciz.YuvarlakKutu(g, new Rectangle(0, 0, Width, Height), Dpi.P(_yaricap), _zemin, _kenar);
            // IcCiz runs after the body is drawn, so subclass content lands on top of it.
            IcCiz(g);
        }

        /// <summary>Alt sınıfların panel içini çizmesi için.</summary>
        protected virtual void IcCiz(Graphics g)
        {
        }

        /// <summary>
        /// Left empty so there is no separate erase pass; OnPaint covers every pixel itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Zemini OnPaint boyar.
        }
    }

    // ====================================================================== BUTON =================

    /// <summary>
    /// Kendi çizilen koyu düğme; fare, klavye ve form varsayılan düğmesi desteğiyle.
    /// </summary>
    public class KoyuDugme : Control, IButtonControl
    {
        /// <summary>
        /// _ustunde tracks the pointer being over the button, _basili a held left mouse button, and
        /// _klavyeBasili a held Space or Enter key. The pressed look uses either of the last two.
        /// </summary>
        bool _ustunde;
        bool _basili;
        bool _klavyeBasili;
        bool _varsayilan;
        DialogResult _sonuc = DialogResult.None;

        public KoyuDugme()
            : base()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = true;
            Font = Tema.Govde;
            ForeColor = Tema.Metin;
            // The default size is 140×38 logical pixels, scaled for the current DPI.
            Size = Dpi.S(140, 38);
            Cursor = Cursors.Hand;
        }

        /// <summary>Düğmenin görünüm türü.</summary>
        public DugmeTuru Tur { get; set; }

        /// <summary>Köşe yarıçapı (96 dpi pikseli); 0 ise köşeler düz.</summary>
        public int Yaricap { get; set; } = 4;

        /// <summary>Düz türde metin rengi; boşsa vurgu rengi kullanılır.</summary>
        public Color DuzMetin { get; set; } = Color.Empty;

        public DialogResult DialogResult
        {
            get => _sonuc;
            set => _sonuc = value;
        }

        /// <summary>Formun varsayılan düğmesi olup olmadığını bildirir.</summary>
        public void NotifyDefault(bool v)
        {
            // The form calls this when the button becomes or stops being its default button.
            // Non-primary buttons then get an accent border in OnPaint.
            _varsayilan = v;
            Invalidate();
        }

        public void PerformClick()
        {
            // A disabled button ignores the call. Otherwise the call goes through OnClick, so the
            // DialogResult handling runs for keyboard activation too.
            if (Enabled)
            {
                OnClick(EventArgs.Empty);
            }
        }

        /// <summary>Metin genişliği artı iç boşluk.</summary>
        public int TercihEdilenGenislik(int icBosluk)
        {
            // The text is measured with default flags, not the NoPadding used for drawing.
            // icBosluk is in logical pixels and is scaled.
            return TextRenderer.MeasureText(Text, Font).Width + Dpi.P(icBosluk);
        }
        
        /// <summary>Genişliği metne göre ayarlar.</summary>
        public void Sigdir(int icBosluk)
        {
            Width = TercihEdilenGenislik(icBosluk);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Form f = FindForm();
            // DialogResult.None leaves the form alone. Any other value is copied to the owning
            // form, which closes it when it is shown as a modal dialog.
            if (f != null && _sonuc != DialogResult.None)
            {
                f.DialogResult = _sonuc;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _ustunde = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _ustunde = false;
            // Leaving also clears the pressed flag, so dragging off the button does not keep the
            // pressed look.
            _basili = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _basili = true;
                // Taking focus on mouse down makes the focus frame and later key presses follow
                // the click.
                Focus();
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _basili = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>Enter ve Boşluk tuşlarını düğmenin kendisi işler.</summary>
        protected override bool IsInputKey(Keys k)
        {
            // Reporting Return and Space as input keys makes them reach OnKeyDown instead of being
            // handled as dialog keys by the form.
            if (k == Keys.Return || k == Keys.Space)
            {
                return true;
            }
            return base.IsInputKey(k);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return)
            {
                // A key press only shows the pressed look; the click fires on key up.
                _klavyeBasili = true;
                Invalidate();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // A click needs a press that began while this button had focus, so a key already held
            // when focus arrives does not click.
            if (_klavyeBasili && (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return))
            {
                _klavyeBasili = false;
                Invalidate();
                PerformClick();
                e.Handled = true;
            }
            base.OnKeyUp(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus cancels a keyboard press, so a later key up does not click.
            _klavyeBasili = false;
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r = new Rectangle(0, 0, Width, Height);

            using (SolidBrush ustZemin = new SolidBrush(Parent != null ? Parent.BackColor : Tema.Zemin))
            {
                g.FillRectangle(ustZemin, r);
            }

            bool basili = _basili || _klavyeBasili;
            Color dolgu, kenar, metin;
            // Birincil is a solid fill whose border matches the fill. Duz is transparent with no
            // border, gets a fill only on hover, and uses Vurgu for its text when DuzMetin has
            // zero alpha. Every other value gets the secondary look.
            switch (Tur)
            {
                case DugmeTuru.Birincil:
                    dolgu = basili ? Tema.DugmeBas : (_ustunde ? Tema.DugmeUst : Tema.Dugme);
                    kenar = dolgu;
                    metin = Color.White;
                    break;
                case DugmeTuru.Duz:
                    dolgu = _ustunde ? Tema.IkincilUst : Color.Transparent;
                    kenar = Color.Transparent;
                    metin = DuzMetin.A == 0 ? Tema.Vurgu : DuzMetin;
                    break;
                default:
                    dolgu = basili ? Tema.IkincilBas : (_ustunde ? Tema.IkincilUst : Tema.Panel);
                    kenar = _ustunde ? Tema.Vurgu : Tema.Cizgi;
                    metin = Tema.Metin;
                    break;
            }

            // The disabled colours override whatever the type and state chose.
            if (!Enabled)
            {
                dolgu = Tema.Panel;
                kenar = Tema.Cizgi;
                metin = Tema.Pasif;
            }
            // The default-button accent border applies only to non-primary buttons that are
            // enabled.
            if (_varsayilan && Tur != DugmeTuru.Birincil && Enabled)
            {
                kenar = Tema.Vurgu;
            }

            // When both the fill and the border are transparent, as with an unhovered Duz button,
            // no box is drawn.
            if (dolgu.A > 0 || kenar.A > 0)
            {
                if (Yaricap > 0)
                {
                    Ciz.YuvarlakKutu(g, r, Dpi.P(Yaricap), dolgu, kenar);
                }
                else
                {
                    Ciz.Kutu(g, r, dolgu, kenar);
                }
            }

            Rectangle yr = r;
            if (basili)
            {
                // While pressed, the text moves down one scaled pixel.
                yr.Offset(0, Dpi.K(1));
            }
            Ciz.YaziOrta(g, Text, Font, metin, yr);

            // ShowFocusCues limits the dotted frame to when the system wants keyboard cues shown.
            // The frame is inset 3 logical pixels and drawn semi-transparent white on the primary
            // fill.
            if (Focused && ShowFocusCues)
            {
                int inset = Dpi.P(3);
                Ciz.OdakCercevesi(g, Rectangle.Inflate(r, -inset, -inset),
                    Tur == DugmeTuru.Birincil ? Color.FromArgb(150, Color.White) : Tema.Vurgu);
            }
        }

        // Zemini OnPaint boyar.
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
