namespace Commands.Commands
{
  /// <summary>
  /// The option sections an options file holds, in the order of the native import's section indexes (written from
  /// OptionsImportCommand, which no file of the part declared it for): the tool palette section comes last, as the
  /// dialog leaves it out off macOS.
  /// </summary>
  public enum ImportOptionsSections
  {
    AdvDisplay,
    Aliases,
    Appearance,
    ChooseOneObject,
    CPMenu,
    CursorTooltip,
    Display,
    File,
    General,
    Grid,
    ModelingAids,
    Mouse,
    NeverRepeat,
    ObjMenu,
    SearchPaths,
    Shortcuts,
    SmartTrack,
    View,
    ViewMenu,
    ToolPaletteSettings
  }
}
