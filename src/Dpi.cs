using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>
    /// Yüksek çözünürlüklü ekranlar için mantıksal ölçek ve boyutlandırma yardımcıları.
    /// Ölçüler 96 dpi pikseli olarak yazılır ve <see cref="P(int)"/> ile geçerli ölçeğe çevrilir.
    /// </summary>
    public static class Dpi
    {
        /// <summary>Mantıksal ölçek (96 dpi = 1.0).</summary>
        public static float Olcek = 1f;

        /// <summary>Kullanılan DPI değeri; en az 96.</summary>
        public static int Sayi = 96;

        /// <summary>Ekranın okunan gerçek DPI değeri; en az 96.</summary>
        public static int GercekSayi = 96;
        /// <summary>
        /// True only when a forced value was given and it differs from the screen's real DPI.
        /// </summary>
        public static bool Zorlandi;

        [DllImport("user32.dll")]
        static extern bool SetProcessDPIAware();

        [DllImport("shcore.dll")]
        static extern int SetProcessDpiAwareness(int deger);

        /// <summary>
        /// İşlemi DPI farkındalığına alır; shcore.dll yoksa eski user32 çağrısına düşer.
        /// </summary>
        public static void Farkindalik()
        {
            // Argument 1 asks for system-wide DPI awareness. If shcore.dll or the entry point is
            // missing, the call throws and the older user32 call is used instead.
            try   { SetProcessDpiAwareness(1); }
            catch
            {
                try   { SetProcessDPIAware(); }   
                catch { }
            }
        }

        /// <summary>
        /// <paramref name="zorla"/> = 0 ise ekranın DPI değeri kullanılır.<br/>
        /// <paramref name="zorla"/> &gt; 0 ise bu değer kullanılır ve yazı tipleri gerçek DPI'ya oranla küçültülür ya da büyütülür.
        /// </summary>
        public static void Baslat(int zorla)
        {
            int gercek = 96;
            // A Graphics for the desktop (handle zero) reports the screen DPI. Any failure counts
            // as 96.
            try { using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) gercek = (int)Math.Round(g.DpiX); }
            catch { gercek = 96; }
            if (gercek < 96) gercek = 96;
            GercekSayi = gercek;

            int kul = zorla > 0 ? zorla : gercek;
            if (kul < 96) kul = 96;
            Sayi = kul;
            Olcek = kul / 96f;
            // Fonts are sized in points against the real DPI, so a forced value rescales them by
            // kul / gercek. For example, forcing 144 on a 96 dpi screen gives Olcek 1.5 and fonts
            // × 1.5.
            Zorlandi = zorla > 0 && zorla != gercek;
            Tema.FontlariKur(Zorlandi ? (float)kul / gercek : 1f);
        }

        /// <summary>96 dpi tabanlı ölçüyü geçerli ölçeğe çevirip yuvarlar.</summary>
        public static int P(int px) => (int)Math.Round(px * Olcek);

        /// <summary>
        /// Accepts fractional logical sizes. The rounding matches the int overload.
        /// </summary>
        public static int P(double px) => (int)Math.Round(px * Olcek);

        /// <summary>Ölçeklenmiş değeri en az 1 piksel tutar.</summary>
        public static int K(int px) => Math.Max(1, P(px));

        public static Size S(int g, int y) => new Size(P(g), P(y));

        public static Point N(int x, int y) => new Point(P(x), P(y));

        public static Rectangle D(int x, int y, int g, int h) => new Rectangle(P(x), P(y), P(g), P(h));
    }
}
