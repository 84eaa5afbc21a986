using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  /// <summary>
  /// The callback the native side calls on every data source the plug-in implements (its colour data sources,
  /// ColorData), by the source's serial number: it is done with the source, which is disposed. An unknown serial is
  /// ignored.
  /// </summary>
  internal static class DataSourceBase
  {
    static readonly Rhino.RDK.Delegates.VOID_PROC delete_this_proc = DeleteThisProc;

    static void DeleteThisProc(int serial) => Rhino.UI.Controls.ColorDataSourceBase.FromSerialNumber(serial)?.Dispose();

    /// <summary>Passing false detaches the callback.</summary>
    public static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
        UnsafeNativeMethods.Rdk_DataSource_SetCallbacks(delete_this_proc);
      else
        UnsafeNativeMethods.Rdk_DataSource_SetCallbacks(new Delegate[] { null });
    }
  }
}
