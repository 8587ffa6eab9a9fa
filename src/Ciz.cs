/*
 * Static drawing helpers for plain and rounded boxes, gradient fills, dotted focus frames, text
 * aligned in a rectangle, and letter-spaced text drawn one character at a time. Rounded shapes are
 * built as a closed path by Yol. YuvarlakKutu and YuvarlakGradyan switch the Graphics to
 * anti-aliasing and restore the caller's mode afterwards. Pen widths and badge padding are scaled
 * through Dpi, so Dpi should be set up before drawing. Rozet chains AralikliGenislik, YuvarlakKutu
 * and YaziAralikli to measure, fill and letter a pill badge.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>
    /// Kutu, yuvarlak köşe, rozet ve metin çizim yardımcıları.
    /// </summary>
    public static class Ciz
    {
        /// <summary>
        /// Single-line, left-aligned, vertically centred text that ends with an ellipsis when it is
        /// cut off. NoPrefix keeps '&amp;' as a literal character instead of an underline marker,
        /// and NoPadding drops TextRenderer's side margin so the text starts at the rectangle edge.
        /// </summary>
        public const TextFormatFlags SolOrta = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;

        /// <summary>
        /// Fills, then outlines, a square-cornered box. A colour with zero alpha, such as
        /// Color.Empty or Transparent, skips that step.
        /// </summary>
        public static void Kutu(Graphics g, Rectangle r, Color dolgu, Color kenar)
        {
            if (r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            if (dolgu.A > 0)
            {
                using (SolidBrush fill = new SolidBrush(dolgu))
                {
                    g.FillRectangle(fill, r);
                }
            }
            if (kenar.A > 0)
            {
                using (Pen p = new Pen(kenar, Dpi.K(1)))
                {
                    // The outline is shrunk by one scaled pixel so its right and bottom edges stay
                    // inside r. At 150% scale K(1) is 2, so both the pen width and the shrink are
                    // 2 pixels.
                    g.DrawRectangle(p, r.X, r.Y, r.Width - Dpi.K(1), r.Height - Dpi.K(1));
                }
            }
        }

        /// <summary>Yuvarlak köşeli kutu. <paramref name="yaricap"/> kutunun yarısıyla sınırlanır.</summary>
        public static void YuvarlakKutu(Graphics g, Rectangle r, int yaricap, Color dolgu, Color kenar)
        {
            if (r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            if (yaricap <= 0)
            {
                Kutu(g, r, dolgu, kenar);
                return;
            }
            // The radius is clamped so the corner arcs cannot overlap. For example, a 30×20 box
            // with radius 15 gets 10 from the height check, and since 10×2 ≤ 30 the width check
            // keeps it.
            if (yaricap * 2 > r.Height)
            {
                yaricap = r.Height / 2;
            }
            if (yaricap * 2 > r.Width)
            {
                yaricap = r.Width / 2;
            }
            // Clamping can reach zero, for example when the height is 1, and then the
            // square-cornered box is drawn instead.
            if (yaricap <= 0)
            {
                Kutu(g, r, dolgu, kenar);
                return;
            }
            // Anti-aliasing is turned on only for the curved path, and the caller's mode is put
            // back at the end.
            SmoothingMode onceki = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath gp = Yol(r, yaricap))
            {
                if (dolgu.A > 0)
                {
                    using (SolidBrush f = new SolidBrush(dolgu))
                    {
                        g.FillPath(f, gp);
                    }
                }
                if (kenar.A > 0)
                {
                    using (Pen p = new Pen(kenar, Dpi.K(1)))
                    {
                        g.DrawPath(p, gp);
                    }
                }
            }
            g.SmoothingMode = onceki;
        }

        /// <summary>Yuvarlak köşeli dikdörtgen yolu.</summary>
        public static GraphicsPath Yol(Rectangle r, int yaricap)
        {
            // Adds four quarter-circle arcs clockwise from the top-left corner, and CloseFigure
            // supplies the straight edges between them. The caller owns the returned path and must
            // dispose it.
            GraphicsPath gp = new GraphicsPath();
            // cap is the corner diameter, kept at least 1 so AddArc always gets a non-zero size.
            int cap = Math.Max(1, yaricap * 2);
            // The rectangle is reduced by one pixel so the path's right and bottom edges fall on
            // the last pixel inside r.
            Rectangle rr = new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1);
            gp.AddArc(rr.X, rr.Y, cap, cap, 180f, 90f);
            gp.AddArc(rr.Right - cap, rr.Y, cap, cap, 270f, 90f);
            gp.AddArc(rr.Right - cap, rr.Bottom - cap, cap, cap, 0f, 90f);
            gp.AddArc(rr.X, rr.Bottom - cap, cap, cap, 90f, 90f);
            gp.CloseFigure();
            return gp;
        }

        /// <summary>Noktalı odak çerçevesi çizer.</summary>
        public static void OdakCercevesi(Graphics g, Rectangle r, Color renk)
        {
            // The pen is one unscaled pixel wide and dotted, and the frame is drawn inside r.
            using (Pen p = new Pen(renk, 1f))
            {
                p.DashStyle = DashStyle.Dot;
                g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }

        // ---- Metin ---------------------------------------------------------

        public static void Yazi(Graphics g, string s, Font f, Color c, Rectangle r, TextFormatFlags bayrak)
        {
            // Null or empty text, or a rectangle with no width, draws nothing; the height is not
            // checked.
            if (string.IsNullOrEmpty(s) || r.Width <= 0)
            {
                return;
            }
            TextRenderer.DrawText(g, s, f, r, c, bayrak);
        }

        public static void YaziSol(Graphics g, string s, Font f, Color c, Rectangle r) => Yazi(g, s, f, c, r, SolOrta);

        /// <summary>
        /// Centres the text both ways. Because SingleLine is absent, embedded line breaks still
        /// start new lines.
        /// </summary>
        public static void YaziOrta(Graphics g, string s, Font f, Color c, Rectangle r) =>
            Yazi(g, s, f, c, r, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

        /// <summary>
        /// Right-aligned, single line, vertically centred, with an ellipsis when cut off.
        /// </summary>
        public static void YaziSag(Graphics g, string s, Font f, Color c, Rectangle r) =>
            Yazi(g, s, f, c, r, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

        /// <summary>
        /// Wraps at word boundaries from the top-left corner with no vertical centring; pair it
        /// with SarYukseklik to size the area.
        /// </summary>
        public static void YaziSar(Graphics g, string s, Font f, Color c, Rectangle r) =>
            Yazi(g, s, f, c, r, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);

        /// <summary>
        /// Measures how tall YaziSar's output will be at the given width. It uses the same flags so
        /// the two agree, and leaves the height unbounded. Empty text returns 0.
        /// </summary>
        public static int SarYukseklik(Graphics g, string s, Font f, int genislik)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            return TextRenderer.MeasureText(g, s, f, new Size(genislik, int.MaxValue),
                TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding).Height;
        }

        /// <summary>
        /// Harfleri tek tek, aralarına <paramref name="aralik"/> piksel koyarak çizer.
        /// <paramref name="p"/> başlangıç noktasıdır.
        /// </summary>
        public static void YaziAralikli(Graphics g, string s, Font f, Color c, Point p, float aralik)
        {
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            // x stays a float so a fractional spacing accumulates and is only rounded when
            // drawing. With 7-pixel glyphs and aralik 1.2, x runs 0, 8.2, 16.4, 24.6, and the
            // glyphs are drawn at 0, 8, 16 and 25.
            float x = p.X;
            for (int i = 0; i < s.Length; i++)
            {
                string h = s.Substring(i, 1);
                TextRenderer.DrawText(g, h, f, new Point((int)Math.Round(x), p.Y), c,
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
                // The advance is the measured width of this one character plus the spacing.
                x += TextRenderer.MeasureText(g, h, f, new Size(int.MaxValue, int.MaxValue),
                    TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width + aralik;
            }
        }

        /// <summary>Aralıklı çizilen metnin genişliği; sondaki aralık sayılmaz.</summary>
        public static int AralikliGenislik(Graphics g, string s, Font f, float aralik)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            float x = 0f;
            for (int i = 0; i < s.Length; i++)
            {
                x += TextRenderer.MeasureText(g, s.Substring(i, 1), f,
                    new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Width + aralik;
            }
            // The loop adds the spacing after every character, the last one included, so it is
            // taken off once here. Three 7-pixel glyphs with aralik 2 give 27 − 2 = 25.
            return (int)Math.Round(x - aralik);
        }

        /// <summary>Aralıklı metni sola yaslı, dikeyde ortalı çizer.</summary>
        public static void AralikliOrtaSol(Graphics g, string s, Font f, Color c, Rectangle r, float aralik)
        {
            // The height of "X" in this font serves as the line height. If it exceeds r.Height,
            // the offset goes negative and the text starts above r.Y.
            int yks = TextRenderer.MeasureText(g, "X", f, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Height;
            YaziAralikli(g, s, f, c, new Point(r.X, r.Y + (r.Height - yks) / 2), aralik);
        }

        /// <summary>Em → piksel (font.SizeInPoints × DPI / 72).</summary>
        public static float Em(Font f, double em)
        {
            // Converts points to pixels at Dpi.Sayi. For example, 9 pt at 144 dpi is 9×144/72 = 18
            // px, and em 0.5 then gives 9.
            float piksel = f.GetHeight() > 0 ? f.SizeInPoints * Dpi.Sayi / 72f : f.Size;
            return (float)(piksel * em);
        }

        /// <summary>Soldan sağa renk geçişli, yuvarlak köşeli dolgu.</summary>
        public static void YuvarlakGradyan(Graphics g, Rectangle r, int yaricap, Color sol, Color sag)
        {
            if (r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            SmoothingMode onceki = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The radius is clamped inline to half the smaller side, as YuvarlakKutu does.
            using (GraphicsPath gp = Yol(r, Math.Min(yaricap, Math.Min(r.Width, r.Height) / 2)))
            using (LinearGradientBrush fb = new LinearGradientBrush(new Rectangle(r.X - 1, r.Y, r.Width + 2, r.Height), sol, sag, 0f))
            {
                g.FillPath(fb, gp);
            }
            g.SmoothingMode = onceki;
        }

        /// <summary>Hap biçimli rozet çizer; dönüş değeri rozetin genişliğidir.</summary>
        public static int Rozet(Graphics g, string s, Font f, Color metin, Color zemin, int sagKenar, int ust, int yukseklik, float aralik, bool sagaYasla)
        {
            // The badge width is the spaced text width plus 24 logical pixels, which at scale 1 is
            // 12 on each side.
            int m = AralikliGenislik(g, s, f, aralik);
            int genislik = m + Dpi.P(24);
            // When sagaYasla is true, sagKenar is the badge's right edge and the badge grows
            // leftward; otherwise sagKenar is its left edge. Text 40 px wide with sagKenar 200
            // gives width 64, x 136, and text starting at 148.
            int x = sagaYasla ? sagKenar - genislik : sagKenar;
            Rectangle r = new Rectangle(x, ust, genislik, yukseklik);
            // A radius of half the height makes the ends fully round, and Color.Empty skips the
            // border.
            YuvarlakKutu(g, r, yukseklik / 2, zemin, Color.Empty);
            int yks = TextRenderer.MeasureText(g, "X", f, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Height;
            YaziAralikli(g, s, f, metin, new Point(x + (genislik - m) / 2, ust + (yukseklik - yks) / 2), aralik);
            // The width is returned so the caller can place the next element beside the badge.
            return genislik;
        }
    }
}
