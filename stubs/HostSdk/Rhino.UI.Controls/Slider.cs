// Stand-in for the host SDK's Slider: the members the rendering-kit UI part calls. A double click opens the slider's
// edit box: the number typed there and Enter set its value.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Rhino.UI.Controls
{
  public class Slider : Eto.Forms.Drawable
  {
    public void SetVaries(bool arg0) { }
    public string AlternateText { get; set; }
    public Eto.Drawing.Font TitleFont { get; set; }
    public bool DrawTextOnTop { get; set; }
    public bool BallMarker { get; set; }
    public bool NewUIStyle { get; set; }
    public bool AllowValuesToCrossMaxRange { get; set; }
    public int MarkerMinWidth { get; set; }
    public bool DrawBarColor { get; set; }
    public Eto.Drawing.Font LabelFont { get; set; }
    public Eto.Drawing.Font ValueFont { get; set; }
    public Eto.Drawing.Color TextColor { get; set; }
    public Eto.Drawing.Color MarkerBorderColor { get; set; }
    public Eto.Drawing.Color MarkerColor { get; set; }
    public Eto.Drawing.Color BorderHoverColor { get; set; }
    public Eto.Drawing.Color BorderColor { get; set; }
    public Eto.Drawing.Color BarColor { get; set; }
    public int BorderWidth { get; set; }
    public int CornerRadius { get; set; }
    public int BarHeight { get; set; }
    public bool ShowSettings { get; set; }
    public bool DynamicDecimals { get; set; }
    public bool DrawEndLines { get; set; }
    public bool DrawTextLabels { get; set; }
    public bool DrawNumberUnderPoint { get; set; }
    public double? Value2 { get; set; }
    public string Title { get; set; }
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    public double? Value1 { get; set; }
    public bool DrawArrows { get; set; }
    public bool AllowValuesToCrossMinRange { get; set; }
    public bool AllowValuesToCrossRange { get; set; }
    public bool AllowValuesToCross { get; set; }
    public bool MultipleValues { get; set; }
    public int Decimals { get; set; }
    public void SetMinMax(int arg0, int arg1) { }

    public void SetMinMax(double arg0, double arg1) { }

    public void SetMinMax(double arg0, int arg1) { }

    public void SetMinMax(int arg0, double arg1) { }
    public Slider(string settingsName, Eto.Forms.Panel parent, bool arg2) { }

    public Slider(Eto.Forms.Control con, bool autoLanguageChange) { }

    public Slider(Eto.Forms.Panel arg0, bool arg1, string arg2, string arg3) { }

    public Slider(string arg0, Eto.Forms.Panel arg1, bool arg2, string arg3, string arg4) { }

    public Slider(Eto.Forms.Panel arg0, bool arg1) { }

    public Slider(string arg0) { }

    public Slider(Rhino.UI.Controls.EtoCollapsibleSection arg0) { }

    public Slider(Rhino.UI.Controls.EtoCollapsibleSection arg0, bool arg1, string arg2, string arg3) { }

    public Eto.Drawing.Color MarkerPointColor2 { get; set; }

    public Eto.Drawing.Color MarkerPointColor1 { get; set; }

    public event EventHandler ValueChanged;

    public Eto.Forms.Orientation Orientation { get; set; }

    public double MaxValue { get; set; } = 100;

    public double MinValue { get; set; }

    public static object OnBeginChange { get; set; }

    /// <summary>The first marker's value (Value1).</summary>
    public double? Value { get => Value1; set => Value1 = value; }

    /// <summary>A double click opens an edit box on the slider: Enter takes the number typed as the value and closes it. The
    /// slider tells of the change begun, the value and the change ended.</summary>
    protected override void OnMouseDoubleClick(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      if (!Enabled)
        return;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OnBeginChange"));
      var box = new Eto.Forms.TextBox { Text = Value1?.ToString(CultureInfo.InvariantCulture) };
      var form = new Eto.Forms.Form { Content = box, Owner = ParentWindow };
      box.KeyDown += (sender, args) =>
      {
        if (args.Key != Eto.Forms.Keys.Enter)
          return;
        form.Close();
        if (double.TryParse(box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        {
          Value1 = value;
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OnEndChanged"));
      };
      form.Show();
    }

    public double MaxValue2 { get; set; }

    public bool UsePercentageSign { get; set; }

    public Slider(string arg0, Rhino.UI.Controls.EtoContentUISection3 arg1) { }

    public Slider() { }

    public bool Varies { get; set; }
  }
}
