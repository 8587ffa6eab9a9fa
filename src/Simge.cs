/*
 * Provides the program's icons and caches each one, so a single Icon instance is shared. Uygulama
 * and Kucuk try the embedded .ico resource at the system's large or small size, and otherwise draw
 * a fallback with Uret. Boyda loads the resource at any square size but keeps only the last size
 * it loaded.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>
    /// Uygulamanın simgesi. Önce gömülü .ico kaynağından istenen boyda yüklenir;
    /// kaynak yoksa simge (yuvarlak köşeli zemin üzerinde "A") çizilerek üretilir.
    /// </summary>
    public static class Simge
    {
        const string KaynakAdi = "ArayanNumara.Simge.ico";
        static Icon _uyg;
        static Icon _kucuk;
        /// <summary>
        /// Holds only one size at a time, and _boydaBoy records which one.
        /// </summary>
        static Icon _boyda;
        static int _boydaBoy;

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr h);

        public static Icon Uygulama
        {
            get
            {
                // If loading gives null, Uret draws a 32 px icon instead; the result is cached and
                // never replaced.
                if (_uyg == null) _uyg = Yukle(SystemInformation.IconSize) ?? Uret(32);
                return _uyg;
            }
        }

        public static Icon Kucuk
        {
            get
            {
                if (_kucuk == null) _kucuk = Yukle(SystemInformation.SmallIconSize) ?? Uret(16);
                return _kucuk;
            }
        }

        static Icon Yukle(Size boy)
        {
            try
            {
                // The stream is null when no resource has this name; any exception also yields
                // null, so callers fall back.
                using (Stream s = typeof(Simge).Assembly.GetManifestResourceStream(KaynakAdi))
                {
                    return s == null ? null : new Icon(s, boy.Width, boy.Height);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Gömülü simgeyi istenen boyda yükler; son yüklenen boy saklanır.</summary>
        public static Icon Boyda(int boy)
        {
            // Changing size disposes the previous icon, so an icon returned earlier is valid only
            // until Boyda is called with another size.
            if (_boyda == null || _boydaBoy != boy)
            {
                var i = Yukle(new Size(boy, boy));
                // A failed load returns null and leaves the cached icon untouched.
                if (i == null) return null;
                if (_boyda != null) _boyda.Dispose();
                _boyda = i; _boydaBoy = boy;
            }
            return _boyda;
        }

        public static Icon Uret(int boy)
        {
            try
            {
                using (var bmp = new Bitmap(boy, boy))
                {
                    using (var g = Graphics.FromImage(bmp))
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.Clear(Color.Transparent);

                        // Width and height of boy - 1 keep the outline inside the bitmap; the
                        // corner value is boy / 5 with a floor of 2, giving 3 at 16 px and 6 at 32
                        // px.
                        var r = new Rectangle(0, 0, boy - 1, boy - 1);
                        using (var yol = Ciz.Yol(r, Math.Max(2, boy / 5)))
                        using (var firca = new SolidBrush(Tema.Vurgu))
                        {
                            g.FillPath(firca, yol);
                        }

                        // The letter is sized in pixels as 0.52 of the icon side, for example 8.32
                        // px at 16 px.
                        using (var yazi = new Font("Segoe UI", boy * 0.52f, FontStyle.Bold, GraphicsUnit.Pixel))
                        using (var harf = new SolidBrush(Tema.Zemin))
                        using (var sf = new StringFormat())
                        {
                            sf.Alignment = StringAlignment.Center;
                            sf.LineAlignment = StringAlignment.Center;
                            g.DrawString("A", yazi, harf, new RectangleF(0f, 0f, boy, boy), sf);
                        }
                    }

                    var h = bmp.GetHicon();
                    // FromHandle does not own the handle; Clone returns an Icon holding its own
                    // copy, so the handle from GetHicon is destroyed here.
                    var simge = (Icon)Icon.FromHandle(h).Clone();
                    DestroyIcon(h);
                    return simge;
                }
            }
            catch
            {
                // Any drawing failure falls back to the system's standard application icon.
                return SystemIcons.Application;
            }
        }
    }
}
