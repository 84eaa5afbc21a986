// Stand-in for the host's internal native API, the entry points part 026 (Toolbars) calls: the native side keeps the
// callbacks the part hands it (the host program calls them as the host does), runs a toolbar button's macro through
// the host's script call and answers as the host does when it has nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Runtime.InteropWrappers;

internal static partial class UnsafeNativeMethods
{
  /// <summary>A toolbar button was clicked: its macro runs on the command line.</summary>
  internal static void CRhinoUiToolBarManager_OnToolBarButtonClicked(string script, string toolTip) => RhinoApp.RunScript(script ?? "", true);

  /// <summary>A native string array here is a handle of a list of strings the host program made.</summary>
  internal static int ON_StringArray_Count(IntPtr pStringArray) => pStringArray == IntPtr.Zero ? 0 : ((IList<string>)GCHandle.FromIntPtr(pStringArray).Target).Count;

  internal static void ON_StringArray_Get(IntPtr pStringArray, int index, IntPtr pString) =>
    StringWrapper.SetStringOnPointer(pString, ((IList<string>)GCHandle.FromIntPtr(pStringArray).Target)[index]);
}
