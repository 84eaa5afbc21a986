// Stand-in for the host SDK's interface paint colours, by use.
namespace Rhino.ApplicationSettings
{
  public enum PaintColor
  {
    NormalStart,
    NormalEnd,
    NormalBorder,
    HotStart,
    PressedStart,
    PressedEnd,
    PressedBorder,
    MouseOverControlStart,
    MouseOverControlEnd,
    MouseOverControlBorder,
    ActiveViewportTitle,
    TextEnabled,
    TextDimmed,
    PanelBackground,
    PanelText,
    EditBoxBackground,
    TextDisabled,
    DisabledText,
    ControlText,
    ControlBackground,
    WindowBackground,
    SelectableTextNormal,
    SelectableTextDisabled,
    GridLines,
    CommandButtonOutline,
    CommandButtonHot,
    DockBarOutlineLeft
  }
}
