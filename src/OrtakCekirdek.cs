/*
 * Keeps the program to one running instance per session and lets a second launch bring the first
 * one's window forward. Kilitle must run first, because it registers the shared message id and
 * takes the named mutex. A later launch that fails to get the mutex calls OneGetirIstegiYolla,
 * which broadcasts that message. The running window recognises it with OneGetirMesajiMi and calls
 * OneGetir. TepsiYoneticisi keeps the app alive in the tray: it cancels user closes by hiding the
 * form, and lets the close through only after the Çıkış menu item or ZorlaCik sets its flag.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>
    /// Tek örnek denetimi: adlı Mutex ile ilk örnek belirlenir; sonraki örnek
    /// kayıtlı pencere iletisiyle çalışan örnekten öne gelmesini ister.
    /// </summary>
    public static class TekOrnek
    {
        /// <summary>
        /// Posting to HWND_BROADCAST reaches every top-level window, so only windows that test with
        /// OneGetirMesajiMi react.
        /// </summary>
        const int HWND_BROADCAST = 0xFFFF;
        const int SW_RESTORE = 9;
        const int ASFW_ANY = -1;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int RegisterWindowMessage(string ad);
        [DllImport("user32.dll")]
        static extern bool PostMessage(IntPtr h, int msg, IntPtr w, IntPtr l);
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr h);
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr h, int komut);
        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr h);
        [DllImport("user32.dll")]
        static extern bool AllowSetForegroundWindow(int islem);
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr h, IntPtr pid);
        [DllImport("user32.dll")]
        static extern bool AttachThreadInput(uint a, uint b, bool bagla);
        [DllImport("kernel32.dll")]
        static extern uint GetCurrentThreadId();
        [DllImport("user32.dll")]
        static extern bool BringWindowToTop(IntPtr h);

        [DllImport("user32.dll")]
        static extern bool FlashWindowEx(ref FLASHWINFO f);
        [StructLayout(LayoutKind.Sequential)]
        struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        /// <summary>
        /// Stays zero until Kilitle runs.
        /// </summary>
        public static int OneGetirMesaji { get; private set; }

        static Mutex _kilit;

        /// <summary>true: bu örnek ilk. false: başka örnek çalışıyor –çağıran
        /// çıksın.</summary>
        public static bool Kilitle(string ad)
        {
            // RegisterWindowMessage returns the same id for the same string in every process, so
            // both instances agree on the message.
            OneGetirMesaji = RegisterWindowMessage(ad + "_ONE_GETIR");
            bool onceki;
            // The Local\ prefix limits the mutex to the current session; the out value is true
            // only when this call created it, and the creator also owns it.
            _kilit = new Mutex(true, "Local\\" + ad + "_KILIT", out onceki);
            if (!onceki) { _kilit.Close(); _kilit = null; }
            return onceki;
        }

        public static void Birak()
        {
            if (_kilit != null)
            {
                // ReleaseMutex throws when the calling thread does not own the mutex; the
                // exception is swallowed so Close still runs.
                try { _kilit.ReleaseMutex(); } catch { }
                _kilit.Close();
                _kilit = null;
            }
       }

        /// <summary>çalışan örnekten "öne gel" ister.</summary>
        public static void OneGetirIstegiYolla()
        {
            // Diğer süreçlerin pencereyi öne alması için izin ver.
            AllowSetForegroundWindow(ASFW_ANY);
            try
            {
                var ben = Process.GetCurrentProcess();
                // Each other process with this process's name and a main window is allowed to take
                // the foreground; enumeration failures are ignored so the broadcast still goes
                // out.
                foreach (var d in Process.GetProcessesByName(ben.ProcessName))
                {
                    if (d.Id == ben.Id) continue;
                    if (d.MainWindowHandle != IntPtr.Zero) AllowSetForegroundWindow(d.Id);
                }
            }
            catch { }
            // PostMessage queues the message and returns without waiting for any window to handle
            // it.
            PostMessage((IntPtr)HWND_BROADCAST, OneGetirMesaji, IntPtr.Zero, IntPtr.Zero);
        }

        public static bool OneGetirMesajiMi(Message m)
        {
            // The zero check keeps WM_NULL, whose id is 0, from matching before Kilitle has
            // registered the message.
            return OneGetirMesaji != 0 && m.Msg == OneGetirMesaji;
        }

        /// <summary>Pencereyi gösterir, simge durumundaysa geri yükler ve ön plana
        /// getirir; gerekirse ön plandaki pencerenin iş parçacığının girdisine
        /// geçici olarak bağlanır.</summary>
        public static void OneGetir(Form f)
        {
            if (f == null || f.IsDisposed) return;
            if (!f.Visible) f.Show();
            // Either the form's own state or the native iconic flag is enough to trigger a
            // restore.
            if (f.WindowState == FormWindowState.Minimized || IsIconic(f.Handle))
            {
                ShowWindow(f.Handle, SW_RESTORE);
                f.WindowState = FormWindowState.Normal;
            }

            IntPtr o = GetForegroundWindow();
            uint buIs = GetCurrentThreadId();
            // With no foreground window the current thread id is used, so the check below skips
            // attaching.
            uint oIs = o != IntPtr.Zero ? GetWindowThreadProcessId(o, IntPtr.Zero) : buIs;
            bool baglandi = false;
            // Windows limits which threads may change the foreground window, so input is joined to
            // the foreground window's thread first to let SetForegroundWindow succeed.
            if (oIs != 0 && oIs != buIs) baglandi = AttachThreadInput(buIs, oIs, true);

            try
            {
                BringWindowToTop(f.Handle);
                SetForegroundWindow(f.Handle);
                f.Activate();
            }
            finally
            {
                // Detaching in finally makes sure the two threads' input is not left joined, even
                // when activation throws.
                if (baglandi) AttachThreadInput(buIs, oIs, false);
            }
        }

        /// <summary>Pencerenin başlığını ve görev çubuğu düğmesini yanıp
        /// söndürerek dikkat çeker.</summary>
        public static void Yanip(Form f)
        {
            try
            {
                // uCount 3 flashes three times, and a dwTimeout of 0 uses the default cursor blink
                // rate.
                var bi = new FLASHWINFO
                {
                    cbSize = (uint)Marshal.SizeOf(typeof(FLASHWINFO)),
                    hwnd = f.Handle,
                    dwFlags = 0x3,       // FLASHW_CAPTION | FLASHW_TRAY
                    uCount = 3,
                    dwTimeout = 0
                };
                FlashWindowEx(ref bi);
            }
            catch { }
        }
    }

    /// <summary>
    /// Pencereyi kapatmak çalışan uygulamayı sonlandırmaz; pencere tepsiye
    /// gizlenir. Gerçek çıkış tepsi menüsündeki Çıkış ile yapılır.
    /// </summary>
    public class TepsiYoneticisi : IDisposable
    {
        readonly Form _form;
        readonly NotifyIcon _simge;
        /// <summary>
        /// Set by the Çıkış item or ZorlaCik; while false, user closes are turned into hiding.
        /// </summary>
        bool _gercektenCik;
        /// <summary>
        /// Makes the tray balloon appear only on the first hide.
        /// </summary>
        bool _bilgiVerildi;

        public event EventHandler ListeyiSil;
        public event EventHandler CikisIstendi;

        /// <summary>
        /// When false, closing is not intercepted and the form closes normally.
        /// </summary>
        public bool KapatincaTepsiyeGit = true;

        public TepsiYoneticisi(Form form, string ipucu)
        {
            _form = form;
            _simge = new NotifyIcon();
            _simge.Text = ipucu;
            _simge.Icon = Simge.Kucuk;
            _simge.Visible = true;

            _simge.DoubleClick += delegate { TekOrnek.OneGetir(_form); };

            var m = KoyuMenu.Yeni();
            m.Items.Add(KoyuMenu.Oge("Pencereyi göster", delegate { TekOrnek.OneGetir(_form); }));
            m.Items.Add(new ToolStripSeparator());
            m.Items.Add(KoyuMenu.Oge("Listeyi sil", delegate
            {
                if (ListeyiSil != null) ListeyiSil(this, EventArgs.Empty);
            }));
            m.Items.Add(new ToolStripSeparator());
            m.Items.Add(KoyuMenu.Oge("Çıkış", delegate
            {
                // The flag is set before the event is raised, so a Close called by a handler is
                // not cancelled by the FormClosing handler below.
                _gercektenCik = true;
                if (CikisIstendi != null) CikisIstendi(this, EventArgs.Empty);
            }));
            _simge.ContextMenuStrip = m;

            _form.FormClosing += delegate(object s, FormClosingEventArgs e)
            {
                // CloseReason.None is treated as a user close; other reasons, such as a Windows
                // shutdown, pass through so they are never blocked.
                bool kullanici = e.CloseReason == CloseReason.UserClosing ||
                                 e.CloseReason == CloseReason.None;
                if (!_gercektenCik && kullanici && KapatincaTepsiyeGit)
                {
                    e.Cancel = true;
                    _form.Hide();
                    if (!_bilgiVerildi)
                    {
                        _bilgiVerildi = true;
                        Bildir("Arayan Numara",
                               "Arka planda çalışmaya devam ediyor. Çıkmak için tepsi simgesine sağ tıklayın.");
                    }
                }
            };
        }

        public void Bildir(string baslik, string metin)
        {
            try
            {
                _simge.BalloonTipTitle = baslik;
                _simge.BalloonTipText = metin;
                // The 4000 ms is the requested display time for the balloon.
                _simge.ShowBalloonTip(4000);
            }
            catch { }
        }

        /// <summary>
        /// Callers must call this before closing the form from code; otherwise a user-reason close
        /// is cancelled and the form is only hidden.
        /// </summary>
        public void ZorlaCik() { _gercektenCik = true; }

        public void Dispose()
        {
            if (_simge != null)
            {
                // Hiding the icon before disposing removes it from the tray.
                try { _simge.Visible = false; _simge.Dispose(); }
                catch { }
            }
        }
    }
}
