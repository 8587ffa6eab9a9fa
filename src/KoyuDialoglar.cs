/*
 * Supplies the help and setup text as ordered lists of typed blocks, and a small modal yes/no
 * dialog. Belgeler builds a fresh list on each call, and KoyuMetin lays out each entry by its
 * block type. Optional arguments carry a second text and a color. KucukSoru lays out its title bar
 * and two buttons once, in the constructor, and then paints its own background and message. The
 * close box, Escape and the second button all set Cancel, and only the first button sets OK, which
 * Sor turns into a bool.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ArayanNumara
{
    /// <summary>Kurulum/kullanım kılavuzu ve belge içerikleri.</summary>
    public static class Belgeler
    {
        /// <summary>
        /// Builds a new list on every call, so a caller may keep or change it freely. Blocks render
        /// in list order, top to bottom. Each Bilgi entry passes a headline, a follow-up paragraph
        /// and a color. KoyuMetin uses that color for both the left strip and the headline:
        /// Tema.Uyari for the DSL note and Tema.Hata for the missing-number case.
        /// </summary>
        public static List<Blok> Kilavuz()
        {
            return new List<Blok>
            {
                new Blok(BlokTipi.Bolum, "Bağlantı kılavuzu"),
                new Blok(BlokTipi.Paragraf, "P890N arayan numara cihazı, telefon hattı ile telefon makinesinin ARASINA takılır. Hattı dinler, hiçbir şey göndermez; telefon görüşmelerinizi etkilemez."),

                new Blok(BlokTipi.Baslik, "1. Telefon hattını bağlayın"),
                new Blok(BlokTipi.Madde, "Duvardaki telefon prizinden gelen kabloyu cihazın HAT 1 (LINE 1) girişine takın."),
                new Blok(BlokTipi.Madde, "Telefon makinesinin kablosunu cihazın TELEFON 1 (PHONE 1) çıkışına takın."),
                new Blok(BlokTipi.Madde, "İkinci hattınız varsa aynısını HAT 2 / TELEFON 2 için yapın. P890N iki hatlıdır."),
                new Blok(BlokTipi.Madde, "Jaklar RJ11'dir. Klik sesini duyana kadar itin; gevşek kablo en sık arıza sebebidir."),

                new Blok(BlokTipi.Baslik, "2. USB kablosunu takın"),
                new Blok(BlokTipi.Madde, "Cihazın USB kablosunu doğrudan bilgisayara takın."),
                new Blok(BlokTipi.Madde, "Mümkünse kasanın ARKA yüzündeki USB girişini kullanın; ön paneldeki girişler ve USB çoğaltıcılar (hub) yeterli akımı veremeyebilir."),
                new Blok(BlokTipi.Madde, "Cihaz tanındığında bu programda sağ üstteki CİHAZ kartı “Bağlı” olur ve model/seri numarası görünür."),

                new Blok(BlokTipi.Baslik, "3. Özel durumlar"),
                new Blok(BlokTipi.Bilgi, "ADSL / VDSL varsa: cihaz FİLTREDEN SONRA takılır.",
                    "Duvar prizi → splitter/filtre → filtrenin TELEFON (PHONE) çıkışı → cihazın HAT girişi. Cihaz doğrudan DSL hattına takılırsa numara bozuk gelir veya hiç gelmez.", Tema.Uyari),
                new Blok(BlokTipi.Madde, "Telefon santrali (PBX) varsa: cihaz santralin DIŞ HAT girişine, yani hattın santrale girdiği yere takılır. Santral dahili hatlarına takılırsa arayan numara okunamaz."),
                new Blok(BlokTipi.Madde, "Zil yükselticisi, alarm sistemi veya POS terminali aynı hattaysa cihaz onlardan ÖNCE, hattın girişine takılmalıdır."),

                new Blok(BlokTipi.Baslik, "4. Kontrol"),
                new Blok(BlokTipi.Madde, "Hatta bağlı telefonu kendi cep telefonunuzdan arayın."),
                new Blok(BlokTipi.Madde, "Zil çalarken HAT SİNYALLERİ çubuğunun dolduğunu görmelisiniz — bu, kablolamanın doğru olduğunu gösterir."),
                new Blok(BlokTipi.Madde, "Zilin 2.–3. çalışında numara üst panelde büyük punto ile görünür."),
                new Blok(BlokTipi.Bilgi, "Sinyal geliyor ama numara gelmiyorsa kablolama doğrudur, sorun HATTADIR.",
                    "Hattınızda “arayan numarayı gösterme (CLIP)” özelliği kapalı demektir; operatörünüzün çağrı merkezinden açtırın.", Tema.Hata),
            };
        }

        /// <summary>
        /// Follows the same pattern as Kilavuz: a new list per call, rendered in order. Section
        /// headings (Bolum) open each topic, and Madde items become bulleted, indented lines.
        /// </summary>
        public static List<Blok> Yardim()
        {
            // The Kod entry is drawn as one unwrapped line in a fixed-height box, so its text must
            // fit on one line. Paragraf entries that pass null and Tema.IpucuMetin are painted in
            // that color instead of the default Tema.Soluk.
            return new List<Blok>
            {
                new Blok(BlokTipi.Bolum, "Arayan numara nasıl çalışır"),
                new Blok(BlokTipi.Paragraf, "Arayan numara, zil sinyalleri arasında hattan gelen kısa bir veri sesiyle (FSK) iletilir. Cihaz bu sesi okur, çözer ve bilgisayara gönderir. Bu özelliğin adı CLIP'tir ve hattınızda AÇIK olması gerekir."),
                new Blok(BlokTipi.Bilgi, "Zil çalması tek başına yeterli değildir.",
                    "Telefon makinesinin ekranında sadece “Gelen arama” yazıyorsa CLIP kapalıdır. Ekranda arayan numaranın kendisi görünmelidir.", Tema.Uyari),
                new Blok(BlokTipi.Paragraf, "CLIP kapalıysa hattınızın operatörünün çağrı merkezini arayıp “arayan numarayı gösterme” özelliğini açtırın. Türk Telekom için: 444 1 444. Diğer operatörler için kendi müşteri hizmetleri numarasını kullanın."),

                new Blok(BlokTipi.Bolum, "Hat sinyalleri ne anlama gelir"),
                new Blok(BlokTipi.Madde, "Çubuk BOŞ, değer 0 ve hiç değişmiyor: o hatta kablo yok veya jak gevşek."),
                new Blok(BlokTipi.Madde, "Çubuk zil çalarken doluyor: kablolama doğru, cihaz hattı duyuyor."),
                new Blok(BlokTipi.Madde, "Çubuk doluyor ama numara gelmiyor: kablolama doğru, hatta CLIP kapalı."),
                new Blok(BlokTipi.Madde, "P890N iki hatlıdır. Bu programda yalnız HAT 1 ve HAT 2 gösterilir; eski programdaki 3–4 çubuğu hiçbir zaman dolmadığı için kaldırıldı."),

                new Blok(BlokTipi.Bolum, "Önerilen Windows ayarları"),
                new Blok(BlokTipi.Paragraf, "Windows, kullanılmayan USB aygıtlarının gücünü kesebilir. Bu ayar açıkken cihaz gün içinde “düşer” ve aramalar kaydedilmez. Kapatılması önerilir:"),
                new Blok(BlokTipi.Madde, "Denetim Masası → Güç Seçenekleri → Plan ayarlarını değiştir → Gelişmiş güç ayarlarını değiştir."),
                new Blok(BlokTipi.Madde, "USB ayarları → USB seçmeli askıya alma ayarı → Devre dışı."),
                new Blok(BlokTipi.Madde, "Aygıt Yöneticisi → USB denetleyicileri → her USB Hub → Güç Yönetimi sekmesi → “Güç tasarrufu için bilgisayarın bu aygıtı kapatmasına izin ver” işaretini kaldırın."),
                new Blok(BlokTipi.Madde, "Bilgisayarın uyku moduna girmesini kapatın; program kapalıyken arama kaydedilmez."),

                new Blok(BlokTipi.Bolum, "Numara uzunluğu"),
                new Blok(BlokTipi.Paragraf, "Kurulumla gelen caller_id.ini dosyasındaki Length=11 ayarı, numara 11 haneden uzunsa BAŞTAN kırpılmasını sağlar (son 11 hane kalır). Bu işlemi cihaz sürücüsü yapar. Bu program numarayı olduğu gibi gösterir, ayrıca kırpma uygulamaz."),
                new Blok(BlokTipi.Kod, "[Caller_ID]   Length = 11"),
                new Blok(BlokTipi.Paragraf, "Bu program caller_id.ini dosyasına dokunmaz. Kendi ayarlarını %APPDATA%\\TelraTro\\ayarlar.ini içinde tutar.", null, Tema.IpucuMetin),

                new Blok(BlokTipi.Bolum, "Sorun giderme"),
                new Blok(BlokTipi.Madde, "“Cihaz bulunamadı”: USB kablosunu çıkarıp başka bir girişe takın; 5 saniye bekleyin. Program cihazı kendiliğinden bulur, yeniden başlatmaya gerek yoktur."),
                new Blok(BlokTipi.Madde, "“Kurulum tamamlanmamış”: cihaz sürücüsünün (cidv5callerid) kaydı bulunamadı. Kurulumu yeniden çalıştırın."),
                new Blok(BlokTipi.Madde, "“Başka firmanın cihazı”: takılı cihaz P890N değil. brilerix.com Caller ID yalnız P890N cihazıyla çalışır; P890N cihazınızı takın."),
                new Blok(BlokTipi.Madde, "Numara eksik/bozuk geliyorsa hatta ADSL filtresi sırasını kontrol edin (Kılavuz → 3. Özel durumlar)."),
                new Blok(BlokTipi.Madde, "Arama geçmişi %APPDATA%\\TelraTro\\aramalar.csv dosyasında tutulur; Excel ile açılabilir."),

                new Blok(BlokTipi.Bolum, "Hakkında"),
                new Blok(BlokTipi.Paragraf, "Arayan Numara  ·  sürüm 1.4.1  ·  cihaz P890N"),
                new Blok(BlokTipi.Paragraf, "© 2026 Deniz Kaya – brilerix.com", null, Tema.IpucuMetin),
            };
        }
    }

    /// <summary>Koyu biçimli küçük evet/hayır soru kutusu.</summary>
    public class KucukSoru : CerceveSizForm
    {
        /// <summary>
        /// The message is kept so OnPaint can draw it on every repaint; no label control holds it.
        /// </summary>
        string _baslik, _metin;

        /// <summary>
        /// Every control is built and positioned here, once; the form has no resize handling, so
        /// the layout assumes the fixed ClientSize below.
        /// </summary>
        public KucukSoru(string baslik, string metin, string evet, string hayir)
        {
            _baslik = baslik;
            _metin = metin;
            FormBorderStyle = FormBorderStyle.None;
            BoyutlanabilirKenar = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            // The message gets a fixed area 70 high inside this size, so only short text is shown
            // in full.
            ClientSize = Dpi.S(440, 190);

            BaslikCubugu tb = new BaslikCubugu();
            tb.Urun = baslik;
            tb.Menuler = new string[0];
            tb.BuyutmeDugmesi = false;
            tb.KucultmeDugmesi = false;
            // Closing from the title bar counts as a refusal, so Sor returns false.
            tb.Kapat += delegate { DialogResult = DialogResult.Cancel; Close(); };
            tb.SetBounds(0, 0, ClientSize.Width, Dpi.P(36));
            Controls.Add(tb);

            KoyuDugme hayirD = new KoyuDugme();
            hayirD.Text = hayir;
            hayirD.Tur = DugmeTuru.Ikincil;
            hayirD.Height = Dpi.P(34);
            // Both widths must be set before positioning, because each button's placement below is
            // computed from its width.
            hayirD.Width = hayirD.TercihEdilenGenislik(36);
            hayirD.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(hayirD);

            KoyuDugme tamam = new KoyuDugme();
            tamam.Text = evet;
            tamam.Tur = DugmeTuru.Birincil;
            tamam.Height = Dpi.P(34);
            tamam.Width = tamam.TercihEdilenGenislik(36);
            tamam.Click += delegate { DialogResult = DialogResult.OK; Close(); };
            Controls.Add(tamam);

            // The buttons are placed right to left: the confirm button sits 20 in from the right
            // edge, and the refuse button sits 10 to its left. Both tops are 52 above the bottom.
            // Taking each Dpi value as its argument, with a 440-wide client, a 100-wide confirm
            // button and an 80-wide refuse button: x = 440 - 20 - 100 = 320, then 320 - 10 - 80 =
            // 230.
            tamam.Location = new Point(ClientSize.Width - Dpi.P(20) - tamam.Width, ClientSize.Height - Dpi.P(52));
            hayirD.Location = new Point(tamam.Left - Dpi.P(10) - hayirD.Width, ClientSize.Height - Dpi.P(52));
            // Enter is routed to the confirm button, but initial focus goes to the refuse button.
            // A Space press right after opening therefore declines.
            AcceptButton = tamam;
            hayirD.Select();
        }

        /// <summary>
        /// Fills the whole client area, then draws a border inset by one unit so its right and
        /// bottom edges stay inside the client area. The message wraps in a box that starts below
        /// the 36-high title bar and is inset 24 on each side.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush b = new SolidBrush(Tema.Zemin)) g.FillRectangle(b, ClientRectangle);
            using (Pen p = new Pen(Tema.Cizgi, Dpi.K(1)))
                g.DrawRectangle(p, 0, 0, ClientSize.Width - Dpi.K(1), ClientSize.Height - Dpi.K(1));

            Ciz.YaziSar(g, _metin, Tema.Govde, Tema.Metin,
                new Rectangle(Dpi.P(24), Dpi.P(58), ClientSize.Width - Dpi.P(48), Dpi.P(70)));
        }

        /// <summary>
        /// Escape is caught here, before any child control sees it. Returning true marks the key as
        /// handled and gives the same Cancel result as the refuse button.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            if (k == Keys.Escape) { DialogResult = DialogResult.Cancel; Close(); return true; }
            return base.ProcessCmdKey(ref m, k);
        }

        /// <summary>
        /// A form shown with ShowDialog is not disposed when it closes, so the using block disposes
        /// it once the result has been read. Only an OK result yields true.
        /// </summary>
        public static bool Sor(IWin32Window sahip, string baslik, string metin, string evet, string hayir)
        {
            using (KucukSoru f = new KucukSoru(baslik, metin, evet, hayir))
                return f.ShowDialog(sahip) == DialogResult.OK;
        }
    }
}
