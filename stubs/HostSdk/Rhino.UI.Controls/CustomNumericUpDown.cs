// Stand-in for the host SDK's CustomNumericUpDown: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class CustomNumericUpDown : Eto.Forms.Drawable
  {
    public event EventHandler<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged;
    public double Value { get; set; }
    public bool IsAlternateTextVisible { get; set; }
    public string Param { get; set; }
    public void CreateIORButton(Rhino.UI.ViewModel viewModel) { }
    public Eto.Forms.TextAlignment TextAlignment { get; set; }
    public object ValueUpdateMode { get; set; }
    public bool HideAlternateTextWhenValueChanges { get; set; }
    public string AlternateText { get; set; }
    public double Increment { get; set; }
    public int DecimalPlaces { get; set; }
    public int MaxValue { get; set; }
    public int MinValue { get; set; }
    public CustomNumericUpDown(bool arg0) { }
  }
}
