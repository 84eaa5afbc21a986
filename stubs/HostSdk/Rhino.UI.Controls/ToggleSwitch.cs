// Stand-in for the host SDK's ToggleSwitch: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class ToggleSwitch : Eto.Forms.Drawable
  {
    public bool IsOn { get; set; }
    public bool Indeterminate { get; set; }
    public event EventHandler<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged;
  }
}
