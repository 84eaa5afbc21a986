/*
 * Connects a native RDK bread crumb object to a managed IBreadCrumb client. Each instance owns a
 * CppImplBase, which creates the native object through CreateCppImpl with a serial number and
 * deletes it through DeleteCppImpl. Once SetCppHooks(true) hands the static delegates to native
 * code, native calls reach the static procs carrying that serial. Each proc looks up the instance
 * with FromSerialNumber and forwards to the client, doing nothing when no instance or client is
 * found. Properties that the native side queries are read from the client by name through
 * GetClientProperty.
 */
using System;
using System.Drawing;
using System.Dynamic;

namespace RDK.Controls.BreadCrumbUI
{
  internal sealed class BreadCrumbImpl: Rhino.UI.Controls.ICppImpl<IBreadCrumb>, IDisposable
  {
    /// <summary>
    /// Static, so it is shared by every instance. It is set the first time any client receives a
    /// parent, is never cleared here, and IsCreatedProc reports it for all serial numbers.
    /// </summary>
    private static bool m_bParentSet;

    private bool disposed = false;

    /// <summary>
    /// Backing delegate for DataChanged; OnEventProc invokes it when the native side reports an
    /// event.
    /// </summary>
    internal System.EventHandler<Rhino.UI.Controls.DataSource.EventArgs> m_viewmodel_event;
    internal IBreadCrumb m_client;
    private Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb> m_cpp_impl;

    public BreadCrumbImpl(IBreadCrumb client)
    {
      m_client = client;
      m_cpp_impl = new Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>(this);
    }

    public void Dispose()
    {
      if (!disposed)
      {
        disposed = true;
        // Each field is cleared before its Dispose runs, and the disposed flag set above makes any
        // later call to Dispose do nothing.
        if (this.m_client != null)
        {
          var client = this.m_client;
          this.m_client = null;
          client.Dispose();
        }

        if (this.m_cpp_impl != null)
        {
          var cppImpl = this.m_cpp_impl;
          this.m_cpp_impl = null;
          cppImpl.Dispose();
        }
      }
    }

    public event System.EventHandler<Rhino.UI.Controls.DataSource.EventArgs> DataChanged
    {
      add { m_viewmodel_event += value; }
      remove { m_viewmodel_event -= value; }
    }

    IntPtr Rhino.UI.Controls.ICppImpl<IBreadCrumb>.CreateCppImpl(int serial)
    {
      return UnsafeNativeMethods.CRdkCmnBreadCrumb_New(serial);
    }

    void Rhino.UI.Controls.ICppImpl<IBreadCrumb>.DeleteCppImpl(IntPtr cpp)
    {
      UnsafeNativeMethods.CRdkCmnBreadCrumb_Delete(cpp);
    }

    IBreadCrumb Rhino.UI.Controls.ICppImpl<IBreadCrumb>.ToInterface()
    {
      return this.m_client;
    }

    /// <summary>
    /// Delegates are held in static fields so they stay referenced for as long as native code may
    /// call the function pointers made from them.
    /// </summary>
    internal static Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc = OnEventProc;

    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent);

    private static readonly Rhino.RDK.Delegates.SET_INTPTR_PROC set_parent_proc = SetParentProc;
    private static readonly Rhino.RDK.Delegates.SET_INTPTR_PROC set_controller_proc = SetControllerProc;
    private static readonly Rhino.RDK.Delegates.GET_GUID_PROC controller_id_proc = ControllerIdProc;

    static Rhino.UI.Controls.Delegates.MOVEPROC move_proc = MoveProc;
    private static readonly Rhino.RDK.Delegates.SET_BOOL_PROC show_proc = ShowProc;
    private static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_shown_proc = IsShownProc;
    private static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_created_proc = IsCreatedProc;
    private static readonly Rhino.RDK.Delegates.VOID_PROC delete_this_proc = DeleteThisProc;
    private static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_enabled_proc = IsEnabledProc;
    private static readonly Rhino.RDK.Delegates.SET_BOOL_PROC enable_proc = EnableProc;
    internal static Rhino.RDK.Delegates.GET_GUID_PROC id_proc = IdProc;
    internal static Rhino.RDK.Delegates.GET_INT_PTR_PROC get_window_ptr_proc = GetWindow;

    public IntPtr CppPointer
    {
      // Zero once Dispose has dropped m_cpp_impl.
      get { return (null != m_cpp_impl) ? m_cpp_impl.CppPointer : IntPtr.Zero; }
    }

    public static IBreadCrumb Find(IntPtr cpp)
    {
      return Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.Find(cpp);
    }

    public bool IsSameObject(IntPtr cpp)
    {
      return cpp == m_cpp_impl.CppPointer;
    }

    public static IBreadCrumb NewNativeWrapper(IntPtr cpp)
    {
      // Wraps a native bread crumb that has no managed BreadCrumbImpl of its own.
      return new NativeBreadCrumb(cpp);
    }

    public RdkBreadCrumbViewModel ViewModel
    {
      get {
        // Returns null when there is no native object, when the native object has no controller,
        // or when the view model found is not an RdkBreadCrumbViewModel.
        if (IntPtr.Zero == this.CppPointer) return null;
        var cpp_viewmodel = UnsafeNativeMethods.CRdkCmnBreadCrumb_Controller(this.CppPointer);
        if (IntPtr.Zero == cpp_viewmodel) return null;
        return Rhino.UI.Controls.InternalRdkViewModel.Find(cpp_viewmodel) as RdkBreadCrumbViewModel;
      }
      set
      {
        UnsafeNativeMethods.CRdkCmnBreadCrumb_SetController(this.CppPointer, value.CppPointer);
      }
    }

    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        // Hands all thirteen delegates to native code in one positional call; until this runs, no
        // native call reaches the procs below.
        UnsafeNativeMethods.Rdk_BreadCrumb_SetCallbacks(move_proc, show_proc, delete_this_proc, is_shown_proc, is_enabled_proc, enable_proc, set_parent_proc, id_proc, set_controller_proc, on_event_proc, get_window_ptr_proc, is_created_proc, controller_id_proc);
      }
      else
      {
        UnsafeNativeMethods.Rdk_BreadCrumb_SetCallbacks(null, null, null, null, null, null, null, null, null, null, null, null, null);
      }
    }

    #region Events

    private static void OnEventProc(int serial, System.Guid uuidData)
    {
      BreadCrumbImpl _this = Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.FromSerialNumber(serial);


      if (_this != null)
      {
        if (_this.m_viewmodel_event != null)
        {
          // Wraps the GUID from native code in DataSource.EventArgs; with no subscribers the event
          // is dropped.
          _this.m_viewmodel_event(_this, new Rhino.UI.Controls.DataSource.EventArgs(uuidData));
        }
      }
    }

    private static void SetParentProc(int sn, IntPtr hwndParent)
    {
      var _this = Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.FromSerialNumber(sn);

      if (null != _this && null != _this.m_client)
      {
        _this.m_client.Parent = hwndParent;
        m_bParentSet = true;
      }
    }

    static void SetControllerProc(int sn, IntPtr controller)
    {
      var _this = Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.FromSerialNumber(sn);

      if (null != _this && null != _this.m_client)
      {
        // The controller pointer is not read here; the client is only told that a view model was
        // activated.
        _this.m_client.ViewModelActivated();
      }
    }

    static Guid ControllerIdProc(int sn)
    {
      return Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.GetClientProperty(@"ViewModelId", sn, Guid.Empty);
    }

    static void MoveProc(int serialNumber,
                         int l, int t, int r, int b,
                         int bRepaint, int bRepaintNC)
    {
      BreadCrumbImpl _this = Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.FromSerialNumber(serialNumber);

      if (_this != null && _this.m_client != null)
      {
        // Converts native left/top/right/bottom to x, y, width, height. For example, l=10, t=5,
        // r=110, b=45 gives Rectangle(10, 5, 100, 40). Any nonzero repaint flag means true.
        _this.m_client.Move(new Rectangle(l, t, r - l, b - t),
                           (bRepaint != 0), (bRepaintNC != 0));
      }
    }

    static void ShowProc(int sn, int bShow)
    {
      BreadCrumbImpl _this = Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.FromSerialNumber(sn);

      if (_this != null && _this.m_client != null)
      {
        // Only exactly 1 shows the client; 0 or any other value hides it.
        _this.m_client.Shown = (bShow == 1);
      }
    }

    static int IsShownProc(int sn)
    {
      return Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.GetClientProperty(@"Shown", sn, 0);
    }

    static int IsCreatedProc(int sn)
    {
      // Ignores sn and reports the shared static flag.
      return m_bParentSet ? 1 : 0;
    }

    static void DeleteThisProc(int serialNumber)
    {
      BreadCrumbImpl _this = Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.FromSerialNumber(serialNumber);

      if (_this != null)
      {
        // Native deletion disposes the managed side, which in turn disposes the client and the
        // CppImplBase.
        _this.Dispose();
      }
    }

    static int IsEnabledProc(int sn)
    {
      return Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.GetClientProperty(@"Enabled", sn, 0);
    }

    static void EnableProc(int sn, int bShow)
    {
      // The int is passed through unchanged as the Enabled value.
      Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.SetClientProperty(@"Enabled", sn, bShow);
    }

    internal static System.Guid IdProc(int sn)
    {
      return Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.GetClientProperty(@"Id", sn, System.Guid.Empty);
    }

    static IntPtr GetWindow(int sn)
    {
      return Rhino.UI.Controls.CppImplBase<BreadCrumbImpl, IBreadCrumb>.GetClientProperty(@"Window", sn, IntPtr.Zero);
    }
    #endregion
  }
}
