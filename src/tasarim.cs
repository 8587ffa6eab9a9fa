/*
 * Provides dark-themed WinForms building blocks: an owner-drawn checkbox, a flat context-menu
 * renderer and factory, a base form that reduces flicker and asks DWM for a dark title bar, a
 * borderless form that supplies its own resize edges and maximize bounds, and a title bar control.
 * The title bar draws the product name, menu labels and system buttons, and raises events for
 * clicks. Dragging on the title bar moves the window. Colors, fonts and sizes come from the shared
 * Tema and Dpi helpers, and shapes and text are drawn through Ciz. The title bar's top strip
 * defers hit testing to the form, so CerceveSizForm's top resize edge still works beneath it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArayanNumara
{
	// --- Denetimler --------------------------------------------------------------------------------

	public class KoyuOnay : Control
	{
		/// <summary>
		/// _isaretli holds the checked state; _ustunde is true while the pointer is over the
		/// control and only changes the box border color.
		/// </summary>
		bool _isaretli, _ustunde;
		public event EventHandler IsaretDegisti;

		public KoyuOnay()
		{
			// UserPaint with AllPaintingInWmPaint and double buffering means OnPaint alone paints
			// the whole surface, matching the empty OnPaintBackground; Selectable lets the control
			// take focus for the Space key.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable
			       | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			TabStop = true;
			Font = Tema.AltOnay;
			ForeColor = Tema.Metin;
			Size = Dpi.S(160, 22);
			Cursor = Cursors.Hand;
		}
		/// <summary>
		/// Adds the same parts OnPaint lays out (1 left margin, 16 box, 9 gap, measured text, 6
		/// trailing), so Sigdir sizes the control to exactly fit box plus label.
		/// </summary>
		public int TercihEdilenGenislik
		{
			get { return Dpi.P(1) + Dpi.P(16) + Dpi.P(9) + TextRenderer.MeasureText(Text, Font).Width + Dpi.P(6); }
		}
		public void Sigdir() { Size = new Size(TercihEdilenGenislik, Height); }
		public bool Isaretli
		{
			get { return _isaretli; }
			set
			{
				// The early return keeps IsaretDegisti from firing when the value does not
				// actually change.
				if (_isaretli == value) return;
				_isaretli = value; Invalidate();
				if (IsaretDegisti != null) IsaretDegisti(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Unlike the Isaretli setter, this raises no IsaretDegisti and skips the equality check;
		/// it only stores and repaints.
		/// </summary>
		public void Sessiz(bool v) { _isaretli = v; Invalidate(); }
		protected override void OnMouseEnter(EventArgs e) { _ustunde = true; Invalidate(); base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { _ustunde = false; Invalidate(); base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Taking focus on press makes the focus frame appear and lets Space toggle afterwards.
			Focus();
			base.OnMouseDown(e);
		}
		protected override void OnClick(EventArgs e) { Isaretli = !Isaretli; base.OnClick(e); }
		/// <summary>
		/// Marking Space as an input key lets it reach OnKeyUp instead of being consumed by dialog
		/// key handling; the toggle happens on key release.
		/// </summary>
		protected override bool IsInputKey(Keys k) { return k == Keys.Space || base.IsInputKey(k); }
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space) { Isaretli = !Isaretli; e.Handled = true; }
			base.OnKeyUp(e);
		}
		protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
		protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }
		protected override void OnTextChanged(EventArgs e) { Invalidate(); base.OnTextChanged(e); }
		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			// Filling with the parent's background lets the area around the rounded box blend with
			// its container; unparented controls use Tema.Zemin.
			using (var z = new SolidBrush(Parent != null ? Parent.BackColor : Tema.Zemin)) g.FillRectangle(z, ClientRectangle);
			int kutu = Dpi.P(16);
			// Centers the box vertically: with height 22 and box 16, the top is (22-16)/2 = 3.
			var r = new Rectangle(Dpi.P(1), (Height - kutu) / 2, kutu, kutu);
			Color kenar = _isaretli || _ustunde ? Tema.Vurgu : Tema.OnayKenar;
			Ciz.YuvarlakKutu(g, r, Dpi.P(3), _isaretli ? Tema.Dugme : Tema.Zemin, kenar);
			if (_isaretli)
			{
				var eskiGm = g.SmoothingMode; g.SmoothingMode = SmoothingMode.AntiAlias;
				// The pen width scales with Dpi.Olcek but never drops below 1.6.
				using (var p = new Pen(Color.White, Math.Max(1.6f, Dpi.Olcek * 1.7f)))
				{
					p.StartCap = LineCap.Round; p.EndCap = LineCap.Round;
					float x = r.X, y = r.Y, w = r.Width, h = r.Height;
					// The check mark is a polyline at fixed fractions of the box; for a 16 by 16
					// box at the origin the points are (3.84, 8.32), (7.04, 11.52) and (12.48,
					// 4.8).
					g.DrawLines(p, new PointF[] { new PointF(x + w * .24f, y + h * .52f), new PointF(x + w * .44f, y + h * .72f), new PointF(x + w * .78f, y + h * .30f) });
				}
				g.SmoothingMode = eskiGm;
			}
			int yaziX = r.Right + Dpi.P(9);
			// Math.Max keeps the text area width from going negative when the control is narrower
			// than the box.
			var yaziAlani = new Rectangle(yaziX, 0, Math.Max(0, Width - yaziX), Height);
			Ciz.YaziSol(g, Text, Font, Enabled ? ForeColor : Tema.Pasif, yaziAlani);
			if (Focused && ShowFocusCues)
			{
				// The focus frame hugs the measured text, padded 3 on each side, rather than
				// spanning the whole remaining width.
				var yaziGen = TextRenderer.MeasureText(Text, Font).Width;
				Ciz.OdakCercevesi(g, new Rectangle(yaziAlani.X - Dpi.P(3), Dpi.P(1), yaziGen + Dpi.P(6), Height - Dpi.P(2)), Tema.Vurgu);
			}
		}
		protected override void OnPaintBackground(PaintEventArgs e) { }
	}

	// --- Menüler -----------------------------------------------------------------------------------

	public class KoyuMenuRenkleri : ProfessionalColorTable
	{
		/// <summary>
		/// With UseSystemColors false, the overridden colors below are used instead of system
		/// colors.
		/// </summary>
		public KoyuMenuRenkleri() { UseSystemColors = false; }
		public override Color MenuItemSelected { get { return Tema.SatirSecili; } }
		/// <summary>
		/// Equal begin and end colors make the gradients flat fills.
		/// </summary>
		public override Color MenuItemSelectedGradientBegin { get { return Tema.SatirSecili; } }
		public override Color MenuItemSelectedGradientEnd { get { return Tema.SatirSecili; } }
		public override Color MenuItemBorder { get { return Tema.Vurgu; } }
		public override Color MenuBorder { get { return Tema.Cizgi; } }
		public override Color ToolStripDropDownBackground { get { return Tema.Panel; } }
		public override Color ImageMarginGradientBegin { get { return Tema.Panel; } }
		public override Color ImageMarginGradientMiddle { get { return Tema.Panel; } }
		public override Color ImageMarginGradientEnd { get { return Tema.Panel; } }
		public override Color SeparatorDark { get { return Tema.Cizgi; } }
		public override Color SeparatorLight { get { return Tema.Cizgi; } }
		public override Color MenuItemPressedGradientBegin { get { return Tema.PanelUst; } }
		public override Color MenuItemPressedGradientEnd { get { return Tema.PanelUst; } }
	}
	public class KoyuMenuCizici : ToolStripProfessionalRenderer
	{
		/// <summary>
		/// RoundedEdges false gives square corners that match the rectangle drawn in
		/// OnRenderToolStripBorder.
		/// </summary>
		public KoyuMenuCizici() : base(new KoyuMenuRenkleri()) { RoundedEdges = false; }
		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			// Disabled items are drawn in Tema.Pasif; enabled ones in Tema.Metin.
			e.TextColor = e.Item.Enabled ? Tema.Metin : Tema.Pasif;
			base.OnRenderItemText(e);
		}
		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			using (var f = new SolidBrush(Tema.Panel)) e.Graphics.FillRectangle(f, e.AffectedBounds);
		}
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
			// Width - 1 and Height - 1 keep the right and bottom border lines inside the drawable
			// area.
			using (var p = new Pen(Tema.Cizgi)) e.Graphics.DrawRectangle(p, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
		}
	}
	public static class KoyuMenu
	{
		public static ContextMenuStrip Yeni()
		{
			// ShowImageMargin false removes the icon column, so items carry text only.
			return new ContextMenuStrip
			{
				Renderer = new KoyuMenuCizici(), BackColor = Tema.Panel, ForeColor = Tema.Metin,
				Font = Tema.Govde, ShowImageMargin = false
			};
		}
		public static ToolStripMenuItem Oge(string metin, EventHandler tikla)
		{
			var o = new ToolStripMenuItem(metin);
			o.BackColor = Tema.Panel; o.ForeColor = Tema.Metin;
			// A null tikla yields an item with no Click handler.
			if (tikla != null) o.Click += tikla;
			return o;
		}
	}

	// --- Pencere -----------------------------------------------------------------------------------

	public class KoyuForm : Form
	{
		private const int WM_ERASEBKGND = 0x0014;
		private const int WS_EX_COMPOSITED = 0x02000000;

		public KoyuForm()
		{
			// Automatic font scaling is off; sizes in this file are computed through Dpi instead.
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Tema.Zemin;
			ForeColor = Tema.Metin;
			Font = Tema.Govde;
			DoubleBuffered = true;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			KeyPreview = true;
			Icon = Simge.Uygulama;
		}

		protected override CreateParams CreateParams
		{
			get
			{
				var cp = base.CreateParams;
				// CreateParams is read when the handle is created, so setting the static
				// BirlesikKapali affects every KoyuForm created afterwards, not existing windows.
				if (!BirlesikKapali) cp.ExStyle |= WS_EX_COMPOSITED;
				return cp;
			}
		}
		protected override void WndProc(ref Message m)
		{
			// Answering 1 to WM_ERASEBKGND reports the background as already erased, so no
			// separate erase pass paints before OnPaint.
			if (m.Msg == WM_ERASEBKGND) { m.Result = (IntPtr)1; return; }
			base.WndProc(ref m);
		}

		[DllImport("dwmapi.dll")]
		private static extern int DwmSetWindowAttribute(IntPtr h, int nitelik, ref int deger, int boyut);

		public static bool BirlesikKapali = false;

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Attribute 20 is the immersive dark mode flag; if that call fails, attribute 19, the
			// older number for the same flag, is tried. The empty catch covers systems where
			// dwmapi.dll or the entry point is absent.
			int deger = 1;
			try
			{
				int sonuc = DwmSetWindowAttribute(Handle, 20, ref deger, 4);
				if (sonuc != 0) DwmSetWindowAttribute(Handle, 19, ref deger, 4);
			}
			catch { }
		}
	}

	// --- Çerçevesiz pencere ------------------------------------------------------------------------

	public class CerceveSizForm : KoyuForm
	{
		const int WM_NCHITTEST = 0x0084;
		const int HTCLIENT = 1, HTCAPTION = 2, HTLEFT = 10, HTRIGHT = 11, HTTOP = 12,
			HTTOPLEFT = 13, HTTOPRIGHT = 14, HTBOTTOM = 15, HTBOTTOMLEFT = 16, HTBOTTOMRIGHT = 17;

		protected override void WndProc(ref Message m)
		{
			// Resize edges are offered only when BoyutlanabilirKenar is set and the window is
			// neither maximized nor minimized.
			if (m.Msg == WM_NCHITTEST && BoyutlanabilirKenar && WindowState == FormWindowState.Normal)
			{
				// The default handler runs first, and only points it reports as client area are
				// reclassified as edges.
				base.WndProc(ref m);
				if ((int)m.Result == HTCLIENT)
				{
					int k = Dpi.P(6);
					// LParam packs screen coordinates as two signed 16-bit values; the short casts
					// keep negative coordinates on monitors left of or above the primary.
					var p = PointToClient(new Point(unchecked((short)(long)m.LParam),
					                                 unchecked((short)((long)m.LParam >> 16))));
					bool sol = p.X <= k, sag = p.X >= ClientSize.Width - k,
					     ust = p.Y <= k,  alt = p.Y >= ClientSize.Height - k;
					// Corners are tested before single edges, so a point within k of two edges
					// gets diagonal resizing.
					if (ust && sol) { m.Result = (IntPtr)HTTOPLEFT;     return; }
					if (ust && sag) { m.Result = (IntPtr)HTTOPRIGHT;    return; }
					if (alt && sol) { m.Result = (IntPtr)HTBOTTOMLEFT; return; }
					if (alt && sag) { m.Result = (IntPtr)HTBOTTOMRIGHT; return; }
					if (sol)   { m.Result = (IntPtr)HTLEFT;   return; }
					if (sag)   { m.Result = (IntPtr)HTRIGHT;  return; }
					if (ust)  { m.Result = (IntPtr)HTTOP;    return; }
					if (alt)  { m.Result = (IntPtr)HTBOTTOM; return; }
				}
				// Points away from the edges keep the HTCLIENT result the base handler produced.
				return;
			}
			// Without a frame, the maximized size and position are set here from the monitor's
			// work area, so a maximized window stops at the work area edge.
			if (m.Msg == WM_GETMINMAXINFO)
			{
				try
				{
					var bilgi = new MONITORINFO();
					bilgi.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
					IntPtr h = MonitorFromWindow(Handle, 2); // pencerenin içinden geçen monitör yoksa EN YAKIN monitörü
					if (h != IntPtr.Zero && GetMonitorInfo(h, ref bilgi))
					{
						var mm = (MINMAXINFO)Marshal.PtrToStructure(m.LParam, typeof(MINMAXINFO));
						// The position is relative to the monitor origin: with a 40-pixel taskbar
						// on top, rcWork.ust minus rcMonitor.ust gives 40, so the maximized window
						// starts at y = 40.
						mm.enBuyukKonum.x = bilgi.rcWork.sol - bilgi.rcMonitor.sol;
						mm.enBuyukKonum.y = bilgi.rcWork.ust - bilgi.rcMonitor.ust;
						mm.enBuyukBoy.x = bilgi.rcWork.sag - bilgi.rcWork.sol;
						mm.enBuyukBoy.y = bilgi.rcWork.alt - bilgi.rcWork.ust;
						// The minimum tracking size comes from MinimumSize, so edge dragging
						// cannot shrink the window below it.
						mm.enAzIz.x = MinimumSize.Width;
						mm.enAzIz.y = MinimumSize.Height;
						// Writes the edited structure back into the buffer Windows passed in
						// LParam.
						Marshal.StructureToPtr(mm, m.LParam, true);
					}
				}
				catch { }
				// The base handler is not called for this message, whether or not the monitor
				// lookup succeeded.
				return;
			}
			base.WndProc(ref m);
		}
		/// <summary>
		/// Public field; setting it false disables edge hit testing entirely.
		/// </summary>
		public bool BoyutlanabilirKenar = true;

		const int WM_GETMINMAXINFO = 0x0024;
		[StructLayout(LayoutKind.Sequential)]
		struct POINT { public int x, y; }
		[StructLayout(LayoutKind.Sequential)]
		struct RECT { public int sol, ust, sag, alt; }
		[StructLayout(LayoutKind.Sequential)]
		struct MINMAXINFO
		{
			public POINT ayrilmis;
			public POINT enBuyukBoy;
			public POINT enBuyukKonum;
			public POINT enAzIz;
			public POINT enCokIz;
		}
		[DllImport("user32.dll")] static extern IntPtr MonitorFromWindow(IntPtr h, int bayrak);
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct MONITORINFO { public int cbSize; public RECT rcMonitor; public RECT rcWork; public int dwFlags; }
		[DllImport("user32.dll")] static extern bool GetMonitorInfo(IntPtr h, ref MONITORINFO bilgi);
	}

	public class BaslikCubugu : Control
	{
		[DllImport("user32.dll")]
		static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		static extern IntPtr SendMessage(IntPtr h, int m, IntPtr w, IntPtr l);

		const int WM_NCLBUTTONDOWN = 0x00A1, HTCAPTION = 2, WM_NCHITTEST = 0x0084;

		/// <summary>
		/// Labels drawn as menu entries; MenuTiklandi reports a clicked entry by its index in this
		/// array.
		/// </summary>
		public string[] Menuler = new string[0];
		public string Urun = Marka.Baslik;
		public event Action<int> MenuTiklandi;
		public event EventHandler Kucult, BuyutGeriAl, Kapat;

		public bool SistemDugmeleri = true, BuyutmeDugmesi = true, KucultmeDugmesi = true;

		/// <summary>
		/// -1 means the pointer is over no menu entry or system button.
		/// </summary>
		int _uzerindeMenu = -1, _uzerindeSistem = -1;
		/// <summary>
		/// Filled by OlcuHesapla during painting, so hit testing always uses the last painted
		/// layout; before the first paint they are empty and no menu is hit.
		/// </summary>
		int[] _menuX = new int[0], _menuW = new int[0];

		public BaslikCubugu()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
			       | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// Not selectable, so clicking the bar does not take focus from other controls.
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
			BackColor = Tema.Zemin;
			Height = Dpi.P(36);
		}

		int SistemG { get { return Dpi.P(46); } }

		void OlcuHesapla(Graphics g)
		{
			// The arrays are reallocated only when the number of menus changes.
			if (_menuX.Length != Menuler.Length)
			{
				_menuX = new int[Menuler.Length];
				_menuW = new int[Menuler.Length];
			}
			// Menus start at 250 or just past the product title plus 24, whichever is larger.
			int x = Dpi.P(250);
			int urunSonu = Dpi.P(38) + TextRenderer.MeasureText(g, Urun, Tema.CubukUrun).Width + Dpi.P(24);
			if (x < urunSonu) x = urunSonu;
			for (int i = 0; i < Menuler.Length; i++)
			{
				_menuW[i] = TextRenderer.MeasureText(g, Menuler[i], Tema.CubukMenu).Width + Dpi.P(28);
				_menuX[i] = x;
				x += _menuW[i];
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			using (var z = new SolidBrush(Tema.Zemin)) g.FillRectangle(z, ClientRectangle);
			using (var p = new Pen(Tema.Cizgi, Dpi.K(1))) g.DrawLine(p, 0, Height - Dpi.K(1), Width, Height - Dpi.K(1));
			OlcuHesapla(g);
			int boy = Dpi.P(16);
			var simgeAlani = new Rectangle(Dpi.P(13), (Height - boy) / 2, boy, boy);
			var simge = Simge.Boyda(boy);
			if (simge != null) g.DrawIcon(simge, simgeAlani);
			else
			{
				Ciz.YuvarlakKutu(g, simgeAlani, Dpi.P(4), Tema.Vurgu, Color.Empty);
				Ciz.YaziOrta(g, "A", Tema.Kucuk, Tema.Zemin, simgeAlani);
			}
			Ciz.YaziSol(g, Urun, Tema.CubukUrun, Tema.Metin, new Rectangle(Dpi.P(38), 0, Math.Max(0, Width - Dpi.P(38) - Dpi.P(160)), Height));
			for (int i = 0; i < Menuler.Length; i++)
			{
				var r = new Rectangle(_menuX[i], 0, _menuW[i], Height - Dpi.K(1));
				if (i == _uzerindeMenu)
					using (var f = new SolidBrush(Tema.PanelUst)) g.FillRectangle(f, r);
				Ciz.YaziOrta(g, Menuler[i], Tema.CubukMenu, i == _uzerindeMenu ? Tema.Metin : Tema.Soluk, r);
			}
			if (SistemDugmeleri)
			{
				// Index 0 is minimize, 1 maximize/restore and 2 close; hidden buttons are skipped
				// but keep their slots, so close stays at the right edge.
				for (int i = 0; i < 3; i++)
				{
					if (i == 0 && !KucultmeDugmesi) continue;
					if (i == 1 && !BuyutmeDugmesi) continue;
					var r = SistemAlani(i);
					if (i == _uzerindeSistem)
						using (var f = new SolidBrush(i == 2 ? Tema.KapatUstu : Tema.PanelUst)) g.FillRectangle(f, r);
					SistemSimgesi(g, i, r, i == _uzerindeSistem ? Color.White : Tema.Soluk);
				}
			}
		}

		Rectangle SistemAlani(int i)
		{
			// Slots are right-aligned: with width 46, button 2 starts at Width - 46 and button 0
			// at Width - 138.
			return new Rectangle(Width - SistemG * (3 - i), 0, SistemG, Height - Dpi.K(1));
		}

		void SistemSimgesi(Graphics g, int i, Rectangle r, Color renk)
		{
			int s = Dpi.P(10);
			int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
			var eskiGm = g.SmoothingMode;
			using (var p = new Pen(renk, Math.Max(1f, Dpi.Olcek * 1.2f)))
			{
				if (i == 0)
				{
					g.DrawLine(p, cx - s / 2, cy, cx + s / 2, cy);
				}
				else if (i == 1)
				{
					var form = FindForm();
					// The glyph follows the form state: two offset squares when maximized, a
					// single square otherwise.
					bool buyuk = form != null && form.WindowState == FormWindowState.Maximized;
					if (buyuk)
					{
						g.DrawRectangle(p, cx - s / 2, cy - s / 2 + Dpi.P(2), s - Dpi.P(2), s - Dpi.P(2));
						g.DrawLine(p, cx - s / 2 + Dpi.P(2), cy - s / 2, cx + s / 2, cy - s / 2);
						g.DrawLine(p, cx + s / 2, cy - s / 2, cx + s / 2, cy + s / 2 - Dpi.P(2));
					}
					else g.DrawRectangle(p, cx - s / 2, cy - s / 2, s, s);
				}
				else
				{
					// Antialiasing is switched on only for the diagonal close strokes and restored
					// after the pen is disposed.
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.DrawLine(p, cx - s / 2, cy - s / 2, cx + s / 2, cy + s / 2);
					g.DrawLine(p, cx + s / 2, cy - s / 2, cx - s / 2, cy + s / 2);
				}
			}
			g.SmoothingMode = eskiGm;
		}

		int MenuIndeksi(Point p)
		{
			for (int i = 0; i < _menuX.Length; i++)
				if (p.X >= _menuX[i] && p.X < _menuX[i] + _menuW[i]) return i;
			return -1;
		}

		int SistemIndeksi(Point p)
		{
			if (!SistemDugmeleri) return -1;
			for (int i = 0; i < 3; i++)
			{
				if (i == 0 && !KucultmeDugmesi) continue;
				if (i == 1 && !BuyutmeDugmesi) continue;
				if (SistemAlani(i).Contains(p)) return i;
			}
			return -1;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			int menu = MenuIndeksi(e.Location);
			int sistem = SistemIndeksi(e.Location);
			// A system button takes precedence when it overlaps a menu entry on a narrow bar.
			if (sistem >= 0) menu = -1;
			if (menu != _uzerindeMenu || sistem != _uzerindeSistem)
			{
				_uzerindeMenu = menu;
				_uzerindeSistem = sistem;
				Invalidate();
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_uzerindeMenu = -1; _uzerindeSistem = -1;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) { base.OnMouseDown(e); return; }
			int sistem = SistemIndeksi(e.Location);
			if (sistem >= 0)
			{
				// The bar only raises events; the hosting form decides what minimize, maximize or
				// close does.
				if (sistem == 0 && Kucult != null) Kucult(this, EventArgs.Empty);
				else if (sistem == 1 && BuyutGeriAl != null) BuyutGeriAl(this, EventArgs.Empty);
				else if (sistem == 2 && Kapat != null) Kapat(this, EventArgs.Empty);
				base.OnMouseDown(e);
				return;
			}
			int menu = MenuIndeksi(e.Location);
			if (menu >= 0)
			{
				if (MenuTiklandi != null) MenuTiklandi(menu);
				base.OnMouseDown(e);
				return;
			}
			var form = FindForm();
			if (form != null)
			{
				// Releasing capture and sending WM_NCLBUTTONDOWN with HTCAPTION lets Windows run
				// its own window-move loop as if the caption were pressed.
				ReleaseCapture();
				SendMessage(form.Handle, WM_NCLBUTTONDOWN, (IntPtr)HTCAPTION, IntPtr.Zero);
			}
			base.OnMouseDown(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			// DoubleClick carries no location, so the current cursor position is converted to
			// client coordinates.
			var p = PointToClient(Cursor.Position);
			if (MenuIndeksi(p) < 0 && SistemIndeksi(p) < 0 && BuyutmeDugmesi && BuyutGeriAl != null)
				BuyutGeriAl(this, EventArgs.Empty);
			base.OnDoubleClick(e);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_NCHITTEST)
			{
				var yerel = PointToClient(new Point((short)(long)m.LParam, (short)((long)m.LParam >> 16)));
				// The top 5 units answer -1 (HTTRANSPARENT), passing the hit test to the form
				// beneath, which can then report a top resize edge.
				if (yerel.Y <= Dpi.P(5))
				{
					m.Result = (IntPtr)(-1);
					return;
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Empty because OnPaint fills the entire client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) { }
	}
}
