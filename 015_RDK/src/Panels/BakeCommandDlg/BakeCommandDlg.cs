/*
 * Collects the settings for a bake that is saved as an image: a modal Eto dialog edits width,
 * height, fill range and the edge and alpha options, then a save dialog picks the file.
 * ShowBakeCommandDlg reads starting values from named parameters, runs ShowBakeCommandSettingsDlg
 * and then ShowBakeCommandFilenameDlg, and writes the results and a success flag back into the
 * same arguments. Inside the dialog, control handlers are attached only after load. Each handler
 * detaches all of them while it changes controls, so one programmatic change does not set off
 * another. Width and height reach the public properties only when the default button is pressed.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;

namespace RDK.Panels.BakeCommandDlg
{
	internal class BakeCommandDlg : RdkDialog
	{
		/// <summary>
		/// Result fields read by ShowBakeCommandSettingsDlg. Width and height are copied from the
		/// steppers only in ApplyDataChange, while the option fields are also updated live by their
		/// change handlers.
		/// </summary>
		private int m_width;
		private int m_height;
		private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_width_stepper;
		private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_heigth_stepper;
		private CheckBox m_include_alpha_cb;
		private Button m_button1;
		private Button m_button2;
		private Button m_button3;
		private Button m_button4;
		private Button m_button5;
		private RDK.Controls.LockButton m_lock_button;
		private Label m_width_lb;
		private Label m_heigth_lb;
		private Label m_fill_range_lb;
		private CheckBox m_include_edges_cb;
		private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_fill_range_stepper;
		/// <summary>
		/// True while the control handlers are attached. It stops RegisterControlEvents and
		/// UnRegisterControlEvents from adding or removing them twice.
		/// </summary>
		private bool m_hook;
		private bool m_include_edges;
		private int m_fill_range;
		private bool m_include_alpha;
		/// <summary>
		/// Snapshot of width and height taken when the lock is engaged and used as the aspect
		/// ratio. Both are 0 while unlocked, and the size handlers then skip scaling.
		/// </summary>
		private int _width;
		private int _height;

		public int ImageHeigth
		{
			get { return m_height; }
		}

		public int ImageWidth
		{
			get { return m_width; }
		}

		public bool IncludeAlpha
		{
			get { return m_include_alpha; }
		}

		public bool IncludeEdges
		{
			get { return m_include_edges; }
		}

		public int FillRange
		{
			get { return m_fill_range; }
		}

		public BakeCommandDlg(int width, int height, bool include_alpha, bool include_edges, int fill_range)
		{
			// Non-positive sizes fall back to 256, so a caller passing 0 (the default in
			// ShowBakeCommandDlg) opens at 256 x 256. Fill range is not clamped here; the stepper
			// shows it within 1 to 16.
			m_width = width > 0 ? width : 256;
			m_height = height > 0 ? height : 256;
			m_include_alpha = include_alpha;
			m_include_edges = include_edges;
			m_fill_range = fill_range;
			InitializeComponents();
			InitializeLayout();
			LoadComplete += OnLoadComplete;
			UnLoad += OnUnLoad;
		}

		private void InitializeComponents()
		{
			WindowState = WindowState.Normal;
			Title = Rhino.UI.Localization.LocalizeString("Save as Image", 336);
			Resizable = false;
			// A size of -1 by -1 lets Eto size the window to its content; the minimum still
			// applies.
			Size = new Size(-1, -1);
			Result = false;
			MinimumSize = new Size(300, 200);

			// The default button reads OK on Windows and Apply elsewhere; InitializeLayout also
			// orders the two buttons by platform.
			DefaultButton = new Button
			{
				Text = HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 222) : Rhino.UI.Localization.LocalizeString("Apply", 223)
			};
			AbortButton = new Button
			{
				Text = Rhino.UI.Localization.LocalizeString("Cancel", 224)
			};

			m_width_lb = new Label
			{
				Text = Rhino.UI.Localization.LocalizeString("Width", 2274),
				TextAlignment = TextAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top
			};
			m_heigth_lb = new Label
			{
				Text = Rhino.UI.Localization.LocalizeString("Height", 2275),
				TextAlignment = TextAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top
			};
			m_fill_range_lb = new Label
			{
				Text = Rhino.UI.Localization.LocalizeString("Fill range", 2188),
				TextAlignment = TextAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top,
				ToolTip = Rhino.UI.Localization.LocalizeString("Amount of texture extension at the borders. This helps to avoid seams between texture islands.", 2199)
			};

			// Width and height steppers accept values from 0 with no MaxValue set here, and show
			// whole numbers only.
			m_width_stepper = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true);
			m_width_stepper.MinValue = 0.0;
			m_width_stepper.Increment = 1.0;
			m_width_stepper.DecimalPlaces = 0;
			m_width_stepper.AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354);
			m_width_stepper.HideAlternateTextWhenValueChanges = true;
			m_width_stepper.TextAlignment = TextAlignment.Left;
			m_width_stepper.EscKeyDeletesValue = false;

			m_heigth_stepper = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true);
			m_heigth_stepper.MinValue = 0.0;
			m_heigth_stepper.Increment = 1.0;
			m_heigth_stepper.DecimalPlaces = 0;
			m_heigth_stepper.AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354);
			m_heigth_stepper.HideAlternateTextWhenValueChanges = true;
			m_heigth_stepper.TextAlignment = TextAlignment.Left;
			m_heigth_stepper.EscKeyDeletesValue = false;

			// The fill range stepper limits input to 1 to 16.
			m_fill_range_stepper = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true);
			m_fill_range_stepper.MinValue = 1.0;
			m_fill_range_stepper.MaxValue = 16.0;
			m_fill_range_stepper.Increment = 1.0;
			m_fill_range_stepper.DecimalPlaces = 0;
			m_fill_range_stepper.AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354);
			m_fill_range_stepper.HideAlternateTextWhenValueChanges = true;
			m_fill_range_stepper.TextAlignment = TextAlignment.Left;
			m_fill_range_stepper.EscKeyDeletesValue = false;

			m_lock_button = new RDK.Controls.LockButton();

			m_include_alpha_cb = new CheckBox();
			m_include_alpha_cb.ThreeState = false;
			m_include_alpha_cb.Text = Rhino.UI.Localization.LocalizeString("Include alpha channel", 560);

			m_include_edges_cb = new CheckBox();
			m_include_edges_cb.ThreeState = false;
			m_include_edges_cb.Text = Rhino.UI.Localization.LocalizeString("Include edges", 2189);
			m_include_edges_cb.ToolTip = Rhino.UI.Localization.LocalizeString("When enabled, edges are baked in white.", 2200);

			// Preset buttons: each click sets both steppers to the square size shown in its label.
			m_button1 = new Button { Text = "256 x 256" };
			m_button2 = new Button { Text = "512 x 512" };
			m_button3 = new Button { Text = "1024 x 1024" };
			m_button4 = new Button { Text = "2048 x 2048" };
			m_button5 = new Button { Text = "4096 x 4096" };
		}

		private void InitializeLayout()
		{
			TableLayout buttonsLayout = new TableLayout();
			buttonsLayout.Spacing = new Size(5, 5);
			// Windows puts the default button before Cancel, other hosts after it; the leading
			// scaled empty cell pushes both buttons to the right.
			if (HostUtils.RunningOnWindows)
				buttonsLayout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
			else
				buttonsLayout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));

			TableLayout sizeLayout = new TableLayout();
			sizeLayout.Spacing = new Size(5, 5);
			sizeLayout.Rows.Add(new TableRow(m_width_lb, m_width_stepper));
			sizeLayout.Rows.Add(new TableRow(m_heigth_lb, m_heigth_stepper));
			sizeLayout.Rows.Add(new TableRow(m_fill_range_lb, m_fill_range_stepper));
			// A null row takes up the spare height, so the rows above stay packed at the top.
			sizeLayout.Rows.Add(null);

			TableLayout lockLayout = new TableLayout();
			lockLayout.Spacing = new Size(5, 5);
			lockLayout.Rows.Add(new TableRow(m_lock_button, null));
			lockLayout.Rows.Add(null);

			TableLayout optionsLayout = new TableLayout();
			optionsLayout.Spacing = new Size(5, 5);
			// The size fields take the spare width, and the lock button sits beside them in a
			// fixed cell.
			optionsLayout.Rows.Add(new TableRow(new TableCell(sizeLayout, true), new TableCell(lockLayout, false)));
			optionsLayout.Rows.Add(new TableRow(m_include_alpha_cb));
			optionsLayout.Rows.Add(new TableRow(m_include_edges_cb));
			optionsLayout.Rows.Add(null);

			TableLayout presetsLayout = new TableLayout();
			presetsLayout.Padding = new Padding(4, 0, 0, 0);
			presetsLayout.Spacing = new Size(5, 5);
			presetsLayout.Rows.Add(new TableRow(m_button1));
			presetsLayout.Rows.Add(new TableRow(m_button2));
			presetsLayout.Rows.Add(new TableRow(m_button3));
			presetsLayout.Rows.Add(new TableRow(m_button4));
			presetsLayout.Rows.Add(new TableRow(m_button5));
			presetsLayout.Rows.Add(null);

			TableLayout mainLayout = new TableLayout();
			mainLayout.Rows.Add(new TableRow(new TableCell(optionsLayout, true), new TableCell(presetsLayout, false)));
			mainLayout.Rows.Add(null);

			Content = new TableLayout
			{
				Padding = new Padding(10),
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow { ScaleHeight = true, Cells = { mainLayout } },
					buttonsLayout
				}
			};

			// Controls are filled from the constructor values here, before LoadComplete attaches
			// the handlers, so these assignments do not run OnWidthChanged or the others.
			m_include_alpha_cb.Checked = m_include_alpha;
			m_width_stepper.Value = m_width;
			m_heigth_stepper.Value = m_height;
			m_include_edges_cb.Checked = m_include_edges;
			m_fill_range_stepper.Value = m_fill_range;
		}

		/// <summary>
		/// Handlers are attached at load and removed at unload; the m_hook guard makes repeated
		/// calls harmless.
		/// </summary>
		private void OnLoadComplete(object sender, EventArgs e)
		{
			RegisterControlEvents();
		}

		private void OnUnLoad(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
		}

		private void RegisterControlEvents()
		{
			// If the handlers are already attached, returning here keeps each one from being added
			// a second time.
			if (m_hook)
				return;

			AbortButton.Click += OnCancelClick;
			DefaultButton.Click += OnOkClick;
			m_button1.Click += OnButton1Click;
			m_button2.Click += OnButton2Click;
			m_button3.Click += OnButton3Click;
			m_button4.Click += OnButton4Click;
			m_button5.Click += OnButton5Click;
			m_lock_button.Click += OnLockButtonClick;
			m_width_stepper.ValueChanged += OnWidthChanged;
			m_heigth_stepper.ValueChanged += OnHeigthChanged;
			m_include_alpha_cb.CheckedChanged += OnAlphaChanged;
			m_fill_range_stepper.ValueChanged += OnFillRangeChanged;
			m_include_edges_cb.CheckedChanged += OnIncludeEdgesChanged;
			m_hook = true;
		}

		private void UnRegisterControlEvents()
		{
			if (!m_hook)
				return;

			AbortButton.Click -= OnCancelClick;
			DefaultButton.Click -= OnOkClick;
			m_button1.Click -= OnButton1Click;
			m_button2.Click -= OnButton2Click;
			m_button3.Click -= OnButton3Click;
			m_button4.Click -= OnButton4Click;
			m_button5.Click -= OnButton5Click;
			m_lock_button.Click -= OnLockButtonClick;
			m_width_stepper.ValueChanged -= OnWidthChanged;
			m_heigth_stepper.ValueChanged -= OnHeigthChanged;
			m_include_alpha_cb.CheckedChanged -= OnAlphaChanged;
			m_fill_range_stepper.ValueChanged -= OnFillRangeChanged;
			m_include_edges_cb.CheckedChanged -= OnIncludeEdgesChanged;
			m_hook = false;
		}

		private void OnIncludeEdgesChanged(object sender, EventArgs e)
		{
			// Detaching first keeps the handlers from re-entering while this one runs. Checked is
			// nullable; this box has ThreeState off.
			UnRegisterControlEvents();
			m_include_edges = m_include_edges_cb.Checked.Value;
			RegisterControlEvents();
		}

		private void OnFillRangeChanged(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			// The cast keeps the whole part of the stepper value.
			m_fill_range = (int)m_fill_range_stepper.Value;
			RegisterControlEvents();
		}

		private void OnAlphaChanged(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			m_include_alpha = m_include_alpha_cb.Checked.Value;
			RegisterControlEvents();
		}

		private void OnHeigthChanged(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			// With the lock on, width follows height at the ratio captured in OnLockButtonClick.
			// For example, locked at 1024 x 512 with height set to 256, the ratio is 2 and the
			// width becomes 512. A zero snapshot (unlocked, or locked at height 0) skips scaling
			// and avoids dividing by zero.
			if (m_lock_button.Locked && _height != 0)
			{
				double ratio = (double)_width / _height;
				m_width_stepper.Value = ratio * m_heigth_stepper.Value;
			}
			RegisterControlEvents();
		}

		private void OnWidthChanged(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			// This mirrors OnHeigthChanged. Locked at 1024 x 512, a width of 2048 gives a ratio of
			// 0.5 and a height of 1024. The detached handlers keep this from running
			// OnHeigthChanged back.
			if (m_lock_button.Locked && _width != 0)
			{
				double ratio = (double)_height / _width;
				m_heigth_stepper.Value = ratio * m_width_stepper.Value;
			}
			RegisterControlEvents();
		}

		private void OnLockButtonClick(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			// Locking snapshots the current stepper sizes as the ratio source, with the fractions
			// cut off. Unlocking zeros both values so the size handlers skip scaling.
			if (m_lock_button.Locked)
			{
				_width = (int)m_width_stepper.Value;
				_height = (int)m_heigth_stepper.Value;
			}
			else
			{
				_width = 0;
				_height = 0;
			}
			RegisterControlEvents();
		}

		private void OnButton1Click(object sender, EventArgs e)
		{
			// Handlers stay detached while both sizes are set, so the lock ratio is not applied
			// between the two assignments and the preset stays square.
			UnRegisterControlEvents();
			m_width_stepper.Value = 256.0;
			m_heigth_stepper.Value = 256.0;
			RegisterControlEvents();
		}

		private void OnButton2Click(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			m_width_stepper.Value = 512.0;
			m_heigth_stepper.Value = 512.0;
			RegisterControlEvents();
		}

		private void OnButton3Click(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			m_width_stepper.Value = 1024.0;
			m_heigth_stepper.Value = 1024.0;
			RegisterControlEvents();
		}

		private void OnButton4Click(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			m_width_stepper.Value = 2048.0;
			m_heigth_stepper.Value = 2048.0;
			RegisterControlEvents();
		}

		private void OnButton5Click(object sender, EventArgs e)
		{
			UnRegisterControlEvents();
			m_width_stepper.Value = 4096.0;
			m_heigth_stepper.Value = 4096.0;
			RegisterControlEvents();
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			// The stepper values are copied into the result fields before the dialog closes with
			// true, which becomes ShowModal's return value.
			ApplyDataChange();
			Close(true);
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			// Closing with false makes ShowBakeCommandSettingsDlg return without reading the
			// result fields.
			Close(false);
		}

		private void ApplyDataChange()
		{
			// The cast truncates: a ratio-scaled width of 1000.7 becomes 1000.
			m_width = (int)m_width_stepper.Value;
			m_height = (int)m_heigth_stepper.Value;
			m_fill_range = (int)m_fill_range_stepper.Value;
			m_include_edges = m_include_edges_cb.Checked.Value;
			m_include_alpha = m_include_alpha_cb.Checked.Value;
		}

		public static Guid PanelId
		{
			get { return typeof(BakeCommandDlg).GUID; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Focus goes to the default button once the window is shown.
			DefaultButton.Focus();
		}

		protected override void OnUnLoad(EventArgs e)
		{
			base.OnUnLoad(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
		}

		/// <summary>
		/// The caller's values seed the dialog and are overwritten only when it closes with true.
		/// On cancel, all five refs stay unchanged and the method returns false.
		/// </summary>
		internal static bool ShowBakeCommandSettingsDlg(ref int width, ref int height, ref bool includeEdges, ref int fillRange, ref bool includeAlpa)
		{
			BakeCommandDlg dlg = new BakeCommandDlg(width, height, includeAlpa, includeEdges, fillRange);
			bool result = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
			if (!result)
				return false;

			width = dlg.ImageWidth;
			height = dlg.ImageHeigth;
			includeEdges = dlg.IncludeEdges;
			fillRange = dlg.FillRange;
			includeAlpa = dlg.IncludeAlpha;
			return true;
		}

		internal static bool ShowBakeCommandFilenameDlg(bool includeAlpa, ref string filename)
		{
			Rhino.PersistentSettings settings = RDK.Utilities.RdkUtilities.PersistentSettings();
			// With no settings store the ?. yields null, and the method returns false. An empty
			// stored folder falls back to the user's Pictures folder. Past this check settings is
			// not null, which the SetString call below relies on.
			string folder = settings?.GetString("LastImageFolder", "");
			if (folder == null)
				return false;

			if (folder == "")
				folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

			SaveFileDialog dialog = new SaveFileDialog();
			// With alpha, only PNG, TIFF and TGA are offered, and PNG is preselected. Without
			// alpha there are five formats; the selection starts at index 1 (PNG), or index 2
			// (BMP) on Windows.
			if (includeAlpa)
			{
				dialog.Filters.Add(new FileFilter("Portable Network Graphics (*.png)", ".png"));
				dialog.Filters.Add(new FileFilter("Tagged Image File Format(*.tiff)", ".tiff"));
				dialog.Filters.Add(new FileFilter("TARGA (*.tga)", ".tga"));
				dialog.CurrentFilterIndex = 0;
			}
			else
			{
				dialog.Filters.Add(new FileFilter("Joint Photographic Experts Group (*.jpg)", ".jpg"));
				dialog.Filters.Add(new FileFilter("Portable Network Graphics (*.png)", ".png"));
				dialog.Filters.Add(new FileFilter("Bitmap graphics (*.bmp)", ".bmp"));
				dialog.Filters.Add(new FileFilter("Tagged Image File Format(*.tiff)", ".tiff"));
				dialog.Filters.Add(new FileFilter("TARGA (*.tga)", ".tga"));
				dialog.CurrentFilterIndex = 1;
				if (HostUtils.RunningOnWindows)
					dialog.CurrentFilterIndex = 2;
			}
			dialog.Directory = new Uri(folder);

			bool ok = dialog.ShowDialog(Rhino.UI.RhinoEtoApp.MainWindow) == DialogResult.Ok;
			if (!ok)
				return false;

			// Only a confirmed save stores the chosen directory under LastImageFolder and returns
			// the filename.
			settings.SetString("LastImageFolder", dialog.Directory.ToString());
			filename = dialog.FileName;
			return true;
		}

		/// <summary>
		/// Named-parameter entry point. Width and height are read from widthOut and heightOut, the
		/// same keys written on success, so a caller can pass back the previous result.
		/// </summary>
		internal static void ShowBakeCommandDlg(object sender, NamedParametersEventArgs args)
		{
			// Defaults used when a key is absent: size 0, which the dialog turns into 256, edges
			// on, alpha off and fill range 0.
			int width = 0;
			int height = 0;
			bool includeEdges = true;
			int fillRange = 0;
			bool includeAlpha = false;

			int widthIn;
			if (args.TryGetInt("widthOut", out widthIn))
				width = widthIn;

			int heightIn;
			if (args.TryGetInt("heightOut", out heightIn))
				height = heightIn;

			bool includeEdgesIn;
			if (args.TryGetBool("include_edges", out includeEdgesIn))
				includeEdges = includeEdgesIn;

			int fillRangeIn;
			if (args.TryGetInt("fill_range", out fillRangeIn))
				fillRange = fillRangeIn;

			bool includeAlphaIn;
			if (args.TryGetBool("include_alpha", out includeAlphaIn))
				includeAlpha = includeAlphaIn;

			// Cancelling either dialog sets success to false and leaves the other keys as the
			// caller passed them.
			if (!ShowBakeCommandSettingsDlg(ref width, ref height, ref includeEdges, ref fillRange, ref includeAlpha))
			{
				args.Set("success", false);
				return;
			}

			string filename = "";
			if (!ShowBakeCommandFilenameDlg(includeAlpha, ref filename))
			{
				args.Set("success", false);
				return;
			}

			// Results are written only after both dialogs are confirmed, with success set last.
			args.Set("filename", filename);
			args.Set("widthOut", width);
			args.Set("heightOut", height);
			args.Set("include_edges", includeEdges);
			args.Set("fill_range", fillRange);
			args.Set("include_alpha", includeAlpha);
			args.Set("success", true);
		}
	}
}
