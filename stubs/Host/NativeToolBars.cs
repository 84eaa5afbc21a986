// The host's native side of the toolbar plug-in: with the callbacks the plug-in handed it (kept by UnsafeNativeMethods),
// once the plug-ins are loaded the host asks to hear of toolbar file and macro changes, has the plug-in load its toolbar
// files, and has the dock bars restored, as the host does at start. A click on one of the host's own toolbar buttons
// asks the plug-in, through the same callbacks, to run the button's macro.
using System;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;

namespace Host
{
  static class NativeToolBars
  {
    const int PostLoadToolBarsAndRestoreDockBarPositionAndStates = 48, FileIdFinder = 2, MacroCount = 23, MacroId = 24, MacroText = 26, RunMacro = 31;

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
  
    /// <summary>
    /// Runs a toolbar button's macro as the host does for a button bound to it: the file (by alias) and the macro (by
    /// name) are found through the plug-in's numbered requests, and the macro runs as a toolbar button's.
    /// </summary>
    internal static Result RunButtonMacro(string fileAlias, string macroName)
    {
      var files = UnsafeNativeMethods.ToolBarCallbacks.FileGuid;
      var ints = UnsafeNativeMethods.ToolBarCallbacks.FileInt;
      if (files == null || ints == null)
        return Result.Failure;
      Guid fileId;
      using (var alias = new StringWrapper(fileAlias))
        fileId = (Guid)files.DynamicInvoke(FileIdFinder, alias.NonConstPointer, Guid.Empty, Guid.Empty, Guid.Empty, 1);
      if (fileId == Guid.Empty)
      {
        RhinoApp.WriteLine($"No toolbar file \"{fileAlias}\" is open.");
        return Result.Failure;
      }
      var count = (int)ints.DynamicInvoke(MacroCount, fileId, Guid.Empty, IntPtr.Zero, 0);
      for (int i = 0; i < count; i++)
      {
        var macroId = (Guid)files.DynamicInvoke(MacroId, IntPtr.Zero, fileId, Guid.Empty, Guid.Empty, i);
        using (var text = new StringWrapper())
        {
          ints.DynamicInvoke(MacroText, fileId, macroId, text.NonConstPointer, Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);
          if (string.Equals(text.ToString(), macroName, StringComparison.OrdinalIgnoreCase))
            return 1 == (int)ints.DynamicInvoke(RunMacro, fileId, macroId, IntPtr.Zero, 0) ? Result.Success : Result.Failure;
        }
      }
      RhinoApp.WriteLine($"No macro \"{macroName}\" in \"{fileAlias}\".");
      return Result.Failure;
    }
  }

  /// <summary>A click on a toolbar button of the host that runs a macro of an open toolbar file.</summary>
  public class ToolbarButtonCommand : Command
  {
    public override string EnglishName => "ToolbarButton";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var file = RhinoApp.ReadAnswer("Toolbar file");
      var macro = file == null ? null : RhinoApp.ReadAnswer("Macro");
      return macro == null ? Result.Cancel : NativeToolBars.RunButtonMacro(file, macro);
    }
  }
}
