/*
 * Holds a list of row records and a list of column definitions, and paints a header, the visible
 * rows and its own scrollbar entirely in OnPaint. Mouse, wheel and keyboard input only change two
 * indices: the top visible row (_ustSatir) and the selected row (_secili). Every path that moves
 * the top row ends in Kirp, which clamps it to 0..EnUstSinir. Selection changes made through
 * SeciliSira are clamped, scrolled into view, repainted and reported by SecimDegisti. Column
 * widths are recomputed on each paint, and brushes and pens are created on first paint and
 * released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ArayanNumara
{
    // Arama kayitlarini sutunlar halinde cizen, kendi kaydirma cubugu olan liste.

    public class AramaListesi : Control
    {
        /// <summary>
        /// UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer puts all drawing in a
        /// buffered OnPaint, and ResizeRedraw repaints on every size change. Selectable and TabStop
        /// let the list take focus, which the keyboard handling needs.
        /// </summary>
        public AramaListesi()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                     ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = true;
            Font = Tema.ListeSira;
            BackColor = Tema.Panel;
            SatirYuksekligi = 34;
            BaslikYuksekligi = 34;
            CubukGenisligi = 10;
            Zebra = true;
            BosMetin = "Henüz arama kaydı yok.";
            BosMetin2 = "Hattınıza gelen ilk arama burada listelenecek.";
        }

        /// <summary>
        /// Raw sizes that the control reads only through SY, BY and CG, which pass them through
        /// Dpi.P on every read, so later changes apply at the next layout or paint.
        /// </summary>
        public int SatirYuksekligi { get; set; }
        public int BaslikYuksekligi { get; set; }
        public int CubukGenisligi { get; set; }
        public bool Zebra { get; set; }
        public string BosMetin { get; set; }
        public string BosMetin2 { get; set; }

        // Acikken numara sutunu buyuk yazi tipiyle basilir.
        public bool BuyukNumara { get; set; }

        /// <summary>
        /// Raised only by the SeciliSira setter when the clamped index really changes; Temizle and
        /// BasaEkle change _secili directly without raising it.
        /// </summary>
        public event EventHandler SecimDegisti;

        // --- Veri ---------------------------------------------------------------

        private readonly List<ListeSutunu> _sutunlar = new List<ListeSutunu>();
        /// <summary>
        /// Indices held in _ustSatir, _secili and _uzerinde all point into this list, so anything
        /// that inserts rows must shift them.
        /// </summary>
        private readonly List<ListeSatiri> _satirlar = new List<ListeSatiri>();

        /// <summary>
        /// The live list is handed out, so callers add columns to it directly; _genislikler is
        /// resized to match on the next paint.
        /// </summary>
        public List<ListeSutunu> Sutunlar { get { return _sutunlar; } }
        public int SatirSayisi { get { return _satirlar.Count; } }
        public ListeSatiri Satir(int i) { return _satirlar[i]; }

        // --- Duzen sayilari eldeki Dpi'ye gore

        private int SY { get { return Dpi.P(SatirYuksekligi); } }
        private int BY { get { return Dpi.P(BaslikYuksekligi); } }
        private int CG { get { return Dpi.P(CubukGenisligi); } }

        // Govdenin yuksekligi ve sigan tam satir sayisi.
        private int GovdeYuk { get { return Math.Max(0, Height - BY - Dpi.K(2)); } }
        /// <summary>
        /// Number of whole rows that fit. For example, a 240 px body with 34 px rows gives 7; it is
        /// never below 1, and Math.Max(1, SY) guards the division.
        /// </summary>
        public int GorunurSatir { get { return Math.Max(1, GovdeYuk / Math.Max(1, SY)); } }
        /// <summary>
        /// The bar appears only when rows exceed whole visible rows, e.g. 8 rows with 7 visible.
        /// </summary>
        private bool CubukVar { get { return _satirlar.Count > GorunurSatir; } }
        /// <summary>
        /// Highest allowed top row, so the last row lands on the last full line: 20 rows with 7
        /// visible gives 13, and it is 0 when everything fits.
        /// </summary>
        private int EnUstSinir { get { return Math.Max(0, _satirlar.Count - GorunurSatir); } }

        // --- Secim + kaydirma ---------------------------------------------------

        private int _ustSatir;
        /// <summary>
        /// -1 means no selected row; _uzerinde uses -1 for no hovered row.
        /// </summary>
        private int _secili = -1;
        private int _uzerinde = -1;

        // Surukleme basladigindaki fare konumu ve ust satir.
        private int _cubukSurukle = -1;
        private int _cubukUst;
        /// <summary>
        /// True while the pointer is over the bar track; it only picks the thumb colour.
        /// </summary>
        private bool _cubukUstunde;

        public int SeciliSira
        {
            get { return _secili; }
            set
            {
                // Values below -1 become -1 and values past the end become the last index, e.g. 9
                // with 5 rows gives 4; on an empty list Count-1 is -1, so every value gives -1.
                int v = value < -1 ? -1 : (value >= _satirlar.Count ? _satirlar.Count - 1 : value);
                // Re-selecting the same row repaints nothing and raises no event.
                if (_secili == v) { return; }
                _secili = v;
                GorunurYap(_secili);
                Invalidate();
                if (SecimDegisti != null) { SecimDegisti(this, EventArgs.Empty); }
            }
        }
        public ListeSatiri SeciliSatir { get { return _secili < 0 || _secili >= _satirlar.Count ? null : _satirlar[_secili]; } }

        // --- Veri islemleri -----------------------------------------------------

        public void Temizle() { _satirlar.Clear(); _secili = -1; _ustSatir = 0; Invalidate(); }
        /// <summary>
        /// Appends at the bottom without touching selection, scroll or Yeni flags.
        /// </summary>
        public void Ekle(ListeSatiri s) { _satirlar.Add(s); Invalidate(); }

        // En yeni kayit en uste.  Secili ve ust satir ayni kaydi gostermeye devam eder.
        public void BasaEkle(ListeSatiri s)
        {
            // Clears the flag on older rows so only the inserted row can still carry the new-row
            // highlight.
            for (int i = 0; i < _satirlar.Count; i++) { _satirlar[i].Yeni = false; }
            _satirlar.Insert(0, s);
            // Both indices shift by one so they keep pointing at the same record. A top row of 0
            // stays 0, so the new record becomes visible. Because the row count also grew by one,
            // a shifted top row stays within the new EnUstSinir and no Kirp is needed.
            if (_secili >= 0) { _secili++; }
            if (_ustSatir > 0) { _ustSatir++; }
            Invalidate();
        }

        /// <summary>
        /// Appends at the end; selection and scroll position are left as they were.
        /// </summary>
        public void TopluEkle(IEnumerable<ListeSatiri> s) { _satirlar.AddRange(s); Invalidate(); }

        // Arama basladiginda listenin en ustu hangi baglamda olursa olsun gosterilmelidir.
        public void UstSatirBasa() { _ustSatir = 0; Invalidate(); }

        /// <summary>
        /// Repaints only if at least one row actually lost its flag.
        /// </summary>
        public void YeniVurgusuKaldir()
        {
            bool d = false;
            for (int i = 0; i < _satirlar.Count; i++)
            {
                if (_satirlar[i].Yeni) { _satirlar[i].Yeni = false; d = true; }
            }
            if (d) { Invalidate(); }
        }

        /// <summary>
        /// Scrolls as little as possible: a row above the view becomes the top row, and a row below
        /// becomes the last full line. With top 0, 7 visible rows and i = 10, the top becomes 4,
        /// showing rows 4 to 10. An index of -1 changes nothing.
        /// </summary>
        public void GorunurYap(int i)
        {
            if (i < 0) { return; }
            if (i < _ustSatir) { _ustSatir = i; }
            else if (i >= _ustSatir + GorunurSatir) { _ustSatir = i - GorunurSatir + 1; }
            Kirp();
        }

        /// <summary>
        /// Upper bound first, then lower; EnUstSinir is never negative, so the result always lies
        /// in 0..EnUstSinir.
        /// </summary>
        private void Kirp()
        {
            if (_ustSatir > EnUstSinir) { _ustSatir = EnUstSinir; }
            if (_ustSatir < 0) { _ustSatir = 0; }
        }

        // A taller control lowers EnUstSinir, so the top row is clamped again.
        protected override void OnResize(EventArgs e)
        {
            Kirp();
            base.OnResize(e);
        }

        // --- Tekerlek + serit ---------------------------------------------------

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Values of zero or below fall back to three rows per notch. Delta is divided by 120
            // in integers, so one notch up (120) with 3 lines moves the top up 3 rows. A delta
            // smaller than 120 moves nothing.
            int olc = SystemInformation.MouseWheelScrollLines;
            if (olc <= 0) { olc = 3; }                      // "Sayfa" modu
            _ustSatir -= e.Delta / 120 * olc;
            Kirp();
            Invalidate();
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Track strip on the right edge, spanning the body below the header; it is computed even
        /// when no bar is shown.
        /// </summary>
        private Rectangle CubukAlani()
        {
            return new Rectangle(Width - CG - Dpi.K(1), BY, CG, GovdeYuk);
        }

        /// <summary>
        /// Thumb height is the visible share of the track, but never less than Dpi.P(24). Its
        /// offset is _ustSatir/EnUstSinir of the free travel. With a 240 px track, 7 visible and 28
        /// rows, h is 60 (unless the minimum is larger) and travel is 180. At top row 21, which is
        /// EnUstSinir, the offset is 180. Returns an empty rectangle when there is no bar.
        /// </summary>
        private Rectangle CubukTutamak()
        {
            Rectangle a = CubukAlani();
            if (!CubukVar) { return Rectangle.Empty; }
            int enKucuk = Dpi.P(24);
            int h = Math.Max(enKucuk, (int)((double)GorunurSatir / _satirlar.Count * a.Height));
            int yol = a.Height - h;
            int y = EnUstSinir == 0 ? 0 : (int)((double)_ustSatir / EnUstSinir * yol);
            return new Rectangle(a.X + Dpi.P(2), a.Y + y, Math.Max(Dpi.P(4), a.Width - Dpi.P(4)), h);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focus is taken first so arrow keys work after any click, including clicks on the
            // bar.
            Focus();
            if (CubukVar)
            {
                Rectangle tutamak = CubukTutamak();
                if (tutamak.Contains(e.Location))
                {
                    // The drag start Y and the starting top row are stored so OnMouseMove works
                    // from the total offset instead of adding up small steps.
                    _cubukSurukle = e.Y;
                    _cubukUst = _ustSatir;
                    Invalidate();
                    base.OnMouseDown(e);
                    return;
                }

                Rectangle alan = CubukAlani();
                if (alan.Contains(e.Location))
                {
                    // Sayfa yukari/asagi
                    _ustSatir += e.Y < tutamak.Y ? -GorunurSatir : GorunurSatir;
                    Kirp();
                    Invalidate();
                    base.OnMouseDown(e);
                    return;
                }
            }

            // Clicks on the header, the bar area or the empty space below the last row yield -1
            // and leave the selection alone.
            int sira = SatirIndeksi(e.Location);
            if (sira >= 0) { SeciliSira = sira; }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The pixel offset from the drag start is mapped to rows by the ratio of travel to
            // EnUstSinir. With 180 px of travel and EnUstSinir 21, a 60 px drag moves
            // round(60/180*21) = 7 rows. Math.Max(1, ...) guards against zero travel.
            if (_cubukSurukle >= 0)
            {
                Rectangle alan = CubukAlani();
                Rectangle tutamak = CubukTutamak();
                int yol = Math.Max(1, alan.Height - tutamak.Height);
                int piksel = e.Y - _cubukSurukle;
                _ustSatir = _cubukUst + (int)Math.Round(piksel / (double)yol * EnUstSinir);
                Kirp();
                Invalidate();
                base.OnMouseMove(e);
                return;
            }

            bool c = CubukVar && CubukAlani().Contains(e.Location);
            int s = SatirIndeksi(e.Location);
            // Repaints only when the hovered row or the bar-hover flag changes, not on every pixel
            // of movement.
            if (c != _cubukUstunde || s != _uzerinde)
            {
                _cubukUstunde = c;
                _uzerinde = s;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Ends any drag; the repaint resets the thumb colour from the accent colour.
            _cubukSurukle = -1;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // The pointer has left, so hover highlights on the rows and the bar are cleared.
            _uzerinde = -1;
            _cubukUstunde = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Rows start below the header at SY pixels each, offset by the top row. With BY 34, SY 34
        /// and top row 5, a point at Y = 110 gives 5 + 76/34 = 7. Points over the bar return -1
        /// only while the bar is shown.
        /// </summary>
        private int SatirIndeksi(Point p)
        {
            if (p.Y < BY) { return -1; }
            if (CubukVar && p.X >= CubukAlani().X) { return -1; }
            int s = _ustSatir + (p.Y - BY) / SY;
            return s < 0 || s >= _satirlar.Count ? -1 : s;
        }

        protected override bool IsInputKey(Keys k)
        {
            // Gezinme tuslari odagi baska kontrole tasimak yerine listeye gelsin.
            switch (k)
            {
                case Keys.Up: case Keys.Down:
                case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(k);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With nothing selected (-1), Up and Down both go to row 0, and PageDown goes to
            // GorunurSatir-1. The setter clamps the index and scrolls it into view. On an empty
            // list no key is handled.
            int say = _satirlar.Count;
            if (say > 0)
            {
                switch (e.KeyCode)
                {
                    case Keys.Up: SeciliSira = _secili <= 0 ? 0 : _secili - 1; e.Handled = true; break;
                    case Keys.Down: SeciliSira = Math.Min(say - 1, _secili + 1); e.Handled = true; break;
                    case Keys.PageUp: SeciliSira = Math.Max(0, _secili - GorunurSatir); e.Handled = true; break;
                    case Keys.PageDown: SeciliSira = Math.Min(say - 1, _secili + GorunurSatir); e.Handled = true; break;
                    case Keys.Home: SeciliSira = 0; e.Handled = true; break;
                    case Keys.End: SeciliSira = say - 1; e.Handled = true; break;
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Focus changes repaint because the border colour depends on Focused.
        /// </summary>
        protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
        protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }

        // --- Cizim --------------------------------------------------------------

        private int[] _genislikler = new int[0];

        /// <summary>
        /// Fixed columns (Genislik &gt; 0) take Dpi.P(Genislik), and flexible ones share what is
        /// left in proportion to Esnek. For example, 500 px available with fixed columns of 100 and
        /// 150 leaves 250, which weights 1 and 4 split into 50 and 200. Hidden columns get 0.
        /// Rounding can make the flexible widths miss the leftover by a pixel. The array is
        /// reallocated only when the column count changes.
        /// </summary>
        private void GenislikHesapla()
        {
            int kullanilabilir = Width - Dpi.K(2) - (CubukVar ? CG : 0);
            float toplam = 0f;
            int sabitToplam = 0;
            for (int i = 0; i < _sutunlar.Count; i++)
            {
                ListeSutunu s = _sutunlar[i];
                if (s.Gizli) { continue; }
                if (s.Genislik > 0) { sabitToplam += Dpi.P(s.Genislik); }
                else { toplam += s.Esnek; }
            }
            int esnekAlan = Math.Max(0, kullanilabilir - sabitToplam);
            if (_genislikler.Length != _sutunlar.Count) { _genislikler = new int[_sutunlar.Count]; }
            for (int i = 0; i < _sutunlar.Count; i++)
            {
                ListeSutunu s = _sutunlar[i];
                _genislikler[i] = s.Gizli ? 0 : s.Genislik > 0 ? Dpi.P(s.Genislik) :
                    toplam <= 0 ? 0 : (int)Math.Round(esnekAlan * s.Esnek / toplam);
            }
            // Sabit genislikler sigmazsa oranla daralt, en az genisligin altina inme
            if (sabitToplam > kullanilabilir && sabitToplam > 0)
            {
                // With 400 px available and 500 px fixed, the ratio is 0.8, so a 200 px column
                // becomes 160, but never less than Dpi.P(EnAz). Flexible columns already got 0
                // here because no space was left for them.
                double oran = (double)kullanilabilir / sabitToplam;
                for (int i = 0; i < _sutunlar.Count; i++)
                {
                    if (!_sutunlar[i].Gizli && _sutunlar[i].Genislik > 0)
                    {
                        _genislikler[i] = Math.Max(Dpi.P(_sutunlar[i].EnAz), (int)(_genislikler[i] * oran));
                    }
                }
            }
        }

        /// <summary>
        /// Created once by Fircalar, so the theme colours are read at the first paint.
        /// </summary>
        private Brush _bPanel, _bZebra, _bSecili, _bUstunde, _bBaslik, _bOluk, _bYeni;
        private Pen _pAyirici, _pCizgi;

        private void Fircalar()
        {
            // _bPanel acts as the flag for the whole set; Dispose nulls only this field, so a
            // later paint would build every brush and pen again.
            if (_bPanel != null) { return; }
            _bPanel = new SolidBrush(Tema.Panel);
            _bZebra = new SolidBrush(Tema.SatirTek);
            _bSecili = new SolidBrush(Tema.SatirSecili);
            _bUstunde = new SolidBrush(Tema.PanelUst);
            _bBaslik = new SolidBrush(Tema.PanelKoyu);
            _bOluk = new SolidBrush(Tema.PanelKoyu);
            _bYeni = new SolidBrush(Tema.SatirYeni);
            _pAyirici = new Pen(Tema.Karis(Tema.Panel, Tema.Cizgi, 0.5));
            _pCizgi = new Pen(Tema.Cizgi);
        }

        protected override void Dispose(bool d)
        {
            // Firca ve kalemler kapanista birakilir
            if (d && _bPanel != null)
            {
                _bPanel.Dispose(); _bZebra.Dispose(); _bSecili.Dispose(); _bUstunde.Dispose();
                _bBaslik.Dispose(); _bOluk.Dispose(); _bYeni.Dispose();
                _pAyirici.Dispose(); _pCizgi.Dispose();
                _bPanel = null;
            }
            base.Dispose(d);
        }

        /// <summary>
        /// Drawing order: parent-coloured fill, rounded panel, header, clipped body rows, and the
        /// scrollbar last so it sits over the body. Widths are recomputed first because they depend
        /// on Width and on whether the bar is shown.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Fircalar();
            Graphics g = e.Graphics;
            GenislikHesapla();
            Rectangle r = new Rectangle(0, 0, Width, Height);
            // OnPaintBackground does nothing, so this fill covers the corners left outside the
            // rounded box.
            using (SolidBrush zemin = new SolidBrush(Parent != null ? Parent.BackColor : Tema.Zemin))
            {
                g.FillRectangle(zemin, r);
            }
            Ciz.YuvarlakKutu(g, r, Dpi.P(4), Tema.Panel, Focused ? Tema.Karis(Tema.Cizgi, Tema.Vurgu, 0.6) : Tema.Cizgi);

            Rectangle ic = new Rectangle(Dpi.K(1), Dpi.K(1), Width - Dpi.K(2), BY - Dpi.K(1));
            g.FillRectangle(_bBaslik, ic);
            g.DrawLine(_pCizgi, ic.Left, ic.Bottom, ic.Right, ic.Bottom);
            // Header cells advance by each column's width and inset their text by 10 px on each
            // side, matching the body cells.
            int x = Dpi.K(1);
            for (int i = 0; i < _sutunlar.Count; i++)
            {
                ListeSutunu s = _sutunlar[i];
                int gn = _genislikler[i];
                if (s.Gizli || gn <= 0) { continue; }
                Rectangle hr = new Rectangle(x + Dpi.P(10), ic.Y, Math.Max(0, gn - Dpi.P(20)), ic.Height);
                Ciz.Yazi(g, s.Baslik, Tema.ListeBaslik, Tema.Soluk, hr, BayrakSutun(s));
                x += gn;
            }

            Rectangle govde = new Rectangle(Dpi.K(1), BY, Width - Dpi.K(2) - (CubukVar ? CG : 0), GovdeYuk);
            // Graphics.Clip returns a copy, which is restored after the rows and then disposed.
            Region onceki = g.Clip;
            g.SetClip(govde);
            if (_satirlar.Count == 0)
            {
                int txtH = TextRenderer.MeasureText("X", Tema.Govde).Height;
                // The first message line ends just above the body's middle, and the second line
                // starts directly under it.
                Rectangle merkez = new Rectangle(govde.X, govde.Y + govde.Height / 2 - txtH - Dpi.P(10), govde.Width, txtH + Dpi.P(8));
                Rectangle alt = new Rectangle(govde.X, merkez.Bottom, govde.Width, txtH + Dpi.P(8));
                Ciz.YaziOrta(g, BosMetin, Tema.Govde, Tema.BosListe, merkez);
                Ciz.YaziOrta(g, BosMetin2, Tema.Govde, Tema.BosListe, alt);
            }

            // One row beyond the whole visible rows is drawn so a partial row at the bottom shows,
            // cut off by the body clip.
            int son = Math.Min(_satirlar.Count, _ustSatir + GorunurSatir + 1);
            for (int i = _ustSatir; i < son; i++)
            {
                Rectangle sr = new Rectangle(govde.X, BY + (i - _ustSatir) * SY, govde.Width, SY);
                ListeSatiri sat = _satirlar[i];
                bool sec = i == _secili;
                bool ust = i == _uzerinde;
                // Background priority is selected, then new, then hovered, then zebra. Zebra uses
                // the absolute row index, so stripes stay with their records while scrolling.
                Brush arka = sec ? _bSecili : sat.Yeni ? _bYeni : ust ? _bUstunde : (Zebra && (i & 1) == 1 ? _bZebra : _bPanel);
                g.FillRectangle(arka, sr);
                // New or selected rows also get a 3 px accent strip on their left edge.
                if (sat.Yeni || sec)
                {
                    using (SolidBrush seritF = new SolidBrush(Tema.Vurgu))
                    {
                        g.FillRectangle(seritF, new Rectangle(sr.X, sr.Y, Dpi.P(3), sr.Height));
                    }
                }
                int hx = govde.X;
                // Stops at the shorter of the column list and the cell array, so columns without
                // cells stay blank.
                for (int c = 0; c < _sutunlar.Count && c < sat.Hucre.Length; c++)
                {
                    ListeSutunu s = _sutunlar[c];
                    int gn = _genislikler[c];
                    if (s.Gizli || gn <= 0) { continue; }
                    Rectangle hr = new Rectangle(hx + Dpi.P(10), sr.Y, Math.Max(0, gn - Dpi.P(20)), sr.Height);
                    HucreCiz(g, sat, s, c, hr, sec);
                    hx += gn;
                }
                g.DrawLine(_pAyirici, sr.X, sr.Bottom - 1, sr.Right, sr.Bottom - 1);
            }
            g.Clip = onceki;
            onceki.Dispose();

            // Cubuk
            if (CubukVar)
            {
                Rectangle alan = CubukAlani();
                g.FillRectangle(_bOluk, alan);
                Rectangle tut = CubukTutamak();
                // The thumb uses the accent colour while dragging, a mix toward it on hover, and
                // the plain line colour otherwise.
                Color renk = _cubukSurukle >= 0 ? Tema.Vurgu : _cubukUstunde ? Tema.Karis(Tema.Cizgi, Tema.Vurgu, 0.6) : Tema.Cizgi;
                Ciz.YuvarlakKutu(g, tut, tut.Width / 2, renk, Color.Empty);
            }
        }

        /// <summary>
        /// A null cell draws as empty text. A badge cell with empty text draws nothing. A badge is
        /// at least Dpi.P(22) wide (text width plus Dpi.P(14)) and Dpi.P(20) tall, centred
        /// vertically, with accent colours when Hat is 2. The large mono cell picks its font from
        /// BuyukNumara and Yeni. Default cells draw column 0 in the faded colour.
        /// </summary>
        private void HucreCiz(Graphics g, ListeSatiri sat, ListeSutunu s, int c, Rectangle hr, bool secili)
        {
            string metin = sat.Hucre[c] ?? "";
            switch (s.Tip)
            {
                case HucreTipi.Rozet:
                    if (metin.Length == 0) { return; }
                    int w = Math.Max(Dpi.P(22), TextRenderer.MeasureText(metin, Tema.ListeHat).Width + Dpi.P(14));
                    int h = Dpi.P(20);
                    Rectangle bt = new Rectangle(hr.X, hr.Y + (hr.Height - h) / 2, w, h);
                    Color f = sat.Hat == 2 ? Tema.Karis(Tema.Panel, Tema.Vurgu, 0.24) :
                              Tema.Karis(Tema.Panel, Tema.Soluk, 0.14);
                    Color m = sat.Hat == 2 ? Tema.Vurgu : Tema.Soluk;
                    Ciz.YuvarlakKutu(g, bt, Dpi.P(3), f, Color.Empty);
                    Ciz.YaziOrta(g, metin, Tema.ListeHat, m, bt);
                    return;
                case HucreTipi.MonoBuyuk:
                    Font fBuyuk = BuyukNumara ?
                        (sat.Yeni ? Tema.ListeNumaraBuyukKalin : Tema.ListeNumaraBuyuk) :
                        (sat.Yeni ? Tema.ListeNumaraKalin : Tema.ListeNumara);
                    Color rBuyuk = sat.Yeni ? Tema.Vurgu : Tema.Metin;
                    Ciz.Yazi(g, metin, fBuyuk, rBuyuk, hr, BayrakSutun(s));
                    return;
                case HucreTipi.Mono:
                    Ciz.Yazi(g, metin, Tema.ListeMono, Tema.Metin, hr, BayrakSutun(s));
                    return;
                default:
                    Ciz.Yazi(g, metin, Tema.ListeSira, c == 0 ? Tema.Soluk : Tema.Metin, hr, BayrakSutun(s));
                    return;
            }
        }

        /// <summary>
        /// Skipping the base erase leaves the whole surface to OnPaint, so nothing is cleared
        /// between paints.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Zemin OnPaint icinde ciziliyor.
        }

        /// <summary>
        /// Text is single-line, cut with an ellipsis, centred vertically, and shows &amp;
        /// literally. MiddleRight and MiddleCenter map to right and centred text; every other
        /// alignment stays left-aligned.
        /// </summary>
        private static TextFormatFlags BayrakSutun(ListeSutunu s)
        {
            TextFormatFlags b = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix |
                                TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                                TextFormatFlags.NoPadding;
            if (s.Hiza == ContentAlignment.MiddleRight) { b |= TextFormatFlags.Right; }
            else if (s.Hiza == ContentAlignment.MiddleCenter) { b |= TextFormatFlags.HorizontalCenter; }
            return b;
        }
    }
}
