/*
 * Hidden command that toggles the persisted "DocumentEditor:AppWindow" setting and, if the
 * Grasshopper editor window exists, applies the change at once. It reads the window's style value
 * at index -20 with GetWindowLongPtr, sets or clears bit 0x00040000 according to the new setting,
 * and writes the value back with SetWindowLongPtr.
 */
using System;
using System.Runtime.InteropServices;
using Grasshopper;
using Rhino;
using Rhino.Commands;

namespace GrasshopperPlugin
{
  [CommandStyle(Style.Hidden)]
  public class TestGrasshopperWindowStyle : Command
  {
    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
    static extern IntPtr GetWindowLongPtr(IntPtr hWnd, Int32 nIndex);


    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
    private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);


    public override string EnglishName
    {
      get { return "TestGrasshopperWindowStyle"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      bool showAsAppWindow = Instances.Settings.GetValue("DocumentEditor:AppWindow", false);
      showAsAppWindow = !showAsAppWindow;
      Instances.Settings.SetValue("DocumentEditor:AppWindow", showAsAppWindow);

      RhinoApp.WriteLine($"Show grasshopper window as separate app window = {showAsAppWindow}");

      var w = Instances.DocumentEditor;
      if (w != null)
      {
        IntPtr windowStyleRaw = GetWindowLongPtr(w.Handle, -20);
        long windowStyle = windowStyleRaw.ToInt64();
        // OR sets the bit and AND with its complement clears it, leaving other bits unchanged;
        // e.g. 0x100 becomes 0x40100 and back to 0x100.
        if (showAsAppWindow)
          windowStyle = windowStyle | 0x00040000L;
        else
          windowStyle = windowStyle & ~0x00040000L;

        SetWindowLongPtr64(w.Handle, -20, new IntPtr(windowStyle));
      }

      return Result.Success;
    }
  }
}
