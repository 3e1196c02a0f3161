/*
 * Draws a row of column headers from a ColumnInfo array the caller supplies, and turns mouse input
 * into header clicks, column resizing and a header image dragged across the screen. Each
 * ColumnInfo's Rect is both where its header is painted and what hit-testing checks, so every
 * layout step rewrites those rectangles in place. With AutoFit on, DoAutoFit recomputes widths and
 * rectangles when ColumnsShown is assigned and when the control resizes. A mouse press records the
 * hit column. Later moves either resize at a splitter, drag the header image, or only update the
 * cursor. Release ends capture and may raise ColumnHeaderClicked, while resizing raises
 * ColumnWidthChanged on each move.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ADODB;

namespace Microsoft.Research.ASI.Adapt.Projects.SISCom
{
	/// <summary>
	/// This custom control class overrides traditional data-grid displays
	/// such as found in the DataGrid and related controls.  It does this
	/// because it needs to render a very small quantity of information very
	/// fast, as many times per second as is feasible.
	/// 
	/// This class acts primarily as a container for column headers.
	/// ResultHeader is the class that handles moving the mouse in
	/// and out of column headers, drawing the header for the colums and
	/// handling column drags and drops.
	/// </summary>
	public class ResultHeader : System.Windows.Forms.UserControl
	{
		#region DLL imports for screen capture and display
		/// <summary>
		/// Desktop window and device-context calls plus BitBlt, used to save and restore the screen
		/// area under a dragged header image.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern IntPtr GetDesktopWindow();
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hwnd);
		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);
		[DllImport("gdi32.dll")]
		public static extern ulong BitBlt(IntPtr hDestDC, int x,int y,int nWidth,int nHeight,IntPtr hSrcDC,int xSrc,int ySrc,int dwRop);

		/// <summary>
		/// Raster-operation codes for BitBlt; only SRCCOPY combined with CAPTUREBLT is passed here.
		/// </summary>
		private const int BLACKNESS = 0x00000042;
		private const int CAPTUREBLT = 0x40000000;
		private const int DSTINVERT = 0x00550009;
		private const int MERGECOPY = 0x00C000CA;
		private const int MERGEPAINT = 0x00BB0226;
		private const int NOTSRCCOPY = 0x00330008;
		private const int NOTSRCERASE = 0x001100A6;
		private const int PATCOPY = 0x00F00021;
		private const int PATINVERT = 0x005A0049;
		private const int PATPAINT = 0x00FB0A09;
		private const int SRCAND = 0x008800C6;
		private const int SRCCOPY = 0x00CC0020;
		private const int SRCERASE = 0x00440328;
		private const int SRCINVERT = 0x00660046;
		private const int SRCPAINT = 0x00EE0086;
		private const int WHITENESS = 0x00FF0062;
		#endregion

		#region Fields and RO Properties
		/// <summary>
		/// Brush for header text, rebuilt whenever ForeColor changes.
		/// </summary>
		Brush	_foreground;
		Image	_sortImage;
		/// <summary>
		/// Configured in the constructor for centered, single-line text that ends in an ellipsis
		/// when it does not fit.
		/// </summary>
		StringFormat _sf;
		bool	_bAutoFit;

		/// <summary>
		/// Shared with the caller; Width, Rect and MouseDownOn of its entries are changed in place
		/// by layout and mouse handling.
		/// </summary>
		ColumnInfo[]	_columnsShown;

		public Image SortImage
		{
			get { return _sortImage; }
			set { _sortImage = value; }
		}

		public SISQuery.ColumnType DisplayedSortColumn
		{
			get{ return _ctSort; }
			set {_ctSort = value;}
		}

		SISQuery.ColumnType		_ctSort = SISQuery.ColumnType.All;

		/// <summary>
		/// Setting this alone does not re-lay out; it takes effect on the next ColumnsShown
		/// assignment or resize.
		/// </summary>
		public bool AutoFit
		{
			get { return _bAutoFit; }
			set { _bAutoFit = value; }
		}
		#endregion

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Columns on the left and right of the splitter found by the last HitTest; _nAfter is the
		/// index of _ciAfter, or -1 when the splitter is on the last column.
		/// </summary>
		ColumnInfo	_ciBefore = null;
		ColumnInfo	_ciAfter = null;
		int				_nAfter;
		/// <summary>
		/// Index of the column under the last mouse press, or -1; _xHit and _yHit hold the press
		/// point for the drag threshold.
		/// </summary>
		int				_icolHit;
		int				_xHit;
		int				_yHit;

		/// <summary>
		/// Distance from the press point to the pressed column's right edge. For example, a column
		/// spanning 100..200 pressed at x=198 gives 2, and moving to x=250 makes its width
		/// 2+250-100=152.
		/// </summary>
		int				_dxHit = 0;

		bool			_bTracking = false;
		bool			_bColumnDragDrop = false;

		/// <summary>
		/// Holds the screen pixels that the drag image covers so they can be painted back.
		/// </summary>
		Image			_imageBackDrop = null;
		bool			_fAllowHeaderDrag = false;
		bool			_fHaveSnapShot = false;
		Rectangle		_rcSnapshot;

		Graphics		_gDesktop;
		IntPtr			_hdcDesktop;
		Graphics		_gImageBackDrop;

		/// <summary>
		/// Widths captured when a splitter drag starts; AutoFit resizing recomputes from these on
		/// every move instead of adding up per-move changes.
		/// </summary>
		int[]			_rgWidths;


		public event SISColumnHeaderClicked	ColumnHeaderClicked;
		public event SISColumnWidthChanged	ColumnWidthChanged;

		public ResultHeader()
		{
			InitializeComponent();
			_foreground = new SolidBrush(this.ForeColor);
			this.ForeColorChanged+=new EventHandler(ResultHeader_ForeColorChanged);
			this.SetStyle(	ControlStyles.DoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint,true);
			_sf = new StringFormat();
			_sf.Trimming = StringTrimming.EllipsisCharacter;
			_sf.Alignment = StringAlignment.Center;
			_sf.LineAlignment = StringAlignment.Center;
			_sf.FormatFlags |= StringFormatFlags.NoWrap;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// ResultHeader
			// 
			this.Name = "ResultHeader";
			this.Size = new System.Drawing.Size(288, 8);
			this.Resize += new System.EventHandler(this.OnResize);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
			this.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);

		}
		#endregion
		#region Columns Shown RW Property
		/// <summary>
		/// Provide the displayed columns information to the ResultHeader class.
		/// This needs to be provided ASAP, as efficiently as possible.
		/// </summary>
		public ColumnInfo[] ColumnsShown
		{
			get{ return _columnsShown;}
			set
			{
				_columnsShown = value;
				if( _columnsShown != null )
				{
					if( AutoFit )
						DoAutoFit();
				}
				else
					Invalidate();
			}
		}
		#endregion

		#region Private GDI Drawing code
		void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Renders into an offscreen bitmap first, then copies it to the screen in one step.
			Bitmap bm = new Bitmap(Width, Height, e.Graphics);
			using(Graphics g = Graphics.FromImage(bm))
			{
				ActualPaint(g);
				e.Graphics.DrawImageUnscaled(bm,0,0);

			}
		}
		/// <summary>
		/// This is little more than a paint function for the column headers
		/// themselves.  The drawing of the content is handled by the
		/// ResultView class.
		/// </summary>
		/// <param name="graphics"></param>
		void ActualPaint(Graphics graphics)
		{
			Rectangle		rc = ClientRectangle;
			int				i;

			// With no columns, a single raised box reading "No columns" is drawn instead.
			if( _columnsShown == null || _columnsShown.Length == 0 )
			{
				ControlPaint.DrawBorder3D(graphics,rc, Border3DStyle.Raised,Border3DSide.Top | Border3DSide.Bottom | Border3DSide.Left | Border3DSide.Right | Border3DSide.Middle);
				graphics.DrawString("No columns",Font,_foreground, rc, _sf);
				return;
			}
			for(i=0;i<_columnsShown.Length;i++)
			{
				ColumnInfo	ci = _columnsShown[i];
				DrawColumnHeader(graphics, ci.Rect, ci);
			}
		}
		void DrawColumnHeader(Graphics graphics, Rectangle rc, ColumnInfo ci)
		{
			ControlPaint.DrawBorder3D(graphics,rc, ci.MouseDownOn ? Border3DStyle.Sunken : Border3DStyle.Raised
				,Border3DSide.Top | Border3DSide.Bottom | Border3DSide.Left | Border3DSide.Right | Border3DSide.Middle);
			graphics.DrawString(ci.DisplayName, this.Font, _foreground, rc,_sf);
			if( _ctSort == ci.ColType && _sortImage != null )
			{
				Rectangle	r = rc;

				// The sort image sits 4 pixels inside the header's right edge and is centered
				// vertically.
				r.X = r.Right-(_sortImage.Width+4);
				r.Width = _sortImage.Width;
				r.Y += (r.Height-_sortImage.Height)/2;
				graphics.DrawImageUnscaled(_sortImage, r);
			}
		}
		/// <summary>
		/// Distribute the width left over by the fixed columns among the
		/// auto-fit columns.
		/// </summary>
		public void DoAutoFit()
		{
			if( _columnsShown == null || _columnsShown.Length == 0 )
				return;
			// The first pass leaves in widthLeft the client width minus the fixed columns, and
			// sums the current auto-fit widths into origAutoFitWidth.
			int	cColForAutoFit=0;
			int widthLeft = ClientRectangle.Width;
			int	origAutoFitWidth = 0;
			int	i;
			int		x;
			Rectangle	r = ClientRectangle;
			int			cProcessedColsForAutoFit = 0;
			int			cxProcessedColsForAutoFit = 0;
			ColumnInfo	ci;

			for(i=0;i<_columnsShown.Length;i++)
			{
				ci = _columnsShown[i];
				if( ci.AutoFit )
				{
					cColForAutoFit++;
					origAutoFitWidth+=ci.Width;
				}
				else
					widthLeft-=ci.Width;
			}

			x = 0;
			for(i=0;i<_columnsShown.Length;i++)
			{
				ci = _columnsShown[i];
				if( ci.AutoFit )
				{
					// A zero-width auto-fit column gets an equal share of the space still
					// unassigned; others scale in proportion. With 200 left and widths 50 and 150,
					// the result is 50 and 150; with both zero, the first gets 200/2=100 and the
					// second (200-100)/1=100.
					if( ci.Width == 0 )
						ci.Width = (int)( (float)(widthLeft - cxProcessedColsForAutoFit)/ (cColForAutoFit-cProcessedColsForAutoFit));
					else
						ci.Width = (int)((float)ci.Width/origAutoFitWidth*widthLeft);
					r = new Rectangle(x, r.Y,ci.Width,r.Height);
					x = r.Right;
					cxProcessedColsForAutoFit+=r.Width;
					cProcessedColsForAutoFit++;
				}
				else
				{
					r = new Rectangle(x, r.Y,ci.Width,r.Height);
					x = r.Right;
				}
				ci.Rect = r;
			}
			// Pixels lost to integer truncation are handed out one at a time, left to right, to
			// auto-fit columns until their total equals widthLeft. For example, three columns of
			// 66 sharing 200 become 67, 67, 66.
			while( cColForAutoFit > 0 && cxProcessedColsForAutoFit < widthLeft )
			{
				x = 0;
				for(i=0;i<_columnsShown.Length;i++)
				{
					ci = _columnsShown[i];
					r = ci.Rect;
					if( ci.AutoFit )
					{
						r.X = x;
						ci.Width++;
						r.Width=ci.Width;
						cxProcessedColsForAutoFit++;
					}
					else
					{
						r.X = x;
					}
					ci.Rect = r;
					x = r.Right;
					if( cxProcessedColsForAutoFit == widthLeft )
						break;
				}
			}
			Invalidate();
		}
		#endregion

		#region Event Handlers
		void ResultHeader_ForeColorChanged(object sender, EventArgs e)
		{
			_foreground = new SolidBrush(this.ForeColor);
		}

		private void OnResize(object sender, System.EventArgs e)
		{
			// Not every caller of DoAutoFit repaints, so this invalidates on every resize.
			if( AutoFit )
				DoAutoFit();
			Invalidate();
		}
		#endregion
		/// <summary>
		/// Return the index of the column that the mouse is overtop of. Also
		/// set _ciBefore, _ciAfter and _nAfter as appropriate.
		/// </summary>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		/// <param name="bInSplitter"></param>
		/// <returns></returns>
		int HitTest(int X, int Y, out bool bInSplitter)
		{
			bInSplitter = false;
			if( _columnsShown == null )
				return -1;
			int			cColumns = _columnsShown.Length;
			int			i;
			ColumnInfo	ci;
			Rectangle	rc;

			/// this is a two step process.  First we check for autosizing columns
			/// where we don't allow column dragging.  This is so we throwout possibly
			/// useless hits quickly and reliably.  Then we determine if we have hit
			/// a column or not.
			/// 
			for(i=0;i<cColumns;i++)
			{
				ci = _columnsShown[i];
				// Each column has a 7-pixel splitter band centered on its right edge. It is tested
				// before the column body, so a press near an edge resizes rather than selects.
				rc = new Rectangle(ci.Rect.Right-3, ci.Rect.Top, 7, ci.Rect.Height);
				if( rc.Contains(X,Y) )
				{
					_ciBefore = ci;
					if( i == ColumnsShown.Length-1 )
					{
						_ciAfter = null;
						_nAfter = -1;
					}
					else
					{
						_ciAfter = _columnsShown[i+1];
						_nAfter = i+1;
					}
					// With AutoFit, the last column's right edge is not a splitter, and the hit
					// returns -1.
					if( i == cColumns-1 && AutoFit )
						break;
					bInSplitter = true;
					return i;
				}
				if( ci.Rect.Contains(X,Y) )
				{
					return i;
				}
			}
			return -1;
		}

		public bool AllowHeaderDrag 
		{
			get{ return _fAllowHeaderDrag;}
			set{ _fAllowHeaderDrag = value;}
		}

		/// <summary>
		/// Must run before any DrawDraggingImage call: it opens the desktop DC and creates a
		/// backdrop bitmap the size of the header. StopDraggingHeader releases both.
		/// </summary>
		void StartDraggingHeader(Rectangle rc)
		{
			_fHaveSnapShot = false;
			_hdcDesktop = GetWindowDC(GetDesktopWindow());
			_gDesktop = Graphics.FromHdc(_hdcDesktop);
			_imageBackDrop = new Bitmap(rc.Width,rc.Height,_gDesktop);
			_gImageBackDrop = Graphics.FromImage(_imageBackDrop);

		}
		void StopDraggingHeader()
		{
			ReplaceDesktopImage();
			_gDesktop.Dispose();
			ReleaseDC(GetDesktopWindow(), _hdcDesktop);
			_gImageBackDrop.Dispose();
			_gDesktop = null;
			_imageBackDrop = null;
			_gImageBackDrop = null;
		}
		void SnapshotDesktopSpace(Rectangle rc)
		{
			// Copies the screen area at rc, in screen coordinates, into the backdrop; CAPTUREBLT
			// includes layered windows in the copy.
			IntPtr	ptDragDropBackDrop = _gImageBackDrop.GetHdc();
			IntPtr	ptWindow = GetWindowDC(IntPtr.Zero);

			BitBlt(ptDragDropBackDrop,0,0,rc.Width,rc.Height,ptWindow, rc.X, rc.Y, SRCCOPY | CAPTUREBLT);
			ReleaseDC(IntPtr.Zero, ptWindow);
			_gImageBackDrop.ReleaseHdc(ptDragDropBackDrop);
			_fHaveSnapShot = true;
			_rcSnapshot = rc;
		}
		void ReplaceDesktopImage()
		{
			// Paints the saved pixels back over the last snapshot area, erasing the previous drag
			// image.
			if( _fHaveSnapShot )
			{
				_gDesktop.DrawImageUnscaled(_imageBackDrop, _rcSnapshot);
				_fHaveSnapShot = false;
			}
		}
		/// <summary>
		/// Draggin the header around the screen.
		/// </summary>
		/// <param name="rc"></param>
		void DrawDraggingImage(Rectangle rc)
		{
			// The old area is restored before the new snapshot, so the snapshot never contains the
			// drag image itself.
			ReplaceDesktopImage();
			SnapshotDesktopSpace(rc);

			ColumnInfo		ci = _columnsShown[_icolHit];

			DrawColumnHeader(_gDesktop,rc,ci);
		}

		private void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( _columnsShown == null )
				return;
			if( (e.Button & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left )
			{
				if( _bTracking )
				{
					Rectangle	rc;

					rc = _ciBefore.Rect;
					// The new width follows the cursor while keeping the press offset from the
					// edge.
					_ciBefore.Width = rc.Width = (_dxHit+e.X) - rc.Left;
					_ciBefore.Rect = rc;

					if( _ciAfter != null )
					{
						rc = _ciAfter.Rect;
						if(AutoFit)
						{
							int		i = _nAfter-1;
							int		x;
							bool	fMoved;
							// cToFlex is how much the left column grew since the drag started.
							// Columns to its right are reset to their starting widths, then their
							// auto-fit columns shrink, or grow, one pixel each in round-robin
							// order until the change is absorbed. fMoved stops the loop after a
							// full pass finds no auto-fit column.
							int		cToFlex = _ciBefore.Rect.Width - _rgWidths[i];

							for(i=_nAfter;i<_columnsShown.Length;i++)
								_columnsShown[i].Width = _rgWidths[i];
							i = _nAfter-1;
							fMoved = true;
							while( cToFlex != 0 )
							{
								i++;
								if( i == _columnsShown.Length)
								{
									if( !fMoved )
										break;
									fMoved = false;
									i = _nAfter;
								}
								if( _columnsShown[i].AutoFit)
								{
									fMoved = true;
									if( cToFlex > 0)
									{
										_columnsShown[i].Width -= 1;
										cToFlex--;
									}
									else
									{
										_columnsShown[i].Width += 1;
										cToFlex++;
									}
								}
							}


							// All rectangles are rebuilt left to right from the adjusted widths.
							x = 0;
							int		nHeight = rc.Height;
							int		nY = rc.Y;
							for(i=0;i<_columnsShown.Length;i++)
							{
								ColumnInfo ciT = _columnsShown[i];
								ciT.Rect = new Rectangle(x,nY, ciT.Width, nHeight);
								x += ciT.Width;
							}
						}
						else
						{
							// Without AutoFit, widths to the right are kept and each column just
							// shifts to start at its left neighbor's right edge.
							ColumnInfo	ciLast = _ciBefore;
							for(int nT=_nAfter;nT<_columnsShown.Length;nT++)
							{
								ColumnInfo	ci = _columnsShown[nT];
								rc = ci.Rect;
								rc.X = ciLast.Rect.Right;
								ci.Rect = rc;
								ciLast = ci;
							}
						}
					}
					// Paints immediately instead of invalidating, so the headers follow the cursor
					// during the drag.
					using( Graphics g = CreateGraphics() )
					{
						ActualPaint(g);
					}
					if(ColumnWidthChanged != null )
						ColumnWidthChanged(this);
				}
				else if( _bColumnDragDrop )
				{
					ColumnInfo	ci = _columnsShown[_icolHit];
					Rectangle rc = ci.Rect;

					// The rectangle is moved to screen coordinates because it is drawn on the
					// desktop DC, not on this control.
					rc.Location = this.PointToScreen(new Point(e.X-_dxHit,e.Y));
					DrawDraggingImage(rc);
				}
				else if( AllowHeaderDrag && _icolHit != -1 )
				{
					// A drag starts only after moving more than 5 pixels in x plus y from the
					// press; for example, 3 right and 3 down qualifies.
					if( Math.Abs(_xHit-e.X) + Math.Abs(_yHit-e.Y) > 5 )
					{
						_bColumnDragDrop = true;
						this.Capture = true;
						// Clearing the pressed state keeps the eventual release from counting as a
						// click.
						_columnsShown[_icolHit].MouseDownOn = false;
						ColumnInfo	ci = _columnsShown[_icolHit];
						Rectangle rc = ci.Rect;
						StartDraggingHeader(rc);
					}

				}
			}
			else
			{
				bool	bInSplitter;
				// With no left button held, the only effect is the cursor shape over splitters.
				HitTest(e.X, e.Y, out bInSplitter);
				if( bInSplitter )
					Cursor = Cursors.VSplit;
				else
					Cursor = Cursors.Arrow;
			}
		}

		private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bool	bInSplitter = false;
			int		icol = HitTest(e.X, e.Y, out bInSplitter);

			_icolHit = icol;
			_xHit = e.X;
			_yHit = e.Y;
			if( icol != -1 )
			{
				_dxHit = _columnsShown[icol].Rect.Right-e.X;
				if( bInSplitter )
				{
					this.Capture = true;
					_bTracking = true;
					// Snapshot of all widths, which the AutoFit branch of OnMouseMove uses as its
					// baseline.
					_rgWidths = new int[_columnsShown.Length];
					for(int i=0;i<_columnsShown.Length;i++)
						_rgWidths[i] = _columnsShown[i].Width;
				}
				else
				{
					// Marks the header to draw sunken and as a click candidate for OnMouseUp.
					_columnsShown[icol].MouseDownOn = true;
				}
			}
			Invalidate();

		}

		private void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Capture is set only by resizing or dragging; for a drag, StopDraggingHeader restores
			// the screen and frees the desktop DC.
			if( Capture )
			{
				Capture = false;
				_ciAfter = null;
				_ciBefore = null;
				_bTracking = false;
				if( _bColumnDragDrop )
				{
					StopDraggingHeader();
					_bColumnDragDrop = false;
				}
			}
			if( _columnsShown != null )
			{
				for(int i=0;i<_columnsShown.Length;i++)
				{
					ColumnInfo	ci = _columnsShown[i];
					if( ci.MouseDownOn )
					{
						// A click is reported only if the release lands inside the same header
						// that was pressed.
						if( ci.Rect.Contains(e.X,e.Y) && ColumnHeaderClicked != null )
						{
							ColumnHeaderClickedEventArgs	args = new ColumnHeaderClickedEventArgs(ci.ColType, e.Button, Control.ModifierKeys);
							ColumnHeaderClicked(this, args);
						}
						ci.MouseDownOn = false;
					}
				}
			}
			Invalidate();
		}

		private void OnMouseLeave(object sender, System.EventArgs e)
		{

		}
	}
	/// <summary>
	/// The ResultHeader tells the enclosing class when a column is clicked.
	/// So we can change the sort order dynamically as the user clicks.
	/// </summary>
	public class ColumnHeaderClickedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Carries the clicked column's type, the released mouse button and the modifier keys held
		/// at release.
		/// </summary>
		SISQuery.ColumnType	_columntype;
		MouseButtons		_buttons;
		Keys				_modkeys;

		public SISQuery.ColumnType ColumnType{ get{ return _columntype;}}
		public MouseButtons Buttons{ get{ return _buttons;}}
		public Keys ModKeys{ get{ return _modkeys;}}

		public ColumnHeaderClickedEventArgs(SISQuery.ColumnType ct, MouseButtons mb, Keys mk)
		{
			_columntype = ct;
			_buttons = mb;
			_modkeys = mk;
		}
	}

	public delegate void SISColumnHeaderClicked(object sender, ColumnHeaderClickedEventArgs e);
	/// <summary>
	/// Only the sender is passed; listeners read the new widths from ColumnsShown.
	/// </summary>
	public delegate void SISColumnWidthChanged(object sender);
}
