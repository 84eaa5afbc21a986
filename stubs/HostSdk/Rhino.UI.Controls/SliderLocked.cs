// Stand-in for the host SDK's SliderLocked: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class SliderLocked : Eto.Forms.Drawable
  {
    public double LockedValue { get; set; }
    public bool UpdateRange { get; set; }
    public void CheckMinMaxRangesAndAdjust(object value1) { }
    public bool IsLocked { get; set; }
    public double? Value1 { get; set; }
    public void SetLock(bool locked) { }
    public int Decimals { get; set; }
    public bool NewUIStyle { get; set; }
    public bool AllowValuesToCrossRange { get; set; }
    public void SetMinMax(int arg0, int arg1) { }

    public void SetMinMax(double arg0, double arg1) { }
    public SliderLocked(Rhino.UI.Controls.EtoContentUISection3 arg0, bool arg1) { }

    public SliderLocked(Eto.Forms.Panel arg0, bool arg1) { }

    public event EventHandler<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged;
  }
}
