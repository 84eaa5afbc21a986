// Stand-in for the host SDK's ToggleSwitch: a drawn on/off switch; a click (the primary button) on an enabled switch
// turns it over. It raises PropertyChanged for each of its properties that changes (so a binding to it follows it).
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class ToggleSwitch : Eto.Forms.Drawable, System.ComponentModel.INotifyPropertyChanged
  {
    bool m_is_on, m_indeterminate;

    public bool IsOn
    {
      get => m_is_on;
      set => Set(ref m_is_on, value, nameof(IsOn));
    }

    public bool Indeterminate
    {
      get => m_indeterminate;
      set => Set(ref m_indeterminate, value, nameof(Indeterminate));
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    void Set(ref bool field, bool value, string name)
    {
      if (field == value)
        return;
      field = value;
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }

    protected override void OnMouseUp(Eto.Forms.MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (e.Buttons == Eto.Forms.MouseButtons.Primary && Enabled)
        IsOn = !IsOn;
    }
  }
}
