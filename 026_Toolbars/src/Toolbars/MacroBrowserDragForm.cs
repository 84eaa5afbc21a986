/*
 * A borderless floating form that shows a dragged macro's large bitmap and text without taking
 * focus. Its visible shape is a rounded outline computed from the current MouseOverButton state.
 * That same outline sets the window Region on load, on resize and on state change, and is drawn
 * again in OnPaint.
 */
namespace Toolbars
{
	internal partial class MacroBrowserDragForm : System.Windows.Forms.Form
	{
		private Macro m_Macro;
		private MouseOverButtonStyle m_MouseOverButtonStyle;
		private readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent();

		public MacroBrowserDragForm()
		{
			// These styles are set before InitializeComponent, so the form paints itself entirely
			// in OnPaint.
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
			this.InitializeComponent();
		  m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
		}

		public Macro Macro
		{
			get { return m_Macro; }
			set
			{
				// The image and text are cleared first, so assigning null leaves an empty preview.
				this.pictureBox.BackgroundImage = null;
				this.labelMacro.Text = "";

				m_Macro = value;

				if (m_Macro != null)
				{
					this.labelMacro.Text = m_Macro.TextString;
					this.pictureBox.BackgroundImage = m_Macro.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Large, m_Macro.BitmapId);
				}
			}
		}

		/// <summary>
		/// Returns null when no macro is set or when the background image is not a Bitmap.
		/// </summary>
		public System.Drawing.Bitmap Bitmap
		{
			get { return this.pictureBox.BackgroundImage as System.Drawing.Bitmap; }
		}

	  #region overrides

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				System.Windows.Forms.CreateParams createParams = base.CreateParams;
				// With this extended style and ShowWithoutActivation, showing the form leaves
				// focus on the current window.
				const int WS_EX_NOACTIVATE = 0x08000000;
				createParams.ExStyle |= WS_EX_NOACTIVATE;
				return createParams;
			}
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			this.SetFormClippingRegion();
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			this.SetFormClippingRegion();
		}

		/// <summary>
		/// Using UserPaint and AllPaintingInWmPaint styles.
		/// We need to handle painting when using these styles.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			using (System.Drawing.Drawing2D.GraphicsPath path = this.GetFormBorderPath(true))
			{
				using (System.Drawing.Pen pen = new System.Drawing.Pen(this.ForeColor))
				{
					e.Graphics.DrawPath(pen, path);
				}
			}

			base.OnPaint(e);
		}
	 
		#endregion

		#region private helpers

		private void SetFormClippingRegion()
		{
			using (System.Drawing.Drawing2D.GraphicsPath path = this.GetFormBorderPath(false))
			{
				this.Region = new System.Drawing.Region(path);
			}
		}

	  /// <summary>
	  /// The border_path argument picks between the shape drawn in OnPaint (true) and the clipping
	  /// region (false).
	  /// </summary>
	  private System.Drawing.Drawing2D.GraphicsPath GetFormBorderPath(bool border_path)
		{
			var rect = this.ClientRectangle;

			// Outside the over_button state, the shape is cut just below the drop message, which
			// hides the left and right labels. The cut adds a margin equal to the picture's top
			// offset. For example, with picture top 8 and label bottom 60, the height is 68.
			if (MouseOverButton != MouseOverButtonStyle.over_button)
				rect.Height = this.labelDropMessage.Bounds.Bottom + this.pictureBox.Bounds.Top - rect.Top; // area above assign button - area at top where image is displayed

			// The drawn border is shrunk one pixel more than the region, so the pen stroke stays
			// inside the clip. For example, a width of 200 gives a region of 199 and a border of
			// 198.
			rect.Width -= border_path ? 2 : 1;
			rect.Height -= border_path ? 2 : 1;

			return ButtonRenderer.ButtonEdgePath(rect, false, 4);
		}

	  #endregion

	}
}
