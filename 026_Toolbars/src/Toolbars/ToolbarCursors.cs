/*
 * Loads the toolbar manager's stock cursors from native code once, when the class is first used,
 * and exposes them as static properties. Each cursor wraps the handle returned by the native call.
 * If a call throws, the error is reported, and that cursor and all later ones stay null, so
 * callers must check for null.
 */
using Rhino.Runtime;
using System;
using System.Windows.Forms;

namespace Toolbars
{
  static class ToolbarCursors
  {
    /// <summary>
    /// Private setters mean only the static constructor assigns these.
    /// </summary>
    public static Cursor ShiftCtrl { get; private set; }
    public static Cursor Shift { get; private set; }
    public static Cursor Ctrl { get; private set; }
    public static Cursor Move { get; private set; }
    public static Cursor Copy { get; private set; }
    public static Cursor Link { get; private set; }
    public static Cursor Delete { get; private set; }

    static ToolbarCursors()
    {
      Delete = null;
      Link = null;
      Copy = null;
      Move = null;
      Ctrl = null;
      Shift = null;
      ShiftCtrl = null;

      // The cursors are created in order. For example, if Move throws, Shift, Ctrl and ShiftCtrl
      // stay usable, while Move, Copy, Link and Delete remain null.
      try
      {
        Shift = new Cursor(UnsafeNativeMethods.CRhinoUiToolBarManager_GetStockCursor(UnsafeNativeMethods.ToolBarManagerCursorConsts.ToolBarCursorShift));
        Ctrl = new Cursor(UnsafeNativeMethods.CRhinoUiToolBarManager_GetStockCursor(UnsafeNativeMethods.ToolBarManagerCursorConsts.ToolBarCursorCtrl));
        ShiftCtrl = new Cursor(UnsafeNativeMethods.CRhinoUiToolBarManager_GetStockCursor(UnsafeNativeMethods.ToolBarManagerCursorConsts.ToolBarCursorShiftCtrl));
        Move = new Cursor(UnsafeNativeMethods.CRhinoUiToolBarManager_GetStockCursor(UnsafeNativeMethods.ToolBarManagerCursorConsts.ToolBarCursorMove));
        Copy = new Cursor(UnsafeNativeMethods.CRhinoUiToolBarManager_GetStockCursor(UnsafeNativeMethods.ToolBarManagerCursorConsts.ToolBarCursorCopy));
        Link = new Cursor(UnsafeNativeMethods.CRhinoUiToolBarManager_GetStockCursor(UnsafeNativeMethods.ToolBarManagerCursorConsts.ToolBarCursorLink));
        Delete = new Cursor(UnsafeNativeMethods.CRhinoUiToolBarManager_GetStockCursor(UnsafeNativeMethods.ToolBarManagerCursorConsts.ToolBarCursorDelete));

      }
      catch (Exception ex)
      {
        // The error is reported, not rethrown, because an exception escaping a static constructor
        // would make every later access to this class throw TypeInitializationException.
        HostUtils.ExceptionReport(ex);
      }
    }
  }
}
