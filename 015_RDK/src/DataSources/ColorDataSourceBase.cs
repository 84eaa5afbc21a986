using System;
using System.Collections.Generic;
using Rhino.Display;

namespace RDK.DataSources
{
  /// <summary>
  /// The callbacks the native side calls on the plug-in's colour data sources (ColorData), by the source's serial
  /// number: its colour (1 where it has one), a colour set (1 where the source took it) and whether it uses alpha. An
  /// unknown serial answers 0.
  /// </summary>
  internal class ColorDataSourceBase
  {
    internal delegate int GET_COLOR_PROC(int serial, ref Color4f color);
    internal delegate int SET_COLOR_PROC(int serial, Color4f color);

    static readonly GET_COLOR_PROC get_color_proc = GetColorProc;
    static readonly SET_COLOR_PROC set_color_proc = SetColorProc;
    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC uses_alpha_proc = UsesAlphaProc;

    static Rhino.UI.Controls.ColorDataSourceBase Source(int serial) =>
      Rhino.UI.Controls.ColorDataSourceBase.FromSerialNumber(serial);

    static int GetColorProc(int serial, ref Color4f color)
    {
      var value = Source(serial)?.GetColor();
      if (value == null)
        return 0;
      color = value.Value;
      return 1;
    }

    static int SetColorProc(int serial, Color4f color) => Source(serial)?.SetColor(color) == true ? 1 : 0;

    static int UsesAlphaProc(int serial) => Source(serial)?.UsesAlpha() == true ? 1 : 0;

    /// <summary>Passing false detaches every callback.</summary>
    public static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
        UnsafeNativeMethods.Rdk_ColorDataSource_SetCallbacks(get_color_proc, set_color_proc, uses_alpha_proc);
      else
        UnsafeNativeMethods.Rdk_ColorDataSource_SetCallbacks(null, null, null);
    }
  }
}
