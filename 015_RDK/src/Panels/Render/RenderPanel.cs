using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Eto.Forms;
using Rhino.ApplicationSettings;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;
using Rhino.Runtime;

namespace RDK.Panels.Render
{
	using Rendering = Rhino.Render.DataSources.Rendering;
	class RenderPanel : RdkForm
	{
		private static readonly Guid splitter_id = new Guid ("3235880D-D26E-440D-BCF2-ED6BB60E9BE6");
		private DrawableImageViewWithRectPicking m_image_view;
		private LabelSeparator m_label_info;
		private LabelSeparator m_label_dimension;
		private LabelSeparator m_label_zoom;
		private Label m_label_color;
		private RenderPanelTabControl m_tabs;
		private Guid m_session_id = Guid.Empty;
		private int post_effects_panel_width;
		private bool m_main_side_pane_visible = true;
		private Size m_szImage;
		private Scrollable m_image_scroll = null;
		private bool m_on_closed_has_been_called = false;
		private bool m_delayed_close_in_progress = false;
		private bool m_executing_eto_close_function = false;
		private UITimer m_delayed_close_timer = null;
		private UITimer m_image_timer;
		private UITimer m_progress_timer;
		private LabelSeparator m_label_progress;
		private ProgressBar m_pep_progress;
		private readonly List<RhinoButtonRow> m_tool_bars = new List<RhinoButtonRow>();
		private Splitter m_splitter_tab_image;
		private bool m_setInitialZoom = true;
		private bool m_events_enabled = false;
		private bool m_disposed = false;

		// Per-document memory of the user's zoom & scroll, restored when the window reopens.
		private static readonly Dictionary<uint, DocView> m_doc_view = new Dictionary<uint, DocView>();
		private uint m_doc_serial;      // Rhino runtime serial of the owning document, 0 if unknown.
		private double[] m_view_key;    // Camera + frustum + window size, matched before restoring.
		private float m_fit_zoom;       // Zoom that fits the whole image in the view.
		private bool m_track_view;      // Remember the view only once this window applied its own.

		// Zoom & scroll to restore once the window is laid out.
		private DocView? m_restore_view;
		private bool m_shown;
		private int m_wheel_delta;      // Fractional notches carried between wheel events.

		// Trackpad gesture tuning: screen points (or magnification units) per zoom notch.
		const float GestureScrollPerStep = 50f;
		const float PinchPerStep = 0.2f;
		const float DragZoomPerStep = 25f;
		const double GesturePause = 0.5;    // Idle gap marking a new gesture.

		float m_gesture_scroll;
		float m_gesture_pan_x;
		DateTime m_gesture_scroll_last;
		float m_pinch;
		DateTime m_pinch_last;

		// Right-drag pans the image, with Control held it zooms.
		bool m_drag_active;
		bool m_drag_zoom;
		Eto.Drawing.PointF m_drag_last;
		Eto.Drawing.PointF m_drag_anchor;
		float m_drag_zoom_dist;

		// Dib copy currently drawn in the window.
		Bitmap m_cached_bitmap;

		public event PropertyChangedEventHandler PanelDestroyed;

		public RenderPanel(uint serialnumber, IntPtr backend, bool from_render)
		{
			this.UseRhinoStyle();

			//RdkInitializeRenderingBackEnd creates the view model in memory.
			ViewModel = new RenderViewModel();
			UnsafeNativeMethods.RdkInitializeRenderingBackEnd(serialnumber, backend, ViewModel.CppPointer);

			Owner = RhinoEtoApp.MainWindow;

			//Initialize member variables.
			InitializeComponents();

			//Initialize layout of the panel.
			InitializeLayout();

			if (from_render)
			{
				// When opened for a fresh render, remember the rendered view so reopening this
				// document could put back the zoom & scroll the user settles on.
				m_view_key = ViewKey(m_doc_serial, RenderWindow.Size());
			}
		}

		protected void InitializeComponents()
		{
			//Init members
			RenderWindow = null;
			m_session_id = Guid.Empty;
			m_szImage = new Size(0, 0);
			m_image_view = new DrawableImageViewWithRectPicking();

			//Init window title, dialog window title from the view model.
			var rendering = ViewModel.RenderingReader;
			if (rendering != null)
			{
				Title = rendering.Caption();
				m_session_id = UnsafeNativeMethods.RdkRenderSession_Id(rendering.Session());
				m_doc_serial = UnsafeNativeMethods.RdkRenderSession_RhinoDocSerialNumber(rendering.Session());
			}

			RenderWindow = new Rhino.Render.RenderWindow(m_session_id);

			//Size
			var size = RenderWindow.Size();
			if (!size.IsEmpty)
			{
				var win = RhinoEtoApp.MainWindow ?? ParentWindow;
				float scale = win?.LogicalPixelSize ?? 1f;
				// The render size is in device pixels. Dividing by the logical pixel size gives
				// the view's logical size; on a 2x screen, 1600x1200 becomes 800x600.
				int width = (int)(size.Width / scale);
				int height = (int)(size.Height / scale);
				m_image_view.Size = new Size(width, height);
				m_szImage = m_image_view.Size;
			}

			m_image_scroll = CreateScrollableImage(m_image_view);

			// Status bar labels.
			m_label_info = new LabelSeparator { Text = Rhino.UI.Localization.LocalizeString("Unset", 1350), Color = Colors.Black };
			m_label_dimension = new LabelSeparator { Text = Rhino.UI.Localization.LocalizeString("Dimension", 1351), Color = Colors.Black };
			m_label_zoom = new LabelSeparator { Text = Rhino.UI.Localization.LocalizeString("Zoom", 1352), Color = Colors.Black };
			m_label_color = new Label { Text = Rhino.UI.Localization.LocalizeString("RGB", 1353) };

			// Post effect settings on the right side.
			m_tabs = new RenderPanelTabControl(PostEffectsPanel.HostedIn.RenderWindow, ViewModel);
			// The side pane shows only when the engine asks for it and there is at least one post
			// effect page to show.
			m_tabs.Tabs.Visible = rendering != null && rendering.MainSidePaneVisible && m_tabs.Tabs.Pages.Count > 0;

			// Progress controls
			m_pep_progress = new ProgressBar
			{
				MinValue = 0,
				MaxValue = 100,
				Value = 0,
				Visible = false,
				Height = 13
			};

			m_label_progress = new LabelSeparator { Text = "", Color = Colors.Black };

			// Extra side pane can concatenate with the tabs.
			var p = new Splitter {Orientation = Orientation.Horizontal, SplitterWidth = RhinoLayout.SplitterWidth, Panel2MinimumSize = RhinoLayout.SplitterWidth,
				FixedPanel = SplitterFixedPanel.None, Panel1 = m_tabs.Tabs };
			var extra_side_panes = ViewModel.SidePaneUIReader.ExtraSidePaneHandles;
			// Each extra pane nests the current splitter as Panel1 of a new one. The image always
			// ends up as the rightmost panel.
			foreach (var handle in extra_side_panes)
			{
				var form = Rhino.UI.Runtime.PlatformServiceProvider.Service.ToEtoControl(handle);
				if (form != null)
				{
					p.Panel2 = form;
					p = new Splitter {Panel1 = p, Orientation = Orientation.Horizontal, SplitterWidth = RhinoLayout.SplitterWidth, Panel2MinimumSize = RhinoLayout.SplitterWidth,
						FixedPanel = SplitterFixedPanel.None};
				}
			}
			p.Panel2 = m_image_scroll;
			m_splitter_tab_image = p;

			CreateMenu();
			CreateToolbar();
			UpdateStatusBar();

			// Call close the window.
			m_delayed_close_timer = new UITimer { Interval = 0.1 };
			m_delayed_close_timer.Elapsed += OnDelayedClose;

			// Call UpdateRendering.
			m_image_timer = new UITimer { Interval = 0.5 };
			m_image_timer.Elapsed += OnImageTimer;
			m_image_timer.Start();

			// Call UpdateStatusBar.
			m_progress_timer = new UITimer { Interval = 0.1 };
			m_progress_timer.Elapsed += OnProgressTimer;
			m_progress_timer.Start();
		}

		private void InitializeLayout()
		{
			var pad_window = RhinoLayout.Padding(RhinoLayout.PaddingType.Window);
			var pad = new Eto.Drawing.Padding(pad_window.Left, 0, pad_window.Right, pad_window.Bottom);
			var spacing = RhinoLayout.Spacing();

			// Lay out the status bar.
			var tbStatus = new TableRow();
			tbStatus.Cells.Add(new TableCell(m_label_info));
			tbStatus.Cells.Add(new TableCell(null, true ));
			tbStatus.Cells.Add(new TableCell(m_label_progress));  // Post effect progress label.
			tbStatus.Cells.Add(new TableCell(m_pep_progress));  // Post effect progress bar.
			tbStatus.Cells.Add(new TableCell(m_label_dimension));
			tbStatus.Cells.Add(new TableCell(m_label_zoom));
			tbStatus.Cells.Add(new TableCell(m_label_color));

			// Read splitter position before assigning it.
			double controlPositionRatio = 0.25;
			// The ratio defaults to 0.25 when no saved position exists.
			PostEffectsPanel.ReadSplitterPositionFromSettings(splitter_id, 0.25, ref controlPositionRatio);
			m_splitter_tab_image.RelativePosition = controlPositionRatio;

			// Lay out the tools.
			var tbLayout = new TableRow();
			foreach (var toolBar in m_tool_bars)
			{
				tbLayout.Cells.Add(toolBar);
				tbLayout.Cells.Add(new ToolBarSeparator());
			}

			var layoutToolbar = new TableLayout
			{
				Rows = { tbLayout },
			};

			// Lay out the window.
			var layoutMain = new TableLayout
			{
				Spacing = spacing,
				Padding = pad,
				Rows =
				{
					new TableRow(m_splitter_tab_image) { ScaleHeight = true },
					new TableRow(tbStatus)
				}
			};

			Content = new TableLayout
			{
				Rows = { layoutToolbar, layoutMain }
			};
		}

		protected override void OnLoadComplete(EventArgs args)
		{
			// The order here is important.
			base.OnLoadComplete(args);
			// Control events are registered after the base load completes.
			RegisterControlEvents();
			if (!HostUtils.RunningOnOSX)
			{
				this.Focus();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Ignored until the window is loaded and has a size. Before that the scroll size is
			// meaningless for the zoom and for the back end.
			if (!Loaded || Size.IsEmpty)
			{
				return;
			}

			if (m_setInitialZoom)
			{
				m_setInitialZoom = false;
				// On Windows the first real size event sets the initial zoom. Mac does this in
				// OnShown instead.
				if (HostUtils.RunningOnWindows)
				{
					SetInitialZoom();
				}
			}

			UpdateWindowSizeInBackEnd();
		}

		protected override void OnUnLoad(EventArgs args)
		{
			base.OnUnLoad(args);
			m_image_timer.Stop();
			m_image_timer.Elapsed -= OnImageTimer;
			m_progress_timer.Stop();
			m_progress_timer.Elapsed -= OnProgressTimer;
			UnRegisterControlEvents();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (Keys.Escape == e.Key)
			{
				e.Handled = true;

				// Sometimes users/tests send ESC from rhinocommon. Check for visibility
				if (Visible && m_delayed_close_in_progress == false)
				{
					RunCloseCommand();
				}
			}
			else
			{
				base.OnKeyDown(e);
			}
		}

		internal void DestroyExtraSidePanes()
		{
			if (ViewModel is null)
				return;

			if (ViewModel.SidePaneUIReader is not null)
			{
				var extra_side_panes = ViewModel.SidePaneUIReader.ExtraSidePaneHandles;
				foreach (var handle in extra_side_panes)
					UnsafeNativeMethods.RdkRenderWindowSidePaneUI_DestroyExtraSidePane(ViewModel.SidePaneUIReader.CppPointer, handle);
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			m_executing_eto_close_function = true;
			if(m_on_closed_has_been_called == false && m_delayed_close_in_progress == false)
			{
				// A close started from the window frame goes through the engine's close command.
				// If the command refuses, the close is cancelled.
				if (RunCloseCommand() == false)
				{
					e.Cancel = true;
				}
			}
			base.OnClosing(e);
			m_executing_eto_close_function = false;
		}

		protected override void OnClosed(EventArgs e)
		{
			m_executing_eto_close_function = true;
			m_on_closed_has_been_called = true;
			base.OnClosed(e);
			// Dispose must come before the view model is released, because Dispose destroys side
			// panes only while ViewModel is still set.
			this.Dispose();
			OnPanelDestroyed();

			// At this point forms and controls are destroyed but the panel hasn't been garbage collected.
			// It's necessary to clear the view model.
			ViewModel.Dispose();
			ViewModel = null;
			m_executing_eto_close_function = false;
		}

		bool RunCloseCommand()
		{
			if( ViewModel == null)
			{
				return false;
			}

			bool rc = RunCommand(400, Rendering.CommandFilters.Menu);
			return rc;
		}

		protected override void Dispose(bool isDisposing)
		{
			if (m_disposed)
			{
				return;
			}
			if (ViewModel != null)
			{
				m_tabs?.DestroyPages();
				DestroyExtraSidePanes();
			}
			m_disposed = true;
			base.Dispose(isDisposing);
			if (isDisposing)
			{
				m_delayed_close_timer?.Dispose();
				m_image_timer?.Dispose();
				m_progress_timer?.Dispose();
			}
		}

		void RegisterControlEvents()
		{
			if (!m_events_enabled)
			{
				if (ViewModel != null)
				{
					ViewModel.RegisterControlEvents();
					ViewModel.PropertyChanged += OnRenderingChanged;
					ViewModel.PostEffectsChanged += OnPostEffectsChanged;
					ViewModel.PostEffectsProgressChanged += OnPostEffectProgressChanged;
				}
				m_splitter_tab_image.PositionChangeCompleted += OnSplitterPositionChanged;
				m_image_scroll.Scroll += OnImageScroll;
				m_events_enabled = true;
			}
		}

		void UnRegisterControlEvents()
		{
			if (m_events_enabled)
			{
				if (ViewModel != null)
				{
					ViewModel.UnRegisterControlEvents();
					ViewModel.PropertyChanged -= OnRenderingChanged;
					ViewModel.PostEffectsChanged -= OnPostEffectsChanged;
					ViewModel.PostEffectsProgressChanged -= OnPostEffectProgressChanged;
				}
				m_splitter_tab_image.PositionChangeCompleted -= OnSplitterPositionChanged;
				m_image_scroll.Scroll -= OnImageScroll;
				m_events_enabled = false;
			}
		}

		public IntPtr Session()
		{
			if (ViewModel == null)
				return IntPtr.Zero;

			var rendering = ViewModel.RenderingReader;
			if (rendering == null)
				return IntPtr.Zero;

			return rendering.Session();
		}

		public Rhino.Render.RenderWindow RenderWindow { get; private set; }

		public RenderViewModel ViewModel { get; private set; }

		Scrollable CreateScrollableImage(DrawableImageViewWithRectPicking imgview)
		{
			var scimg = new PixelLayout();
			scimg.Add(imgview, 0, 0);

			var sc = new Scrollable
			{
				Content = TableLayout.AutoSized(scimg, centered: true),
				ExpandContentHeight = true,
				ExpandContentWidth = true,
				Border = BorderType.None
			};
			sc.MouseWheel += ZoomFactorMouseWheel;

			if (HostUtils.RunningOnOSX)
			{
				var scroll_gesture = new ScrollGesture();
				scroll_gesture.Activated += ZoomFactorScrollGesture;
				sc.Gestures.Add(scroll_gesture);

				var pinch_gesture = new MagnificationGesture();
				pinch_gesture.Activated += ZoomFactorPinchGesture;
				sc.Gestures.Add(pinch_gesture);
			}

			imgview.MouseDown += ImageDragMouseDown;
			imgview.MouseMove += ImageDragMouseMove;
			imgview.MouseUp += ImageDragMouseUp;

			return sc;
		}

		Point WindowToImageOffset(float zoom)
		{
			Point offset = new Point();
			int szWidth = (int)(zoom * m_szImage.Width);
			int szHeight = (int)(zoom * m_szImage.Height);

			var src_size = m_image_scroll.ClientSize;

			//
			//  This function returns bmp offset relative to background window origin [0, 0] .
			//
			offset.X = (int)Math.Round((src_size.Width - szWidth) / 2.0);
			offset.Y = (int)Math.Round((src_size.Height - szHeight) / 2.0);
			// When the image is wider or taller than the viewport, it is not centred on that axis.
			// The offset then comes from the scroll position.
			if (szWidth >= src_size.Width) offset.X = -m_image_scroll.ScrollPosition.X;
			if (szHeight >= src_size.Height) offset.Y = -m_image_scroll.ScrollPosition.Y;

			return offset;
		}

		void ZoomFactorMouseWheel(object sender, MouseEventArgs mouse)
		{
			if (ViewModel == null)
				return;
			if (m_image_scroll.Content.Size.IsEmpty)
				return;

			int steps = WheelZoomSteps(mouse);
			if (steps == 0)
				return;

			ZoomAt(mouse.Location, steps);
		}

		/// <summary>Changes the zoom by integer steps, keeping the image point under location
		/// (in m_image_scroll content coordinates) fixed on screen.</summary>
		void ZoomAt(PointF location, int steps)
		{
			if (!CanZoom())
				return;
			var rw = ViewModel.RenderingWriter;
			if (rw == null)
				return;

			// Clamped so a zero or negative zoom from the writer cannot divide by zero when
			// mapping the cursor into image pixels.
			float zoom_old = Math.Max(rw.Zoom, 0.01f);
			Point pBitmapOffsetNew, pBitmapOffsetOld, pBitmapAnchor, pScrollOffsetNew, pOfst;
			Point ptImagePoint;
			int steps_abs = Math.Abs(steps);

			#region Get bitmap offset relative to window at the old zoom.
			pBitmapOffsetOld = WindowToImageOffset(zoom_old);
			// Image pixel under the cursor at the old zoom. With zoom 2, offset (100, 50) and
			// cursor (300, 250), this gives pixel (100, 100).
			pOfst = (Point)((location - (PointF)pBitmapOffsetOld) / zoom_old);
			// Screen point of that pixel at the old zoom. The pixel is rounded, so this can differ
			// from the cursor by up to one zoom unit.
			pBitmapAnchor = (Point)(pOfst * zoom_old) + pBitmapOffsetOld;

			#endregion Get bitmap offset relative to window at the old zoom.

			// The writer zooms only one notch at a time, so each step is a separate call, all in
			// the sign of steps.
			for (int w = 0; w < steps_abs; w++)
			{
				rw.ChangeZoom(System.Math.Sign(steps));
			}
			float zoom_new = rw.Zoom;
			int szWidth = (int)(m_szImage.Width * zoom_new);
			int szHeight = (int)(m_szImage.Height * zoom_new);
			m_image_view.Size = new Size(szWidth, szHeight);
			if (HostUtils.RunningOnOSX)
			{
				// Sometimes the image view gets resized but the scrollable doesn't actually update.
				// This causes trouble for calculating the offset by which to scroll.
				m_image_scroll.UpdateLayout();
			}

			#region Get bitmap offsets.
			pBitmapOffsetNew = WindowToImageOffset(zoom_new);
			ptImagePoint = (Point)(pOfst * zoom_new) + pBitmapOffsetNew;

			// Scroll by however far the anchored pixel moved, so it stays under the cursor. With
			// the same pixel (100, 100) at zoom 3 and offset (-20, 0), it lands at (280, 300).
			// Against the old anchor (300, 250), that scrolls by (-20, 50).
			pScrollOffsetNew = m_image_scroll.ScrollPosition + (ptImagePoint - pBitmapAnchor);

			// Note that m_image_scroll.ScrollPosition has a bug on Mac in some versions of Eto.
			if (HostUtils.RunningOnOSX)
			{
				ScrollImageTo(pScrollOffsetNew);
			}
			else
			{
				m_image_scroll.ScrollPosition = pScrollOffsetNew;
			}
			#endregion Get bitmap offsets.

			// The zoom was applied live through the writer, then discarded instead of committed,
			// so the back end does not also push a zoom change back through OnRenderingChanged.
			ViewModel.Discard(DataSource.ProviderIds.RdkRendering);
			RememberView(zoom_new);
		}

		/// <summary>Whole notches represented by a wheel event, with fractional notches accumulated.</summary>
		int WheelZoomSteps(MouseEventArgs mouse)
		{
			if (!HostUtils.RunningOnWindows)
			{
				// One step per wheel event, in the direction of the delta.
				if (0f == mouse.Delta.Height)
					return 0;
				mouse.Handled = true;
				return mouse.Delta.Height > 0f ? 1 : -1;
			}
			// Eto reports wheel notches as fractions, and 120 is the Windows unit for one notch.
			// High resolution wheels send parts of a notch, which are summed here until a whole
			// notch builds up.
			int delta = (int)Math.Round(mouse.Delta.Height * 120.0);
			if (delta == 0)
				return 0;
			mouse.Handled = true;
			// A reversed direction drops the leftover part, so half a notch one way cannot cancel
			// a new turn the other way.
			if (System.Math.Sign(delta) != System.Math.Sign(m_wheel_delta))
				m_wheel_delta = 0;
			m_wheel_delta += delta;
			// Integer division truncates toward zero, so a remainder of either sign is carried to
			// the next event. For example, 200 gives 1 step and keeps 80.
			int steps = m_wheel_delta / 120;
			m_wheel_delta -= steps * 120;
			return steps;
		}

		/// <summary>Scrolls the image to a position clamped to the scrollable range.</summary>
		void ScrollImageTo(Point position)
		{
			// Largest scroll position is content minus viewport. When the content is smaller than
			// the viewport, this is negative, and the outer Max pins the position to 0.
			var max = m_image_scroll.ScrollSize - m_image_scroll.ClientSize;
			m_image_scroll.ScrollPosition = new Point(
				Math.Max(0, Math.Min(position.X, max.Width)),
				Math.Max(0, Math.Min(position.Y, max.Height)));
		}

		/// <summary>True when enough time passed since the last event for this to be
		/// the start of a new gesture.</summary>
		static bool NewGesture(ref DateTime last)
		{
			var now = DateTime.UtcNow;
			// A gap longer than GesturePause counts as a new gesture, so leftover fractions from
			// an earlier swipe or pinch are dropped.
			bool rc = (now - last).TotalSeconds > GesturePause;
			last = now;
			return rc;
		}

		/// <summary>Whole zoom steps represented by a delta, with fractional steps
		/// accumulated. A flipped sign starts the accumulation over.</summary>
		static int TakeZoomSteps(ref float accumulated, float delta, float per_step)
		{
			if (0f == delta)
				return 0;
			if (System.Math.Sign(delta) != System.Math.Sign(accumulated))
				accumulated = 0f;
			accumulated += delta;
			// The cast truncates toward zero, keeping the remainder's sign. With per_step 50 and
			// 120 accumulated, this gives 2 steps and leaves 20.
			int steps = (int)(accumulated / per_step);
			accumulated -= steps * per_step;
			return steps;
		}

		/// <summary>True when there is an image to zoom on.</summary>
		bool CanZoom()
		{
			return ViewModel != null && !m_image_scroll.Content.Size.IsEmpty;
		}

		PointF CursorInImageScroll()
		{
			return m_image_scroll.PointFromScreen(Mouse.Position);
		}

		void ZoomFactorScrollGesture(object sender, EventArgs e)
		{
			if (!CanZoom() || !(sender is ScrollGesture gesture))
				return;
			if (NewGesture(ref m_gesture_scroll_last))
			{
				m_gesture_scroll = 0f;
				m_gesture_pan_x = 0f;
			}
			var delta = gesture.Delta;
			// A swipe that is mostly sideways pans the image; a mostly vertical one zooms. Only
			// one of the two happens per event.
			if (Math.Abs(delta.Width) > Math.Abs(delta.Height))
			{
				// Horizontal pan.
				m_gesture_pan_x += delta.Width;
				// Sub-pixel pan amounts build up until they round to a whole pixel, because the
				// scroll position is an integer.
				int pan = (int)Math.Round(m_gesture_pan_x);
				m_gesture_pan_x -= pan;
				if (pan != 0)
					ScrollImageTo(m_image_scroll.ScrollPosition - new Size(pan, 0));
				return;
			}
			int steps = TakeZoomSteps(ref m_gesture_scroll, delta.Height, GestureScrollPerStep);
			if (steps != 0)
				ZoomAt(CursorInImageScroll(), steps);
		}

		void ZoomFactorPinchGesture(object sender, EventArgs e)
		{
			if (!CanZoom() || !(sender is MagnificationGesture gesture))
				return;
			if (NewGesture(ref m_pinch_last))
				m_pinch = 0f;
			int steps = TakeZoomSteps(ref m_pinch, gesture.Magnification, PinchPerStep);
			if (steps != 0)
				ZoomAt(CursorInImageScroll(), steps);
		}

		/// <summary>Screen position of a mouse event sent to a window relative control.</summary>
		PointF DragScreenPoint(object sender, MouseEventArgs e)
		{
			var control = sender as Control;
			return control == null ? Mouse.Position : control.PointToScreen(e.Location);
		}

		void ImageDragMouseDown(object sender, MouseEventArgs e)
		{
			if (MouseButtons.Alternate != e.Buttons || !CanZoom())
				return;
			m_drag_active = true;
			// The choice between zooming and panning is fixed when the button goes down. Pressing
			// or releasing Control mid-drag does not switch modes.
			m_drag_zoom = 0 != (e.Modifiers & Keys.Control);
			m_drag_last = DragScreenPoint(sender, e);
			// Measured against the fixed scroll container so it stays put while zooming.
			m_drag_anchor = m_image_scroll.PointFromScreen(m_drag_last);
			m_drag_zoom_dist = 0f;
			e.Handled = true;
		}

		void ImageDragMouseMove(object sender, MouseEventArgs e)
		{
			if (!m_drag_active)
				return;
			// If the button was released outside the control, no MouseUp arrives. Seeing the
			// button up on a move ends the drag instead.
			if (MouseButtons.Alternate != (e.Buttons & MouseButtons.Alternate))
			{
				m_drag_active = false;
				return;
			}
			var now = DragScreenPoint(sender, e);
			var step = now - m_drag_last;
			if (m_drag_zoom)
			{
				m_drag_last = now;
				// Dragging upward makes Y smaller, so the delta is negated to make upward drag
				// zoom in. One step per DragZoomPerStep points.
				int steps = TakeZoomSteps(ref m_drag_zoom_dist, -step.Y, DragZoomPerStep);
				if (steps != 0)
					ZoomAt(m_drag_anchor, steps);
			}
			else
			{
				// The pan is rounded to whole pixels. m_drag_last moves only by the rounded
				// amount, so the fractional part counts toward the next move.
				var move = new Size((int)Math.Round(step.X), (int)Math.Round(step.Y));
				m_drag_last = new PointF(m_drag_last.X + move.Width, m_drag_last.Y + move.Height);
				ScrollImageTo(m_image_scroll.ScrollPosition - move);
			}
			e.Handled = true;
		}

		void ImageDragMouseUp(object sender, MouseEventArgs e)
		{
			if (!m_drag_active)
				return;
			m_drag_active = false;
			e.Handled = true;
		}

		protected override void OnShown(EventArgs e)
		{
			if (HostUtils.RunningOnOSX)
			{
				// Do this here on Mac because OnSizeChange doesn't work properly on Mac.
				// Note that actually OnSizeChange sometimes does work, and it would be OK
				// to call here on Mac, if not for the annoying flicker it seems to cause.
				// Unfortunately it doesn't work unless this is here.
				SetInitialZoom();
			}

			base.OnShown(e);

			m_shown = true;
			RestoreScroll();
		}

		void SetInitialZoom()
		{
			if (RenderWindow == null)
				return;

			// Restore the zoom remembered for this document & camera, once the window has been laid out.
			DocView remembered;
			// A remembered view is only used if the camera, frustum and window size still match.
			// Otherwise the zoom falls back to fitting the image.
			if (m_doc_view.TryGetValue(m_doc_serial, out remembered) && SameView(remembered.View, m_view_key))
			{
				ApplyInitialZoom(remembered.Zoom);
				m_restore_view = remembered;
				// Before the window is shown, the scroll cannot be applied yet. OnShown calls
				// RestoreScroll later, using m_restore_view.
				if (m_shown)
					RestoreScroll();
				return;
			}

			var screen = Eto.Forms.Screen.FromPoint(Location) ?? Screen ?? Eto.Forms.Screen.PrimaryScreen;
			if (screen == null)
				return;
			var client_size = m_image_scroll.Size.IsEmpty ? m_image_scroll.GetPreferredSize() : m_image_scroll.Size;
			client_size *= screen.LogicalPixelSize;

			var size = RenderWindow.Size();
			if (client_size.IsEmpty || size.IsEmpty)
				return;

			double scale = 1;
			double i = 1;
			int w = size.Width;
			int h = size.Height;
			// Searches for the largest zoom of the form 1/i that fits the image. For example,
			// 3000x2000 in 1200x900 gives 1/3, which is 1000x666. The search stops at 1/10 even if
			// the image still does not fit.
			while (w > client_size.Width || h > client_size.Height)
			{
				++i;
				scale = 1 / i;
				w = (int)(size.Width * scale);
				h = (int)(size.Height * scale);
				// The check on scale never triggers because scale stays positive; the limit on i
				// is what ends the loop.
				if (scale <= 0 || i >= 10)
					break;
			}

			if (scale > 0)
			{
				m_fit_zoom = (float)scale;
				ApplyInitialZoom(m_fit_zoom);
				RememberView(m_fit_zoom);
			}
		}

		/// <summary>Applies a zoom chosen for the window initially, before any user zooming.</summary>
		void ApplyInitialZoom(float zoom)
		{
			var rw = ViewModel.RenderingWriter;
			if (rw == null)
				return;

			rw.Zoom = zoom;
			ViewModel.Commit(DataSource.ProviderIds.RdkRendering);
			// Saving the view only starts after this window has set its own zoom. This stops the
			// view model's first zoom events from overwriting a stored view.
			m_track_view = true;
		}

		/// <summary>Restores a saved zoom & scroll once the window has been laid out.</summary>
		void RestoreScroll()
		{
			if (!m_restore_view.HasValue)
				return;
			var dv = m_restore_view.Value;
			m_restore_view = null;

			// Size the image at the restored zoom before scrolling to the saved position.
			m_image_view.Size = new Size((int)(m_szImage.Width * dv.Zoom), (int)(m_szImage.Height * dv.Zoom));
			// The image view must already be at the restored size before scrolling, because
			// ScrollImageTo clamps to the current scroll range. Calling UpdateLayout on both sides
			// makes the scroll range current.
			m_image_scroll.UpdateLayout();
			ScrollImageTo(dv.Scroll);
			m_image_scroll.UpdateLayout();
			// Stores the restored view again, with the scroll position after clamping.
			RememberView(dv.Zoom);
		}

		/// <summary>Remembers the zoom & scroll for this document & camera, or forgets them
		/// when the view is back at the zoom fitting the whole image.</summary>
		void RememberView(float zoom)
		{
			if (!m_track_view || m_doc_serial == 0 || m_view_key == null)
				return;

			// At the fit zoom there is nothing to restore, so the entry is removed and a later
			// reopen fits the image again. This is an exact float comparison, which works because
			// m_fit_zoom is the value that was applied.
			if (zoom == m_fit_zoom)
			{
				m_doc_view.Remove(m_doc_serial);
				return;
			}

			// Each document keeps one entry, and the latest zoom and scroll replace it. The
			// dictionary is static, so entries last until the process ends.
			m_doc_view[m_doc_serial] = new DocView
			{
				View = m_view_key,
				Zoom = zoom,
				Scroll = m_image_scroll.ScrollPosition,
			};
		}

		/// <summary>Identifies the camera & frustum of the viewport the document renders, with the
		/// size of the render window, or null when no viewport or frustum is available.</summary>
		static double[] ViewKey(uint doc_serial, System.Drawing.Size image_size)
		{
			var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_serial);
			if (doc == null || image_size.IsEmpty)
				return null;

			Rhino.DocObjects.ViewportInfo vp = null;
			var rs = doc.RenderSettings;
			switch (rs.RenderSource)
			{
			case RenderSettings.RenderingSources.ActiveViewport:
				var view = doc.Views.ActiveView;
				if (view != null)
					vp = new Rhino.DocObjects.ViewportInfo(view.MainViewport);
				break;
			case RenderSettings.RenderingSources.SpecificViewport:
				var specific = doc.Views.Find(rs.SpecificViewport, false);
				if (specific != null)
					vp = new Rhino.DocObjects.ViewportInfo(specific.MainViewport);
				break;
			case RenderSettings.RenderingSources.NamedView:
				int named = doc.NamedViews.FindByName(rs.NamedView);
				if (named >= 0)
					vp = doc.NamedViews[named].Viewport;
				break;
			}

			double left, right, bottom, top, zNear, zFar;
			if (vp == null || !vp.GetFrustum(out left, out right, out bottom, out top, out zNear, out zFar))
				return null;

			// Perspective frustum scales linearly with the near plane, and GetFrustum
			// moves the frustum out to it, so this is the same view at a fixed depth.
			if (vp.IsPerspectiveProjection && zNear > 0)
			{
				left /= zNear;
				right /= zNear;
				bottom /= zNear;
				top /= zNear;
			}

			var location = vp.CameraLocation;
			var direction = vp.CameraDirection;
			// Direction and up are normalized so that vectors differing only in length give the
			// same key.
			direction.Unitize();
			var up = vp.CameraUp;
			up.Unitize();

			// The layout is fixed at 16 values. SameView compares by position, so any change to
			// the order or the count makes old keys stop matching.
			return new[]
			{
				location.X,
				location.Y,
				location.Z,
				direction.X,
				direction.Y,
				direction.Z,
				up.X,
				up.Y,
				up.Z,
				vp.IsParallelProjection ? 1.0 : 0.0,
				left,
				right,
				bottom,
				top,
				image_size.Width,
				image_size.Height,
			};
		}

		/// <summary>True when two view keys match within floating point noise.</summary>
		static bool SameView(double[] a, double[] b)
		{
			if (a == null || b == null || a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				// Relative tolerance 1e-6, with 1 as the minimum scale, so values near zero are
				// compared with an absolute tolerance of 1e-6.
				if (Math.Abs(a[i] - b[i]) > 1e-6 * Math.Max(1, Math.Abs(a[i])))
					return false;
			}
			return true;
		}

		/// <summary>Remembers the view when the image is scrolled.</summary>
		void OnImageScroll(object sender, ScrollEventArgs e)
		{
			var rw = ViewModel?.RenderingReader;
			if (rw != null)
				RememberView(rw.Zoom);
		}

		/// <summary>
		/// Sets the initial size of the dialog window and max size of the image.
		/// </summary>
		public override void OnSetDefaultSize()
		{
			if (Content == null)
				return;

			Screen screen = Eto.Forms.Screen.FromPoint(Location) ?? Screen ?? Eto.Forms.Screen.PrimaryScreen;
			if (screen == null)
				return;
			var rect = screen.Bounds;
			if (rect.IsEmpty)
				return;

			rect *= 0.75f;

			var pref_size = Content.GetPreferredSize();
			if (pref_size.IsEmpty)
				return;
			pref_size *= screen.LogicalPixelSize;

			float width = pref_size.Width;
			float height = pref_size.Height;

			while ((width > rect.Width) || (height > rect.Height))
			{
				pref_size.Width *= 0.75f;
				pref_size.Height *= 0.75f;
				width = pref_size.Width;
				height = pref_size.Height;
			}

			// Do we have a post effect panel visible? Not really the point of this but we need
			// to make room for their control. One idea is to shrink the image a bit more if the
			// image is bigger than the user's screen resolution.
			if ((m_tabs != null) && m_tabs.Tabs.Visible && (m_splitter_tab_image != null))
			{
				float scale = screen.LogicalPixelSize;
				var size_tab = m_tabs.Tabs.GetPreferredSize() * scale;
				float extra_height = ((this.Content.GetPreferredSize().Height - m_splitter_tab_image.GetPreferredSize().Height) * scale);
				double splitter_position = Math.Max(0.1, Math.Min(0.9, m_splitter_tab_image.RelativePosition));
				// Trying to respect the splitter position by computing positions. Doesn't work all the time.
				width = Math.Max(width, (float)(size_tab.Width / splitter_position));
				height = Math.Max(height, size_tab.Height + Math.Max(0, extra_height));

				width = Math.Min(width, rect.Width);
				height = Math.Min(height, rect.Height);
			}

			Size = new Size((int)width, (int)height);
		}

		/// <summary>
		/// Return the picked rectangle in logical pixel units.
		/// </summary>
		public bool PickRectangleOnImage(ref int left, ref int top, ref int right, ref int bottom)
		{
			if (ViewModel == null)
				return false;

			float zoom = 1;
			var rw = ViewModel.RenderingReader;
			if (rw == null)
				return false;
			zoom = rw.Zoom;

			var image = GetBitmap();
			var drawable = new DrawableImageViewWithRectPicking
			{
				Cursor = Cursors.Crosshair,
				Size = m_image_view.Size,
				EnableDrawRect = true,
				PointSample = m_image_view.PointSample
			};
			drawable.SetImage(image);
			var scroll = new Scrollable
			{
				Content = TableLayout.AutoSized(drawable, centered: true),
				ExpandContentHeight = true,
				ExpandContentWidth = true,
				Border = BorderType.None,
				ScrollPosition = m_image_scroll.ScrollPosition
			};

			scroll.Content.Size = m_image_scroll.Content.Size;

			if (HostUtils.RunningOnOSX)
			{
				// Kludge to fix improper coloring of gray scroll background on Mac.
				scroll.BackgroundColor = SystemColors.WindowBackground;
			}

			// Want the semi transparent selection overlay to display above the image view
			// and update when it's moved, scroll view doesn't handle this right. Pass it
			// to the Dialog as it's content page coordinates match up.
			var dlg = new Dialog<bool>
			{
				ShowInTaskbar = false,
				WindowStyle = WindowStyle.None,
				Style = "mac-set-child mac-no-shadow",
				Resizable = false,
				ClientSize = new Size(m_image_scroll.Width, m_image_scroll.Height),
				Location = new Point(m_image_scroll.PointToScreen(new Eto.Drawing.PointF(0, 0))),
				BackgroundColor = AppearanceSettings.GetPaintColor(PaintColor.PanelBackground).ToEto(),
				Content = scroll
			};

			dlg.KeyDown += (object sender, KeyEventArgs e) =>
			{
				if (Keys.Escape == e.Key)
				{
					dlg.Close(false);
				}
			};

			Eto.Drawing.RectangleF picked_rectangle = Eto.Drawing.RectangleF.Empty;
			drawable.OnRectanglePickedEvent += (sender, e) =>
			{
				picked_rectangle = e.m_rectangle;
				dlg.Close(true);
			};

			bool rc = dlg.ShowModal(this);
			if (rc)
			{
				var rectangleF = picked_rectangle;
				// A cancelled pick or a zero-area rectangle returns false, and the ref arguments
				// are left as passed in.
				if (rectangleF.IsEmpty || rectangleF.IsZero)
				{
					return false;
				}
				float bitmap_zoom = zoom;
				// The dialog's picked rectangle is in device pixels.
				if (0f != bitmap_zoom)
					rectangleF /= bitmap_zoom;
				var window = ParentWindow;
				float scale = window?.LogicalPixelSize ?? 1f;
				rectangleF *= scale;
				top = (int)rectangleF.Top;
				left = (int)rectangleF.Left;
				bottom = (int)rectangleF.Bottom;
				right = (int)rectangleF.Right;
			}

			// The pick dialog had its own scroll position, so it is copied back to keep the main
			// view where the user left it.
			m_image_scroll.ScrollPosition = scroll.ScrollPosition;
			m_image_scroll.Invalidate();
			this.Invalidate();

			//
			// Fix up redraw issues. This is insane but here we go.
			//

			// On Windows we need to run the event loop a few times when a Dialog closes for the
			// background stuff to draw properly. This should only be needed on Windows 7.
			if (HostUtils.RunningOnWindows)
			{
				for (int i = 0; i < 10; i++)
				{
					Eto.Forms.Application.Instance.RunIteration();
				}
			}

			// Caller must refresh the render view image when needed.

			return rc;
		}

		/// <summary>
		/// Drawable that lets the user pick a rectangle over an image view.
		/// </summary>
		public class RectanglePicker : Drawable
		{
			bool m_mouse_is_down;
			readonly ImageView m_image_view;
			readonly Dialog<bool> m_dlg;

			PointF m_first_point = PointF.Empty;
			PointF m_second_point = PointF.Empty;
			PointF m_first_point_on_image = PointF.Empty;
			PointF m_second_point_on_image = PointF.Empty;

			public RectanglePicker(Dialog<bool> dlg, ImageView image_view)
			{
				m_dlg = dlg;
				m_image_view = image_view;
			}

			/// <summary>
			/// Public method to get a zoom independant rectangle.
			/// </summary>

			public RectangleF Rect
			{
				get
				{
					PointF first = m_first_point_on_image;
					PointF second = m_second_point_on_image;
					// The corner closer to the origin is used as first. This ordering does not
					// hold for every drag direction, so FromSides can still receive swapped sides.
					if (first.Length > second.Length)
					{
						var f = second;
						second = first;
						first = f;
					}
					return RectangleF.FromSides(first.X, first.Y, second.X, second.Y);
				}
			}

			/// <summary>
			/// Private property to get a zoom dependant drawing rectangle.
			/// </summary>
			RectangleF DrawingRect
			{
				get
				{
					PointF first = m_first_point;
					PointF second = m_second_point;
					if (first.Length > second.Length)
					{
						var f = second;
						second = first;
						first = f;
					}
					return RectangleF.FromSides(first.X, first.Y, second.X, second.Y);
				}
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				if (m_mouse_is_down)
				{
					var rect0 = DrawingRect;
					e.Graphics.DrawRectangle(Colors.Black, rect0);
				}
			}

			/// <summary>
			/// This is the function that determines the validity of the picking rectangle. Here
			/// the default control is the entire image but this could be made into any bounding
			/// rectangle if needed. The Rectangle.Contains() function is handy here. Note that
			/// this MUST be in screen coordinates because that's how Mouse.Position is configured.
			/// </summary>
			/// <param name="ptScreenSpace">
			/// The current mouse cursor position in screen coordinates.
			/// </param>
			/// <returns></returns>
			protected bool IsValidMousePosition(PointF ptScreenSpace)
			{
				return RectangleToScreen(m_image_view.Bounds).Contains(ptScreenSpace);
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				base.OnMouseDown(e);
				if (!m_mouse_is_down)
				{
					m_mouse_is_down = true;
					m_first_point = PointF.Empty;
					m_second_point = PointF.Empty;
					m_first_point_on_image = PointF.Empty;
					m_second_point_on_image = PointF.Empty;
				}

				// Pressing outside the image cancels the pick and clears every point.
				bool valid_position = IsValidMousePosition(Mouse.Position);
				if (!valid_position)
				{
					m_dlg.Close(false);
					m_first_point = PointF.Empty;
					m_second_point = PointF.Empty;
					m_first_point_on_image = PointF.Empty;
					m_second_point_on_image = PointF.Empty;
					return;
				}

				m_first_point = e.Location;
				m_first_point_on_image = m_image_view.PointFromScreen(Mouse.Position);
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				base.OnMouseUp(e);

				// User released the mouse.
				if (m_mouse_is_down)
				{
					m_mouse_is_down = false;
				}
				// Any button release ends the dialog with true, even if no second point was ever
				// recorded.
				m_dlg.Close(true);
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);

				bool valid_position = IsValidMousePosition(Mouse.Position);
				if (valid_position)
				{
					Cursor = Cursors.Crosshair;
				}
				else
				{
					Cursor = Cursors.Default;
				}

				if (m_mouse_is_down)
				{
					if (valid_position)
					{
						m_second_point = e.Location;
						m_second_point_on_image = m_image_view.PointFromScreen(Mouse.Position);
					}
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Return the picked point in logical pixel units.
		/// </summary>
		public bool PickPointOnImage(int type, ref int x, ref int y)
		{
			PointF pDest = PointF.Empty;
			var cur = Cursors.Crosshair;
			if (type == 0)
			{
				if (HostUtils.RunningOnWindows)
				{
					// Eyedropper.ico on Windows is a two frame icon 32x32 & 16x16 with pixel depth
					// is 32 for both images.
					var icon = Icon.FromResource("RDK.Resources.Eyedropper.ico").WithSize(32, 32);
					// The hotspot is at the bottom-left of the 32x32 icon, which is where the
					// eyedropper's tip sits.
					cur = new Cursor(icon, new PointF(0f, 32)); 
				}
				else
				{
					// Eyedropper.ico on Mac is a one frame icon 24x24 with pixel depth is 32, the
					// native format for Mac.
					var icon = Icon.FromResource("RDK.Resources.Eyedropper.ico").WithSize(24, 24);
					cur = new Eto.Forms.Cursor(icon, new PointF());
				}
			}

			float zoom = 1;
			// No null check on ViewModel here, unlike PickRectangleOnImage. This method needs a
			// live view model.
			var rw = ViewModel.RenderingReader;
			if (rw == null)
				return false;
			zoom = rw.Zoom;

			var image = GetBitmap();
			// Do not use the Eto Scrollable content size (it's always device independent pixels with
			// high DPI displays. Ex on Mac 2100 by 1210).
			var drawable = new DrawableImageViewWithRectPicking
			{
				Cursor = cur,
				Size = m_image_view.Size,
				PointSample = m_image_view.PointSample
			};
			drawable.SetImage(image);
			var scroll_view = new Scrollable
			{
				Content = TableLayout.AutoSized(drawable, centered: true),
				ExpandContentHeight = true,
				ExpandContentWidth = true,
				Border = BorderType.None,
				ScrollPosition = m_image_scroll.ScrollPosition
			};
			scroll_view.Content.Size = m_image_scroll.Content.Size;

			if (HostUtils.RunningOnOSX)
			{
				// Kludge to fix improper coloring of gray scroll background on Mac.
				scroll_view.BackgroundColor = SystemColors.WindowBackground;
			}

			// Want the semi transparent selection overlay to display above the image view
			// and update when it's moved, scroll view doesn't handle this right. Pass it
			// to the Dialog, it's content page coordinates match up.
			var dlg = new Dialog<bool>
			{
				ShowInTaskbar = false,
				WindowStyle = WindowStyle.None,
				Resizable = false,
				ClientSize = new Size(m_image_scroll.Width, m_image_scroll.Height),
				Location = new Point(m_image_scroll.PointToScreen(new Eto.Drawing.PointF(0, 0))),
				Style = "mac-set-child mac-no-shadow",
				BackgroundColor = AppearanceSettings.GetPaintColor(PaintColor.PanelBackground).ToEto(),
				Content = scroll_view
			};

			dlg.KeyDown += (object sender, KeyEventArgs e) =>
			{
				if (Keys.Escape == e.Key)
				{
					dlg.Close(false);
				}
			};

			// Trying to get the dialog to put the image at the right image offset. It doesn't
			// seem possible to set the dialog location when it's created. This is my best guess.
			dlg.Shown += (object sender, EventArgs e) =>
			{
				// The location is set again once the dialog is shown, because a location set at
				// creation is not always kept.
				dlg.Location = new Point(m_image_scroll.PointToScreen(new Eto.Drawing.PointF(0, 0)));
			};

			drawable.MouseDown += (object sender, MouseEventArgs e) =>
			{

				float bitmap_zoom = zoom;
				PointF pImage = e.Location;


				// Mouse positions are reported in device pixels.
				if (0 != bitmap_zoom) 
					pImage /= bitmap_zoom;

				var window = ParentWindow;
				float scale = window?.LogicalPixelSize ?? 1f;
				pDest = pImage * scale;

				m_image_scroll.ScrollPosition = scroll_view.ScrollPosition;
				m_image_scroll.Invalidate();

				dlg.Close(true);
			};

			// Display the dialog and wait for a pick, or ESC.
			bool rc = dlg.ShowModal();
			if (rc)
			{
				x = (int)pDest.X;
				y = (int)pDest.Y;
			}

			m_image_scroll.ScrollPosition = scroll_view.ScrollPosition;
			m_image_scroll.Invalidate();
			this.Invalidate();

			// Caller must refresh the render view when needed.

			//
			// Fix up redraw issues. This is insane but here we go.
			//

			// On Windows we need to run the event loop a few times when a Dialog closes for the
			// background stuff to draw properly. This should only be needed on Windows 7.
			if (HostUtils.RunningOnWindows)
			{
				for (int i = 0; i < 10; i++)
				{
					Eto.Forms.Application.Instance.RunIteration();
				}
			}

			return rc;
		} 

		private class CommandX : Eto.Forms.Command
		{
			private readonly RenderPanel m_panel;
			readonly Rendering.CommandFilters m_type;
			private readonly System.Drawing.Bitmap m_image;

			public CommandX(RenderPanel panel, RenderingCommand cmd, Rendering.CommandFilters type, System.Drawing.Bitmap img)
			{
				m_image = img;
				MenuText = cmd.MenuString();
				Enabled = cmd.Enabled;
				if (cmd.ToolTipString() != "")
				{
					ToolTip = cmd.ToolTipString();
				}
				Tag = cmd.Id;
				// On Mac, command id 400, the same one RunCloseCommand runs, gets the standard
				// close shortcut.
				if (HostUtils.RunningOnOSX && 400 == cmd.Id && Rendering.CommandFilters.Menu == type)
				{
					// Close the window with the usual Mac shortcut.
					Shortcut = Application.Instance.CommonModifier | Keys.W;
				}
				if (m_image == null)
				{
					var state = cmd.GetState;
					if (RenderingCommand.States.On == state)
					{
						if (cmd.IsRadio)
						{
							// Command is checked and a radio command.
							Image = Eto.Drawing.Icon.FromResource("RDK.Resources.black_dot.ico");
						}
						else
						{
							// Command is checked.
							Image = Eto.Drawing.Icon.FromResource("RDK.Resources.check.ico");
						}
					}
				}
				else
				{
					Image = m_image.ToEto();
				}
				m_panel = panel;
				m_type = type;
			}

			protected override void OnExecuted(EventArgs e)
			{
				base.OnExecuted(e);
				m_panel.RunCommand((uint)Tag, m_type);
			}
		}

		private struct DocView
		{
			public double[] View;
			public float Zoom;
			public Point Scroll;
		}

		private void OnPanelDestroyed([CallerMemberName] string memberName = null)
		{
			PanelDestroyed?.Invoke(this, new PropertyChangedEventArgs(memberName));
		}

		void ApplyPostEffects()
		{
			if (ViewModel == null)
				return;

			var pep = ViewModel.PostEffectsReader;
			if (pep != null)
			{
				UpdateRendering();    // Use the one computed by RDK.
			}
		}

		/// <summary>
		/// Copy of the render window image, call on Rhino UI thread.
		/// </summary>
		public Bitmap GetBitmap()
		{
			bool reusable;
			return GetBitmap(null, out reusable);
		}

		/// <summary>
		/// Copy of the render window image, call on Rhino UI thread.
		/// </summary>
		/// <remarks>
		/// A 32-bit dib is copied straight into 'reuse' when that has the dib's size, else into a
		/// new bitmap, and 'reusable' is set. Other pixel depths go through a GDI bitmap.
		/// </remarks>
		Bitmap GetBitmap(Bitmap reuse, out bool reusable)
		{
			reusable = false;
			if (RenderWindow is null)
				return null;

			var constPtr = RenderWindow.ConstPointer();
			var dib = UnsafeNativeMethods.Rdk_RenderWindow_LockDib(constPtr);
			if (IntPtr.Zero == dib)
				return null;

			try
			{
				int width = 0, height = 0;
				UnsafeNativeMethods.CRhinoDib_Size(dib, ref width, ref height);
				if (width <= 0 || height <= 0)
					return null;

				// Only 32-bit dibs are copied straight into an Eto bitmap. Other depths produce a
				// fresh bitmap that is never reused.
				if (UnsafeNativeMethods.CRhinoDib_ColorDepth(dib) != 32)
				{
					// Other pixel depths are converted through a GDI bitmap.
					var hbmp = UnsafeNativeMethods.CRhinoDib_Bitmap(dib);
					using (var gdiBitmap = System.Drawing.Image.FromHbitmap(hbmp))
					{
						return gdiBitmap?.ToEto();
					}
				}

				var size = new Size(width, height);
				// The cached bitmap is reused only when it is exactly the size of the dib.
				// Otherwise a new 32-bit bitmap is allocated.
				var bitmap = reuse != null && reuse.Size == size ? reuse : new Bitmap(size, PixelFormat.Format32bppRgba);
				using (var bd = bitmap.Lock())
				{
					if (bd.Data != IntPtr.Zero)
						UnsafeNativeMethods.CRhinoDib_CopyToBitEtoBitmap(dib, bd.Data, bd.ScanWidth, 4, false);
				}
				reusable = true;
				return bitmap;
			}
			finally
			{
				// The dib stays locked only while it is being read, and is unlocked on every
				// return path, including the early ones.
				UnsafeNativeMethods.Rdk_RenderWindow_UnlockDib(constPtr);
			}
		}

		private void UpdateRendering()
		{
			var bitmap = GetBitmap(m_cached_bitmap, out bool reusable);
			if (bitmap == null)
				return;

			// Only a bitmap filled in place can be reused on the next update.
			m_cached_bitmap = reusable ? bitmap : null;
			m_image_view.PointSample = ShowingDiscreteIdChannel();
			m_image_view.SetImage(bitmap);
		}

		/// <summary>True when an object id or material id channel is shown in the
		/// render window.</summary>
		bool ShowingDiscreteIdChannel()
		{
			if (RenderWindow == null)
				return false;
			var cppPtr = RenderWindow.ConstPointer();
			foreach (var channel in new[] { RenderWindow.StandardChannels.ObjectId, RenderWindow.StandardChannels.MaterialId })
			{
				var id = UnsafeNativeMethods.Rdk_RenderWindow_StandardChannelId((int)channel);
				if (UnsafeNativeMethods.Rdk_RenderWindow_IsChannelShown(cppPtr, id))
					return true;
			}
			return false;
		}

		private void UpdateStatusBar()
		{
			if (ViewModel == null)
				return;

			// Update progress label at bottom left corner of the window.
			var progress_reader = ViewModel.ProgressReader;
			if (progress_reader != null)
			{
				m_label_info.Text = progress_reader.Text();
			}

			// Update status bar.
			var reader = ViewModel.RenderingReader;
			if (reader != null)
			{
				m_label_zoom.Text = reader.GetStatusText(Rendering.StatusTexts.Zoom);
				m_label_dimension.Text = reader.GetStatusText(Rendering.StatusTexts.WindowSize);
				m_label_color.Text = reader.GetStatusText(Rendering.StatusTexts.DataAtMouse);
			}
		}

		private void Zoom(float zoom)
		{
			var size_content = m_image_scroll.Content.Size;
			if (size_content.IsEmpty)
				return;
			Point ptOfs = m_image_scroll.ScrollPosition;
			// The scroll position is kept as a fraction of the content size, so the same part of
			// the image stays in view at the new size.
			float fx = (float)ptOfs.X / (float)size_content.Width;
			float fy = (float)ptOfs.Y / (float)size_content.Height;

			int szWidth = (int)(m_szImage.Width * zoom);
			int szHeight = (int)(m_szImage.Height * zoom);

			PointF pt = new PointF(fx * szWidth, fy * szHeight);
			Point ptScrollPos = new Point(pt);
			m_image_scroll.ScrollPosition = ptScrollPos;
			m_image_view.Size = new Size(szWidth, szHeight);
		}

		private void UpdateWindowSize()
		{
			// Runs only while the image size is still unknown. After that, the window grows once
			// to fit the image plus the splitter.
			if (this.m_szImage.IsEmpty)
			{
				var size = RenderWindow.Size();
				if (!size.IsEmpty)
				{
					var win = RhinoEtoApp.MainWindow ?? ParentWindow;
					float scale = win?.LogicalPixelSize ?? 1f;
					int width = (int)(size.Width / scale);
					int height = (int)(size.Height / scale);

					m_szImage = new Size(width, height);

					Size old_full_win_size = this.Size;
					Size old_client_win_size = this.ClientSize;
					Size border_size = old_full_win_size - old_client_win_size;
					this.ClientSize = new Size(width + old_client_win_size.Width + border_size.Width + m_splitter_tab_image.SplitterWidth, height + border_size.Height);
				}
			}
		}

		private void UpdateToolbarVisibility()
		{

			if (ViewModel == null)
				return;

			var rendering = ViewModel.RenderingReader;
			if (rendering == null)
				return;

			foreach (var toolBar in m_tool_bars)
			{
				toolBar.Visible = rendering.IsToolbarVisible;
			}

			bool main_side_pane_visible = rendering.MainSidePaneVisible && m_tabs.Tabs.Pages.Count > 0;
			if (m_main_side_pane_visible != main_side_pane_visible)
			{
				m_main_side_pane_visible = main_side_pane_visible;
				if (!main_side_pane_visible)
				{
					// The side pane width is saved before hiding, so showing it again grows the
					// window by the same amount it shrank.
					post_effects_panel_width = m_tabs.Tabs.Size.Width;
				}
				m_tabs.Tabs.Visible = main_side_pane_visible;

				int delta_width = main_side_pane_visible ? post_effects_panel_width : - post_effects_panel_width;
				ClientSize = new Size(ClientSize.Width + delta_width, ClientSize.Height);
			}
		}

		/// <summary>
		/// Update the dialog when the view model changes state.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRenderingChanged(object sender, PropertyChangedEventArgs e)
		{
			if (ViewModel == null)
				return;

			var reader = ViewModel.RenderingReader;
			if (reader == null)
				return;

			// A zero session means the render session has ended. The window then closes through
			// the timer, not inside this change notification.
			if (IntPtr.Zero != reader.Session())
			{
				Title = reader.Caption();
				CreateMenu();
				UpdateToolbar();
				UpdateRendering();
				UpdateWindowSize();
				UpdateToolbarVisibility();
				UpdateStatusBar();
				Zoom(reader.Zoom);
				RememberView(reader.Zoom);
			}
			else
			{
				// This guard skips the timer when a close is already pending or Eto's close
				// handlers are running, so Close is not entered twice.
				if (this.Visible && m_delayed_close_in_progress == false && m_executing_eto_close_function == false)
				{
					StartDelayedCloseTimer();
				}
			}
		}

		private void OnImageTimer(object sender, EventArgs e)
		{
			var reader = ViewModel?.RenderingReader;
			if (reader == null)
				return;
			if (reader.HasAnyChannelChanged())
				UpdateRendering();
		}

		private void OnProgressTimer(object sender, EventArgs e)
		{
			UpdateStatusBar();
		}

		private void OnDelayedClose(object sender, EventArgs e)
		{
			m_delayed_close_timer.Stop();
			// The flag is cleared only after Close. While Close runs, OnClosing still sees a close
			// in progress and does not ask the close command again.
			Close();
			m_delayed_close_in_progress = false;
		}

		/// <summary>
		/// Run the command from the tool bar button, menu chooses based on tag value
		/// </summary>
		private bool RunCommand(uint idCmd, Rendering.CommandFilters cf)
		{
			if (ViewModel == null)
				return false;

			bool rc = false;

			var writer = ViewModel.RenderingWriter;
			if (writer != null)
			{
				var cmds = writer.GetCommands(cf);
				var cmd = FindCommand(cmds, idCmd);
				if (cmd != null)
				{
					rc = RunCommand(cmd);
				}
			}

			return rc;
		}

		/// <summary>
		/// Consolidate running a command from a menu and tool bar button.
		/// </summary>
		/// <param name="cmd"></param>
		private bool RunCommand(RenderingCommand cmd)
		{
			if (cmd == null)
			{
				return false;
			}
			bool rc = cmd.Execute();
			if (rc)
			{
				// A command that succeeded has its changes committed to the rendering provider;
				// one that failed has them discarded.
				ViewModel?.Commit(DataSource.ProviderIds.RdkRendering);
			}
			else
			{
				ViewModel?.Discard(DataSource.ProviderIds.RdkRendering);
			}
			return rc;
		}

		/// <summary>
		/// Depth first search of the command tree.
		/// </summary>
		RenderingCommand FindCommand(RenderCommandArray cmds, uint idCmd)
		{
			// The search is depth first and the first match wins, so if an id repeats, the
			// earliest occurrence in tree order is used.
			for (Int32 i = 0; i < cmds.Count(); i++)
			{
				var cmd = cmds.At(i);
				if (cmd.Id == idCmd)
				{
					return cmd;
				}
				var subCmds = cmd.GetSubCommands();
				if (subCmds != null)
				{
					cmd = FindCommand(subCmds, idCmd);
					if (cmd != null)
					{
						return cmd;
					}
				}
			}
			return null;
		}

		private void StartDelayedCloseTimer()
		{
			m_delayed_close_timer.Start();
			m_delayed_close_in_progress = true;
		}

		private void CreateMenu()
		{
			var reader = ViewModel?.RenderingReader;
			if (reader == null)
				return;

			var cmds = reader.GetCommands(Rendering.CommandFilters.Menu);
			int num_cmds = cmds.Count();
			if (num_cmds <= 0)
				return;

			var categories = new Dictionary<string, ButtonMenuItem>();

			if (HostUtils.RunningOnOSX)
			{
				// Take the TestRenderWindow.cs example's approach to the
				// menu system. That way app menus appear where they're expected.
				Menu = new MenuBar() { IncludeSystemItems = MenuBarSystemItems.Quit };

				foreach (Command command in Menu.SystemCommands)
				{
					switch (command.ID)
					{
						case "mac_hide":
						case "mac_hideothers":
						case "mac_showall":
							Menu.ApplicationMenu.Items.Add(command, 0);
							break;
					}
				}
				Menu.ApplicationMenu.Items.AddSeparator(0);
			}
			else
			{
				Menu = new MenuBar() { IncludeSystemItems = MenuBarSystemItems.None };
			}

			for (int i = 0; i < num_cmds; i++)
			{
				AddCmdToMenu(ref categories, cmds.At(i), null);
			}
		}

		/// <summary>
		/// Recursive helper to fill in categories and submenus.
		/// </summary>
		private void AddCmdToMenu(ref Dictionary<string, ButtonMenuItem> categories, RenderingCommand cmd, ButtonMenuItem sub_menu)
		{
			var subs = cmd.GetSubCommands();
			int num_subcommands = subs.Count();

			// Find or create the menu category.
			if (sub_menu == null)
			{
				string category = cmd.MenuCategory;

				// Top-level commands are grouped by MenuCategory. Each new category adds one top
				// menu, in the order it first appears.
				if (!categories.TryGetValue(category, out sub_menu))
				{
					sub_menu = new ButtonMenuItem() { Text = category };
					Menu.Items.Add(sub_menu);
					categories.Add(category, sub_menu);
				}
			}

			if (num_subcommands <= 0)
			{
				var subCmd = new CommandX(this, cmd, Rendering.CommandFilters.Menu, null);
				sub_menu.Items.Add(subCmd);

				if (cmd.MenuSeparatorAfter)
				{
					sub_menu.Items.AddSeparator();
				}
			}
			else
			{
				var subCommand = new ButtonMenuItem() { Text = cmd.MenuString() };
				sub_menu.Items.Add(subCommand);

				if (cmd.MenuSeparatorAfter)
				{
					sub_menu.Items.AddSeparator();
				}

				for (int i = 0; i < num_subcommands; i++)
				{
					AddCmdToMenu(ref categories, subs.At(i), subCommand);
				}
			}
		}

		private void CreateToolbar()
		{
			if (ViewModel == null)
			{
				return;
			}
			var reader = ViewModel.RenderingReader;
			if (reader == null)
			{
				return;
			}

			var cmds = reader.GetCommands(Rendering.CommandFilters.Toolbar);
			int num_cmds = cmds.Count();
			if (num_cmds <= 0)
			{
				return;
			}

			// Cheating, start with one tool bar. Usually there are multiple
			// rows/tool bars with the separators on them as needed by presumably
			// the render engine.
			m_tool_bars.Add(new RhinoButtonRow());

			for (int i = 0; i < num_cmds; i++)
			{
				var cmd = cmds.At(i);
				var ibtn = new ImageButton { Image = IconFromCommand(cmd, 24), ToolTip = cmd.ToolTipString(), Tag = cmd.Id };

				ibtn.Click += (object sender, EventArgs args) =>
				{
						// The lambda captures cmd, but only its Id is used. The command itself is
						// looked up again on each click, so the current state applies.
						RunCommand(cmd.Id, Rendering.CommandFilters.Toolbar);
				};
				int ndx = m_tool_bars.Count - 1;
				m_tool_bars[ndx].Items.Add(ibtn);

				if (cmd.ToolBarSeparatorAfter)
				{
					m_tool_bars.Add(new RhinoButtonRow());
				}
			}
		}

		private void UpdateToolbar()
		{
			if (ViewModel == null)
				return;

			var reader = ViewModel.RenderingReader;
			if (reader == null)
				return;

			var cmds = reader.GetCommands(Rendering.CommandFilters.Toolbar);
			int num_cmds = cmds.Count();
			if (num_cmds <= 0)
				return;

			foreach (var toolBar in m_tool_bars)
			{
				foreach (var item in toolBar.Items)
				{
					if (item.Control is ImageButton btn)
					{
						uint idCmd = (uint)btn.Tag;
						var cmd = cmds.Find(idCmd);
						if (cmd != null)
						{
							btn.Enabled = cmd.Enabled;
							btn.Image = IconFromCommand(cmd, 24);
						}
					}
				}
			}
		}
		Icon IconFromCommand(RenderingCommand cmd, int size)
		{
			if (cmd == null)
			{
				return null;
			}
			// The image is fetched at twice the size and downscaled. The 1x and 2x frames then let
			// Eto choose the sharper one on high DPI screens.
			var systemBitmap = cmd.Image(new System.Drawing.Size(size * 2, size * 2));
			if (systemBitmap == null)
			{
				return null;
			}
			var bitmap = systemBitmap.ToEto();
			if (bitmap == null)
			{
				return null;
			}

			var bitmap2 = new Bitmap(bitmap, size, size, ImageInterpolation.Default);
			if (bitmap2 == null)
			{
				return null;
			}

			IconFrame[] frames = new IconFrame[2];
			frames[0] = new IconFrame(1, bitmap2);
			frames[1] = new IconFrame(2, bitmap);
			return new Icon(frames);
		}

		private void OnPostEffectsChanged(object sender, PropertyChangedEventArgs e)
		{
			ApplyPostEffects();
		}

		private void OnPostEffectProgressChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdatePostEffectProgressBar();
		}
		private void OnSplitterPositionChanged(object sender, EventArgs e)
		{
			UpdateWindowSizeInBackEnd();
			PostEffectsPanel.SaveSplitterPositionToSettings(splitter_id, m_splitter_tab_image.RelativePosition);
		}

		private void UpdatePostEffectProgressBar()
		{
			if (ViewModel == null)
				return;

			var reader = ViewModel.PostEffectsProgressReader;
			if (reader != null)
			{
				int percent = reader.Percent();
				// At 100 or more, the bar and label are hidden instead of showing a finished bar.
				if (percent >= 100)
				{
					this.m_pep_progress.Visible = false;
					this.m_label_progress.Text = "";
					return;
				}
				this.m_pep_progress.Visible = true;
				this.m_pep_progress.Value = reader.Percent();
				this.m_label_progress.Text = reader.Text();
			}
		}

		/**
		 * Most post effects need valid render window size and number of passes in the back end, for example.
		 * Therefore we have to pass window size to the back end when resizing the window.
		 */
		private void UpdateWindowSizeInBackEnd()
		{
			if (ViewModel == null)
				return;

			var rw = ViewModel.RenderingWriter;
			if (rw != null)
			{
				// Logical sizes are converted to device pixels, because the back end measures the
				// window in device pixels.
				rw.SetWindowSize(
					(int)(m_image_scroll.Width * this.LogicalPixelSize),
					(int)(m_image_scroll.Height * this.LogicalPixelSize));
				ViewModel.Commit(DataSource.ProviderIds.RdkRendering);
			}
		}

		public bool SaveAs(string sFileName, bool bUseAlpha)
		{
			if (ViewModel == null)
				return false;

			var reader = ViewModel.RenderingReader;
			if (reader == null)
				return false;

			return reader.Save(sFileName, bUseAlpha);
		}

		public bool CopyToClipboard()
		{
			if (ViewModel == null)
				return false;

			var reader = ViewModel.RenderingReader;
			if (reader == null)
				return false;

			return reader.CopyToClipboard();
		}
	}
}
