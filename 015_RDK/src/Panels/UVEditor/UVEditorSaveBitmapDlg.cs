/*
 * Shows a small dialog that asks for the pixel size of a square bitmap and returns true when the
 * user confirms with OK. The constructor reads the last resolution from a stored setting into
 * Resolution, and the stepper starts at that value. Control handlers are attached when loading
 * completes and removed on unload. OK copies the stepper value into Resolution, stores it and
 * closes with true, while Cancel closes with false.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino;

namespace RDK.Panels.UVEditor
{
  class UVEditorSaveBitmapDlg : Dialog<bool>
  {
    public const int DefaultResolution = 1024;
    public const int MinResolution = 16;
    public const int MaxResolution = 16384;
    /// <summary>
    /// Shared by LoadResolution and SaveResolution, so the chosen size carries over to the next
    /// time the dialog opens.
    /// </summary>
    private const string ResolutionSettingKey = "saveToBitmapResolution";

    public int Resolution { get; private set; }

    private NumericStepper m_resolution_ud;
    private Label m_output_size_lb;

    public UVEditorSaveBitmapDlg()
    {
      Title = Rhino.UI.Localization.LocalizeString("Save to Bitmap", 2264);
      Resizable = true;
      Size = new Size(300, 175);
      // Starts as false, so any close that does not go through OnOkClick reports a cancel.
      Result = false;

      Resolution = LoadResolution();

      this.UseRhinoStyle();
      InitializeControls();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeControls()
    {
      DefaultButton = new Button { Text = Rhino.UI.Localization.LocalizeString("OK", 2265) };
      AbortButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 2266) };

      // The bounds match the range check in LoadResolution, so a loaded value always fits the
      // stepper. Zero decimal places keeps the int casts exact.
      m_resolution_ud = new NumericStepper
      {
        Width = 90,
        MinValue = MinResolution,
        MaxValue = MaxResolution,
        DecimalPlaces = 0,
        Increment = 1,
        Value = Resolution,
      };
      m_output_size_lb = new Label
      {
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
      };
    }

    private void InitializeLayout()
    {
      var dialogButtonLayout = new TableLayout
      {
        Spacing = new Size(5, 5),
      };
      // Windows puts OK before Cancel and other platforms reverse it. The empty scaling cell
      // pushes both buttons to the right.
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
        dialogButtonLayout.Rows.Add(new TableRow(
          new TableCell(null, true), DefaultButton, AbortButton));
      else
        dialogButtonLayout.Rows.Add(new TableRow(
          new TableCell(null, true), AbortButton, DefaultButton));

      var settingsLayout = new TableLayout { Spacing = new Size(5, 5) };
      settingsLayout.Rows.Add(new TableRow(
        new Label
        {
          Text = Rhino.UI.Localization.LocalizeString("Resolution", 2267),
        }, m_resolution_ud));

      var layout = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5)
      };

      layout.Rows.Add(new TableRow(settingsLayout));
      layout.Rows.Add(new TableRow(m_output_size_lb));
      // This blank row takes up any extra height when the dialog is resized, so the buttons stay
      // at the bottom.
      layout.Rows.Add(new TableRow { Cells = { " " }, ScaleHeight = true });
      layout.Rows.Add(new TableRow(dialogButtonLayout));
      Content = layout;
    }

    private void DisplayData()
    {
      // The image is square, so 1024 shows as "1024 x 1024 pixels".
      int resolution = (int)m_resolution_ud.Value;
      m_output_size_lb.Text = string.Format(
        Rhino.UI.Localization.LocalizeString("Image size: {0} x {1} pixels", 2268),
        resolution, resolution);
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      // The label is filled here because the stepper's starting value was set before any handler
      // was attached.
      RegisterControlEvents();
      DisplayData();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      m_resolution_ud.ValueChanged += OnResolutionChanged;
      DefaultButton.Click += OnOkClick;
      AbortButton.Click += OnCancelClick;
    }

    void UnRegisterControlEvents()
    {
      m_resolution_ud.ValueChanged -= OnResolutionChanged;
      DefaultButton.Click -= OnOkClick;
      AbortButton.Click -= OnCancelClick;
    }

    void OnResolutionChanged(object sender, EventArgs e)
    {
      DisplayData();
    }

    void OnOkClick(object sender, EventArgs e)
    {
      // The value is stored only on OK, so Cancel leaves the saved setting as it was.
      Resolution = (int)m_resolution_ud.Value;
      SaveResolution(Resolution);
      Close(true);
    }

    void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }

    private static int LoadResolution()
    {
      int value;
      if (!UVEditorView.LoadIntegerSetting(ResolutionSettingKey, DefaultResolution, out value))
        return DefaultResolution;

      // A stored value outside the range falls back to the default. For example, 20000 is above
      // 16384, so 1024 is used.
      if (value < MinResolution || value > MaxResolution)
        return DefaultResolution;

      return value;
    }

    private static void SaveResolution(int resolution)
    {
      UVEditorView.SaveIntegerSetting(ResolutionSettingKey, resolution);
    }
  }
}
