namespace Toolbars.InteropWrappers
{
  /// <summary>
  /// Constants of the host's native RUI menu API. A menu made from a RUI file is of the native
  /// menu type MRuiCreateMenu.custom_menu_type.xml_menu (EditMenuItem's MenuTypeRuiFile).
  /// </summary>
  internal static class RuiNative
  {
    internal enum RUIAPI_CUSTOM_MENU_TYPE
    {
      CMT_RHINO_MENU = MRuiCreateMenu.custom_menu_type.xml_menu
    }
  }

  /// <summary>The native menu type of a top-level menu the menu editor makes in a RUI file.</summary>
  internal enum CustomMenuTypes
  {
    rui_custom_top_level_menu = MRuiCreateMenu.custom_menu_type.xml_menu
  }

  /// <summary>Flags of the Windows menu calls.</summary>
  internal static class RuiMenuConstants
  {
    public const uint MF_BYPOSITION = RhInteropServices.MF_BYPOSITION;
  }
}
