/*
 * Loads the CIDv5 caller ID driver as a COM object from its registered class id. It subscribes an
 * event sink through a connection point and calls the driver's Start method late-bound. The sink
 * forwards call and signal events to AramaOlayi and SinyalOlayi, which build CidCall and CidStatus
 * objects. Post then raises CallerId and Signal on the thread of the control given to Attach.
 * Baslat tries only once and caches the outcome, and _last keeps the latest line levels for
 * guessing a missing line.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TelraTro.CallerId
{
    /// <summary>
    /// CIDv5 Caller ID surucusunu COM uzerinden baslatir; OnCallerID ve OnSignalA
    /// olaylarini CallerId ve Signal olaylari olarak UI thread'ine tasir.
    /// </summary>
    public static class Cidv5Surucu
    {
        // Surucunun varsayilan CLSID'si ve ProgID'si. Kayit HKCR\CLSID\<clsid>\InprocServer32
        // altinda aranir.
        public const string VarsayilanClsid = "{EEA18052-171F-4293-8598-AB6E1D7257B2}";
        public const string ProgId = "cidv5callerid.CIDv5";

        /// <summary>
        /// Returned by Baslat; replaced by the real outcome on the first call.
        /// </summary>
        static SurucuSonucu _sonuc = SurucuSonucu.Yuklenemedi;

        static readonly Guid OlayArayuzu = new Guid("B6A36C9A-2DC9-4CEF-AF6E-D6DDD2F91CC4");

        /// <summary>
        /// The HRESULT that COM reports for a class that is not registered; BaslatIc maps it to
        /// KayitYok.
        /// </summary>
        const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        static object _denetim;                   // surucu denetim nesnesi
        static Cidv5OlayAlici _alici;
        static IConnectionPoint _baglanti;
        /// <summary>
        /// Cookie returned by Advise, needed later to Unadvise the sink.
        /// </summary>
        static int _cerez;
        static bool _denendi;
        static bool _calisiyor;
        static Control _ui;                       // UI thread'e gecis icin pencere

        public static event Action<CidCall> CallerId;
        public static event Action<CidStatus> Signal;
        public static CidStatus Last { get { return _last; } }

        public static bool IsRunning { get { return _calisiyor; } }

        /// <summary>Olaylarin teslim edilecegi UI denetimi.</summary>
        public static void Attach(Control uiControl) { _ui = uiControl; }

        // ---------------------------------------------------------------- baslat/durdur

        public static SurucuSonucu KayitDenetle(string clsid)
        {
            // Checks registration and file presence without creating the object, so unlike Baslat
            // it can be repeated.
            Guid g = SinifKimligi(clsid);
            string dll;
            if (!KayitliMi(g, out dll)) return SurucuSonucu.KayitYok;
            if (DosyaEksikMi(dll)) return SurucuSonucu.DosyaYok;
            return SurucuSonucu.Tamam;
        }

        public static SurucuSonucu Baslat(string clsid)
        {
            // Only the first call does any work; later calls return the cached result, even a
            // failure, without retrying.
            if (_denendi) return _sonuc;
            _denendi = true;
            _sonuc = BaslatIc(clsid);

            _calisiyor = _sonuc == SurucuSonucu.Tamam;
            return _sonuc;
        }

        private static SurucuSonucu BaslatIc(string clsid)
        {
            Guid g = SinifKimligi(clsid);
            string dll;
            if (!KayitliMi(g, out dll))
            {
                SonHata = "sinif kayitli degil " + g.ToString("B");
                return SurucuSonucu.KayitYok;
            }

            object nesne;
            Type t;
            try
            {
                t = Type.GetTypeFromCLSID(g);
                nesne = Activator.CreateInstance(t);
            }
            catch (Exception e)
            {
                // Class-not-registered means KayitYok even though the registry key was found. A
                // rooted DLL path missing on disk means DosyaYok, and anything else means
                // Yuklenemedi.
                int hr = HataKodu(e);
                SonHata = "olusturulamadi " + Hex(hr) + " " + (dll ?? "") + " :: " + Ic(e).Message;
                if (hr == REGDB_E_CLASSNOTREG) return SurucuSonucu.KayitYok;
                return DosyaEksikMi(dll) ? SurucuSonucu.DosyaYok : SurucuSonucu.Yuklenemedi;
            }

            Cidv5OlayAlici alici;
            IConnectionPointContainer kapsayici;
            Guid arayuz;
            IConnectionPoint baglanti;
            int cerez;
            try
            {
                alici = new Cidv5OlayAlici();
                kapsayici = (IConnectionPointContainer)nesne;

                arayuz = OlayArayuzu;
                // Finds the connection point for the driver's event interface; Advise registers
                // the sink and returns the cookie that Unadvise needs.
                kapsayici.FindConnectionPoint(ref arayuz, out baglanti);
                baglanti.Advise(alici, out cerez);

                // Stored before calling Start so that, if Start throws, the catch below can
                // unadvise this sink. If FindConnectionPoint or Advise fails, _baglanti is still
                // null and nothing is unadvised.
                _denetim = nesne;
                _alici = alici;
                _baglanti = baglanti;
                _cerez = cerez;

                // surucuyu baslat
                nesne.GetType().InvokeMember("Start", BindingFlags.InvokeMethod, null, nesne, null);

                SonHata = "";
                return SurucuSonucu.Tamam;
            }
            catch (Exception e)
            {
                SonHata = "baslatilamadi " + Hex(HataKodu(e)) + " :: " + Ic(e).Message;
                try
                {
                    if (_baglanti != null) _baglanti.Unadvise(_cerez);
                }
                catch { }
                _baglanti = null; _alici = null; _denetim = null;
                // Releases the runtime callable wrapper's reference to the driver object created
                // above.
                try { Marshal.ReleaseComObject(nesne); } catch { }
                return SurucuSonucu.Yuklenemedi;
            }
        }

        // Bos kimlikte VarsayilanClsid kullanilir; gecersiz kimlik Guid.Empty olur.
        private static Guid SinifKimligi(string clsid)
        {
            // Guid.Empty then makes KayitliMi return false, so Baslat and KayitDenetle report
            // KayitYok.
            if (string.IsNullOrEmpty(clsid)) clsid = VarsayilanClsid;
            try { return new Guid(clsid.Trim()); }
            catch { return Guid.Empty; }
        }

        private static bool KayitliMi(Guid g, out string yol)
        {
            yol = null;
            if (g == Guid.Empty) return false;
            try
            {
                using (RegistryKey k = Registry.ClassesRoot.OpenSubKey("CLSID\\" + g.ToString("B") + "\\InprocServer32"))
                {
                    if (k == null) return false;
                    // The key's default value is the DLL path; it may be null, which DosyaEksikMi
                    // treats as not missing.
                    yol = k.GetValue("") as string;
                    return true;
                }
            }
            catch
            {
                // HKCR okunamadiysa olusturma yine de denensin.
                return true;
            }
        }

        /// <summary>
        /// Only rooted paths are checked, after stripping quotes and expanding variables such as
        /// %SystemRoot%. A bare file name, a null path or any error counts as not missing.
        /// </summary>
        private static bool DosyaEksikMi(string yol)
        {
            if (string.IsNullOrEmpty(yol)) return false;
            try
            {
                string d = Environment.ExpandEnvironmentVariables(yol.Trim().Trim('"'));
                return System.IO.Path.IsPathRooted(d) && !System.IO.File.Exists(d);
            }
            catch { return false; }
        }

        // TargetInvocationException'in icindeki asil hatayi dondurur.
        private static Exception Ic(Exception ex)
        {
            TargetInvocationException tie = ex as TargetInvocationException;
            return tie != null && tie.InnerException != null ? tie.InnerException : ex;
        }

        static int HataKodu(Exception ex)
        {
            try { return Marshal.GetHRForException(Ic(ex)); }
            catch { return 0; }
        }

        private static string Hex(int hr)
        {
            // Eight upper-case hex digits of the two's-complement value, e.g. REGDB_E_CLASSNOTREG
            // prints as 0x80040154.
            return "0x" + hr.ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Surucuye komut gonderir. Surucu calismiyorsa ya da sonuc yoksa "" doner.
        /// </summary>
        public static string Komut(string komut)
        {
            object nesne = _denetim;
            // Refuses commands unless Baslat succeeded and the driver object is still held.
            if (nesne == null || !_calisiyor) return "";
            try
            {
                // Late-bound call to the driver's Command method; a non-string result or any
                // exception yields an empty string.
                object sonuc = nesne.GetType().InvokeMember(
                    "Command", BindingFlags.InvokeMethod, null, nesne, new object[] { komut });
                return (sonuc as string) ?? "";
            }
            catch { return ""; }
        }

        public static void ShutdownProcess(int exitCode)
        {
            try
            {
                // Ends the current process with the given code; ExitProcess is reached only if
                // TerminateProcess throws or returns.
                TerminateProcess(GetCurrentProcess(), (uint)exitCode);
            }
            catch { }
            ExitProcess((uint)exitCode);
        }

        // ---------------------------------------------------------------- geri cagirimlar

        [DllImport("kernel32.dll", EntryPoint = "ExitProcess")]
        private static extern void ExitProcess(uint code);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess")]
        private static extern bool TerminateProcess(IntPtr h, uint code);

        /// <summary>Surucunun OnCallerID olayi, COM olay arayuzu uzerinden gelir.</summary>
        internal static void AramaOlayi(string ser, string line, string num, string dt, string other)
        {
            try
            {
                // The previous status is read once, so the line guess below works from one object.
                CidStatus onceki = _last;
                CidCall c = new CidCall();
                c.DeviceSerial = ser ?? "";
                c.RawLine = line ?? "";
                c.Number = num ?? "";
                c.RawDateTime = dt ?? "";
                c.Other = other ?? "";
                c.ReceivedAt = DateTime.Now;

                DateTime stamp;
                // The driver's timestamp has no year; TryParseStamp supplies it from ReceivedAt,
                // and an unreadable timestamp falls back to ReceivedAt itself.
                c.StampParsed = CidCall.TryParseStamp(c.RawDateTime, c.ReceivedAt, out stamp);
                c.Stamp = c.StampParsed ? stamp : c.ReceivedAt;

                int hat;
                if (int.TryParse(c.RawLine.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out hat) && hat >= 1 && hat <= 4)
                {
                    c.Line = hat;
                    c.LineFromDriver = true;
                }
                else
                {
                    // Surucu gecerli hat vermezse en yogun zil seviyesindeki hat,
                    // o da yoksa 1 kullanilir.
                    int yogun = onceki != null ? onceki.BusiestLine(RingThreshold) : 0;
                    c.Line = yogun > 0 ? yogun : 1;
                    c.LineFromDriver = false;
                }

                // The CidCall is fully built before posting; an exception anywhere in this method
                // is swallowed and the call is not delivered.
                Post(delegate
                {
                    Action<CidCall> a = CallerId; if (a != null) a(c);
                });
            }
            catch { }
        }

        internal static void SinyalOlayi(string l1, string l2, string l3, string l4)
        {
            try
            {
                // Hat basina sinyal seviyeleri.
                CidStatus s = new CidStatus();
                // Unreadable or empty level text counts as 0.
                s.S1 = Seviye(l1);
                s.S2 = Seviye(l2);
                s.S3 = Seviye(l3);
                s.S4 = Seviye(l4);
                // Model and serial are copied from the cache now, then refreshed on the posting
                // side by KimlikYenile before Signal fires.
                s.Model = _model;
                s.Serial = _seri;
                // Published before posting, so a call arriving next can use these levels even
                // before Signal handlers run.
                _last = s;

                Post(delegate
                {
                    KimlikYenile(s);
                    Action<CidStatus> a = Signal; if (a != null) a(s);
                });
            }
            catch { }
        }

        // Model ve seri surucuden en fazla 2 saniyede bir sorgulanir.
        private static void KimlikYenile(CidStatus s)
        {
            DateTime su = DateTime.Now;
            // The driver is queried at most every 2 seconds; the second test also forces a query
            // if the clock has moved backwards.
            if ((su - _kimlikZamani).TotalSeconds >= 2.0 || su < _kimlikZamani)
            {
                _kimlikZamani = su;
                _model = Komut("devicemodel");
                _seri = Komut("deviceserial");
            }
            s.Model = _model;
            s.Serial = _seri;
        }

        private static int Seviye(string s)
        {
            int n;
            return int.TryParse((s ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        /// <summary>
        /// Uses BeginInvoke when the attached control has a live handle. Without one, or before
        /// Attach, work runs synchronously on the calling thread. Errors, including a control
        /// disposed in between, are swallowed.
        /// </summary>
        private static void Post(MethodInvoker work)
        {
            Control c = _ui;
            try
            {
                if (c != null && c.IsHandleCreated && !c.IsDisposed)
                {
                    c.BeginInvoke(work);
                }
                else
                {
                    work();
                }
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            catch { }
        }

        // En yogun hatti secerken asilmasi gereken zil seviyesi esigi.
        public static int RingThreshold = 8;
        /// <summary>
        /// Set by BaslatIc: empty on success, otherwise a short description with the HRESULT and
        /// the exception message.
        /// </summary>
        public static string SonHata = "";

        /// <summary>
        /// Never null, since it starts as an empty status and is replaced by each SinyalOlayi. It
        /// is written in SinyalOlayi and read by Last and AramaOlayi.
        /// </summary>
        private static volatile CidStatus _last = new CidStatus();
        /// <summary>
        /// MinValue makes the first KimlikYenile query the driver.
        /// </summary>
        private static DateTime _kimlikZamani = DateTime.MinValue;
        private static string _model = "";
        private static string _seri = "";
    }

    /// <summary>
    /// CIDv5 olay alicisi; olaylari Cidv5Surucu'ya iletir.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class Cidv5OlayAlici : ICidv5Olaylari
    {
        public void OnCreate() { }

        public void OnCallerID(string DeviceID, string Line, string PhoneNumber, string DateTime, string OtherText)
        {
            Cidv5Surucu.AramaOlayi(DeviceID, Line, PhoneNumber, DateTime, OtherText);
        }

        public void OnSignalA(string L1, string L2, string L3, string L4, string L5, string L6, string L7, string L8)
        {
            // Only L1 to L4 are forwarded; L5 to L8 are ignored.
            Cidv5Surucu.SinyalOlayi(L1, L2, L3, L4);
        }
    }
}
