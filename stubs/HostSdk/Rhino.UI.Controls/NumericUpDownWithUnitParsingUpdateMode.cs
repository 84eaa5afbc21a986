// Stand-in for the host SDK's moments a unit-parsing number box takes its typed value.
namespace Rhino.UI.Controls
{
  public enum NumericUpDownWithUnitParsingUpdateMode
  {
    OnValueChange,
    OnTextChanged,
    OnEnterOrLoseFocus,
    EnterKeyDownAndValidated,
    WhenDoneChanging,
    Always,
    Both,
    Default,
    Default_NumericUpDownWithUnitParsingUpdateMode,
    DrawingChanges,
    EachChange,
    ExitControl,
    FinishEditingOrAfterDelay,
    FocusOut,
    Handler,
    IdleNoFocus,
    Immediate,
    LostFocus,
    Lost_focus_and_enter_key_or_Delayed_value_change,
    NegativeIncrement,
    NumberChange,
    Off,
    SelectedValueChangedOrEnterKeyPressed,
    TextChanged,
    UponEnteringField,
    UserInteractionOnly,
    Value,
    ValueChanged,
    ValueChangedOrLostFocus,
    ValueChanged_TextChanged_Focus_Enter,
    ValueChanges,
  }
}
