// The host's native side of the toolbar plug-in: with the callbacks the plug-in handed it (kept by UnsafeNativeMethods),
// once the plug-ins are loaded the host asks to hear of toolbar file and macro changes, has the plug-in load its toolbar
// files, and has the dock bars restored, as the host does at start.
using System;
using System.Reflection;
using Rhino.Runtime;

namespace Host
{
  static class NativeToolBars
  {
    const int PostLoadToolBarsAndRestoreDockBarPositionAndStates = 48;

    internal static void Start()
    {
      if (UnsafeNativeMethods.ToolBarCallbacks.LoadRuiFiles == null)
        return;
      var register = UnsafeNativeMethods.ToolBarCallbacks.RegisterModified;
      if (register != null)
      {
        var type = register.Method.GetParameters()[0].ParameterType;
        register.DynamicInvoke(Delegate.CreateDelegate(type, typeof(NativeToolBars).GetMethod(nameof(OnModified), BindingFlags.NonPublic | BindingFlags.Static)));
      }
      UnsafeNativeMethods.ToolBarCallbacks.LoadRuiFiles.DynamicInvoke();
      UnsafeNativeMethods.ToolBarCallbacks.FileVoid?.DynamicInvoke(PostLoadToolBarsAndRestoreDockBarPositionAndStates, 0, 0);
    }

    /// <summary>A toolbar file was opened or closed, or one of its macros changed; the native side keeps no copy here.</summary>
    static void OnModified(Guid fileId, Guid itemId, Guid eventId) => HostUtils.DebugString($"Toolbar file {fileId}: item {itemId}, event {eventId}");
  }
}
