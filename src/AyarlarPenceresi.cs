/*
 * Builds a borderless settings dialog with five checkbox rows bound to Ayar values, a read-only
 * report of the Length value in caller_id.ini, a clear-history button and a close button. Each
 * checkbox writes its value through a delegate, calls Ayar.Kaydet and then raises DegisiklikOldu.
 * The clear button only raises ListeTemizleIstendi after the user confirms, so the deletion itself
 * is done by subscribers. Controls are placed in the constructor, and descriptions, headings,
 * separators and paths are drawn in OnPaint, with both using the same design-unit constants scaled
 * by Dpi. Moving a control therefore means moving the drawn text that belongs to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>
    /// Ayarlar penceresi. Iki ayrac esit (uzaklik + bosluk), kutu/aciklama oranli,
    /// yazilar buyuk — ornek uyumu.
    /// </summary>
    public class AyarlarPenceresi : CerceveSizForm
    {
        readonly BaslikCubugu _cubuk;
        /// <summary>
        /// Filled once in the constructor and not re-read while the dialog is open, so edits to
        /// caller_id.ini show only when the dialog is opened again.
        /// </summary>
        string _uzunlukBilgi;

        // Konumlar — Dpi
        const int ILK_SATIR = 84;
        /// <summary>
        /// With the first row at 84 and a step of 58, the rows sit at 84, 142, 200, 258 and 316.
        /// The last description ends at 316 + 25 + 32 = 373 design units, just above the first
        /// separator at 374.
        /// </summary>
        const int SATIR_ADIM = 58;
        const int SATIR_SAYISI = 5;
        const int AYRAC1 = 374;
        const int NUM_BAS = 390;
        const int NUM_METIN = 416;
        const int NUM_DEGER = 478;
        const int AYRAC2 = 506;
        const int BAKIM_BAS = 518;
        const int BAKIM_DUGME = 542;
        const int YOL1 = 590;
        const int YOL2 = 608;
        const int KAPAT = 636;
        /// <summary>
        /// Height of the client area in design units, matched to the bottom of the Kapat button
        /// row.
        /// </summary>
        const int TOPLAM = 692;

        /// <summary>
        /// Raised only after the confirmation prompt returns true.
        /// </summary>
        public event EventHandler ListeTemizleIstendi;
        /// <summary>
        /// Raised after each checkbox change, once the new value is already saved.
        /// </summary>
        public event EventHandler DegisiklikOldu;

        readonly List<Satir> _satirlar = new List<Satir>();

        public AyarlarPenceresi()
        {
            FormBorderStyle = FormBorderStyle.None;
            BoyutlanabilirKenar = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Text = "Ayarlar";
            // The scaled size is clamped to the primary screen's working area, but the control
            // positions are not clamped.
            ClientSize = Sigdir(Dpi.S(640, TOPLAM));

            _cubuk = new BaslikCubugu();
            _cubuk.Urun = "Ayarlar";
            _cubuk.Menuler = new string[0];
            _cubuk.BuyutmeDugmesi = false;
            _cubuk.KucultmeDugmesi = false;
            _cubuk.Kapat += delegate { Close(); };
            // The title bar takes the top 36 units. The first heading at 58 and the first row at
            // 84 sit below it.
            _cubuk.SetBounds(0, 0, ClientSize.Width, Dpi.P(36));
            Controls.Add(_cubuk);

            // Kutu advances y through ref, so the order of these calls sets the vertical order of
            // the rows.
            int y = Dpi.P(ILK_SATIR);
            Kutu(ref y, "Sesli uyarı",
                "Arama geldiğinde kısa bir uyarı sesi çalar.",
                Ayar.Ses, delegate(bool v) { Ayar.Ses = v; });
            Kutu(ref y, "Panoya kopyala",
                "Gelen numara panoya kopyalanır; POS ekranına yapıştırabilirsiniz.",
                Ayar.Pano, delegate(bool v) { Ayar.Pano = v; });
            Kutu(ref y, "Yeni aramada pencereyi öne getir",
                "Kapalı önerilir: açıkken satış ekranının üstüne çıkar. Kapalıyken görev çubuğunda yanıp söner.",
                Ayar.OneGetir, delegate(bool v) { Ayar.OneGetir = v; });
            Kutu(ref y, "Kapatınca tepside çalışmaya devam et",
                "Kapalıysa [X] programdan çıkar ve o andan sonraki aramalar kaydedilmez.",
                Ayar.TepsiyeIn, delegate(bool v) { Ayar.TepsiyeIn = v; });
            Kutu(ref y, "Açılış uyarısını bir daha gösterme",
                "“Telefon hattı kontrolü” penceresi açılışta gösterilmez. Yardım menüsünden her zaman açılabilir.",
                Ayar.UyariGosterme, delegate(bool v) { Ayar.UyariGosterme = v; });

            // Numara uzunlugu bilgisi (silip yazma yok; durum metni)
            _uzunlukBilgi = UzunlukOku();

            KoyuDugme sil = new KoyuDugme();
            sil.Text = "Listeyi temizle";
            sil.Tur = DugmeTuru.Ikincil;
            sil.Height = Dpi.P(34);
            sil.Width = sil.TercihEdilenGenislik(36);
            sil.Location = new Point(Dpi.P(28), Dpi.P(BAKIM_DUGME));
            sil.Click += delegate
            {
                // The event is raised only when Sor returns true, so choosing Vazgeç leaves
                // everything unchanged.
                if (KucukSoru.Sor(this, "Listeyi temizle",
                        "Arama geçmişinin tamamı silinecek (ekrandaki liste ve aramalar.csv dosyası). " +
                        "Bu işlem geri alınamaz.", "Evet, sil", "Vazgeç"))
                {
                    // With no subscriber, pressing the button after confirming does nothing.
                    if (ListeTemizleIstendi != null)
                        ListeTemizleIstendi(this, EventArgs.Empty);
                }
            };
            Controls.Add(sil);

            KoyuDugme kapat = new KoyuDugme();
            kapat.Text = "Kapat";
            kapat.Tur = DugmeTuru.Birincil;
            kapat.Height = Dpi.P(36);
            kapat.Width = kapat.TercihEdilenGenislik(44);
            // Right-aligned with a 24-unit margin, so the x position depends on the button's
            // preferred width.
            kapat.Location = new Point(ClientSize.Width - Dpi.P(24) - kapat.Width, Dpi.P(KAPAT));
            kapat.Click += delegate { Close(); };
            Controls.Add(kapat);

            // Enter closes the dialog in the same way the Kapat button does.
            AcceptButton = kapat;
        }

        /// <summary>
        /// Keeps each dimension within the working area; an 800-pixel height on a 700-pixel working
        /// area becomes 700.
        /// </summary>
        static Size Sigdir(Size s)
        {
            Rectangle alan = Screen.PrimaryScreen.WorkingArea;
            return new Size(Math.Min(s.Width, alan.Width), Math.Min(s.Height, alan.Height));
        }

        /// <summary>
        /// Keeps each checkbox together with its description and the scaled y where it was placed,
        /// so OnPaint can draw the text under the right box.
        /// </summary>
        class Satir
        {
            public KoyuOnay Kutu;
            public string Aciklama;
            public int Y;
        }

        void Kutu(ref int y, string metin, string aciklama, bool deger, Action<bool> ayarla)
        {
            KoyuOnay k = new KoyuOnay();
            k.Text = metin;
            k.Font = Tema.Govde;
            k.Height = Dpi.P(24);
            // The initial state is set before the IsaretDegisti handler is attached, so it never
            // triggers a save or DegisiklikOldu.
            k.Sessiz(deger);
            k.Sigdir();
            k.Location = new Point(Dpi.P(28), y);
            k.IsaretDegisti += delegate
            {
                ayarla(k.Isaretli);
                Ayar.Kaydet();
                if (DegisiklikOldu != null)
                    DegisiklikOldu(this, EventArgs.Empty);
            };
            Controls.Add(k);
            // Y is already in pixels, and OnPaint adds Dpi.P(25) to it to place the description
            // below the box.
            _satirlar.Add(new Satir { Kutu = k, Aciklama = aciklama, Y = y });
            y += Dpi.P(SATIR_ADIM);
        }

        /// <summary>Belgeler klasorundeki caller_id.ini dosyasinda Length= degerini okur (degistirmez)</summary>
        static string UzunlukOku()
        {
            // Any failure during the path lookup or the read returns the fallback message instead
            // of throwing.
            try
            {
                string ini = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    CallerIdIni.DOSYA);
                if (!File.Exists(ini))
                    return "caller_id.ini bulunamadı (varsayılan 11 hane geçerlidir).";
                foreach (string s in File.ReadAllLines(ini))
                {
                    string t = s.Trim();
                    // A line counts as a Length line when it starts with "length" in any case.
                    // Only the first such line that contains '=' is used.
                    if (!t.ToLowerInvariant().StartsWith("length"))
                        continue;
                    // For "Length = 10", '=' is found at index 7, and the trimmed remainder "10"
                    // is reported. A matching line without '=' is skipped.
                    int e = t.IndexOf('=');
                    if (e > 0)
                        return "Şu an geçerli değer: Length = " + t.Substring(e + 1).Trim() + " hane.";
                }
                return "caller_id.ini okundu; Length satırı yok (varsayılan 11 hane).";
            }
            catch
            {
                return "caller_id.ini okunamadı (varsayılan 11 hane geçerlidir).";
            }
        }

        /// <summary>
        /// The form has no border, so it paints its own background and a one-pixel frame before the
        /// text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush f = new SolidBrush(Tema.Zemin))
                g.FillRectangle(f, ClientRectangle);
            using (Pen c = new Pen(Tema.Cizgi, Dpi.K(1)))
                g.DrawRectangle(c, 0, 0, ClientSize.Width - Dpi.K(1), ClientSize.Height - Dpi.K(1));

            int solKolon = Dpi.P(28);
            int genislik = ClientSize.Width - Dpi.P(56);

            // The GENEL heading is drawn 26 units above the first checkbox row.
            Ciz.YaziAralikli(g, "GENEL", Tema.KartBaslik, Tema.Vurgu,
                new Point(solKolon, Dpi.P(ILK_SATIR - 26)), Dpi.K(2));

            // Aciklamalar — yazilar buyuk
            foreach (Satir s in _satirlar)
                Ciz.YaziSar(g, s.Aciklama, Tema.Kucuk, Tema.IpucuMetin,
                    new Rectangle(solKolon + Dpi.P(26), s.Y + Dpi.P(25), genislik - Dpi.P(26), Dpi.P(32)));

            // Iki ayrac — esit aralik
            using (Pen ayrac = new Pen(Tema.Cizgi, Dpi.K(1)))
            {
                // The two separators split the checkbox block, the length section and the
                // maintenance section.
                g.DrawLine(ayrac, solKolon, Dpi.P(AYRAC1), solKolon + genislik, Dpi.P(AYRAC1));
                g.DrawLine(ayrac, solKolon, Dpi.P(AYRAC2), solKolon + genislik, Dpi.P(AYRAC2));
            }

            // Numara uzunlugu
            Ciz.YaziAralikli(g, "NUMARA UZUNLUĞU", Tema.KartBaslik, Tema.Vurgu,
                new Point(solKolon, Dpi.P(NUM_BAS)), Dpi.K(2));
            Ciz.YaziSar(g,
                "Numara 11 haneden uzun gelirse BAŞTAN kırpılır (son 11 hane kalır). " +
                "Bu işlemi cihaz sürücüsü yapar; bu program sürücüden ne gelirse onu gösterir, ayrıca kırpmaz. " +
                "Değer Belgeler klasöründeki caller_id.ini dosyasındadır ve bu program o dosyaya DOKUNMAZ.",
                Tema.Kucuk, Tema.Soluk,
                new Rectangle(solKolon, Dpi.P(NUM_METIN), genislik, Dpi.P(60)));
            // Shows the text read at construction time and does not re-read the file on each
            // repaint.
            Ciz.YaziSol(g, _uzunlukBilgi, Tema.Kucuk, Tema.Metin,
                new Rectangle(solKolon, Dpi.P(NUM_DEGER), genislik, Dpi.P(22)));

            Ciz.YaziAralikli(g, "BAKIM", Tema.KartBaslik, Tema.Vurgu,
                new Point(solKolon, Dpi.P(BAKIM_BAS)), Dpi.K(2));
            // The settings and history paths are drawn at YOL1 and YOL2, below the Listeyi temizle
            // button at BAKIM_DUGME.
            Ciz.YaziSol(g, "Ayarlar: " + Ayar.IniYolu, Tema.Kucuk, Tema.IpucuMetin,
                new Rectangle(solKolon, Dpi.P(YOL1), genislik, Dpi.P(18)));
            Ciz.YaziSol(g, "Geçmiş: " + Ayar.CsvYolu, Tema.Kucuk, Tema.IpucuMetin,
                new Rectangle(solKolon, Dpi.P(YOL2), genislik, Dpi.P(18)));
        }

        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            // Escape is handled here so the dialog closes no matter which control has focus.
            if (k == Keys.Escape) { Close(); return true; }
            return base.ProcessCmdKey(ref m, k);
        }
    }
}
