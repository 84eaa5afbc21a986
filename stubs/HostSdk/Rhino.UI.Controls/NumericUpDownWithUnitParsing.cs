// Stand-in for the host SDK's number box that reads lengths with units: an Eto number stepper whose text is a length
// (a number, an expression, or a unit name: "2in", "4'3-1/2\"") read into the active document's units, with a prefix
// before its number, and a text it can show in place of its number, e.g. where the selection's values vary. Typed text
// raises its text-changing events; no stepper arrow is clicked here, so its stepping events never fire.
using System;
using System.Globalization;

namespace Rhino.UI.Controls
{
  public class NumericUpDownWithUnitParsing : Eto.Forms.NumericStepper, System.ComponentModel.INotifyPropertyChanged
  {
    string m_text;

    public NumericUpDownWithUnitParsing(bool isModelLength) { }

    public NumericUpDownWithUnitParsing(bool useLengthParsing, bool showStepper = true)
    {
      ShowStepper = showStepper;
    }

    /// <summary>The box of a kind its callers name: each kind parses and shows its value as a length.</summary>
    public NumericUpDownWithUnitParsing(bool display_units = false, bool use_extended_type_parsing = false, bool doCommit = false, bool useNoSize = false,
      bool allowInvalidUserInput = false, bool supportsKeyValueEditing = false, bool forAngles = false, bool fKeepValue100Times = false, bool allow_unitless = false) { }

    /// <summary>The text shown in place of the number while IsAlternateTextVisible.</summary>
    public string AlternateText { get; set; }

    public bool IsAlternateTextVisible { get; set; }

    /// <summary>Whether a change of the value hides the alternate text.</summary>
    public bool HideAlternateTextWhenValueChanges { get; set; }

    public NumericUpDownWithUnitParsingUpdateMode ValueUpdateMode { get; set; }

    public bool ShowStepper { get; set; } = true;

    /// <summary>The text shown before the number.</summary>
    public string Prefix { get; set; }

    public Eto.Drawing.Color InvalidTextColor { get; set; }

    public Eto.Drawing.Color AlternateTextColor { get; set; }

    public Eto.Drawing.Color NumericTextColor { get; set; }

    public bool ShowBorder { get; set; } = true;

    public bool EscKeyDeletesValue { get; set; }

    /// <summary>The text after the number (a unit).</summary>
    public string Suffix { get; set; }

    public int CaretIndex { get; set; }

    public void SelectAll() { }

    /// <summary>Lengths are read in the active document's units.</summary>
    public void SetFormatUnitSystem(RhinoDoc doc) { }

    public event EventHandler<Eto.Forms.TextChangingEventArgs> TextChanging;

    /// <summary>Whether Enter is taken by the box (it ends the typing) rather than the dialog.</summary>
    public bool WantReturn { get; set; }

    /// <summary>As WantReturn, for the box in a panel.</summary>
    public bool WantReturnInPanel { get; set; }

    /// <summary>Whether lengths show as the document's distance display sets (decimal here).</summary>
    public bool UseDistanceDisplayMode { get; set; }

    /// <summary>The units and the distance display lengths are read and shown in; the active document's until set.</summary>
    public void SetFormatUnitSystem(UnitSystem unitSystem, DistanceDisplayMode displayMode)
    {
      m_format_units = unitSystem;
    }

    UnitSystem? m_format_units;

    /// <summary>The document's model units and distance display (this host's documents show decimal distances).</summary>
    public static void GetFormatUnitSystem(RhinoDoc doc, out UnitSystem unitSystem, out DistanceDisplayMode displayMode)
    {
      unitSystem = doc?.ModelUnitSystem ?? UnitSystem.None;
      displayMode = DistanceDisplayMode.Decimal;
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>A changed value is announced as a property change too: bindings to a box that announces its changes listen for those.</summary>
    protected override void OnValueChanged(EventArgs e)
    {
      base.OnValueChanged(e);
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Value)));
    }

    /// <summary>Sets the field and raises PropertyChanged when the value changes; true when it changed.</summary>
    protected bool SetProperty<T>(T value, ref T field, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      if (Equals(value, field))
        return false;
      field = value;
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      return true;
    }

    public event EventHandler<EventArgs> SteppingStarted;

    public event EventHandler<EventArgs> SteppingDone;

    public event EventHandler<EventArgs> TextChangingStarted;

    public event EventHandler<EventArgs> TextChangingDone;

    public event EventHandler<EventArgs> TextChanged;

    /// <summary>Whether the text typed last is no length (it shows in InvalidTextColor; the value stays).</summary>
    public bool IsTextInvalid { get; private set; }

    /// <summary>
    /// The text shown: the alternate text, the invalid text typed, or the number. Typed, a length is read in the active
    /// document's units and becomes the value.
    /// </summary>
    public string Text
    {
      get => IsAlternateTextVisible ? AlternateText : IsTextInvalid ? m_text : Value.ToString("F" + DecimalPlaces, CultureInfo.InvariantCulture);
      set
      {
        TextChangingStarted?.Invoke(this, EventArgs.Empty);
        m_text = value ?? "";
        var units = m_format_units ?? RhinoDoc.ActiveDoc?.ModelUnitSystem ?? UnitSystem.None;
        var settings = new Input.StringParserSettings();
        var parsedUnits = UnitSystem.None;
        var parsed = Input.StringParser.ParseLengthExpession(m_text, 0, -1, settings, units, out var length, ref settings, ref parsedUnits);
        IsTextInvalid = m_text.Trim().Length == 0 || parsed < m_text.TrimEnd().Length;
        if (!IsTextInvalid)
        {
          var old = Value;
          Value = length;
          if (HideAlternateTextWhenValueChanges && Value != old)
            IsAlternateTextVisible = false;
        }
        TextChanged?.Invoke(this, EventArgs.Empty);
        TextChangingDone?.Invoke(this, EventArgs.Empty);
      }
    }
  }
}
