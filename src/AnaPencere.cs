/*
 * Runs the main window of a caller-ID monitor that shows incoming calls, line signal levels and
 * device status. The constructor lays the window out, and OnLoad then either fills it with demo
 * data or attaches to the Cidv5Surucu driver events and loads saved history. After that it starts
 * a background thread that polls for the device about once a second and hands each result to the
 * UI thread through BeginInvoke. Signal events open and extend a "ringing" window, call reports
 * turn into list rows, and a 250 ms timer closes stale rings and recomputes the displayed state.
 * Cik is the single shutdown path: it stops the thread and timers, saves window geometry and ends
 * the process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using TelraTro.CallerId;

namespace ArayanNumara
{
    /// <summary>
    /// A borderless form: the constructor removes the system frame, and OnPaint draws a one-pixel
    /// border itself while the window is in the normal state.
    /// </summary>
    public class AnaPencere : CerceveSizForm
    {
        // ---- pencere içeriği ----
        private readonly BaslikCubugu _cubuk = new BaslikCubugu();
        private readonly HeroPaneli _hero = new HeroPaneli();
        private readonly AramaListesi _liste = new AramaListesi();
        private readonly CihazKarti _cihaz = new CihazKarti();
        private readonly SinyalKarti _sinyal = new SinyalKarti();
        private readonly BugunKarti _bugun = new BugunKarti();
        private readonly AltCubuk _alt = new AltCubuk();
        private readonly UyariSeridi _serit = new UyariSeridi();
        private readonly KoyuOnay _sesKutu = new KoyuOnay();
        private readonly KoyuOnay _panoKutu = new KoyuOnay();

        /// <summary>
        /// Drives Tik every 250 ms. OnLoad starts it only when no forced scene is requested.
        /// </summary>
        private readonly System.Windows.Forms.Timer _tik = new System.Windows.Forms.Timer();
        /// <summary>
        /// Drives DemoTik every 400 ms. It is started only in demo mode without a forced scene.
        /// </summary>
        private readonly System.Windows.Forms.Timer _demoTik = new System.Windows.Forms.Timer();

        private readonly Baslangic _bas;
        private TepsiYoneticisi _tepsi;

        // ---- cihaz izleme ----
        private Thread _cihazIzci;
        /// <summary>
        /// Volatile because the device-polling thread reads it in its loop while Cik sets it on the
        /// UI thread.
        /// </summary>
        private volatile bool _dur;
        private string _cihazSeri = "";
        private string _cihazUrun = "";
        private string _surucuHata = "";
        /// <summary>
        /// Stays null when a forced scene is requested, so every use checks for null first.
        /// </summary>
        private KabloOkuyucu _kablo;
        /// <summary>
        /// Created only outside demo mode and only without a forced scene. The polling thread feeds
        /// it on each pass when it is not null.
        /// </summary>
        private ImzaIzleyici _imza;
        // Bütünlük sonucu ve cihaz imzası; alt çubuktaki durum satırına ve günlüğe yansır.
        private ButunlukSonucu _butunluk = null;
        private CihazImzaSonucu _cihazImza = null;
        /// <summary>
        /// The last status text written to the log, kept so the same line is not logged again on
        /// every refresh.
        /// </summary>
        private string _sonDurumGunlugu;
        private bool _cihazVar;
        private bool _surucuCalisiyor;
        private bool _surucuKayitli;
        /// <summary>
        /// True only while our own device is absent and the poll reports a box from another vendor
        /// (see CihazDurumu).
        /// </summary>
        private bool _baskaKutu;

        // ---- sinyal esiği ve türetme ----
        private const int ZIL_ESIK = 40;
        private const int ZIL_ZAMAN_ASIMI_SN = 25;     // bundan uzun süren yükselme zil değildir
        private const int ZIL_SESSIZLIK_SN = 6;        // tepe sonrası bu kadar sessizlikte çağrı biter
        private const double ZIL_EN_AZ_SN = 2.5;       // bundan kısa zil numarasız çağrı sayılmaz
        private int _s1, _s2;
        /// <summary>
        /// True between the first sample at or above ZIL_ESIK and the moment Tik or a call report
        /// ends the ring.
        /// </summary>
        private bool _zilAktif;
        /// <summary>
        /// _zilBas is set once when a ring opens; _zilSonYuksek moves forward on every high sample.
        /// Tik uses both to measure total duration and silence.
        /// </summary>
        private DateTime _zilBas, _zilSonYuksek;
        private int _zilHat = 1;
        /// <summary>
        /// Counts finished rings that lasted at least ZIL_EN_AZ_SN and had no call report. Every
        /// call resets it, and reaching UYARI_ESIGI shows the warning strip.
        /// </summary>
        private int _numarasizZil;
        private bool _aramaSurerken;                   // bu zil bir arama raporuyla sonlandı
        /// <summary>
        /// The last high signal seen while a call is still in progress; Tik clears _aramaSurerken
        /// once this is more than ZIL_SESSIZLIK_SN old.
        /// </summary>
        private DateTime _aramaSonYuksek;
        private bool _aramaVar;
        /// <summary>
        /// The last time either level was above zero. MinValue means nothing has been seen since
        /// the driver clock started, and HatYokMu treats that as "no line".
        /// </summary>
        private DateTime _sonSinyalUstu = DateTime.MinValue;
        /// <summary>
        /// Set the first time the device is seen while the driver is running; until then HatYokMu
        /// never reports "no line".
        /// </summary>
        private DateTime _surucuBaslangic = DateTime.MinValue;
        /// <summary>
        /// The time of the newest call, used for the 60-second "new call" state.
        /// </summary>
        private DateTime _sonAramaAni = DateTime.MinValue;

        // ---- arama listesi ----
        private readonly List<AramaKaydi> _kayitlar = new List<AramaKaydi>();
        /// <summary>
        /// The running sequence number shown in the first column. It continues from the history or
        /// demo count and restarts at 0 when the list is cleared.
        /// </summary>
        private int _sira;
        /// <summary>
        /// The maximum number of saved calls read back at startup.
        /// </summary>
        private const int GECMIS_SATIR = 200;
        private const int UYARI_ESIGI = 2;             // bu kadar numarasız çağrıdan sonra şerit
        private const int YENI_SURE_SN = 60;           // "Yeni gelen arama" durumu bu süre içinde
        private const int HAT_YOK_SN = 60;             // cihaz varken sinyal bulunmazsa bu sürede "hat yok"

        // ---- durum ----
        private Durum _durum = Durum.Bosta;
        /// <summary>
        /// Set once by Cik. It blocks re-entry and stops background callbacks from posting to the
        /// form.
        /// </summary>
        private bool _gercektenCik;
        private int _demoAdim;
        /// <summary>
        /// Set by SahneKur so that DurumHesapla leaves the scene's fixed state alone.
        /// </summary>
        private bool _baskaUyariAcik, _sahne;
        /// <summary>
        /// The plug count for which the other-vendor warning was last shown, so it appears once per
        /// plug-in.
        /// </summary>
        private int _baskaUyariTakilis;

        /// <summary>
        /// A null startup object is replaced by a default one, so _bas is never null afterwards.
        /// </summary>
        public AnaPencere(Baslangic bas)
        {
            _bas = bas ?? new Baslangic();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Text = Marka.Baslik;
            Kur();
        }

        // ---------------------------------------------------------------
        // KURULUM
        // ---------------------------------------------------------------
        private void Kur()
        {
            Rectangle alan = Screen.PrimaryScreen.WorkingArea;
            // The minimum size is capped by the primary working area so a small screen can still
            // hold the window.
            MinimumSize = new Size(Math.Min(Dpi.P(1000), alan.Width), Math.Min(Dpi.P(680), alan.Height));
            // A width or height given in the startup object overrides the saved one. Both pass
            // through Dpi.P.
            int g = _bas.Genislik > 0 ? Dpi.P(_bas.Genislik) : Dpi.P(Ayar.PencereGenislik);
            int y = _bas.Yukseklik > 0 ? Dpi.P(_bas.Yukseklik) : Dpi.P(Ayar.PencereYukseklik);
            // Each dimension is clamped to lie between the minimum size and the working area, so
            // an oversized saved width is reduced to the screen width.
            g = Math.Max(MinimumSize.Width, Math.Min(g, alan.Width));
            y = Math.Max(MinimumSize.Height, Math.Min(y, alan.Height));
            ClientSize = new Size(g, y);
            // The saved position is used only when both coordinates are non-negative and no width
            // came from startup. It is clamped so the whole window stays inside the working area;
            // otherwise the window is centred.
            if (Ayar.PencereX >= 0 && Ayar.PencereY >= 0 && _bas.Genislik == 0)
            {
                int px = Math.Max(alan.Left, Math.Min(Ayar.PencereX, alan.Right - g));
                int py = Math.Max(alan.Top, Math.Min(Ayar.PencereY, alan.Bottom - y));
                Location = new Point(px, py);
            }
            else
            {
                Location = new Point(alan.Left + (alan.Width - g) / 2, alan.Top + (alan.Height - y) / 2);
            }

            _cubuk.Urun = Marka.Baslik;
            // The order matters: MenuAc treats index 0 as the guide, 1 as settings and anything
            // else as help.
            _cubuk.Menuler = new[] { "Kılavuz", "Ayarlar", "Yardım" };
            _cubuk.MenuTiklandi += MenuAc;
            _cubuk.Kucult += (s, e) => WindowState = FormWindowState.Minimized;
            _cubuk.BuyutGeriAl += (s, e) => WindowState = WindowState == FormWindowState.Maximized
                ? FormWindowState.Normal : FormWindowState.Maximized;
            // Close goes through OnFormClosing, which calls Cik unless the close was cancelled.
            _cubuk.Kapat += (s, e) => Close();
            Controls.Add(_cubuk);

            // The strip starts hidden; Yerlestir reserves space for it only while it is visible.
            _serit.Metin = "";
            _serit.Visible = false;
            _serit.AyrintiTiklandi += (s, e) => UyariAc();
            Controls.Add(_serit);

            Controls.Add(_hero);

            SutunlariKur();
            _liste.SecimDegisti += (s, e) => { };
            Controls.Add(_liste);

            Controls.Add(_cihaz);
            Controls.Add(_sinyal);
            Controls.Add(_bugun);
            // Yerlestir shows this card only when there is room below the signal card.
            _bugun.Visible = false;

            Controls.Add(_alt);
            _sesKutu.Text = "Sesli uyarı";
            _sesKutu.Height = Dpi.P(22);
            // The initial check state comes from the saved setting before the change handler is
            // attached on the next lines.
            _sesKutu.Sessiz(Ayar.Ses);
            _sesKutu.Sigdir();
            // Each toggle writes the setting and saves at once.
            _sesKutu.IsaretDegisti += (s, e) => { Ayar.Ses = _sesKutu.Isaretli; Ayar.Kaydet(); };
            _alt.Controls.Add(_sesKutu);
            _panoKutu.Text = "Panoya kopyala";
            _panoKutu.Height = Dpi.P(22);
            _panoKutu.Sessiz(Ayar.Pano);
            _panoKutu.Sigdir();
            _panoKutu.IsaretDegisti += (s, e) => { Ayar.Pano = _panoKutu.Isaretli; Ayar.Kaydet(); };
            _alt.Controls.Add(_panoKutu);

            _tepsi = new TepsiYoneticisi(this, "Arayan Numara · P890N");
            _tepsi.KapatincaTepsiyeGit = Ayar.TepsiyeIn;
            _tepsi.ListeyiSil += (s, e) => ListeyiTemizle();
            _tepsi.CikisIstendi += (s, e) => Cik();

            // The timer is configured here but started in OnLoad, and only when no forced scene is
            // requested.
            _tik.Interval = 250;
            _tik.Tick += Tik;

            // Called here, again in OnLoad and on every resize; each call recomputes every bound
            // from the current client size.
            Yerlestir();
        }

        /// <summary>
        /// Builds exactly six columns. Yerlestir depends on that count and on indexes 2 (number)
        /// and 5 (extra info).
        /// </summary>
        private void SutunlariKur()
        {
            _liste.Sutunlar.Clear();
            _liste.Sutunlar.Add(Sutun("sira", "Sıra", 54, HucreTipi.Govde, ContentAlignment.MiddleLeft));
            _liste.Sutunlar.Add(Sutun("hat", "Hat", 50, HucreTipi.Rozet, ContentAlignment.MiddleLeft));
            _liste.Sutunlar.Add(Sutun("numara", "Numara", 196, HucreTipi.MonoBuyuk, ContentAlignment.MiddleLeft));
            _liste.Sutunlar.Add(Sutun("zaman", "Zaman", 136, HucreTipi.Mono, ContentAlignment.MiddleLeft));
            _liste.Sutunlar.Add(Sutun("seri", "Cihaz seri no", 150, HucreTipi.Mono, ContentAlignment.MiddleLeft));
            // Width 0 with Esnek 1 makes this the stretching column; Sutun skips saved widths for
            // it because g is 0.
            var ek = Sutun("ek", "Ek bilgi", 0, HucreTipi.Govde, ContentAlignment.MiddleLeft);
            ek.Esnek = 1f;
            ek.EnAz = 60;
            _liste.Sutunlar.Add(ek);
        }
        /// <summary>
        /// Creates a column and applies a saved width only to fixed-width columns. For example, a
        /// saved 20 or 700 is ignored and the default g stays.
        /// </summary>
        private static ListeSutunu Sutun(string a, string b, int g, HucreTipi t, ContentAlignment h)
        {
            var s = new ListeSutunu(a, b, g) { Tip = t, Hiza = h };
            // Kayıtlı genişlik yalnızca 30-600 arasındaysa uygulanır.
            int kayitli;
            if (g > 0 && Ayar.SutunGenislik.TryGetValue(a, out kayitli) && kayitli >= 30 && kayitli <= 600)
            {
                s.Genislik = kayitli;
            }
            return s;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Repeated here because the handle and final client size now exist.
            Yerlestir();
            Ses.Hazirla();
            // Demo mode attaches no driver, loads no history and starts no polling thread. Only a
            // cable recording, when given and no scene is forced, is replayed.
            if (_bas.Demo)
            {
                DemoKur();
                if (!string.IsNullOrEmpty(_bas.KabloKayit) && _bas.ZorlaDurum == null)
                {
                    _kablo = KabloKur();
                    _kablo.KayitOynat(_bas.KabloKayit);
                }
            }
            else
            {
                // History is loaded before the driver is started, so live calls land above the
                // saved rows and continue their numbering.
                GecmisiYukle();
                // The event subscriptions are made before SurucuyuBaslat runs.
                Cidv5Surucu.Attach(this);
                Cidv5Surucu.CallerId += AramaGeldi;
                Cidv5Surucu.Signal += SinyalGeldi;
                SurucuyuBaslat();
                // The hero shows the driver error text; it is empty when the driver started
                // correctly.
                _hero.OzelDurum = _surucuHata;
                if (_bas.ZorlaDurum == null)
                {
                    _kablo = KabloKur();
                    _kablo.Baslat();
                }
                // The watcher is created before the polling thread starts, so the thread's first
                // pass already feeds it.
                if (_bas.ZorlaDurum == null) { ImzaIzlemeyiKur(); }
                CihazIzlemeyiBaslat();
            }

            // A forced scene freezes the screen in one state, so the tick timer never starts.
            if (_bas.ZorlaDurum != null)
            {
                SahneKur(_bas.ZorlaDurum);
            }
            else
            {
                _tik.Start();
                DurumHesapla();
            }
            // One fake call after 2.5 s. The timer stops and disposes itself on its first tick,
            // and the call goes through AramaGeldi like a real report.
            if (_bas.SahteArama)
            {
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
                t.Interval = 2500;
                t.Tick += (s, e2) =>
                {
                    t.Stop();
                    t.Dispose();
                    CidCall c = new CidCall();
                    // Uses the serial already read from the device when one is known.
                    c.DeviceSerial = string.IsNullOrEmpty(_cihazSeri) ? "000000000000" : _cihazSeri;
                    c.RawLine = "2";
                    c.Line = 2;
                    c.LineFromDriver = true;
                    c.Number = "02120000012";
                    c.RawDateTime = DateTime.Now.ToString("MM-dd HH:mm");
                    c.Other = "-";
                    c.ReceivedAt = DateTime.Now;
                    AramaGeldi(c);
                };
                t.Start();
            }
            // Applied last, after the layout and state are in place.
            if (Ayar.TamEkran || Ayar.Buyutulmus) WindowState = FormWindowState.Maximized;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Yerlestir();
        }

        private void Yerlestir()
        {
            // ClientSize is set in Kur before the columns exist, so a resize raised then returns
            // here.
            if (_alt == null || _liste == null || _liste.Sutunlar.Count < 6) return;
            int g = ClientSize.Width, y = ClientSize.Height;
            if (g <= 0 || y <= 0) return;

            int bosluk = Dpi.P(12);
            // "Wide" starts at the scaled 1200; it enlarges the hero, the right column and the
            // number column.
            bool genis = g >= Dpi.P(1200);

            _cubuk.SetBounds(0, 0, g, Dpi.P(36));
            _cubuk.BuyutmeDugmesi = true;
            // Content starts below the 36-unit title bar. A visible strip pushes everything down
            // by its 34 units plus an 8-unit gap.
            int ustY = Dpi.P(48);
            if (_serit.Visible)
            {
                _serit.SetBounds(bosluk, ustY, g - 2 * bosluk, Dpi.P(34));
                ustY += Dpi.P(34) + Dpi.P(8);
            }
            int heroH = Dpi.P(genis ? 196 : 172);
            _hero.Genis = genis;
            _hero.SetBounds(bosluk, ustY, g - 2 * bosluk, heroH);

            // The bottom bar is anchored to the bottom edge, and the list zone fills the space
            // between the hero and that bar.
            int altY = y - bosluk - Dpi.P(44);
            _alt.SetBounds(bosluk, altY, g - 2 * bosluk, Dpi.P(44));
            _sesKutu.Location = new Point(Dpi.P(16), (_alt.Height - _sesKutu.Height) / 2);
            _panoKutu.Location = new Point(Dpi.P(16) + Math.Max(Dpi.P(124), _sesKutu.Width + Dpi.P(18)), (_alt.Height - _panoKutu.Height) / 2);

            int zonY = ustY + heroH + bosluk;
            // The zone keeps at least the scaled 120 of height, even when the window is too short
            // for it.
            int zonH = Math.Max(Dpi.P(120), altY - bosluk - zonY);

            // The right column appears from the scaled 820. Its width is 320 when wide, 220 below
            // 940 and 280 otherwise. For example, at 1000 the list gets the width minus three gaps
            // minus 280.
            bool sagVar = g >= Dpi.P(820);
            int sagG = genis ? Dpi.P(320) : (g < Dpi.P(940) ? Dpi.P(220) : Dpi.P(280));
            int listeG = sagVar ? g - 3 * bosluk - sagG : g - 2 * bosluk;
            // The extra-info column is hidden below the scaled 940.
            _liste.Sutunlar[5].Gizli = g < Dpi.P(940);
            _liste.BuyukNumara = genis;
            // Set on every layout, so any saved width for the number column is replaced here.
            _liste.Sutunlar[2].Genislik = genis ? 230 : 196;
            _liste.SetBounds(bosluk, zonY, listeG, zonH);
            _cihaz.Visible = sagVar;
            _sinyal.Visible = sagVar;
            if (sagVar)
            {
                int sx = bosluk + listeG + bosluk;
                int kartH = Dpi.P(148);
                _cihaz.SetBounds(sx, zonY, sagG, kartH);
                // The signal card takes what remains under the device card, capped at 220 and
                // hidden below 150.
                int ssH = zonH - kartH - bosluk;
                if (ssH > Dpi.P(220)) ssH = Dpi.P(220);
                _sinyal.Visible = ssH >= Dpi.P(150);
                if (_sinyal.Visible) _sinyal.SetBounds(sx, zonY + kartH + bosluk, sagG, ssH);
                // Bugün kartı, sinyal kartının ALTINdan başlar — üstüne binmez.
                int bugunUst = zonY + kartH + bosluk + (_sinyal.Visible ? ssH : 0) + bosluk;
                // The Today card takes the rest of the zone. It needs at least 70 units and a
                // visible signal card.
                int bugunAlan = zonY + zonH - bugunUst;
                _bugun.Visible = _sinyal.Visible && bugunAlan >= Dpi.P(70);
                if (_bugun.Visible) _bugun.SetBounds(sx, bugunUst, sagG, bugunAlan);
            }
            else
            {
                _bugun.Visible = false;
            }
            // Repaints the form so the hand-drawn border follows the new size.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Zemini doldur; çerçeveyi biz çiziyoruz.
            using (SolidBrush f = new SolidBrush(Tema.Zemin))
            {
                e.Graphics.FillRectangle(f, ClientRectangle);
            }
            // The border is drawn only in the normal state. It is one pen width smaller than the
            // client area so the right and bottom edges stay visible.
            if (WindowState == FormWindowState.Normal)
            {
                using (Pen p = new Pen(Tema.Cizgi, Dpi.K(1)))
                {
                    e.Graphics.DrawRectangle(p, 0, 0, ClientSize.Width - Dpi.K(1), ClientSize.Height - Dpi.K(1));
                }
            }
        }

        // ---------------- menüler ----------------
        private void MenuAc(int i)
        {
            // Any index other than 0 or 1 opens help.
            if (i == 0) KilavuzAc();
            else if (i == 1) AyarlarAc();
            else YardimAc();
        }
        private void KilavuzAc()
        {
            using (var p = new MetinPenceresi("Bağlantı kılavuzu", Belgeler.Kilavuz()))
            {
                p.DugmeEkle("Kapat", DugmeTuru.Birincil, (a, b) => p.Close());
                p.ShowDialog(this);
            }
        }
        private void YardimAc()
        {
            using (var p = new MetinPenceresi("Yardım", Belgeler.Yardim()))
            {
                // Each extra button closes this dialog and then opens the guide or the line-check
                // dialog.
                p.DugmeEkle("Bağlantı kılavuzunu göster", DugmeTuru.Normal, (a, b) => { p.Close(); KilavuzAc(); });
                p.DugmeEkle("Telefon hattı kontrolü", DugmeTuru.Normal, (a, b) => { p.Close(); UyariAc(); });
                p.DugmeEkle("Kapat", DugmeTuru.Birincil, (a, b) => p.Close());
                p.ShowDialog(this);
            }
        }

        // ---------------- ayarlar ----------------
        private void AyarlarAc()
        {
            using (var p = new AyarlarPenceresi())
            {
                // The settings dialog can clear the list directly. Changes made while it is open
                // are copied back into the check boxes and the tray flag.
                p.ListeTemizleIstendi += (s, e) => ListeyiTemizle();
                p.DegisiklikOldu += (s, e) =>
                {
                    _sesKutu.Sessiz(Ayar.Ses);
                    _panoKutu.Sessiz(Ayar.Pano);
                    _tepsi.KapatincaTepsiyeGit = Ayar.TepsiyeIn;
                };
                p.ShowDialog(this);
            }
            // Saved after the dialog closes, however it was closed.
            Ayar.Kaydet();
        }
        private void UyariAc()
        {
            // Goster receives the current "do not show" flag and returns the chosen value; it is
            // saved only when it changed.
            bool g = UyariPenceresi.Goster(this, Ayar.UyariGosterme);
            if (g != Ayar.UyariGosterme)
            {
                Ayar.UyariGosterme = g;
                Ayar.Kaydet();
            }
        }

        // ---------------- cihaz izleme (ayrı kanal) ----------------
        // Arka plan iş parçacığı cihazı okur ve ekran güncellemesini ana iş parçacığına bırakır.
        private void CihazIzlemeyiBaslat()
        {
            // Each pass polls the device, tells the cable reader the device path (or null when the
            // device is absent) and whether that path is another vendor's box, and feeds the
            // signature watcher. It then posts the result to CihazDurumu. Exceptions are swallowed
            // so the loop keeps running, and the loop ends when _dur is set or the form can no
            // longer receive posts.
            _cihazIzci = new Thread(delegate ()
            {
                while (!_dur)
                {
                    string seri = null, urun = null, yol = null;
                    bool varMi = false, baska = false;
                    int takilis = 0;
                    ushort bcd = 0;
                    bool istenebilir = false, tam = false;
                    List<string> gorulen = null;
                    try
                    {
                        // If the poll throws, varMi stays false and the device is treated as
                        // absent for this pass.
                        varMi = CidDevice.IsPresent(out seri, out urun, out baska, out takilis, out yol, out bcd, out istenebilir, out tam, out gorulen);
                    }
                    catch { }

                    if (_kablo != null) _kablo.YolAyarla(varMi ? yol : null);
                    if (_kablo != null)
                    {
                        string kutu = _kablo.OkunanYol;
                        bool kutuVar = false;
                        try { kutuVar = kutu != null && CidDevice.BaskaKutuYolu(kutu); } catch { }
                        _kablo.BaskaKutuAyarla(kutuVar ? kutu : null);
                    }
                    if (_imza != null)
                    {
                        try { _imza.Tur(varMi, yol, seri, urun, bcd, istenebilir, tam, gorulen); }
                        catch { }
                    }
                    try
                    {
                        // Posting needs a live window handle; results are dropped before the
                        // handle exists or after disposal.
                        if (IsHandleCreated && !IsDisposed)
                        {
                            BeginInvoke((MethodInvoker)delegate { CihazDurumu(varMi, seri, urun, baska, takilis); });
                        }
                    }
                    catch (ObjectDisposedException) { break; }
                    catch (InvalidOperationException) { break; }
                    catch { }
                    // Sleeps ten 100 ms slices and checks _dur between them, so Cik stops the loop
                    // within about 100 ms. The polling period is about one second plus the poll
                    // time.
                    for (int k = 0; k < 10 && !_dur; k++) Thread.Sleep(100);
                }
            });
            _cihazIzci.IsBackground = true;
            _cihazIzci.Name = "cihaz-izci";
            _cihazIzci.Start();
        }

        /// <summary>
        /// Runs on the UI thread for each poll result and is ignored in forced-scene mode.
        /// </summary>
        private void CihazDurumu(bool varMi, string seri, string urun, bool baska, int baskaTakilis)
        {
            if (_bas.ZorlaDurum != null) return; // ekran görüntüsü modu
            bool degisti = (varMi != _cihazVar);
            _cihazVar = varMi;
            // An other-vendor box is reported only while our own device is absent.
            _baskaKutu = varMi ? false : baska;
            if (varMi)
            {
                if (!string.IsNullOrEmpty(seri)) _cihazSeri = seri;
                if (!string.IsNullOrEmpty(urun)) _cihazUrun = urun;
                // Starts the "no line" clock the first time the device is seen with the driver
                // running, and clears the last-signal time so HatYokMu measures from here.
                if (_surucuCalisiyor && _surucuBaslangic == DateTime.MinValue)
                {
                    _surucuBaslangic = DateTime.Now;
                    _sonSinyalUstu = DateTime.MinValue;
                }
            }
            else if (degisti)
            {
                // Only on the present-to-absent transition: the signal card goes passive and both
                // levels and any ring are cleared.
                _sinyal.Pasiflestir();
                _s1 = _s2 = 0;
                _zilAktif = false;
            }
            DurumHesapla();
            // Başka firmanın cihazı uyarısı her takılışta bir kez gösterilir.
            if (BaskaUyarisiGerekir(_baskaKutu, baskaTakilis, _baskaUyariTakilis))
            {
                // The plug count is recorded before the modal dialog opens, and _baskaUyariAcik
                // stops a second dialog while polls keep arriving.
                _baskaUyariTakilis = baskaTakilis;
                if (!_baskaUyariAcik) BaskaCihazUyarisiGoster();
            }
        }

        /// <summary>
        /// Examples: plug count 3 with 3 already shown gives false; 4 gives true; 0 never warns;
        /// without an other-vendor box it is always false.
        /// </summary>
        public static bool BaskaUyarisiGerekir(bool baskaKutu, int takilis, int gosterilenTakilis)
        {
            return baskaKutu && takilis > 0 && takilis != gosterilenTakilis;
        }

        private void BaskaCihazUyarisiGoster()
        {
            // The flag stays set for the life of the dialog and is cleared in finally, even if
            // showing it fails.
            _baskaUyariAcik = true;
            try
            {
                bool gorunur = Visible && WindowState != FormWindowState.Minimized;
                using (var p = BaskaCihazPenceresi.Olustur())
                {
                    // When the window is hidden or minimised, the dialog is centred on screen and
                    // has no owner.
                    if (!gorunur) p.StartPosition = FormStartPosition.CenterScreen;
                    p.ShowDialog(gorunur ? (IWin32Window)this : null);
                }
            }
            catch (Exception ex) { Ayar.Gunluge("Başka cihaz uyarısı gösterilemedi: " + ex.Message); }
            finally { _baskaUyariAcik = false; }
        }

        // ---------------- imza-izi ----------------
        private void ImzaIzlemeyiKur()
        {
            _imza = new ImzaIzleyici();
            // The watcher reports through these two callbacks, which may run off the UI thread, so
            // both forward through BeginInvoke.
            _imza.CihazSonucu = CihazImzaArka;
            _imza.ButunlukSonucu = ButunlukArka;
        }

        private void CihazImzaArka(CihazImzaSonucu s)
        {
            // Results that arrive before the handle exists, after disposal or after Cik are
            // dropped.
            try { if (IsHandleCreated && !IsDisposed && !_gercektenCik) BeginInvoke(new Action<CihazImzaSonucu>(CihazImzaGeldi), s); }
            catch { }
        }

        private void ButunlukArka(ButunlukSonucu b)
        {
            try { if (IsHandleCreated && !IsDisposed && !_gercektenCik) BeginInvoke(new Action<ButunlukSonucu>(ButunlukGeldi), b); }
            catch { }
        }

        /// <summary>
        /// Stores the result, logs it and rebuilds the status line on the UI thread.
        /// </summary>
        private void CihazImzaGeldi(CihazImzaSonucu s)
        {
            _cihazImza = s;
            if (s != null) Ayar.Gunluge("[imza] seri " + s.Seri + ": " + s.Durum + " (" + s.Ayrinti + ")");
            DurumSatiriniYenile();
        }

        /// <summary>
        /// Stores the result, logs it and rebuilds the status line on the UI thread.
        /// </summary>
        private void ButunlukGeldi(ButunlukSonucu b)
        {
            _butunluk = b;
            if (b != null) Ayar.Gunluge("[butunluk] " + b.Kod + ": " + b.Ayrinti);
            DurumSatiriniYenile();
        }

        private void DurumSatiriniYenile()
        {
            // Built from both results; either one can still be null when only the other has
            // arrived.
            DurumSatiri d = DurumSatiri.Kur(_butunluk, _cihazImza);
            _alt.DurumYazilim = d.Yazilim;
            _alt.RenkYazilim = d.YazilimRengi;
            _alt.DurumCihaz = d.Cihaz;
            _alt.RenkCihaz = d.CihazRengi;
            _alt.Invalidate();
            // The cancel reason is appended in parentheses when present. The log gets a line only
            // when this text is non-empty and differs from the last one logged.
            string metin = d.TamMetin + (d.IptalNedeni.Length > 0 ? " (" + d.IptalNedeni + ")" : "");
            if (metin.Length > 0 && metin != _sonDurumGunlugu)
            {
                _sonDurumGunlugu = metin;
                Ayar.Gunluge("[imza] durum satırı: " + metin);
            }
        }

        // ---------------- sürücü ----------------
        private void SurucuyuBaslat()
        {
            // In forced-scene mode the driver is only checked for registration and never started,
            // so _surucuCalisiyor stays false there.
            bool sahneModu = _bas.ZorlaDurum != null;
            var s = sahneModu ? Cidv5Surucu.KayitDenetle(_bas.SurucuClsid) : Cidv5Surucu.Baslat(_bas.SurucuClsid);
            // Registration counts as missing only when the result is KayitYok or DosyaYok; a load
            // failure still counts as registered.
            _surucuKayitli = (s != SurucuSonucu.KayitYok && s != SurucuSonucu.DosyaYok);
            _surucuCalisiyor = (!sahneModu && s == SurucuSonucu.Tamam);
            switch (s)
            {
                case SurucuSonucu.KayitYok:
                    _surucuHata = "Kurulum tamamlanmamış — cihaz sürücüsü kaydı bulunamadı (cidv5callerid). Kurulumu yeniden çalıştırın.";
                    break;
                case SurucuSonucu.DosyaYok:
                    _surucuHata = "Kurulum tamamlanmamış — cihaz sürücüsü dosyası bulunamadı (cidv5callerid.dll). Kurulumu yeniden çalıştırın.";
                    break;
                case SurucuSonucu.Yuklenemedi:
                    _surucuHata = "Cihaz sürücüsü yüklenemedi (cidv5callerid). Kurulumu yeniden çalıştırın.";
                    break;
                default:
                    _surucuHata = "";
                    break;
            }
            // The driver's last error is logged only for a real start that did not succeed.
            if (s != SurucuSonucu.Tamam && !sahneModu && !string.IsNullOrEmpty(Cidv5Surucu.SonHata))
            {
                Ayar.Gunluge("Sürücü: " + Cidv5Surucu.SonHata);
            }
        }

        // ---------------- sinyal ----------------
        private void SinyalGeldi(CidStatus s)
        {
            // Driver signal events are ignored in forced-scene mode and while no device is
            // present.
            if (_bas.ZorlaDurum != null) return;
            if (!_cihazVar) return; // cihaz takılı değilse sinyal işlenmez
            // Clamped to 0..100, so -5 becomes 0 and 130 becomes 100.
            _s1 = Math.Min(100, Math.Max(0, s.S1));
            _s2 = Math.Min(100, Math.Max(0, s.S2));
            if (!string.IsNullOrEmpty(s.Model)) _cihazUrun = s.Model;
            if (!string.IsNullOrEmpty(s.Serial)) _cihazSeri = s.Serial;
            _sinyal.Ayarla(1, _s1, true);
            _sinyal.Ayarla(2, _s2, true);
            int enYuksek = Math.Max(_s1, _s2);
            // Any level above zero counts as a live line for HatYokMu.
            if (enYuksek > 0) _sonSinyalUstu = DateTime.Now;
            if (enYuksek >= ZIL_ESIK)
            {
                // Arama biterken zil resmen sona erer. Bu pencerede dalgalanan sinyal, az
                // önce verilmiş bir aramaya YENİ bir zil açmamalı — aksi hâlde "Şu an
                // zil çalıyor" ekranı bir arama raporu gelmezse KENDİ KENDİNE doğardı.
                if (_aramaSurerken) { _aramaSonYuksek = DateTime.Now; return; }
                int hat = _s2 > _s1 ? 2 : 1;
                // The start time is set only when a ring opens; later samples only extend it
                // through _zilSonYuksek.
                if (!_zilAktif)
                {
                    _zilAktif = true;
                    _zilBas = DateTime.Now;
                }
                _zilHat = hat;
                _zilSonYuksek = DateTime.Now;
            }
        }

        // ---------------- arama raporu ----------------
        private void AramaGeldi(CidCall c)
        {
            // Turns a driver call report into a record and passes it to AramaIsle as a new call.
            if (c == null) return;
            AramaKaydi k = new AramaKaydi();
            k.Zaman = c.ReceivedAt;
            k.Hat = AramaKaydi.HatKis(c.Line);
            // When the driver did not supply the line itself, the line of the active ring replaces
            // the one from HatKis.
            if (_zilAktif && !c.LineFromDriver) k.Hat = _zilHat;
            k.Numara = c.Number ?? "";
            // Falls back to the serial read from the device when the report carries none.
            k.Seri = string.IsNullOrEmpty(c.DeviceSerial) ? _cihazSeri : c.DeviceSerial;
            k.Ek = c.OtherDisplay;
            k.HamZaman = c.RawDateTime ?? "";
            // Aramanın geldiği hat biliniyorsa kablo izine bildir.
            if (_kablo != null && (c.LineFromDriver ? (c.Line == 1 || c.Line == 2) : _zilAktif))
            {
                _kablo.CagriIpucu(k.Hat);
            }
            AramaIsle(k, true);
        }

        // ---------------- kablo izi ----------------
        private KabloOkuyucu KabloKur()
        {
            // Reader notifications are posted to the UI thread, and dropped before the handle
            // exists, after disposal or after Cik.
            return new KabloOkuyucu { Bildirim = o => {
                try { if (IsHandleCreated && !IsDisposed && !_gercektenCik) BeginInvoke((MethodInvoker)delegate { KabloBildir(o); }); }
                catch { }
            }};
        }

        private void KabloBildir(KabloOlayi o)
        {
            // Failures while showing the notice are logged and not rethrown.
            if (_gercektenCik || IsDisposed) return;
            try
            {
                KabloPenceresi.Goster(o, this);
            }
            catch (Exception ex) { Ayar.Gunluge("Kablo bildirimi gösterilemedi: " + ex.Message); }
        }

        // ---------------- listeye düşen arama ----------------
        private void AramaIsle(AramaKaydi k, bool yeniKayit)
        {
            // Any call, live or scene-made, ends the current ring, resets the no-number count and
            // hides the strip.
            _zilAktif = false;
            _numarasizZil = 0;
            if (yeniKayit)
            {
                // A new call opens the post-call window that SinyalGeldi checks; Tik closes it
                // after ZIL_SESSIZLIK_SN without a high sample.
                _aramaSurerken = true;
                _aramaSonYuksek = DateTime.Now;
            }
            SeritGoster(false, "");
            // The new record goes to the front of both the memory list and the view, numbered one
            // above the previous top row.
            _sira++;
            _kayitlar.Insert(0, k);
            _liste.BasaEkle(SatirYap(k, _sira));
            _liste.UstSatirBasa();
            _alt.Sayac = _liste.SatirSayisi;
            _alt.Invalidate();
            _aramaVar = true;
            _sonAramaAni = k.Zaman;

            // The hero always shows the newest call; the device model falls back to Marka.Model
            // when none was read.
            _hero.NumaraGruplu = Numara.Gruplu(k.Numara);
            _hero.Hat = k.Hat;
            _hero.Saat = k.Zaman.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            _hero.Tarih = k.Zaman.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            _hero.Model = string.IsNullOrEmpty(_cihazUrun) ? Marka.Model : _cihazUrun;
            _hero.Seri = string.IsNullOrEmpty(k.Seri) ? "—" : k.Seri;
            _hero.AramaAni = k.Zaman;
            BugunuGuncelle();

            // False only for scene-made calls, which skip history, sound, clipboard and tray
            // notices.
            if (yeniKayit)
            {
                // Demo calls are never written to history.
                if (!_bas.Demo) Ayar.GecmiseEkle(k);
                // The first call received marks the line as verified; this is saved only once.
                if (!Ayar.HatDogrulandi)
                {
                    Ayar.HatDogrulandi = true;
                    Ayar.Kaydet();
                }
                if (Ayar.Ses) Ses.Cal();
                if (Ayar.Pano) PanoyaKoy(k.Numara);
                // When the window is minimised or hidden, the title carries the number until
                // OnActivated or the bring-forward message resets it.
                if (WindowState == FormWindowState.Minimized || !Visible)
                {
                    Text = Numara.Gruplu(k.Numara) + " · Arayan Numara";
                    if (Ayar.OneGetir) TekOrnek.OneGetir(this);
                    else TekOrnek.Yanip(this);
                    _tepsi.Bildir("Gelen arama · Hat " + k.Hat, Numara.Gruplu(k.Numara));
                }
            }
            DurumHesapla();
        }

        private ListeSatiri SatirYap(AramaKaydi k, int sira)
        {
            // The cell order must match the column order set up in SutunlariKur.
            var s = new ListeSatiri(new[] {
                sira.ToString(CultureInfo.InvariantCulture),
                k.Hat.ToString(CultureInfo.InvariantCulture),
                Numara.Gruplu(k.Numara),
                k.Zaman.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
                string.IsNullOrEmpty(k.Seri) ? "—" : k.Seri,
                k.Ek ?? ""
            });
            s.Hat = k.Hat;
            s.Yeni = true;
            // The row keeps its record as a tag, and new rows start marked as new until
            // DurumHesapla clears the highlight.
            s.Etiket = k;
            return s;
        }

        private static void PanoyaKoy(string s)
        {
            // An empty number is never copied. After three failed attempts, 30 ms apart, the copy
            // is dropped silently.
            if (string.IsNullOrEmpty(s)) return;
            // Pano başka bir program tarafından kilitli olabilir; birkaç tur dene.
            for (int t = 0; t < 3; t++)
            {
                try { Clipboard.SetText(s); break; }
                catch { Thread.Sleep(30); }
            }
        }

        private void GecmisiYukle()
        {
            // Index 0 gets the highest sequence number and fills the hero, so the list is used
            // newest first; with three records the rows are numbered 3, 2, 1.
            List<AramaKaydi> liste = Ayar.GecmisiOku(GECMIS_SATIR);
            _kayitlar.AddRange(liste);
            int n = liste.Count;
            var satirlar = new List<ListeSatiri>();
            for (int i = 0; i < n; i++)
            {
                ListeSatiri s = SatirYap(liste[i], n - i);
                s.Yeni = false;
                satirlar.Add(s);
            }
            _liste.TopluEkle(satirlar);
            // The next live call continues from n + 1.
            _sira = n;
            _alt.Sayac = n;
            if (n > 0)
            {
                AramaKaydi k0 = liste[0];
                _aramaVar = true;
                _sonAramaAni = k0.Zaman;
                _hero.NumaraGruplu = Numara.Gruplu(k0.Numara);
                _hero.Hat = k0.Hat;
                _hero.Saat = k0.Zaman.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                _hero.Tarih = k0.Zaman.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
                // The model comes from Marka.Model here because the device has not been read yet
                // at this point.
                _hero.Model = Marka.Model;
                _hero.Seri = k0.Seri;
                _hero.AramaAni = k0.Zaman;
            }
            BugunuGuncelle();
        }

        /// <summary>
        /// Counts today's records and how many distinct numbers they hold. For example, three calls
        /// today, two of them from the same number, give 3 and 2. Null numbers all count as one
        /// empty key.
        /// </summary>
        private void BugunuGuncelle()
        {
            int top = 0;
            var farkli = new Dictionary<string, bool>();
            DateTime gun = DateTime.Today;
            for (int i = 0; i < _kayitlar.Count; i++)
            {
                if (_kayitlar[i].Zaman.Date != gun) continue;
                top++;
                string n = _kayitlar[i].Numara ?? "";
                if (!farkli.ContainsKey(n)) farkli[n] = true;
            }
            _bugun.Toplam = top;
            _bugun.FarkliNumara = farkli.Count;
            _bugun.Invalidate();
        }

        /// <summary>
        /// Clears the view, the memory list and (outside demo mode) the saved history. Numbering
        /// restarts at 1 and the hero number is blanked.
        /// </summary>
        private void ListeyiTemizle()
        {
            _liste.Temizle();
            _kayitlar.Clear();
            _sira = 0;
            _alt.Sayac = 0;
            _alt.Invalidate();
            _aramaVar = false;
            _hero.NumaraGruplu = "";
            if (!_bas.Demo) Ayar.GecmisiSil();
            BugunuGuncelle();
            DurumHesapla();
        }

        // ---------------- zamanlayıcı ----------------
        private void Tik(object s, EventArgs e)
        {
            // A forced scene only repaints the hero and skips all timing logic.
            if (_bas.ZorlaDurum != null) { _hero.Invalidate(); return; }
            DateTime simdi = DateTime.Now;
            // Ends the post-call window once more than ZIL_SESSIZLIK_SN have passed without a high
            // sample.
            if (_aramaSurerken && (simdi - _aramaSonYuksek).TotalSeconds > ZIL_SESSIZLIK_SN) _aramaSurerken = false;

            if (_zilAktif)
            {
                double sure = (simdi - _zilBas).TotalSeconds;
                bool sessiz = (simdi - _zilSonYuksek).TotalSeconds > ZIL_SESSIZLIK_SN;
                // A ring ends after 6 s of silence or after 25 s in total. For example, a start at
                // t, last high at t+3, checked at t+9.1: it is silent and 9.1 s long, so it counts
                // as a call with no number. A 2-second ring is not counted.
                if (sessiz || sure > ZIL_ZAMAN_ASIMI_SN)
                {
                    _zilAktif = false;
                    if (sure >= ZIL_EN_AZ_SN)
                    {
                        _numarasizZil++;
                        if (_numarasizZil >= UYARI_ESIGI)
                        {
                            // Shown from the second counted ring onward, with the line of the ring
                            // that just ended.
                            SeritGoster(true, "Hat " + _zilHat + "'de çağrı algılandı ama numara gelmedi. Hattınızda arayan numara (CLIP) kapalı olabilir.");
                        }
                    }
                }
            }

            DurumHesapla();
        }

        /// <summary>
        /// The priority is: no device, ringing, no line, new call (under 60 s), older call, idle.
        /// The hero and device card are refreshed from that result.
        /// </summary>
        private void DurumHesapla()
        {
            if (_sahne) return; // ekran görüntüsü durumu sabit tutmak için
            Durum d;
            DateTime simdi = DateTime.Now;
            if (!_cihazVar) d = Durum.CihazYok;
            else if (_zilAktif) d = Durum.Zil;
            else if (HatYokMu(simdi)) d = Durum.HatYok;
            else if (_aramaVar && (simdi - _sonAramaAni).TotalSeconds < YENI_SURE_SN) d = Durum.Yeni;
            else if (_aramaVar) d = Durum.Eski;
            else d = Durum.Bosta;
            if (d != _durum)
            {
                _durum = d;
                // Leaving Yeni for any other state removes the new-row highlight from the list.
                if (d != Durum.Yeni) _liste.YeniVurgusuKaldir();
            }
            _hero.Hal = d;
            _hero.BaskaCihaz = !_cihazVar && _baskaKutu;
            if (d == Durum.Zil) _hero.Hat = _zilHat;
            _hero.Invalidate();

            if (_cihazVar)
            {
                _cihaz.Model = string.IsNullOrEmpty(_cihazUrun) ? Marka.Model : _cihazUrun;
                _cihaz.Seri = string.IsNullOrEmpty(_cihazSeri) ? "—" : _cihazSeri;
                // "No driver" is shown only outside demo and forced-scene modes; otherwise the
                // connected text is used.
                if (!_surucuCalisiyor && !_bas.Demo && _bas.ZorlaDurum == null)
                {
                    _cihaz.DurumMetni = "Sürücü yok";
                    _cihaz.DurumRengi = Tema.Uyari;
                }
                else if (d == Durum.HatYok)
                {
                    _cihaz.DurumMetni = "Bağlı";
                    _cihaz.DurumRengi = Tema.Uyari;
                }
                else
                {
                    _cihaz.DurumMetni = "Bağlı";
                    _cihaz.DurumRengi = Tema.Basari;
                }
            }
            else
            {
                _cihaz.Model = "—";
                _cihaz.Seri = "—";
                _cihaz.DurumMetni = _baskaKutu ? "Başka firmanın cihazı" : "Bulunamadı";
                _cihaz.DurumRengi = _baskaKutu ? Tema.Uyari : Tema.Hata;
                _sinyal.Pasiflestir();
            }
            _cihaz.Invalidate();
            // Checked after the block above, so a missing installation overrides whatever status
            // text was set there.
            if (!_surucuKayitli && !_bas.Demo && _bas.ZorlaDurum == null)
            {
                _cihaz.DurumMetni = "Kurulum eksik";
                _cihaz.DurumRengi = Tema.Hata;
                _cihaz.Invalidate();
            }
        }

        /// <summary>
        /// Example: driver clock started at t and no signal ever gives true at t+61. A signal at
        /// t+70 gives false at t+100 and true again after t+130.
        /// </summary>
        private bool HatYokMu(DateTime simdi)
        {
            if (_bas.Demo) return false;
            if (!_surucuCalisiyor) return false;
            if (_surucuBaslangic == DateTime.MinValue) return false; // henüz çalıştırılmadı
            // Çalıştırıldıktan bir süre sonra devreye girer.
            if ((simdi - _surucuBaslangic).TotalSeconds < HAT_YOK_SN) return false;
            if (_sonSinyalUstu == DateTime.MinValue) return true;
            return (simdi - _sonSinyalUstu).TotalSeconds > HAT_YOK_SN;
        }

        private void SeritGoster(bool goster, string metin)
        {
            // Does nothing when already in the requested state. Otherwise the layout is redone
            // because the strip changes the vertical space.
            if (_serit.Visible == goster && _serit.Metin == metin) return;
            _serit.Metin = metin;
            _serit.Visible = goster;
            Yerlestir();
        }

        /// <summary>
        /// Empty when the driver started correctly.
        /// </summary>
        public string SurucuHatasi { get { return _surucuHata; } }

        // ---------------- demo ----------------
        private void DemoKur()
        {
            // Fakes a connected device with a running driver, so DurumHesapla shows connected and
            // HatYokMu stays off in demo mode.
            _cihazVar = true;
            _cihazUrun = Marka.Model;
            _cihazSeri = "000000000000";
            _surucuKayitli = true;
            _surucuCalisiyor = true;
            _surucuBaslangic = DateTime.Now;
            _sonSinyalUstu = DateTime.Now;
            string[] r = { "0212 000 00 01", "0216 000 00 02", "0312 000 00 03", "0232 000 00 04", "0224 000 00 05",
                           "0242 000 00 06", "0212 000 00 07", "0216 000 00 08", "0312 000 00 09", "0232 000 00 10", "0224 000 00 11" };
            DateTime t = DateTime.Now;
            var satirlar = new List<ListeSatiri>();
            for (int i = 0; i < r.Length; i++)
            {
                AramaKaydi k = new AramaKaydi();
                k.Zaman = t.AddMinutes(-18 * (i + 1));
                k.Hat = (i % 2 == 0) ? 1 : 2;
                k.Numara = r[i].Replace(" ", "");
                k.Seri = _cihazSeri;
                k.Ek = (i == 5) ? "gizli değil" : "";
                _kayitlar.Add(k);
                ListeSatiri s = SatirYap(k, r.Length - i);
                s.Yeni = false;
                satirlar.Add(s);
            }
            _liste.TopluEkle(satirlar);
            _sira = r.Length;
            _alt.Sayac = r.Length;
            BugunuGuncelle();
            // The demo timer is not started under a forced scene, so the scene stays fixed.
            if (_bas.ZorlaDurum == null)
            {
                _demoTik.Interval = 400;
                _demoTik.Tick += DemoTik;
                _demoTik.Start();
            }
        }

        private void DemoTik(object s, EventArgs e)
        {
            _demoAdim++;
            int k = _demoAdim % 100;
            if (k < 10)
            {
                DemoSinyal(1, 2);
            }
            else if (k < 25)
            {
                DemoSinyal(2, ZIL_ESIK + (k % 5) * 9);
            }
            else if (k == 25)
            {
                AramaKaydi kx = new AramaKaydi();
                kx.Zaman = DateTime.Now;
                kx.Hat = 2;
                kx.Numara = "02120000012";
                kx.Seri = _cihazSeri;
                kx.Ek = "";
                kx.HamZaman = DateTime.Now.ToString("MM-dd HH:mm");
                AramaIsle(kx, true);
            }
            else
            {
                DemoSinyal(1, 2);
            }
            DurumHesapla();
        }

        private void DemoSinyal(int hat, int seviye)
        {
            // Only the chosen line gets the level; the other is set to 1.
            _s1 = (hat == 1) ? seviye : 1;
            _s2 = (hat == 2) ? seviye : 1;
            _sinyal.Ayarla(1, _s1, true);
            _sinyal.Ayarla(2, _s2, true);
            if (Math.Max(_s1, _s2) > 0) _sonSinyalUstu = DateTime.Now;
            if (Math.Max(_s1, _s2) >= ZIL_ESIK)
            {
                if (!_zilAktif) { _zilAktif = true; _zilBas = DateTime.Now; }
                _zilHat = hat;
                _zilSonYuksek = DateTime.Now;
            }
            else if (_zilAktif && (DateTime.Now - _zilSonYuksek).TotalSeconds > 2)
            {
                _zilAktif = false;
            }
        }

        // ---------------- ekran görüntüsü sahneleri ----------------
        private void SahneKur(string ad)
        {
            // Both timers stop so nothing changes the scene afterwards.
            _tik.Stop();
            _demoTik.Stop();
            switch (ad)
            {
                case "cihazyok":
                    _cihazVar = false;
                    _aramaVar = false;
                    _liste.Temizle();
                    _kayitlar.Clear();
                    _alt.Sayac = 0;
                    _sinyal.Pasiflestir();
                    _cihaz.Model = "—";
                    _cihaz.Seri = "—";
                    _cihaz.DurumMetni = "Bulunamadı";
                    _cihaz.DurumRengi = Tema.Hata;
                    _durum = Durum.CihazYok;
                    break;
                case "baskacihaz":
                    _cihazVar = false;
                    _baskaKutu = true;
                    _aramaVar = false;
                    _liste.Temizle();
                    _kayitlar.Clear();
                    _alt.Sayac = 0;
                    _sinyal.Pasiflestir();
                    _cihaz.Model = "—";
                    _cihaz.Seri = "—";
                    _cihaz.DurumMetni = "Başka firmanın cihazı";
                    _cihaz.DurumRengi = Tema.Uyari;
                    _hero.BaskaCihaz = true;
                    _durum = Durum.CihazYok;
                    break;
                case "hatyok":
                    _cihazVar = true;
                    _sinyal.Ayarla(1, 0, true);
                    _sinyal.Ayarla(2, 0, true);
                    _liste.Temizle();
                    _kayitlar.Clear();
                    _alt.Sayac = 0;
                    _aramaVar = false;
                    _cihaz.Model = _cihazUrun;
                    _cihaz.Seri = _cihazSeri;
                    _cihaz.DurumMetni = "Bağlı";
                    _cihaz.DurumRengi = Tema.Uyari;
                    _durum = Durum.HatYok;
                    break;
                case "bosta":
                    _cihazVar = true;
                    _sinyal.Ayarla(1, 2, true);
                    _sinyal.Ayarla(2, 1, true);
                    _cihaz.Model = _cihazUrun;
                    _cihaz.Seri = _cihazSeri;
                    _cihaz.DurumMetni = "Bağlı";
                    _cihaz.DurumRengi = Tema.Basari;
                    _aramaVar = false;
                    _durum = Durum.Bosta;
                    break;
                case "zil":
                    _cihazVar = true;
                    _sinyal.Ayarla(1, 10, true);
                    _sinyal.Ayarla(2, 78, true);
                    _cihaz.Model = _cihazUrun;
                    _cihaz.Seri = _cihazSeri;
                    _cihaz.DurumMetni = "Bağlı";
                    _cihaz.DurumRengi = Tema.Basari;
                    _zilHat = 2;
                    _hero.Hat = 2;
                    _durum = Durum.Zil;
                    break;
                case "serit":
                    _cihazVar = true;
                    _sinyal.Ayarla(1, 10, true);
                    _sinyal.Ayarla(2, 2, true);
                    _cihaz.Model = _cihazUrun;
                    _cihaz.Seri = _cihazSeri;
                    _cihaz.DurumMetni = "Bağlı";
                    _cihaz.DurumRengi = Tema.Basari;
                    // The state depends on whether a call was already on record before the scene.
                    _durum = _aramaVar ? Durum.SeritEski : Durum.Serit;
                    SeritGoster(true, "Hat 2'de çağrı algılandı ama numara gelmedi. Hattınızda arayan numara (CLIP) kapalı olabilir.");
                    break;
                case "eski":
                case "yeni":
                // Unknown scene names fall through to the same branch as "yeni".
                default:
                    // cihaz bağlı, bir arama geçmiş
                    _cihazVar = true;
                    _sinyal.Ayarla(1, 10, true);
                    _sinyal.Ayarla(2, 78, true);
                    _cihaz.Model = _cihazUrun;
                    _cihaz.Seri = _cihazSeri;
                    _cihaz.DurumMetni = "Bağlı";
                    _cihaz.DurumRengi = Tema.Basari;
                    AramaKaydi k = new AramaKaydi();
                    k.Zaman = DateTime.Now;
                    k.Hat = 2;
                    k.Numara = "02120000012";
                    k.Seri = _cihazSeri;
                    k.Ek = "";
                    // Runs before _sahne is set, so DurumHesapla still runs inside AramaIsle; its
                    // hero state is overwritten below. Passing false skips history, sound and
                    // clipboard.
                    AramaIsle(k, false);
                    if (ad == "eski")
                    {
                        // Moved 14 minutes back, past the 60-second new-call window.
                        _sonAramaAni = DateTime.Now.AddMinutes(-14);
                        _hero.AramaAni = _sonAramaAni;
                        _liste.YeniVurgusuKaldir();
                        _durum = Durum.Eski;
                    }
                    else
                    {
                        _durum = Durum.Yeni;
                    }
                    break;
            }
            // Set after the switch, from here on DurumHesapla returns at once.
            _sahne = true;
            _hero.Hal = _durum;
            _hero.Invalidate();
            _cihaz.Invalidate();
            _sinyal.Invalidate();
            _alt.Invalidate();
            Invalidate();
        }

        // ---------------- yaşam döngüsü ----------------
        protected override void WndProc(ref Message m)
        {
            // A message recognised by TekOrnek.OneGetirMesajiMi brings this window forward, resets
            // the title and is not passed to the base procedure.
            if (TekOrnek.OneGetirMesajiMi(m)) { TekOrnek.OneGetir(this); Text = Marka.Baslik; return; }
            base.WndProc(ref m);
        }
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            Text = Marka.Baslik; // başlık arama sırasında değişebilir; geri al
        }
        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            // F1 opens help from anywhere in the window.
            if (k == Keys.F1) { YardimAc(); return true; }
            return base.ProcessCmdKey(ref m, k);
        }

        private void AyarlariYaz()
        {
            try
            {
                Ayar.Buyutulmus = WindowState == FormWindowState.Maximized;
                // Uses the live bounds in the normal state and RestoreBounds otherwise, so the
                // saved geometry is the restored one.
                Rectangle r = WindowState == FormWindowState.Normal ? new Rectangle(Location, ClientSize) : RestoreBounds;
                Ayar.PencereX = r.X;
                Ayar.PencereY = r.Y;
                // Sizes are divided by the scale before saving, and Kur passes them through Dpi.P
                // again on the next start. Nothing is saved when the scale is not positive.
                if (Dpi.Olcek > 0f)
                {
                    Ayar.PencereGenislik = (int)Math.Round((WindowState == FormWindowState.Normal ? ClientSize.Width : r.Width) / Dpi.Olcek);
                    Ayar.PencereYukseklik = (int)Math.Round((WindowState == FormWindowState.Normal ? ClientSize.Height : r.Height) / Dpi.Olcek);
                }
                for (int i = 0; i < _liste.Sutunlar.Count; i++)
                {
                    ListeSutunu sut = _liste.Sutunlar[i];
                    // Only columns with a positive width are saved, so the stretching column is
                    // skipped.
                    if (sut.Genislik > 0) Ayar.SutunGenislik[sut.Anahtar] = sut.Genislik;
                }
                Ayar.Kaydet();
            }
            catch { }
        }

        public void Cik()
        {
            // Runs only once; later calls return at once.
            if (_gercektenCik) return;
            _gercektenCik = true;
            // Stops the polling loop within one sleep slice.
            _dur = true;
            // A background thread calls Cidv5Surucu.ShutdownProcess(0) after 2 s, so that call
            // happens even if the steps below stall.
            new Thread(delegate () { Thread.Sleep(2000); Cidv5Surucu.ShutdownProcess(0); }) { IsBackground = true }.Start();
            // Each step below sits in its own try, so one failure does not skip the rest.
            try { Hide(); } catch { }
            try { _tik.Stop(); } catch { }
            try { _demoTik.Stop(); } catch { }
            try { if (_kablo != null) _kablo.Durdur(); } catch { }
            try
            {
                Cidv5Surucu.CallerId -= AramaGeldi;
                Cidv5Surucu.Signal -= SinyalGeldi;
            }
            catch { }
            // Geometry and column widths are written before the tray is disposed and the process
            // is ended.
            AyarlariYaz();
            try { if (_tepsi != null) { _tepsi.ZorlaCik(); _tepsi.Dispose(); } } catch { }
            Cidv5Surucu.ShutdownProcess(0);
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // A cancelled close leaves the application running; otherwise it shuts down through
            // Cik.
            if (e.Cancel) return;
            Cik();
        }
    }
}
