/*
 * Entry point of a Windows Forms program. It reads command-line flags, sets up DPI, installs
 * exception logging and loads settings. A forced window named by --pencere or --uyari opens on its
 * own, and the program then exits. Otherwise it takes a single-instance lock unless in demo or
 * forced-state mode, may show the line warning, and runs AnaPencere. The lock is released in a
 * finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ArayanNumara
{
    internal static class Program
    {
        /// <summary>
        /// Used as the key for the single-instance lock.
        /// </summary>
        public const string UygulamaAdi = "TELRATRO_ARAYANNUMARA";

        [STAThread]
        private static void Main(string[] argv)
        {
            // Runs before any window exists. Dpi.Baslat comes only after the arguments are read,
            // because it takes the --dpi value, which is 0 when absent or unparseable.
            Dpi.Farkindalik();
            int dpi = 0, gen = 0, yuk = 0;
            bool demo = false, uyariGereksiz = false, sahteArama = false;
            bool uyariZorla = false;
            string clsid = null, zorlaDurum = null, zorlaPencere = null, kareKlasor = null, kablo = null;

            // Flags match case-insensitively and unknown ones are ignored. A flag that needs a
            // value takes the next argument only if one exists, and a repeated flag overwrites the
            // earlier value.
            for (int i = 0; i < argv.Length; i++)
            {
                string a = (argv[i] ?? "").ToLowerInvariant();
                if (a == "/demo" || a == "--demo") { demo = true; }
                else if (a == "--kareler" && i + 1 < argv.Length) { kareKlasor = argv[++i]; }
                else if (a == "--kablo-oynat" && i + 1 < argv.Length) { kablo = argv[++i]; }
                else if (a == "--dpi" && i + 1 < argv.Length) { int.TryParse(argv[++i], out dpi); }
                else if (a == "--durum" && i + 1 < argv.Length) { zorlaDurum = argv[++i].ToLowerInvariant(); }
                else if (a == "--uyari") { uyariZorla = true; }
                else if (a == "--pencere" && i + 1 < argv.Length) { zorlaPencere = argv[++i].ToLowerInvariant(); }
                else if (a == "--uyari-yok") { uyariGereksiz = true; }
                else if (a == "--sahte-arama") { sahteArama = true; }
                else if (a == "--clsid" && i + 1 < argv.Length) { clsid = argv[++i]; }
                else if (a == "--birlesik-yok") { KoyuForm.BirlesikKapali = true; }
                else if (a == "--boyut" && i + 1 < argv.Length)
                {
                    // "--boyut 800X600" is lowered to "800x600" and gives gen 800 and yuk 600. A
                    // single number such as "800" leaves both at 0, and a part that fails to parse
                    // becomes 0.
                    string[] b = argv[++i].ToLowerInvariant().Split('x');
                    if (b.Length == 2) { int.TryParse(b[0], out gen); int.TryParse(b[1], out yuk); }
                }
            }

            Dpi.Baslat(dpi);

            Application.EnableVisualStyles();
            // Must run before the first window is created, or Windows Forms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            // Both handlers only log through HataYaz: one covers UI-thread exceptions and the
            // other unhandled exceptions on any thread.
            Application.ThreadException += delegate(object s, ThreadExceptionEventArgs e) { HataYaz(e.Exception); };
            AppDomain.CurrentDomain.UnhandledException += delegate(object s, UnhandledExceptionEventArgs e)
                { HataYaz(e.ExceptionObject as Exception); };

            // Loaded before the forced-window branch because the warning window reads
            // Ayar.UyariGosterme.
            Ayar.Yukle();

            // --uyari overrides any --pencere value.
            if (uyariZorla) { zorlaPencere = "uyari"; }
            // Every path in this branch returns without taking the single-instance lock, so these
            // windows can open beside a running copy. An unrecognised name simply exits.
            if (zorlaPencere != null)
            {
                if (zorlaPencere == "uyari") { UyariPenceresi.Goster(null, Ayar.UyariGosterme); return; }
                if (zorlaPencere == "ayarlar") { Application.Run(new AyarlarPenceresi()); return; }
                if (zorlaPencere == "kilavuz")
                {
                    MetinPenceresi k = new MetinPenceresi("Bağlantı kılavuzu", Belgeler.Kilavuz());
                    k.DugmeEkle("Kapat", DugmeTuru.Birincil, delegate(object s, EventArgs e) { k.Close(); });
                    Application.Run(k);
                    return;
                }
                if (zorlaPencere == "yardim")
                {
                    MetinPenceresi k = new MetinPenceresi("Yardım", Belgeler.Yardim());
                    // These two buttons get no click handler.
                    k.DugmeEkle("Bağlantı kılavuzunu göster", DugmeTuru.Ikincil, null);
                    k.DugmeEkle("Telefon hattı kontrolü", DugmeTuru.Ikincil, null);
                    k.DugmeEkle("Kapat", DugmeTuru.Birincil, delegate(object s, EventArgs e) { k.Close(); });
                    Application.Run(k);
                    return;
                }
                if (zorlaPencere == "baskacihaz")
                {
                    MetinPenceresi bc = BaskaCihazPenceresi.Olustur();
                    bc.StartPosition = FormStartPosition.CenterScreen;
                    Application.Run(bc);
                    return;
                }
                KabloSahnesi kabloSec = KabloSahnesiAdi(zorlaPencere);
                if (kabloSec != null)
                {
                    // With --kareler, frames are written to the folder instead of showing a
                    // window. The name suffix joins the scene and DPI, for example kablo1_96dpi
                    // when Dpi.Sayi is 96.
                    if (kareKlasor != null)
                    {
                        KabloCizim.KareleriYaz(kareKlasor, kabloSec, Dpi.Olcek,
                            zorlaPencere + "_" + Dpi.Sayi + "dpi");
                        return;
                    }
                    Application.Run(new KabloPenceresi(kabloSec, Screen.PrimaryScreen.WorkingArea));
                    return;
                }
                return;
            }

            // Demo mode or a forced state skips both the lock and the warning.
            bool zorlu = demo || zorlaDurum != null;

            // Ayni anda tek ornek
            if (!zorlu && !TekOrnek.Kilitle(UygulamaAdi))
            {
                // Another copy holds the lock, so this one asks it to come forward and exits.
                TekOrnek.OneGetirIstegiYolla();
                return;
            }

            try
            {
                Baslangic ayarlar = new Baslangic();
                ayarlar.Demo = demo;
                ayarlar.ZorlaDurum = zorlaDurum;
                ayarlar.UyariYok = uyariGereksiz;
                ayarlar.SahteArama = sahteArama;
                ayarlar.SurucuClsid = clsid;
                // A cable recording is passed on only in demo mode and is dropped otherwise.
                ayarlar.KabloKayit = demo ? kablo : null;
                ayarlar.Genislik = gen;
                ayarlar.Yukseklik = yuk;

                AnaPencere ana = new AnaPencere(ayarlar);

                // Hat henuz dogrulanmadiysa uyari gosterilir.
                if (!uyariGereksiz && !zorlu && !Ayar.UyariGosterme && !Ayar.HatDogrulandi)
                {
                    bool uyariAcik = UyariPenceresi.Goster(null, false);
                    if (uyariAcik)
                    {
                        Ayar.UyariGosterme = true;
                        Ayar.Kaydet();
                    }
                }

                Application.Run(ana);
            }
            finally
            {
                // Runs even if building or running the main window throws.
                TekOrnek.Birak();
            }
        }

        /// <summary>
        /// Maps a window name to a cable scene and returns null for any other name, which makes
        /// Main exit without opening anything.
        /// </summary>
        private static KabloSahnesi KabloSahnesiAdi(string ad)
        {
            switch (ad)
            {
                case "kablo1": return new KabloSahnesi(1, 0);
                case "kablo2": return new KabloSahnesi(2, 0);
                case "kablotasi": return new KabloSahnesi(2, 1);
                case "kablotasi1": return new KabloSahnesi(1, 2);
                case "kablo1ikili": return new KabloSahnesi(1, 0, true, false);
                case "kablo2ikili": return new KabloSahnesi(2, 0, true, false);
                case "kabloikisi": return new KabloSahnesi(2, 0, false, true);
            }
            return null;
        }

        /// <summary>
        /// Appends a timestamp, the full exception text and a separator line to hata.log in
        /// Ayar.Klasor, creating the folder first. Every failure is swallowed, so logging from an
        /// exception handler cannot raise a second exception.
        /// </summary>
        private static void HataYaz(Exception ex)
        {
            try
            {
                // The unhandled-exception handler passes null when the thrown object is not an
                // Exception, and nothing is logged then.
                if (ex == null) return;
                System.IO.Directory.CreateDirectory(Ayar.Klasor);
                System.IO.File.AppendAllText(
                    System.IO.Path.Combine(Ayar.Klasor, "hata.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + ex + Environment.NewLine +
                    "----------------------------------------" + Environment.NewLine);
            }
            catch { }
        }
    }
}
