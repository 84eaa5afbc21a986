// Stand-in for the host SDK's moments a unit-parsing number box takes its typed value.
namespace Rhino.UI.Controls
{
  public enum NumericUpDownWithUnitParsingUpdateMode
  {
    OnValueChange,
    OnTextChanged,
    OnEnterOrLoseFocus,
    EnterKeyDownAndValidated,
    WhenDoneChanging
  }
}
