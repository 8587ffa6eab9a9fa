using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ArayanNumara.Tests
{
    /// <summary>Test ortamı: ayar klasörü geçici bir klasöre yönlenir; program ayrı süreçte de başlatılabilir.</summary>
    static class Ortam
    {
        public static readonly string Kok = Path.Combine(Path.GetTempPath(), "arayan-test-" + Guid.NewGuid().ToString("N"));

        static Ortam()
        {
            Directory.CreateDirectory(Kok);
            // Mono'da ApplicationData $XDG_CONFIG_HOME'dur; Ayar.Klasor bunun altındaki TelraTro olur.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Kok, "config"));
            Ayar.Yukle();
        }

        public static void Hazirla() { Directory.CreateDirectory(Ayar.Klasor); }

        public static string Dosya(string ad, string icerik)
        {
            string yol = Path.Combine(Kok, ad);
            File.WriteAllText(yol, icerik);
            return yol;
        }

        /// <summary>Programı (ArayanNumara.exe) Mono ile ayrı bir süreçte başlatır.</summary>
        public static Process Baslat(string ayarKlasoru, string cihazlar, params string[] argumanlar)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(Ayar).Assembly.Location), "ArayanNumara.exe");
            var p = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", argumanlar)) { UseShellExecute = false };
            p.EnvironmentVariables["XDG_CONFIG_HOME"] = ayarKlasoru;
            p.EnvironmentVariables["ARAYAN_CIHAZLAR"] = cihazlar;
            return Process.Start(p);
        }

        /// <summary>Koşul sağlanana ya da süre dolana dek bekler (bu iş parçacığının iletilerini işleyerek).</summary>
        public static bool Bekle(Func<bool> kosul, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!kosul())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
