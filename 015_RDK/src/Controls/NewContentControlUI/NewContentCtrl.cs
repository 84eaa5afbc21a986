/*
 * Bridges a native new-content control to a managed INewContentCtrl client. NewContentCtrlImpl
 * pairs the client with a CppImplBase holder for the native object. Static callbacks, registered
 * through SetCppHooks, let native code move, show, enable, query and delete the control by serial
 * number; each looks up the wrapper for that serial and forwards to its client. Native events come
 * back out as DataChanged, and ViewModel resolves the native controller to a managed view model.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using Rhino.Render;
using RDK.Controls;
using RDK.Controls.Definitions;
using RDK.Utilities;

namespace RDK.Controls.NewContentControlUI
{
  sealed class NewContentCtrlImpl : ICppImpl<INewContentCtrl>, IDisposable
  {
    /// <summary>
    /// Static, so it is shared by every instance. Once any control gets a parent, IsCreatedProc
    /// reports 1 for all of them, and nothing here sets it back to false.
    /// </summary>
    static bool m_bParentSet = false;

    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent);
    private bool disposed = false;
    internal EventHandler<Rhino.UI.Controls.DataSource.EventArgs> m_viewmodel_event;
    internal INewContentCtrl m_client;
    private CppImplBase<NewContentCtrlImpl, INewContentCtrl> m_cpp_impl;

    /// <summary>
    /// The CppImplBase is handed this wrapper, which supplies the native create/delete calls and
    /// the client through the ICppImpl members below.
    /// </summary>
    public NewContentCtrlImpl(INewContentCtrl client)
    {
      m_client = client;
      m_cpp_impl = new CppImplBase<NewContentCtrlImpl, INewContentCtrl>(this);
    }

    /// <summary>
    /// The disposed flag is set first, so a repeated or re-entrant call returns at once. Each field
    /// is cleared before its object is disposed, so CppPointer reads IntPtr.Zero afterwards. The
    /// client must implement IDisposable, or the cast throws.
    /// </summary>
    public void Dispose()
    {
      if (!disposed)
      {
        disposed = true;
        if (null != m_client)
        {
          var ptrRef = m_client;
          m_client = null;
          ((IDisposable)ptrRef).Dispose();
        }
        if (null != m_cpp_impl)
        {
          var ptrRef = m_cpp_impl;
          m_cpp_impl = null;
          ptrRef.Dispose();
        }
      }
    }

    /// <summary>
    /// Handlers are stored in m_viewmodel_event, which OnEventProc invokes when native code reports
    /// an event.
    /// </summary>
    public event EventHandler<Rhino.UI.Controls.DataSource.EventArgs> DataChanged
    {
      add { m_viewmodel_event += value; }
      remove { m_viewmodel_event -= value; }
    }

    IntPtr ICppImpl<INewContentCtrl>.CreateCppImpl(int serial)
    {
      return UnsafeNativeMethods.CRdkCmnNewContentCtrl_New(serial);
    }

    void ICppImpl<INewContentCtrl>.DeleteCppImpl(IntPtr cpp)
    {
      UnsafeNativeMethods.CRdkCmnNewContentCtrl_Delete(cpp);
    }

    INewContentCtrl ICppImpl<INewContentCtrl>.ToInterface()
    {
      return m_client;
    }

    public IntPtr CppPointer
    {
      get { return m_cpp_impl != null ? m_cpp_impl.CppPointer : IntPtr.Zero; }
    }

    public static INewContentCtrl Find(IntPtr cpp)
    {
      return CppImplBase<NewContentCtrlImpl, INewContentCtrl>.Find(cpp);
    }

    public bool IsSameObject(IntPtr cpp)
    {
      return cpp == m_cpp_impl.CppPointer;
    }

    /// <summary>
    /// Wraps an existing native pointer in a NativeNewContentCtrl rather than creating a new
    /// NewContentCtrlImpl.
    /// </summary>
    public static INewContentCtrl NewNativeWrapper(IntPtr cpp)
    {
      return new NativeNewContentCtrl(cpp);
    }

    public RdkNewContentCtrlViewModel ViewModel
    {
      get
      {
        // Returns null in three cases: there is no native object, there is no native controller,
        // or the controller's managed model is not an RdkNewContentCtrlViewModel.
        if (IntPtr.Zero == CppPointer)
          return null;
        var p = UnsafeNativeMethods.CRdkCmnNewContentCtrl_Controller(CppPointer);
        return IntPtr.Zero == p ? null : InternalRdkViewModel.Find(p) as RdkNewContentCtrlViewModel;
      }
    }

    #region cpp hooks stuff

    /// <summary>
    /// True registers all fourteen callbacks with native code; false passes fourteen nulls so that
    /// native code stops calling back.
    /// </summary>
    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
        UnsafeNativeMethods.Rdk_NewContentCtrl_SetCallbacks(
          move_proc, show_proc, delete_this_proc, is_shown_proc, is_enabled_proc,
          enable_proc, set_parent_proc, id_proc, set_controller_proc,
          on_event_proc, get_window_ptr_proc, is_created_proc, controller_id_proc,
          set_selection_proc);
      else
        UnsafeNativeMethods.Rdk_NewContentCtrl_SetCallbacks(
          null, null, null, null, null, null, null,
          null, null, null, null, null,
          null, null);
    }

    /// <summary>
    /// The delegates live in static fields so that they stay reachable for as long as native code
    /// holds them.
    /// </summary>
    internal static readonly Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc = OnEventProc;
    /// <summary>
    /// Raises the event with the wrapper as sender and the native Guid in the EventArgs. Nothing
    /// happens if the serial is unknown or no handler is attached.
    /// </summary>
    private static void OnEventProc(int serial, Guid uuidData)
    {
      var client = CppImplBase<NewContentCtrlImpl, INewContentCtrl>.FromSerialNumber(serial);
      if (null != client && null != client.m_viewmodel_event)
        client.m_viewmodel_event(client, new Rhino.UI.Controls.DataSource.EventArgs(uuidData));
    }

    static readonly Rhino.RDK.Delegates.SET_INTPTR_PROC set_parent_proc = SetParentProc;
    /// <summary>
    /// Hands the native parent window to the client and sets the shared flag that IsCreatedProc
    /// reports.
    /// </summary>
    private static void SetParentProc(int sn, IntPtr hwndParent)
    {
      var ctrl = CppImplBase<NewContentCtrlImpl, INewContentCtrl>.FromSerialNumber(sn);
      if (null != ctrl && null != ctrl.m_client)
      {
        ctrl.m_client.Parent = hwndParent;
        m_bParentSet = true;
      }
    }

    static readonly Rhino.RDK.Delegates.SET_SELECTION_PROC set_selection_proc = SetSelectionProc;
    /// <summary>
    /// Wraps the native collection only for the duration of the call and returns 1 or 0 from the
    /// client's result. It returns 0 when no client exists for the serial.
    /// </summary>
    private static int SetSelectionProc(int sn, IntPtr pcec)
    {
      var ctrl = CppImplBase<NewContentCtrlImpl, INewContentCtrl>.FromSerialNumber(sn);
      if (null != ctrl && null != ctrl.m_client)
      {
        using (var contents = new RenderContentCollection(pcec))
          return ctrl.m_client.SetSelection(contents) ? 1 : 0;
      }
      return 0;
    }

    static readonly Rhino.RDK.Delegates.SET_INTPTR_PROC set_controller_proc = SetControllerProc;
    /// <summary>
    /// The controller pointer itself is not used; the client is only told that its view model
    /// became active.
    /// </summary>
    private static void SetControllerProc(int sn, IntPtr controller)
    {
      var ctrl = CppImplBase<NewContentCtrlImpl, INewContentCtrl>.FromSerialNumber(sn);
      if (null != ctrl && null != ctrl.m_client)
      {
        ctrl.m_client.ViewModelActivated();
      }
    }

    static readonly Rhino.RDK.Delegates.GET_GUID_PROC controller_id_proc = ControllerIdProc;
    /// <summary>
    /// Reads the client's ViewModelId property by name and returns the empty Guid when it cannot be
    /// read.
    /// </summary>
    private static Guid ControllerIdProc(int sn)
    {
      return CppImplBase<NewContentCtrlImpl, INewContentCtrl>.GetClientProperty<Guid>("ViewModelId", sn, default(Guid));
    }

    static readonly Rhino.UI.Controls.Delegates.MOVEPROC move_proc = MoveProc;
    /// <summary>
    /// Converts native edges to origin and size. For example, l=10, t=20, r=110, b=70 gives a
    /// rectangle at (10,20) that is 100 wide and 50 high. Any nonzero flag means true.
    /// </summary>
    private static void MoveProc(int serialNumber, int l, int t, int r, int b, int bRepaint, int bRepaintNC)
    {
      var client = CppImplBase<NewContentCtrlImpl, INewContentCtrl>.FromSerialNumber(serialNumber);
      if (null != client && null != client.m_client)
          client.m_client.Move(new Rectangle(l, t, r - l, b - t), 0 != bRepaint, 0 != bRepaintNC);
    }

    static readonly Rhino.RDK.Delegates.SET_BOOL_PROC show_proc = ShowProc;
    private static void ShowProc(int sn, int bShow)
    {
      var renderWnd = CppImplBase<NewContentCtrlImpl, INewContentCtrl>.FromSerialNumber(sn);
      if (null != renderWnd && null != renderWnd.m_client)
      {
        renderWnd.m_client.Shown = 0 != bShow;
      }
    }

    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_shown_proc = IsShownProc;
    private static int IsShownProc(int sn)
    {
      return CppImplBase<NewContentCtrlImpl, INewContentCtrl>.GetClientProperty<int>("Shown", sn, 0);
    }

    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_created_proc = IsCreatedProc;
    /// <summary>
    /// Ignores the serial and reports only the shared flag.
    /// </summary>
    private static int IsCreatedProc(int sn)
    {
      return m_bParentSet ? 1 : 0;
    }

    static readonly Rhino.RDK.Delegates.VOID_PROC delete_this_proc = DeleteThisProc;
    /// <summary>
    /// Disposing the wrapper also disposes its client and the native holder.
    /// </summary>
    private static void DeleteThisProc(int serialNumber)
    {
      var client = CppImplBase<NewContentCtrlImpl, INewContentCtrl>.FromSerialNumber(serialNumber);
      if (null != client)
        client.Dispose();
    }

    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_enabled_proc = IsEnabledProc;
    private static int IsEnabledProc(int sn)
    {
      return CppImplBase<NewContentCtrlImpl, INewContentCtrl>.GetClientProperty<int>("Enabled", sn, 0);
    }

    static readonly Rhino.RDK.Delegates.SET_BOOL_PROC enable_proc = EnableProc;
    /// <summary>
    /// Passes the native int straight through as the client's Enabled property value.
    /// </summary>
    private static void EnableProc(int sn, int bShow)
    {
      CppImplBase<NewContentCtrlImpl, INewContentCtrl>.SetClientProperty("Enabled", sn, bShow);
    }

    internal static Rhino.RDK.Delegates.GET_GUID_PROC id_proc = IdProc;
    internal static Guid IdProc(int sn)
    {
      return CppImplBase<NewContentCtrlImpl, INewContentCtrl>.GetClientProperty<Guid>("Id", sn, default(Guid));
    }

    internal static Rhino.RDK.Delegates.GET_INT_PTR_PROC get_window_ptr_proc = GetWindow;
    /// <summary>
    /// Returns IntPtr.Zero when the client's Window property cannot be read.
    /// </summary>
    static IntPtr GetWindow(int sn)
    {
      return CppImplBase<NewContentCtrlImpl, INewContentCtrl>.GetClientProperty<IntPtr>("Window", sn, IntPtr.Zero);
    }

    #endregion cpp hooks stuff
  }


  // We cannot create any global/static variables
  // in this class, because the .Net runtime might
  // not have been loaded yet.
  public class NewContentCtrlViewModelFactory : InternalRdkViewModelFactory
  {
    /// <summary>
    /// Creates a new-content view model only when asked for that type's GUID and returns its native
    /// pointer. Any other id gets IntPtr.Zero.
    /// </summary>
    public override IntPtr Get(Guid id)
    {
      if (typeof(RdkNewContentCtrlViewModel).GUID == id)
      {
        IRdkViewModel model = new Rhino.UI.Controls.DataSource.RdkNewContentCtrlViewModel();
        return model.CppPointer;
      }
      return IntPtr.Zero;
    }
  }
}
