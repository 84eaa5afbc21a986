/*
 * Pairs each instance with a native UI-with-controller object. An instance creates its native
 * counterpart under a serial number and joins a shared static list. Native callbacks pass that
 * serial back, and FromSerialNumber searches the list to find the instance. SetCppHooks registers
 * the callbacks, through which native code can raise DataChanged or ask for disposal.
 */
using Eto.Forms;
using static Rhino.UI.Controls.DataSource;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using EventArgs = Rhino.UI.Controls.DataSource.EventArgs;

namespace RDK.Controls.UIsWithController
{
  internal class UiWithController : IDisposable
  {
    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent);

    private IntPtr m_cpp;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }

    private int m_sn;
    public int SerialNumber
    {
      get { return m_sn; }
      set { m_sn = value; }
    }

    internal UiWithController()
    {
      SerialNumber = GenericControllers.serial_number;
      m_cpp = UnsafeNativeMethods.CRdkCmnUiWithController_New(SerialNumber);
      UiWithControllers.serial_number++;

      // Joining the shared list is what lets native callbacks find this instance.
      UiWithControllers.UiWithControllerList.Add(this);
    }
    private bool disposed;
    public void Dispose()
    {
      if (!disposed)
      {
        disposed = true;
        // Deletes the native object once, then leaves the list and sets the serial to -1 so later
        // lookups with the old serial miss it.
        if (m_cpp != IntPtr.Zero)
        {
          UnsafeNativeMethods.CRdkCmnUiWithController_Delete(m_cpp);
          m_cpp = IntPtr.Zero;
        }
        // remove us from our list
        bool removed = UiWithControllers.UiWithControllerList.Remove(this);
        SerialNumber = -1;
      }
    }

    internal EventHandler<EventArgs> m_viewmodel_event;
    public event EventHandler<EventArgs> DataChanged
    {
      add { m_viewmodel_event += value; }
      remove { m_viewmodel_event -= value; }
    }
    internal static Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc = OnEventProc;

    /// <summary>
    /// A linear search that returns null when no listed instance has the serial.
    /// </summary>
    static UiWithController FromSerialNumber(Int32 serial)
    {
      foreach (UiWithController u in UiWithControllers.UiWithControllerList)
      {
        if (u.SerialNumber == serial)
          return u;
      }
      return null;
    }
    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        // Initializing replaces the list with a new empty one, dropping any instances already
        // registered.
        UiWithControllers.UiWithControllerList = new List<UiWithController>();
        UnsafeNativeMethods.Rdk_UiWithController_SetCallbacks(delete_this_proc, set_controller_proc, on_event_proc, controller_id_proc);
      }
      else
      {
        UnsafeNativeMethods.Rdk_UiWithController_SetCallbacks(null, null, null, null);
      }
    }

    /// <summary>
    /// Raises DataChanged with the Guid from native code; an unknown serial or no subscribers does
    /// nothing.
    /// </summary>
    static void OnEventProc(Int32 serial, Guid uuidData)
    {
      var pThis = FromSerialNumber(serial);
      if (pThis != null)
      {
        if (pThis.m_viewmodel_event != null)
        {
          pThis.m_viewmodel_event(pThis, new EventArgs(uuidData));
        }
      }
    }

    private static readonly Rhino.RDK.Delegates.SET_INTPTR_PROC set_controller_proc = SetControllerProc;
    static void SetControllerProc(Int32 serial, IntPtr controller)
    {
    }
    private static readonly Rhino.RDK.Delegates.GET_GUID_PROC controller_id_proc = ControllerIdProc;

    static Guid ControllerIdProc(Int32 serial)
    {
      return Guid.Empty;
    }

    private static readonly Rhino.RDK.Delegates.VOID_PROC delete_this_proc = DeleteThisProc;
    /// <summary>
    /// Native code asks for disposal; an unknown serial is ignored.
    /// </summary>
    static void DeleteThisProc(Int32 serial)
    {
      UiWithController iwc = FromSerialNumber(serial);
      if (iwc != null)
      {
        iwc.Dispose();
      }
    }
  }
}
