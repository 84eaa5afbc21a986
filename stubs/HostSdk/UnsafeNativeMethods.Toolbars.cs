// Stand-in for the host's internal native API, the entry points part 026 (Toolbars) calls: the native side keeps the
// callbacks the part hands it (the host program calls them as the host does), runs a toolbar button's macro through
// the host's script call, answers the plug-in records from the plug-ins the host loaded, keeps what a caller puts in a
// native menu description, and answers as the host does when it has nothing: there is no native menu bar, no legacy
// (.tb) toolbar manager and no stock cursor here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime.InteropWrappers;

internal static partial class UnsafeNativeMethods
{
  /// <summary>The callbacks the toolbar plug-in handed the native side, for the host program to call.</summary>
  internal static class ToolBarCallbacks
  {
    internal static Delegate ExportBlockOverwriteWarning, MenuWmCommand, GetMenuItemMessage, WmInitMenuPopUp, PlugInFromMenuItem;
    internal static Delegate FileInt, FileBool, FileGuid, FileVoid, FileSize, FileBitmapSizes, PopUpToolBar, LoadRuiFiles, OnLoadPlugIn, ConvertToolBarFiles, GetBitmapHandle, RegisterModified;
  }

  internal static void CRhCmnToolBarsCallbacks_SetHooks(Delegate exportBlockOverwriteWarning) => ToolBarCallbacks.ExportBlockOverwriteWarning = exportBlockOverwriteWarning;

  internal static void CRhCmnToolBarsCallbacks_SetMenuHooks(Delegate menuWmCommand, Delegate getMenuItemMessage, Delegate wmInitMenuPopUp, Delegate plugInFromMenuItem)
  {
    ToolBarCallbacks.MenuWmCommand = menuWmCommand;
    ToolBarCallbacks.GetMenuItemMessage = getMenuItemMessage;
    ToolBarCallbacks.WmInitMenuPopUp = wmInitMenuPopUp;
    ToolBarCallbacks.PlugInFromMenuItem = plugInFromMenuItem;
  }

  internal static void CRhCmnToolBarsCallbacks_SetRhinoUiFileHooks(Delegate fileInt, Delegate fileBool, Delegate fileGuid, Delegate fileVoid, Delegate fileSize, Delegate fileBitmapSizes,
    Delegate popUpToolBar, Delegate loadRuiFiles, Delegate onLoadPlugIn, Delegate convertToolBarFiles, Delegate getBitmapHandle, Delegate registerModified)
  {
    ToolBarCallbacks.FileInt = fileInt;
    ToolBarCallbacks.FileBool = fileBool;
    ToolBarCallbacks.FileGuid = fileGuid;
    ToolBarCallbacks.FileVoid = fileVoid;
    ToolBarCallbacks.FileSize = fileSize;
    ToolBarCallbacks.FileBitmapSizes = fileBitmapSizes;
    ToolBarCallbacks.PopUpToolBar = popUpToolBar;
    ToolBarCallbacks.LoadRuiFiles = loadRuiFiles;
    ToolBarCallbacks.OnLoadPlugIn = onLoadPlugIn;
    ToolBarCallbacks.ConvertToolBarFiles = convertToolBarFiles;
    ToolBarCallbacks.GetBitmapHandle = getBitmapHandle;
    ToolBarCallbacks.RegisterModified = registerModified;
  }

  /// <summary>The kinds of change the toolbar plug-in reports to the native side.</summary>
  static readonly Guid g_file_open = new Guid("9A1B1B2D-6E2F-4C57-9C51-3E0E4E1F5A01"), g_file_closed = new Guid("9A1B1B2D-6E2F-4C57-9C51-3E0E4E1F5A02"),
    g_macro_modified = new Guid("9A1B1B2D-6E2F-4C57-9C51-3E0E4E1F5A03"), g_macro_new = new Guid("9A1B1B2D-6E2F-4C57-9C51-3E0E4E1F5A04"),
    g_macro_delete = new Guid("9A1B1B2D-6E2F-4C57-9C51-3E0E4E1F5A05");

  internal static Guid CRhToolbarHooks_FileOpenEventId() => g_file_open;
  internal static Guid CRhToolbarHooks_FileClosedEventId() => g_file_closed;
  internal static Guid CRhToolbarHooks_MacroModifiedEventId() => g_macro_modified;
  internal static Guid CRhToolbarHooks_MacroNewEventId() => g_macro_new;
  internal static Guid CRhToolbarHooks_MacroDeleteEventId() => g_macro_delete;

  /// <summary>The native side's tab size follows the plug-in's; it has no tabs of its own here.</summary>
  internal static void CRhToolbarHooks_RuiTabBitmapSizeChanged(Point2d size) { }

  /// <summary>A toolbar button was clicked: its macro runs on the command line.</summary>
  internal static void CRhinoUiToolBarManager_OnToolBarButtonClicked(string script, string toolTip) => RhinoApp.RunScript(script ?? "", true);

  /// <summary>The host's own toolbars to reset: it has none besides the plug-in's.</summary>
  internal static void Toolbar_Reset() { }

  /// <summary>No command prompt here waits for a point or object while a toolbar has the focus.</summary>
  internal static void RHC_RhSetToolbarHasFocusInGet() { }

  internal static void CRhinoUiDockBarManager_UnhookDeleteAndDestroyDockBar(Guid id) => RhinoWindows.Controls.DockBar.Destroy(id);

  /// <summary>The host's settings path in the registry: this host keeps no settings there.</summary>
  internal static void CRhinoApp_GetRhinoSchemeRegistryPath(bool currentUser, IntPtr pString) => StringWrapper.SetStringOnPointer(pString, "");

  /// <summary>Windows' system metrics: the menu check mark's height (71); other metrics are not asked for.</summary>
  internal static int GetSystemMetrics(int index) => index == 71 ? System.Windows.Forms.SystemInformation.MenuCheckSize.Height : 0;

  // The plug-in records: the plug-ins the host loaded, each loaded and enabled.
  internal static int CRhinoPlugInManager_PlugInCount() => PlugIn.Loaded.Count;
  internal static Guid CRhinoPlugInManager_GetID(int index) => index >= 0 && index < PlugIn.Loaded.Count ? PlugIn.Loaded[index].Id : Guid.Empty;
  internal static void CRhinoPlugInManager_GetFileName(int index, IntPtr pString) =>
    StringWrapper.SetStringOnPointer(pString, index >= 0 && index < PlugIn.Loaded.Count ? PlugIn.Loaded[index].Assembly.Location : "");

  internal static bool CRhinoPlugInManager_IsLoadDisabled(Guid id, ref bool loadsInNewInstances)
  {
    loadsInNewInstances = false;
    return PlugIn.Loaded.Exists(p => p.Id == id);
  }

  internal static bool CRhinoPluginRecord_GetLoadProtection(Guid id, ref int loadProtection)
  {
    loadProtection = 1;
    return PlugIn.Loaded.Exists(p => p.Id == id);
  }

  /// <summary>A native string array here is a handle of a list of strings the host program made.</summary>
  internal static int ON_StringArray_Count(IntPtr pStringArray) => pStringArray == IntPtr.Zero ? 0 : ((IList<string>)GCHandle.FromIntPtr(pStringArray).Target).Count;

  internal static void ON_StringArray_Get(IntPtr pStringArray, int index, IntPtr pString) =>
    StringWrapper.SetStringOnPointer(pString, ((IList<string>)GCHandle.FromIntPtr(pStringArray).Target)[index]);

  // Stock toolbar cursors: none here.
  internal enum ToolBarManagerCursorConsts { ToolBarCursorShift, ToolBarCursorCtrl, ToolBarCursorShiftCtrl, ToolBarCursorMove, ToolBarCursorCopy, ToolBarCursorLink, ToolBarCursorDelete }
  internal static IntPtr CRhinoUiToolBarManager_GetStockCursor(ToolBarManagerCursorConsts cursor) => IntPtr.Zero;

  // The legacy (.tb) toolbar manager: it reads no files here, so it has no collections, toolbars or buttons.
  internal enum ToolBarButtonStyleConsts { NormalButton, Spacer, StickyButton, ComboBoxButton }
  internal enum ToolBarButtonLinkStyleConsts { NotLinked, NormalLink, FloatToTopLink }
  internal enum ToolBarButtonDisplayModeConsts { ControlOnly, TextOnly, ControlAndText }
  internal static bool CRhinoUiToolBarManager_ReadTBFile(string fileName, bool createToolBars, bool recalcLayout, bool showProgressControl) => false;
  internal static int CRhinoUiToolBarManager_CollectionIndex(string fileName, bool alias) => -1;
  internal static IntPtr CRhinoUiToolBarManager_Collection(string fileName, bool alias) => IntPtr.Zero;
  internal static void CRhinoUiToolBarManager_CloseCollection(string fileName) { }
  internal static int CRhinoUiToolBarManager_CollectionCount() => 0;
  internal static IntPtr CRhinoUiToolBarManager_CollectionFromIndex(int index) => IntPtr.Zero;
  internal static bool CRhinoUiToolBarCollection_FileName(IntPtr collection, IntPtr pString) => false;
  internal static int CRhinoUiToolBarCollection_ToolBarCount(IntPtr collection) => 0;
  internal static IntPtr CRhinoUiToolBarCollection_ToolBar(IntPtr collection, int index) => IntPtr.Zero;
  internal static int CRhinoUiToolBar_ButtonCount(IntPtr toolBar) => 0;
  internal static IntPtr CRhinoUiToolBar_Button(IntPtr toolBar, int index) => IntPtr.Zero;
  internal static bool CRhinoUiToolBar_Name(IntPtr toolBar, IntPtr pString) => false;
  internal static bool CRhinoUiToolBarButton_ButtonText(IntPtr button, IntPtr pString) => false;
  internal static bool CRhinoUiToolBarButton_Tooltip(IntPtr button, bool left, IntPtr pString) => false;
  internal static bool CRhinoUiToolBarButton_Macro(IntPtr button, bool left, IntPtr pString) => false;
  internal static bool CRhinoUiToolBarButton_Link(IntPtr button, IntPtr pString) => false;
  internal static ToolBarButtonStyleConsts CRhinoUiToolBarButton_ButtonStyle(IntPtr button) => ToolBarButtonStyleConsts.NormalButton;
  internal static ToolBarButtonLinkStyleConsts CRhinoUiToolBarButton_LinkStyle(IntPtr button) => ToolBarButtonLinkStyleConsts.NotLinked;
  internal static ToolBarButtonDisplayModeConsts CRhinoUiToolBarButton_ButtonDisplayMode(IntPtr button) => ToolBarButtonDisplayModeConsts.ControlOnly;
  internal static IntPtr CRhinoUiToolBarButton_ExtractRhinoDib(IntPtr button) => IntPtr.Zero;
  internal static int CRhinoUiToolBarButton_DibColorDepth(IntPtr dib) => 0;
  internal static IntPtr CRhinoUiToolBarButton_DibFindBits(IntPtr dib) => IntPtr.Zero;
  internal static int CRhinoUiToolBarButton_DibWidth(IntPtr dib) => 0;
  internal static int CRhinoUiToolBarButton_DibHeight(IntPtr dib) => 0;
  internal static IntPtr CRhinoUiToolBarButton_DibBitmap(IntPtr dib) => IntPtr.Zero;
  internal static void CRhinoUiToolBarButton_DibDelete(IntPtr dib) { }

  /// <summary>A native menu description: it keeps what the caller sets; slot 3 of its integers is its item count.</summary>
  sealed class RuiCreateMenu
  {
    internal readonly Dictionary<int, int> Ints = new Dictionary<int, int>();
    internal readonly Dictionary<int, uint> UInts = new Dictionary<int, uint>();
    internal readonly Dictionary<int, bool> Bools = new Dictionary<int, bool>();
    internal readonly Dictionary<int, string> Strings = new Dictionary<int, string>();
    internal readonly Dictionary<int, Guid> Guids = new Dictionary<int, Guid>();
    internal readonly List<IntPtr> Items = new List<IntPtr>();
    internal IntPtr SubMenu, Bitmap;
  }

  static RuiCreateMenu Menu(IntPtr pMenu) => (RuiCreateMenu)GCHandle.FromIntPtr(pMenu).Target;

  internal static IntPtr CRuiCreateMenu_New() => GCHandle.ToIntPtr(GCHandle.Alloc(new RuiCreateMenu()));

  internal static void CRuiCreateMenu_Delete(IntPtr pMenu)
  {
    if (pMenu == IntPtr.Zero)
      return;
    var menu = Menu(pMenu);
    foreach (var item in menu.Items)
      CRuiCreateMenu_Delete(item);
    CRuiCreateMenu_Delete(menu.SubMenu);
    GCHandle.FromIntPtr(pMenu).Free();
  }

  internal static void CRuiCreateMenu_SetInt(IntPtr pMenu, int which, int value) => Menu(pMenu).Ints[which] = value;
  internal static int CRuiCreateMenu_GetInt(IntPtr pMenu, int which) => which == 3 ? Menu(pMenu).Items.Count : Menu(pMenu).Ints.TryGetValue(which, out var value) ? value : 0;
  internal static void CRuiCreateMenu_SetUInt(IntPtr pMenu, int which, uint value) => Menu(pMenu).UInts[which] = value;
  internal static uint CRuiCreateMenu_GetUInt(IntPtr pMenu, int which) => Menu(pMenu).UInts.TryGetValue(which, out var value) ? value : 0;
  internal static void CRuiCreateMenu_SetBool(IntPtr pMenu, int which, bool value) => Menu(pMenu).Bools[which] = value;
  internal static bool CRuiCreateMenu_GetBool(IntPtr pMenu, int which, bool defaultValue) => Menu(pMenu).Bools.TryGetValue(which, out var value) ? value : defaultValue;
  internal static void CRuiCreateMenu_SetString(IntPtr pMenu, int which, string value) => Menu(pMenu).Strings[which] = value;
  internal static void CRuiCreateMenu_GetString(IntPtr pMenu, int which, IntPtr pString) => StringWrapper.SetStringOnPointer(pString, Menu(pMenu).Strings.TryGetValue(which, out var value) ? value : "");
  internal static void CRuiCreateMenu_SetGuid(IntPtr pMenu, int which, Guid value) => Menu(pMenu).Guids[which] = value;
  internal static Guid CRuiCreateMenu_GetGuid(IntPtr pMenu, int which) => Menu(pMenu).Guids.TryGetValue(which, out var value) ? value : Guid.Empty;

  /// <summary>Sets (set) or gets the item's bitmap handle.</summary>
  internal static IntPtr CRuiCreateMenu_Bitmap(IntPtr pMenu, bool set, IntPtr hBitmap) => set ? (Menu(pMenu).Bitmap = hBitmap) : Menu(pMenu).Bitmap;

  /// <summary>Sets (set) or gets the sub-menu description.</summary>
  internal static IntPtr CRuiCreateMenu_SubMenu(IntPtr pMenu, bool set, IntPtr pSubMenu) => set ? (Menu(pMenu).SubMenu = pSubMenu) : Menu(pMenu).SubMenu;

  internal static IntPtr CRuiCreateMenu_MenuItems_AppendNew(IntPtr pMenu)
  {
    var item = CRuiCreateMenu_New();
    Menu(pMenu).Items.Add(item);
    return item;
  }

  internal static IntPtr CRuiCreateMenu_MenuItems_GetAt(IntPtr pMenu, int index) => index >= 0 && index < Menu(pMenu).Items.Count ? Menu(pMenu).Items[index] : IntPtr.Zero;

  // The host's menu bar: there is none here, so no menu is added, changed or extended, and no menu handle exists.
  internal static IntPtr CRuiCreateMenu_MenuHandle(IntPtr pMenu) => IntPtr.Zero;
  internal static IntPtr CRuiUpdateUi_GetMenuHandle(IntPtr pMenu) => IntPtr.Zero;
  internal static bool CRuiCreateMenu_AddMenuToMenuBar(IntPtr pMenu) => false;
  internal static bool CRuiCreateMenu_ModifyMenuBar(Guid fileId, Guid menuId, IntPtr pMenu) => false;
  internal static bool CRuiCreateMenu_ExtendRhinoMenu(IntPtr pMenu) => false;
  internal static void CRuiCreateMenu_GetRhinoMenuItems(IntPtr pMenu) { }
  internal static IntPtr CRuiCreateMenu_FindExtendMenuItem(string englishMenuPath, Guid fileId, Guid menuId, Guid menuItemId, ref int itemIndex) => IntPtr.Zero;
  internal static IntPtr CRuiCreateMenu_MainMenu() => IntPtr.Zero;
}
