using System;
using System.Drawing;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>
    /// "Telefon hattı kontrolü": aramaların geldiğini ama numaranın hattın arayan numarayı gösterme
    /// (CLIP) özelliğine bağlı olduğunu anlatır.
    /// </summary>
    public class UyariPenceresi : CerceveSizForm
    {
        readonly KoyuOnay _gosterme = new KoyuOnay();

        const string Govde1 = "Cihaz aramaları duyar; ancak arayanın numarasını okuyabilmesi için hattınızda " +
            "arayan numarayı gösterme (CLIP) özelliğinin AÇIK olması gerekir. Zil çalması tek başına yeterli değildir.";
        const string Govde2 = "Telefon makinenizin ekranında yalnız “Gelen arama” yazıyorsa CLIP kapalıdır. Hattınızın " +
            "operatörünü arayıp bu özelliği açtırın. Türk Telekom için: 444 1 444. Diğer operatörler için kendi " +
            "müşteri hizmetleri numarasını kullanın.";

        UyariPenceresi(bool gosterme)
        {
            FormBorderStyle = FormBorderStyle.None;
            BoyutlanabilirKenar = false;
            ShowInTaskbar = false;
            Text = "Telefon hattı kontrolü";
            ClientSize = Dpi.S(640, 560);

            BaslikCubugu tb = new BaslikCubugu();
            tb.Urun = Text;
            tb.Menuler = new string[0];
            tb.BuyutmeDugmesi = false;
            tb.KucultmeDugmesi = false;
            tb.Kapat += delegate { Close(); };
            tb.SetBounds(0, 0, ClientSize.Width, Dpi.P(36));
            Controls.Add(tb);

            KoyuDugme tamam = new KoyuDugme();
            tamam.Text = "Tamam";
            tamam.Tur = DugmeTuru.Birincil;
            tamam.Font = Tema.UyariDugme;
            tamam.Height = Dpi.P(36);
            tamam.Width = tamam.TercihEdilenGenislik(56);
            tamam.Location = new Point(ClientSize.Width - Dpi.P(28) - tamam.Width, ClientSize.Height - Dpi.P(56));
            tamam.Click += delegate { Close(); };
            Controls.Add(tamam);

            _gosterme.Text = "Bu uyarıyı bir daha gösterme";
            _gosterme.Height = Dpi.P(24);
            _gosterme.Sessiz(gosterme);
            _gosterme.Sigdir();
            _gosterme.Location = new Point(Dpi.P(28), tamam.Top + (tamam.Height - _gosterme.Height) / 2);
            Controls.Add(_gosterme);

            AcceptButton = tamam;
            tamam.Select();
        }

        /// <summary>
        /// Pencereyi kalıcı olarak gösterir; kapandığında "bir daha gösterme" kutusunun durumunu
        /// döndürür. Sahip yoksa ekranın ortasında açılır.
        /// </summary>
        public static bool Goster(IWin32Window sahip, bool gosterme)
        {
            using (UyariPenceresi p = new UyariPenceresi(gosterme))
            {
                p.StartPosition = sahip != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
                p.ShowDialog(sahip);
                return p._gosterme.Isaretli;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush b = new SolidBrush(Tema.Zemin)) g.FillRectangle(b, ClientRectangle);
            using (Pen p = new Pen(Tema.Cizgi, Dpi.K(1)))
            {
                g.DrawRectangle(p, 0, 0, ClientSize.Width - Dpi.K(1), ClientSize.Height - Dpi.K(1));
                g.DrawLine(p, 0, ClientSize.Height - Dpi.P(76), ClientSize.Width, ClientSize.Height - Dpi.P(76));
            }

            int x = Dpi.P(28), gen = ClientSize.Width - Dpi.P(56);
            int y = Dpi.P(56);
            Ciz.YaziAralikli(g, "TELEFON HATTI KONTROLÜ", Tema.UyariUst, Tema.Vurgu, new Point(x, y), Dpi.K(2));
            y += Dpi.P(22);
            Ciz.YaziSol(g, "Numara gelmiyorsa sorun hattadır", Tema.UyariBaslik, Tema.Metin, new Rectangle(x, y, gen, Dpi.P(40)));
            y += Dpi.P(50);
            int h1 = Ciz.SarYukseklik(g, Govde1, Tema.UyariGovde, gen);
            Ciz.YaziSar(g, Govde1, Tema.UyariGovde, Tema.Soluk, new Rectangle(x, y, gen, h1));
            y += h1 + Dpi.P(18);

            int kartG = (gen - Dpi.P(16)) / 2, kartH = Dpi.P(150);
            Kart(g, new Rectangle(x, y, kartG, kartH), "CLIP KAPALI", Tema.Hata, "Gelen arama", Tema.UyariLcd,
                "Ekranda yalnız “Gelen arama” yazıyor: numara hattan gelmiyor.");
            Kart(g, new Rectangle(x + kartG + Dpi.P(16), y, kartG, kartH), "CLIP AÇIK", Tema.Basari, "0212 000 00 12", Tema.UyariTelefon,
                "Ekranda arayanın numarası görünüyor: cihaz da numarayı okur.");
            y += kartH + Dpi.P(18);

            int h2 = Ciz.SarYukseklik(g, Govde2, Tema.UyariGovde, gen);
            Ciz.YaziSar(g, Govde2, Tema.UyariGovde, Tema.Soluk, new Rectangle(x, y, gen, h2));
        }

        /// <summary>Telefon ekranı örneği: başlık, ekran ve kısa açıklama.</summary>
        static void Kart(Graphics g, Rectangle r, string baslik, Color renk, string ekran, Font ekranFont, string aciklama)
        {
            Ciz.YuvarlakKutu(g, r, Dpi.P(4), Tema.Panel, Tema.Karis(Tema.Cizgi, renk, 0.35));
            int ic = Dpi.P(14);
            Ciz.YaziSol(g, baslik, Tema.UyariKart, renk, new Rectangle(r.X + ic, r.Y + Dpi.P(8), r.Width - 2 * ic, Dpi.P(22)));
            Rectangle lcd = new Rectangle(r.X + ic, r.Y + Dpi.P(36), r.Width - 2 * ic, Dpi.P(48));
            Ciz.YuvarlakKutu(g, lcd, Dpi.P(3), Tema.Karis(Tema.PanelKoyu, Tema.Basari, 0.12), Tema.Cizgi);
            Ciz.YaziOrta(g, ekran, ekranFont, Tema.Karis(Tema.Metin, Tema.Basari, 0.4), lcd);
            Ciz.YaziSar(g, aciklama, Tema.UyariKartAcik, Tema.Soluk,
                new Rectangle(r.X + ic, lcd.Bottom + Dpi.P(10), r.Width - 2 * ic, r.Bottom - lcd.Bottom - Dpi.P(14)));
        }

        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            if (k == Keys.Escape) { Close(); return true; }
            return base.ProcessCmdKey(ref m, k);
        }
    }
}
