/*
 * Runs WinForms windows in process after Ortam.Hazirla. The constructor calls it so that each
 * test, which gets its own instance, starts prepared. Bul finds controls by type and text, and the
 * tests drive them as a user would.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ArayanNumara.Tests
{
    public class PencereTestleri
    {
        public PencereTestleri() { Ortam.Hazirla(); }

        static T Bul<T>(Control kap, Func<T, bool> kosul) where T : Control
        {
            return kap.Controls.OfType<T>().First(kosul);
        }

        [Fact]
        public void Ayarlar_IsaretHemenAyarlarIniyeYazilir()
        {
            // Saving true first makes the change to the file below observable.
            Ayar.Ses = true;
            Ayar.Kaydet();
            int degisti = 0;
            using (var p = new AyarlarPenceresi())
            {
                p.DegisiklikOldu += delegate { degisti++; };
                // Ticking the box writes the setting and the ini file at once and raises
                // DegisiklikOldu once. The window is then disposed without any confirmation.
                Bul<KoyuOnay>(p, k => k.Text == "Sesli uyarı").Isaretli = false;
            }
            Assert.False(Ayar.Ses);
            Assert.Equal(1, degisti);
            Assert.Contains("ses = 0", File.ReadAllText(Ayar.IniYolu));
        }

        [Fact]
        public void HatKontrolu_BirDahaGostermeKutusuDondurulur()
        {
            // Goster blocks until its window closes, so a form timer on the same message loop
            // finds the window, stops itself, ticks the box and clicks Tamam. The true returned
            // reflects that box's state.
            var zaman = new Timer { Interval = 200 };
            zaman.Tick += delegate
            {
                UyariPenceresi p = Application.OpenForms.OfType<UyariPenceresi>().FirstOrDefault();
                if (p == null || !p.Visible) return;
                zaman.Stop();
                Bul<KoyuOnay>(p, k => true).Isaretli = true;
                Bul<KoyuDugme>(p, d => d.Text == "Tamam").PerformClick();
            };
            zaman.Start();
            Assert.True(UyariPenceresi.Goster(null, false));
            zaman.Dispose();
        }

        [Fact]
        public void BaskaCihazPenceresi_KapatDugmesiKapatir()
        {
            MetinPenceresi p = BaskaCihazPenceresi.Olustur();
            Assert.Equal("Başka firmanın cihazı", p.Text);
            p.Show();
            Bul<KoyuDugme>(p, d => d.Text == "Kapat").PerformClick();
            Assert.True(p.IsDisposed || !p.Visible);
        }

        [Fact]
        public void BaskaCihazUyarisi_HerTakilistaBirKez()
        {
            // A warning is due only for another make's box whose plug-in count is non-zero and
            // differs from the last warned count. For example, 3 after 0 or 4 after 3 warns, but 3
            // after 3 does not.
            Assert.True(AnaPencere.BaskaUyarisiGerekir(true, 3, 0));
            Assert.False(AnaPencere.BaskaUyarisiGerekir(true, 3, 3));
            Assert.True(AnaPencere.BaskaUyarisiGerekir(true, 4, 3));
            Assert.False(AnaPencere.BaskaUyarisiGerekir(true, 0, 0));
            Assert.False(AnaPencere.BaskaUyarisiGerekir(false, 4, 3));
        }
    }
}
