using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace ArayanNumara.Tests
{
    public class KabloTestleri
    {
        const string Yol = @"\\?\hid#vid_2a1f&pid_0890#1";

        static KabloOkuyucu Okuyucu(List<KabloSahnesi> gelen)
        {
            var k = new KabloOkuyucu { Bildirim = o => { lock (gelen) gelen.Add(o.Sahne); } };
            k.Baslat();
            return k;
        }

        [Fact]
        public void CalisirkenTakilanCihaz_BaglantiOnerisiAlir()
        {
            var gelen = new List<KabloSahnesi>();
            var k = Okuyucu(gelen);
            // The null first path marks the device as absent at start, so the path that follows
            // counts as newly plugged in. Repeating that path adds no second hint.
            k.YolAyarla(null);
            k.YolAyarla(Yol);
            k.YolAyarla(Yol);
            Assert.Equal(Yol, k.OkunanYol);
            var s = Assert.Single(gelen);
            Assert.Equal(1, s.Hat); Assert.Equal(0, s.Tasi); Assert.True(s.Ikili); Assert.False(s.Ikisi);

            // Açılışta zaten takılı olan cihaz için öneri yok; yokken OkunanYol korunur.
            gelen.Clear();
            var k2 = Okuyucu(gelen);
            // Here the first path seen is a device already present at start, which earns no hint.
            k2.YolAyarla(Yol);
            k2.YolAyarla(null);
            Assert.Equal(Yol, k2.OkunanYol);
            Assert.Empty(gelen);
        }

        [Fact]
        public void IlkAramasiHat2denGelen_HattiTasimaOnerisiBirKez()
        {
            var gelen = new List<KabloSahnesi>();
            var k = Okuyucu(gelen);
            k.CagriIpucu(2);                 // henüz izlenen cihaz yok
            k.YolAyarla(Yol);
            k.CagriIpucu(2);
            k.CagriIpucu(2);
            var s = Assert.Single(gelen);
            Assert.Equal(1, s.Hat); Assert.Equal(2, s.Tasi);

            // İlk araması HAT 1'den gelen cihaz için öneri yok; yeni yol yeni bir izdir.
            gelen.Clear();
            k.YolAyarla(Yol + "b");
            k.CagriIpucu(1);
            k.CagriIpucu(2);
            Assert.Empty(gelen);

            // Yolda başka firmanın kutusu yanıt verirken iz düşer, öneri verilmez.
            k.YolAyarla(Yol + "c");
            k.BaskaKutuAyarla(Yol + "c");
            k.CagriIpucu(2);
            Assert.Empty(gelen);

            // After Durdur, neither paths nor call hints produce hints.
            k.Durdur();
            k.YolAyarla(Yol + "d");
            k.CagriIpucu(2);
            Assert.Empty(gelen);
        }

        static List<KabloSahnesi> Oynat(string kayit, int ms)
        {
            var gelen = new List<KabloSahnesi>();
            var k = new KabloOkuyucu { Bildirim = o => { lock (gelen) gelen.Add(o.Sahne); } };
            // KayitOynat runs without Baslat and plays out over time, so the sleep sets how much
            // of the recording plays before Durdur.
            k.KayitOynat(kayit);
            Thread.Sleep(ms);
            k.Durdur();
            lock (gelen) return new List<KabloSahnesi>(gelen);
        }

        [Fact]
        public void Kayitlar_BaglaVeCozOnerisiniVerir_BilinmeyenAdOynamaz()
        {
            var bagla = Assert.Single(Oynat("bagla", 4000));
            Assert.True(bagla.Ikili);
            var coz = Assert.Single(Oynat("coz", 4000));
            Assert.Equal(2, coz.Tasi);
            Assert.Empty(Oynat("baska", 3000));
            // Durdur oynatmayı keser.
            Assert.Empty(Oynat("coz", 1000));
        }
    }
}
