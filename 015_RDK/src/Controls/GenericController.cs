using System;
using System.Collections.Generic;
using Rhino.UI.Controls;

namespace RDK.Controls
{
  /// <summary>
  /// A view model of the rendering kit whose data (sun, rendering settings, contents, selection, ...) its native
  /// controller provides by data source id. Like UiWithController, each instance has a serial number the native side
  /// calls back with (delete this, data changed) once SetCppHooks has handed it the callbacks.
  /// </summary>
  internal class GenericController : InternalRdkViewModel
  {
    IntPtr m_controller;

    public GenericController() : this(IntPtr.Zero) { }

    public GenericController(IntPtr pController)
    {
      m_controller = pController;
      SerialNumber = GenericControllers.serial_number++;
      GenericControllers.GenericControllerList.Add(this);
    }

    public int SerialNumber { get; private set; }

    /// <summary>An undo record of the controller's document, open until disposed.</summary>
    public class NewUndoRecord : IDisposable
    {
      readonly IDisposable m_record;

      public NewUndoRecord(string description, GenericController controller)
      {
        m_record = ((InternalRdkViewModel)controller)?.NewUndoHelper(description);
      }

      public void Dispose() => m_record?.Dispose();
    }

    public new NewUndoRecord NewUndoHelper(string description) => new NewUndoRecord(description, this);

    /// <summary>The data of a data source the controller provides; null when the native controller has none. The
    /// preview properties it holds are native: the part's data source reads them through their pointer.</summary>
    public new object GetData(Guid providerId, bool fThreadSafeFetching = false, bool fErrorIfNull = false)
    {
      var data = base.GetData(providerId, false, false);
      return providerId == DataSource.ProviderIds.PreviewProperties && data is IntPtr pointer ? new RDK.DataSources.PreviewProperties(pointer) : data;
    }

    bool m_disposed;

    protected virtual void Dispose(bool isDisposing)
    {
      if (m_disposed)
        return;
      m_disposed = true;
      m_controller = IntPtr.Zero;
      GenericControllers.GenericControllerList.Remove(this);
      SerialNumber = -1;
    }

    public override void Dispose()
    {
      Dispose(true);
      base.Dispose();
    }

    /// <summary>Disposes the controllers still alive (at shutdown).</summary>
    public static void DisposeRemaining()
    {
      foreach (var controller in GenericControllers.GenericControllerList.ToArray())
        controller.Dispose();
    }

    static GenericController FromSerialNumber(int serial) => GenericControllers.GenericControllerList.Find(c => c.SerialNumber == serial);

    internal static readonly Rhino.RDK.Delegates.VOID_PROC delete_this_proc = DeleteThisProc;

    internal static readonly Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc = OnEventProc;

    /// <summary>The native side asks for the managed object to be disposed; an unknown serial is ignored.</summary>
    static void DeleteThisProc(int serial) => FromSerialNumber(serial)?.Dispose();

    /// <summary>The native side tells the controller that the data of a data source changed.</summary>
    static void OnEventProc(int serial, Guid uuidData) => FromSerialNumber(serial)?.RaiseDataChanged(new DataSource.EventInfoArgs(uuidData));

    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
        UnsafeNativeMethods.Rdk_GenericController_SetCallbacks(delete_this_proc, on_event_proc);
      else
        UnsafeNativeMethods.Rdk_GenericController_SetCallbacks(null, null);
    }
  }

  internal class GenericControllers
  {
    // global list & counter to manage GenericControllers
    public static int serial_number = 0;

    public static List<GenericController> GenericControllerList = new List<GenericController>();
  }
}
