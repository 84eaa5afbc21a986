/*
 * Bridges a native C++ thumbnail list to a managed IThumbnailList client. The constructor creates
 * a CppImplBase helper that owns the native counterpart. SetCppHooks hands a set of static
 * callbacks to the native side, which calls them with a serial number that
 * CppImplBase.FromSerialNumber maps back to this object. Each callback then forwards its request
 * to m_client: moving, showing, enabling, setting the parent window, adding thumbnails, switching
 * modes and raising DataChanged. Dispose releases the client and the helper, and native code can
 * trigger it through DeleteThisProc.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.RDK;
using Rhino.UI;
using System.Drawing;
using System.Runtime.InteropServices;
using RDK.DataSources;
using EventArgs = Rhino.UI.Controls.DataSource.EventArgs;

namespace RDK.Controls.ThumbnailUI
{
  /// <summary>
  /// Supplied by C++ client.
  /// </summary>
  internal sealed class ThumbnailListImpl : ICppImpl<IThumbnailList>, IDisposable
  {
    // The C++ side is creating the eto form.
    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent
      , IntPtr cec
      , int tree_mode);
    /// <summary>
    /// Static, so it is shared by every list: once any list's parent has been set, IsCreatedProc
    /// reports 1 for all of them.
    /// </summary>
    static bool m_bParentSet = false;

    public ThumbnailListImpl(IThumbnailList client)
    {
      m_client = client;
      m_cpp_impl = new CppImplBase<ThumbnailListImpl, IThumbnailList>(this);
    }
    private bool disposed;
    /// <summary>
    /// Guarded by the disposed flag, so repeated calls do nothing. Each field is cleared before its
    /// Dispose runs, so callbacks reached during disposal see a null client and fall through their
    /// null checks.
    /// </summary>
    public void Dispose()
    {
      if (!disposed)
      {
        disposed = true;
        if (null != m_client)
        {
          var tmp = m_client;
          m_client = null;
          tmp.Dispose();
        }
        if (m_cpp_impl != null)
        {
          var tmp = m_cpp_impl;
          m_cpp_impl = null;
          tmp.Dispose();
        }
      }
    }

    public IRhRdkThumbnail Get(ref Guid u)
    {
      // Asks the native list for the thumbnail with id u and wraps the returned pointer in a new
      // Thumbnail on every call.
      return new Thumbnail(UnsafeNativeMethods.CRdkCmnThumbnailList_Get(m_cpp_impl.CppPointer, u));
    }

    internal IThumbnailList m_client;

    // this is a boilerplate object that we'll use to help implement
    // the ICppImpl pattern
    private CppImplBase<ThumbnailListImpl, IThumbnailList> m_cpp_impl;

    /// <summary>
    /// Backing delegate for DataChanged; OnEventProc invokes it directly when native code reports
    /// an event.
    /// </summary>
    internal EventHandler<EventArgs> m_viewmodel_event;
    public event EventHandler<EventArgs> DataChanged
    {
      add { m_viewmodel_event += value; }
      remove { m_viewmodel_event -= value; }
    }

    /// <summary>
    /// Each callback is kept in a static field so the delegate stays reachable for as long as
    /// native code holds the function pointer registered in SetCppHooks.
    /// </summary>
    static readonly Rhino.RDK.Delegates.VOID_SET_SELECTION_PROC on_set_selection = OnSetSelection;
    static void OnSetSelection(Int32 serial, IntPtr uuidData)
    {
      var pImpl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(serial);
    }

    internal static Rhino.RDK.Delegates.SET_GUID_PROC on_event_proc = OnEventProc;
    /// <summary>
    /// Raises DataChanged with the Guid passed from native code; an unknown serial or no
    /// subscribers means nothing happens.
    /// </summary>
    static void OnEventProc(Int32 serial, Guid uuidData)
    {
      var pImpl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(serial);
      if (pImpl != null)
      {
        var pThis = pImpl;
        if (pThis.m_viewmodel_event != null)
        {
          pThis.m_viewmodel_event(pThis, new EventArgs(uuidData));
        }
      }
    }
    static readonly Rhino.RDK.Delegates.SET_INTPTR_PROC set_parent_proc = SetParentProc;
    /// <summary>
    /// Stores the native parent window on the client, tells the client the parent is ready, and
    /// marks lists as created for IsCreatedProc.
    /// </summary>
    static void SetParentProc(Int32 sn, IntPtr hwndParent)
    {
      var impl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(sn);
      if (impl != null && impl.m_client != null)
      {
        impl.m_client.Parent = hwndParent;
        impl.m_client.ParentSet();
        m_bParentSet = true;
      }
    }

    static readonly Rhino.RDK.Delegates.SET_INTPTR_PROC set_thumbnail_proc = SetThumbnailProc;
    /// <summary>
    /// Wraps each native thumbnail pointer in a Thumbnail and adds it to the client.
    /// </summary>
    static void SetThumbnailProc(Int32 sn, IntPtr pThumb)
    {
      var impl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(sn);
      if (impl != null && impl.m_client != null)
      {
        Thumbnail t = new Thumbnail(pThumb);
        impl.m_client.Add(t);
      }
    }

    static readonly Rhino.RDK.Delegates.SET_INTPTR_PROC set_controller_proc = SetControllerProc;
    /// <summary>
    /// Notifies the client through ViewModelActivated; the ViewModel property reads the controller
    /// back from the native list.
    /// </summary>
    static void SetControllerProc(Int32 sn, IntPtr controller)
    {
      var impl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(sn);
      if (impl != null && impl.m_client != null)
      {
        impl.m_client.ViewModelActivated();
      }
    }
    internal static Rhino.RDK.Delegates.GET_GUID_PROC controller_id_proc = ControllerIdProc;
    internal static Guid ControllerIdProc(Int32 sn)
    {
      return CppImplBase<ThumbnailListImpl, IThumbnailList>.GetClientProperty("ViewModelId", sn, Guid.Empty);
    }

    static readonly Rhino.UI.Controls.Delegates.MOVEPROC move_proc = MoveProc;
    /// <summary>
    /// Native code sends the left, top, right and bottom edges, which become a position and size:
    /// 10, 20, 110, 70 gives x 10, y 20, width 100, height 50. The repaint flags arrive as ints,
    /// and any nonzero value means true.
    /// </summary>
    static void MoveProc(Int32 serialNumber, int l, int t, int r, int b, int bRepaint, int bRepaintNC)
    {
      var impl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(serialNumber);
      if (impl != null && impl.m_client != null)
      {
        impl.m_client.Move(new System.Drawing.Rectangle(l, t, r - l, b - t), bRepaint != 0, bRepaintNC != 0);
      }
    }
    static readonly Rhino.RDK.Delegates.SET_BOOL_PROC show_proc = ShowProc;
    static void ShowProc(Int32 sn, int bShow)
    {
      var impl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(sn);
      if (impl != null && impl.m_client != null)
      {
        impl.m_client.Shown = bShow != 0;
      }
    }
    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_shown_proc = IsShownProc;
    static Int32 IsShownProc(Int32 sn)
    {
      // Reads the client's "Shown" property through GetClientProperty, with 0 as the default; the
      // Enabled, Id, Window and ShowUnits callbacks use the same lookup.
      return CppImplBase<ThumbnailListImpl, IThumbnailList>.GetClientProperty("Shown", sn, 0);
    }
    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_created_proc = IsCreatedProc;
    static Int32 IsCreatedProc(Int32 sn)
    {
      return m_bParentSet ? 1 : 0;
    }

    static readonly Rhino.RDK.Delegates.VOID_PROC delete_this_proc = DeleteThisProc;
    static void DeleteThisProc(Int32 serialNumber)
    {
      var impl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(serialNumber);
      if (impl != null)
      {
        impl.Dispose();
      }
    }

    static readonly Rhino.RDK.Delegates.SET_MODE_PROC set_mode = SetMode;
    static void SetMode(Int32 sn, Int32 modevalue, Int32 notify)
    {
      var impl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(sn);
      if (impl == null || impl.m_client == null)
        return;

      // Maps 0 to Grid, 1 to List and 2 to Tree; any other value falls back to List. The notify
      // int becomes a bool.
      IRhRdkThumbnailList_Modes eMode = IRhRdkThumbnailList_Modes.List;

      switch (modevalue)
      {
        case 0:
          eMode = IRhRdkThumbnailList_Modes.Grid;
          break;
        case 1:
          eMode = IRhRdkThumbnailList_Modes.List;
          break;
        case 2:
          eMode = IRhRdkThumbnailList_Modes.Tree;
          break;
      }
      impl.m_client.SetMode(eMode, notify != 0);
    }
    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC is_enabled_proc = IsEnabledProc;
    static Int32 IsEnabledProc(Int32 sn)
    {
      return CppImplBase<ThumbnailListImpl, IThumbnailList>.GetClientProperty("Enabled", sn, 0);
    }

    static readonly Rhino.RDK.Delegates.SET_BOOL_PROC enable_proc = EnableProc;
    static void EnableProc(Int32 sn, int bShow)
    {
      // Passes the native int flag to the client's Enabled property through SetClientProperty.
      CppImplBase<ThumbnailListImpl, IThumbnailList>.SetClientProperty("Enabled", sn, bShow);
    }
    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC get_mode_proc = GetModeProc;
    static Int32 GetModeProc(Int32 sn)
    {
      var impl = CppImplBase<ThumbnailListImpl, IThumbnailList>.FromSerialNumber(sn);
      return (int)impl.m_client.Mode();
    }
    internal static Rhino.RDK.Delegates.GET_GUID_PROC id_proc = IdProc;

    internal static Guid IdProc(Int32 sn)
    {
      return CppImplBase<ThumbnailListImpl, IThumbnailList>.GetClientProperty("Id", sn, Guid.Empty);
    }
    internal static Rhino.RDK.Delegates.GET_INT_PTR_PROC get_window_ptr_proc = GetWindow;
    static IntPtr GetWindow(Int32 sn)
    {
      return CppImplBase<ThumbnailListImpl, IThumbnailList>.GetClientProperty("Window", sn, (IntPtr)0);
    }
    static readonly Rhino.RDK.Delegates.SET_BOOL_PROC set_units_proc = SetUnits;
    static void SetUnits(Int32 sn, int value)
    {
      CppImplBase<ThumbnailListImpl, IThumbnailList>.SetClientProperty("ShowUnits", sn, value);
    }
    static readonly Rhino.RDK.Delegates.GET_BOOL_PROC get_units_proc = GetUnitsProc;
    /// <summary>
    /// Reads ShowUnits as a bool and converts it to the 1 or 0 that native code expects.
    /// </summary>
    static Int32 GetUnitsProc(Int32 sn)
    {
      bool bVal = CppImplBase<ThumbnailListImpl, IThumbnailList>.GetClientProperty("ShowUnits", sn, false);
      return bVal ? 1 : 0;
    }

    #region ICppImpl<IThumbnailList> Members
    /// <summary>
    /// Creates the native list tied to the given serial number; DeleteCppImpl frees it.
    /// </summary>
    IntPtr ICppImpl<IThumbnailList>.CreateCppImpl(int serial)
    {
      return UnsafeNativeMethods.CRdkCmnThumbnailList_New(serial);
    }

    void ICppImpl<IThumbnailList>.DeleteCppImpl(IntPtr cpp)
    {
      UnsafeNativeMethods.CRdkCmnThumbnailList_Delete(cpp);
    }

    IThumbnailList ICppImpl<IThumbnailList>.ToInterface()
    {
      return m_client;
    }

    #endregion

    #region Non-interface members of this class
    public IntPtr CppPointer
    {
      // Returns IntPtr.Zero once Dispose has released the helper.
      get { return (m_cpp_impl == null ? IntPtr.Zero : m_cpp_impl.CppPointer); }
    }

    /// <summary>
    /// Get the IThumbnailList that goes with a specified native pointer.
    /// </summary>
    /// <param name="cpp"> the C++ thumbnail list that we are looking for</param>
    /// <returns>the IThumbnailList that goes with "cpp", or NULL</returns>
    public static IThumbnailList Find(IntPtr cpp)
    {
      return CppImplBase<ThumbnailListImpl, IThumbnailList>.Find(cpp);
    }

    public  bool IsSameObject(IntPtr cpp)
    {
      return (cpp == m_cpp_impl.CppPointer);
    }

    /// <summary>
    /// Create a NativeThumbnailList that wraps a C++ thumbnail list.
    /// </summary>
    /// <param name="cpp"> the C++ thumbnail list to wrap</param>
    /// <returns>A NativeThumbnailList that is a wrapper around "cpp"</returns>
    public static IThumbnailList NewNativeWrapper(IntPtr cpp)
    {
      return new NativeThumbnailList(cpp);
    }

    public RdkThumbnaillistViewModel ViewModel
    {
      // Returns null when there is no native list, when it has no controller, or when the view
      // model found for the controller is not an RdkThumbnaillistViewModel.
      get
      {
        if (IntPtr.Zero == CppPointer)
          return null;
        IntPtr cpp = UnsafeNativeMethods.CRdkCmnThumbnailList_Controller(CppPointer);
        if (IntPtr.Zero == cpp)
          return null;

        return InternalRdkViewModel.Find(cpp) as RdkThumbnaillistViewModel;
      }
      set
      {
        // Links value's native controller to the native list.
        UnsafeNativeMethods.CRdkCmnThumbnailList_SetController(CppPointer, value.CppPointer);
      }
    }
    #endregion

    /// <summary>
    /// Passing true registers every callback with the native library; passing false registers nulls
    /// so native code stops calling into managed code.
    /// </summary>
    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        UnsafeNativeMethods.Rdk_Thumbnaillist_SetCallbacks(
          move_proc,
          show_proc,
          delete_this_proc,
          is_shown_proc,
          is_enabled_proc,
          enable_proc,
          set_parent_proc,
          id_proc, set_mode,
          set_controller_proc,
          on_event_proc, on_set_selection, get_mode_proc, get_window_ptr_proc, is_created_proc, set_units_proc, get_units_proc, set_thumbnail_proc, controller_id_proc);
      }
      else
      {
        UnsafeNativeMethods.Rdk_Thumbnaillist_SetCallbacks(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
      }
    }
  }
  internal static class ThumbDataCollection
  {
    /// <summary>
    /// Extension method that releases preview data for each entry, subtrees included, then empties
    /// the list. A null collection is ignored and null entries are skipped.
    /// </summary>
    public static void DisposeAndClear(this IList<InternalThumbData> collection)
    {
      if (collection == null)
      {
        return;
      }

      foreach (var item in collection)
      {
        item?.DisposePreviewData();
      }
      collection.Clear();
    }
  }

}
