using System;
using System.Collections.Generic;
using System.Threading;

namespace ArayanNumara
{
    /// <summary>
    /// Kablo kılavuzunun bir sahnesi: duvar hattının takılacağı HAT girişi (1 ya da 2), hattın
    /// çıkarılacağı HAT girişi (0: yok), telefonun kablosunun da TELEFON girişine takılıp takılmadığı
    /// ve iki hattın birden (HAT 1 ve HAT 2) gösterilip gösterilmediği.
    /// </summary>
    public sealed class KabloSahnesi
    {
        public readonly int Hat;
        public readonly int Tasi;
        public readonly bool Ikili;
        public readonly bool Ikisi;

        public KabloSahnesi(int hat, int tasi) : this(hat, tasi, false, false) { }

        public KabloSahnesi(int hat, int tasi, bool ikili, bool ikisi)
        {
            Hat = hat;
            Tasi = tasi;
            Ikili = ikili;
            Ikisi = ikisi;
        }
    }

    /// <summary>Kablo izinin verdiği öneri: gösterilecek sahne.</summary>
    public sealed class KabloOlayi
    {
        public readonly KabloSahnesi Sahne;

        public KabloOlayi(KabloSahnesi sahne) { Sahne = sahne; }
    }

    /// <summary>
    /// OkunanYol'daki P890N'in kablo izi: bildirilen her aramanın hangi hattan geldiği. Program
    /// çalışırken takılan cihaz için bağlantı önerisi, ilk araması HAT 2'den gelen cihaz için hattı
    /// HAT 1'e taşıma önerisi verir. Bildirim her iş parçacığından çağrılabilir.
    /// </summary>
    public sealed class KabloOkuyucu
    {
        public Action<KabloOlayi> Bildirim;

        /// <summary>Uygulamanın yerleşik kablo kayıtları: "yok", "var" (P890N örnek yolda), "hat N".</summary>
        static readonly Dictionary<string, string[]> Kayitlar = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "bagla", new[] { "yok", "yok", "var" } },
            { "coz", new[] { "var", "var", "hat 2" } },
        };
        const string KayitYolu = @"\\?\hid#vid_2a1f&pid_0890#kayit#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        const int KayitAdimMs = 800;

        readonly object _kilit = new object();
        volatile bool _acik;
        string _yol;
        bool _yokGoruldu;
        bool _baska;
        readonly bool[] _hatlar = new bool[3];
        bool _tasimaVerildi;

        public string OkunanYol { get { lock (_kilit) return _yol; } }

        public void Baslat() { _acik = true; }

        public void Durdur() { _acik = false; }

        /// <summary>
        /// Her yoklamada P890N'in yolu; yokken null. Yeni bir yol yeni bir iz başlatır; null
        /// OkunanYol'u korur.
        /// </summary>
        public void YolAyarla(string yol)
        {
            KabloOlayi o = null;
            lock (_kilit)
            {
                if (!_acik) return;
                if (yol == null) { _yokGoruldu = true; return; }
                if (!string.Equals(yol, _yol, StringComparison.OrdinalIgnoreCase))
                {
                    _yol = yol;
                    IziSifirla();
                }
                // Bir önceki yoklamada yoktu: cihaz program çalışırken takıldı.
                if (_yokGoruldu) o = new KabloOlayi(new KabloSahnesi(1, 0, true, false));
                _yokGoruldu = false;
            }
            Bildir(o);
        }

        /// <summary>OkunanYol'da başka firmanın kutusu yanıt veriyorsa onun yolu, yoksa null.</summary>
        public void BaskaKutuAyarla(string yol)
        {
            lock (_kilit)
            {
                if (!_acik) return;
                _baska = yol != null;
                if (_baska) IziSifirla();
            }
        }

        /// <summary>Hattı bilinen bir arama geldi.</summary>
        public void CagriIpucu(int hat)
        {
            KabloOlayi o = null;
            lock (_kilit)
            {
                if (!_acik || _yol == null || _baska || hat < 1 || hat > 2) return;
                if (hat == 2 && !_hatlar[1] && !_hatlar[2] && !_tasimaVerildi)
                {
                    _tasimaVerildi = true;
                    o = new KabloOlayi(new KabloSahnesi(1, 2));
                }
                _hatlar[hat] = true;
            }
            Bildir(o);
        }

        /// <summary>
        /// Canlı giriş yerine Baslangic.KabloKayit'in adlandırdığı yerleşik kaydı arka planda
        /// oynatır; bilinmeyen bir ad hiçbir şey oynatmaz.
        /// </summary>
        public void KayitOynat(string kayit)
        {
            string[] adimlar;
            if (kayit == null || !Kayitlar.TryGetValue(kayit, out adimlar)) return;
            _acik = true;
            new Thread(delegate ()
            {
                foreach (string a in adimlar)
                {
                    Thread.Sleep(KayitAdimMs);
                    if (!_acik) return;
                    if (a == "yok") YolAyarla(null);
                    else if (a == "var") YolAyarla(KayitYolu);
                    else CagriIpucu(int.Parse(a.Substring(4)));
                }
            }) { IsBackground = true, Name = "kablo-kaydi" }.Start();
        }

        void IziSifirla()
        {
            _hatlar[1] = _hatlar[2] = false;
            _tasimaVerildi = false;
        }

        void Bildir(KabloOlayi o)
        {
            Action<KabloOlayi> b = Bildirim;
            if (o != null && b != null) b(o);
        }
    }
}
