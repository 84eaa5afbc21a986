/*
 * A view model for one numeric field of the box editor. It holds the absolute value, a relative
 * delta and the display state: prefix, alternate text and enabled. Set is the entry point from the
 * control. In absolute mode it stores the value directly, and when UseRelativeValue is on it
 * stores a delta shown with a "Δ" prefix. SetVaries shows the localized varies text instead.
 * Change notifications whose property name contains "value" are passed on to the parent's Apply.
 */
using System;
using Rhino;

namespace Commands.Commands.BoxEdit
{
  class BoxEditNumericUpDownViewModel : Rhino.UI.ViewModel
  {
    private bool m_use_relative_value;
    private bool m_show_alternate_text;
    private string m_text;
    /// <summary>
    /// The default alternate text is the localized "Varies" string.
    /// </summary>
    private string m_alternate_text = VariesString;
    private string m_prefix_text;
    private bool m_enabled = true;

    public BoxEditNumericUpDownViewModel(BoxEditViewModel parent)
    {
      Parent = parent;

      PropertyChanged += (sender, e) =>
      {
        // The match is a case-insensitive substring. In this class that catches the explicit Value
        // raise and UseRelativeValue. ControlValue and RelativeValue are plain auto-properties and
        // raise nothing themselves.
        if (e.PropertyName.IndexOf("value", StringComparison.OrdinalIgnoreCase) >= 0)
        {
          Parent?.Apply(sender, e);
        }
      };
    }

    public BoxEditViewModel Parent { get; }

    public void SetVaries(double value)
    {
      Set(value);
      AlternateText = VariesString;
      // This must come after Set, because Set hides the alternate text first.
      ShowAlternateText = true;
      PrefixText = string.Empty;
    }

    bool SetRelativeValue(double value)
    {
      // This returns true only for a value in the float range. For example, 5 gives RelativeValue
      // 5, ControlValue unset and the prefix "Δ". Any other value leaves the prefix empty and
      // returns false.
      var relative = false;
      PrefixText = string.Empty;
      if (value >= float.MinValue && value <= float.MaxValue)
      {
        RelativeValue = value;
        ControlValue = RhinoMath.UnsetValue;
        ShowAlternateText = false;
        PrefixText = "Δ";
        relative = true;
      }

      return relative;
    }

    public bool Set(double value)
    {
      ShowAlternateText = false;
      // If the value equals the current one, Set returns true early without raising anything. The
      // one exception is in absolute mode when both values are unset: then Value is reset to 0 and
      // raised.
      if (UseRelativeValue)
      {
        if (RelativeValue == value)
          return true;
      }
      else if (ControlValue == value)
      {
        if (value == RhinoMath.UnsetValue)
        {
          Value = 0;
          RaisePropertyChanged(nameof(Value));
        }
        return true;
      }

      bool relative = false;
      // For example, Set(2.5) in absolute mode gives Value 2.5, ControlValue 2.5 and RelativeValue
      // 0, and returns true. In relative mode SetRelativeValue then sets ControlValue to unset and
      // RelativeValue to 2.5.
      if (value >= float.MinValue && value <= float.MaxValue)
      {
        Value = value;
        ControlValue = value;
        RelativeValue = 0;
        PrefixText = string.Empty;
        ShowAlternateText = false;

        if (UseRelativeValue)
          relative = SetRelativeValue(value);
        else
          relative = true;
      }
      else if (value == RhinoMath.UnsetValue)
      {
        Value = 0;
        ControlValue = RhinoMath.UnsetValue;
        relative = SetRelativeValue(0);
      }

      RaisePropertyChanged(nameof(Value));
      return relative;
    }

    public void KeyDown()
    {
      OverrideUseRelative = true;
    }

    public bool OverrideUseRelative { get; set; }

    public double Value { get; set; }

    public double ControlValue { get; set; }

    public double RelativeValue { get; set; }

    public bool UseRelativeValue
    {
      get => m_use_relative_value;
      set=> SetProperty(value, ref m_use_relative_value);
    }

    public bool ShowAlternateText
    {
      get => m_show_alternate_text;
      set => SetProperty(value, ref m_show_alternate_text);
    }

    public string Text
    {
      get => m_text;
      set => SetProperty(value, ref m_text);
    }

    public string AlternateText
    {
      get => m_alternate_text;
      set => SetProperty(value, ref m_alternate_text);
    }

    /// <summary>
    /// The string is localized again on every read.
    /// </summary>
    static string VariesString => Rhino.UI.Localization.LocalizeString("Varies", typeof(BoxEditNumericUpDownViewModel).Assembly, 977);

    public string PrefixText
    {
      get => m_prefix_text;
      set => SetProperty(value, ref m_prefix_text);
    }

    public bool Enabled
    {
      get => m_enabled;
      set => SetProperty(value, ref m_enabled);
    }
  }
}
