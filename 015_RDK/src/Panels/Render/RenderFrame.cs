/*
 * Managed side of a native render frame: each RenderFrame pairs a native frame object, an optional
 * SDK renderer and a rendering back end with a RenderPanel window, and is registered in a static
 * table under a serial number. Native code drives frames through the static On* callbacks, which
 * SetCppHooks hands over as delegates. Each callback looks the frame up by serial number, forwards
 * to an instance method and turns the outcome into 0 or 1. Disposal, called directly or through
 * the panel's PanelDestroyed event, deletes the native objects and removes the frame from the
 * table, after which callbacks for that serial resolve to nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino.Render;
using Rhino.RDK;
using Rhino.RDK.Delegates;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;

#pragma warning disable CA1416 // cross-platform warning
namespace RDK.Panels.Render
{
  internal sealed class RenderFrame : IDisposable
  {
    /// <summary>
    /// Key of this frame in m_render_frames and the id native code passes back to every callback;
    /// reset to 0 once disposed.
    /// </summary>
    uint m_serial_number = 0;
    /// <summary>
    /// Next serial to hand out; it starts at 1 and is post-incremented, so the first frame gets 1,
    /// the second 2, and 0 is never issued.
    /// </summary>
    static uint m_current_serial_number = 1;
    /// <summary>
    /// Table of live frames keyed by serial. It is the only route from a native callback to its
    /// managed frame, and it keeps each registered frame reachable until Dispose removes it.
    /// </summary>
    static Dictionary<uint, RenderFrame> m_render_frames = new Dictionary<uint, RenderFrame>();
    IntPtr m_pCpp = IntPtr.Zero;
    /// <summary>
    /// SDK renderer handle; zero when the frame was created without one, and cleared by
    /// StartRendering after it starts the renderer.
    /// </summary>
    IntPtr m_renderer = IntPtr.Zero;
    /// <summary>
    /// Rendering back end handle, deleted together with the native frame in Dispose(bool).
    /// </summary>
    IntPtr m_back_end = IntPtr.Zero;
    RenderPanel m_panel;

    bool _disposed = false;

    internal IntPtr ConstPointer() { return m_pCpp; }

    public RenderFrame(IntPtr pSdkRender, IntPtr pBackEnd)
    {

      m_back_end = pBackEnd;
      m_renderer = pSdkRender;

      m_serial_number = m_current_serial_number++;
      // The native frame is created with the same serial so its callbacks can be routed back to
      // this object.
      m_pCpp = UnsafeNativeMethods.Rdk_RenderFrame_New(m_serial_number);
      // Registered before the panel is built, so FromSerialNumber already resolves this serial
      // while the panel is created and shown. Dictionary.Add throws on a duplicate key.
      m_render_frames.Add(m_serial_number, this);

      // create panel here
      m_panel = new RenderPanel(m_serial_number, pBackEnd, IntPtr.Zero != pSdkRender);
      // When the panel reports that it was destroyed, the frame disposes itself and the native
      // side with it. The panel's last constructor argument tells it whether an SDK renderer was
      // supplied.
      m_panel.PanelDestroyed += OnPanelDestroyed;

      m_panel.Show();
    }

    ~RenderFrame()
    {
      // If dispose was not be called to cleanup unmanaged resources: cleanup
      Dispose(false);
    }

    public bool Create(IntPtr a, int width, int height)
    {
      return true;
    }

    /// <summary>
    /// Handler for the panel's PanelDestroyed event, wired in the constructor.
    /// </summary>
    public void OnPanelDestroyed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      Dispose();
    }

    public bool Destroy()
    {
      return true;
    }

    public void Dispose()
    {
      Dispose(true);
      // Prevent finalizer from running if not needed (Dispose(false))
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose of unmanaged resources
    /// </summary>
    /// <param name="isDisposing">true if called from Dispose(), false if called from finalizer</param>
    public void Dispose(bool isDisposing)
    {
      // Repeated calls return here, so the native deletes and the table removal run at most once
      // per frame.
      if (_disposed)
      {
        return;
      }

      // The panel is a managed object, so it is only touched when called from Dispose(); during
      // finalization it may already have been collected.
      if (isDisposing)
      {
        if (null != m_panel)
        {
          // Unhooked first so that disposing the panel cannot re-enter Dispose through
          // OnPanelDestroyed.
          m_panel.PanelDestroyed -= OnPanelDestroyed;
          m_panel.Dispose();
          m_panel = null;
        }
      }

      // Unmanaged resources:
      UnsafeNativeMethods.IRhRdkBackEnd_Delete(m_back_end);
      m_back_end = IntPtr.Zero;

      UnsafeNativeMethods.Rdk_RenderFrame_Delete(m_pCpp);
      m_pCpp = IntPtr.Zero;

      // After removal, callbacks carrying this serial find no frame and return 0 or do nothing.
      m_render_frames.Remove(m_serial_number);
      m_serial_number = 0;

      _disposed = true;
    }

    /// <summary>
    /// Keeps its default until StartRendering reads it from the renderer; LookUpRenderFrame matches
    /// on this value.
    /// </summary>
    Guid m_session_id = Guid.Empty;
    public Guid SessionId()
    {
      return m_session_id;
    }

    public RenderPanel Panel() { return m_panel; }

    public void SetVisibility(bool a)
    {
      if (null != m_panel)
        m_panel.Show();
    }

    /// <summary>
    /// Order matters: the session is set to the pre state and its id is read from m_renderer before
    /// the renderer starts. m_renderer is then cleared so a second call cannot start it again nor
    /// lose the session id.
    /// </summary>
    public bool StartRendering()
    {
      // m_panel is dereferenced without a check, so calling this after disposal throws; the
      // OnStartRendering wrapper reports that exception and returns 0.
      IntPtr pSession = m_panel.Session();
      UnsafeNativeMethods.RdkRenderSession_SetState(pSession, UnsafeNativeMethods.RdkRenderSession_Status.kRdkRenderStatePre);

      if (IntPtr.Zero != m_renderer)
      {
        m_session_id = UnsafeNativeMethods.CRhRdkSdkRender_RenderSessionId(m_renderer);
        UnsafeNativeMethods.Rdk_SdkRender_StartRendering(m_renderer);
        m_renderer = IntPtr.Zero;
      }

      return true;

    }

    public bool IsRendering()
    {
      return true;
    }

    public void StopRendering()
    {

    }

    /// <summary>
    /// Falls back to 600 by 400 once the panel has been released.
    /// </summary>
    public Size GetSize()
    {
      if (null == m_panel)
        return new Size(600, 400);

      return m_panel.Size;

    }

    public Size ImageSize
    {
      get { return new Size(0, 0); }
      set { }
    }

    public void Refresh(bool a)
    {
      // Invalidation is skipped until the panel has loaded.
      if (null != m_panel && m_panel.Loaded)
      {
        m_panel.Invalidate();
      }
    }

    /// <summary>
    /// This and the following image operations return false once the panel has been released.
    /// </summary>
    public bool SaveAs(string sFileName, bool bUseAlpha)
    {
      return null != m_panel && m_panel.SaveAs(sFileName, bUseAlpha);
    }

    public bool CopyToClipboard()
    {
      return null != m_panel && m_panel.CopyToClipboard();
    }

    public bool PickRectangle(ref int left, ref int top, ref int right, ref int bottom)
    {
      return null != m_panel && m_panel.PickRectangleOnImage(ref left, ref top, ref right, ref bottom);
    }

    public bool PickPoint(int type, ref int x, ref int y)
    {
      return null != m_panel && m_panel.PickPointOnImage(type, ref x, ref y);
    }

    /// <summary>
    /// Linear scan over all live frames comparing session ids; returns null when none matches.
    /// </summary>
    public static RenderFrame LookUpRenderFrame(Guid idSession)
    {
      foreach (var kv in m_render_frames)
      {
        var frame = kv.Value;
        if (null == frame)
          continue;

        if (frame.SessionId() == idSession)
          return frame;
      }

      return null;
    }

    /// <summary>
    /// The native side passes serials as int, and the cast maps them back to the uint key, so 3
    /// becomes 3u. An unknown serial leaves rf null.
    /// </summary>
    internal static RenderFrame FromSerialNumber(int serial_number)
    {
      m_render_frames.TryGetValue((uint)serial_number, out var rf);
      return rf;
    }

    /// <summary>
    /// Closes the panel's window; OnDelete uses this when the native frame is deleted.
    /// </summary>
    private void ClosePanel()
    {
      ((Window)m_panel).Close();
    }

    /// <summary>
    /// Every static On* callback follows the same shape: resolve the frame by serial, forward the
    /// call, and catch all exceptions so none escapes into the native caller. Failures are reported
    /// and yield 0 where a result is expected.
    /// </summary>
    internal static void OnDelete(int serialNumber)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        p?.ClosePanel();
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }
    /// <summary>
    /// Returns 1 only when the frame exists and Create succeeds.
    /// </summary>
    internal static int OnCreate(int serialNumber, IntPtr parent, int width, int height)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return 0;
        return p.Create(parent, width, height) ? 1 : 0;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 0;
    }

    internal static int OnDestroy(int serialNumber)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return 0;
        return p.Destroy() ? 1 : 0;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 0;
    }

    /// <summary>
    /// Native booleans arrive as ints, and any nonzero value counts as true, so 2 means visible.
    /// </summary>
    internal static void OnSetVisibility(int serialNumber, int visible)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        p?.SetVisibility(visible != 0);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    internal static int OnStartRendering(int serialNumber)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return 0;
        return p.StartRendering() ? 1 : 0;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 0;
    }

    internal static int OnIsRendering(int serialNumber)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return 0;
        return p.IsRendering() ? 1 : 0;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 0;
    }

    internal static void OnStopRendering(int serialNumber)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        p?.StopRendering();
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Width and height are left unchanged when the serial is unknown or an exception occurs.
    /// </summary>
    internal static void OnGetSize(int serialNumber, ref int width, ref int height)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return;
        Size s = p.GetSize();
        width = s.Width;
        height = s.Height;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    internal static void OnSetImageSize(int serialNumber, int width, int height)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null != p)
          p.ImageSize = new Size(width, height);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }


    internal static void OnRefresh(int serialNumber, int immediate)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        p?.Refresh(immediate != 0);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    internal static int OnSaveAs(int serialNumber, IntPtr pFileName, int bUseAlpha)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return 0;
        // The file name is read from the native string pointer before it is passed on.
        string sFileName = Rhino.Runtime.InteropWrappers.StringWrapper.GetStringFromPointer(pFileName);
        return p.SaveAs(sFileName, bUseAlpha != 0) ? 1 : 0;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 0;
    }

    internal static int OnCopyToClipboard(int serialNumber)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return 0;
        return p.CopyToClipboard() ? 1 : 0;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 0;
    }

    internal static int PickRectangleOnImage(int serialNumber, ref int left, ref int top, ref int right, ref int bottom)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return 0;
        return p.PickRectangle(ref left, ref top, ref right, ref bottom) ? 1 : 0;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 0;
    }

    internal static int PickPointOnImage(int serialNumber, int type, ref int x, ref int y)
    {
      try
      {
        RenderFrame p = RenderFrame.FromSerialNumber(serialNumber);
        if (null == p)
          return 0;
        return p.PickPoint(type, ref x, ref y) ? 1 : 0;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 0;
    }

    /// <summary>
    /// The delegates are held in static readonly fields so they stay reachable for as long as
    /// native code keeps the function pointers handed over in SetCppHooks. A collected delegate
    /// would leave native code calling into freed thunks.
    /// </summary>
    internal static readonly VOID_PROC m_Delete = new VOID_PROC(RenderFrame.OnDelete);
    internal static readonly BOOL_INT_INTPTR_INT_INT_PROC m_Create = new BOOL_INT_INTPTR_INT_INT_PROC(RenderFrame.OnCreate);
    internal static readonly BOOL_INT_PROC m_Destroy = new BOOL_INT_PROC(RenderFrame.OnDestroy);
    internal static readonly VOID_INT_BOOL_PROC m_SetVisibility = new VOID_INT_BOOL_PROC(RenderFrame.OnSetVisibility);
    internal static readonly BOOL_INT_PROC m_StartRendering = new BOOL_INT_PROC(RenderFrame.OnStartRendering);
    internal static readonly BOOL_INT_PROC m_IsRendering = new BOOL_INT_PROC(RenderFrame.OnIsRendering);
    internal static readonly VOID_PROC m_StopRendering = new VOID_PROC(RenderFrame.OnStopRendering);
    internal static readonly VOID_GET_INT_INT_INT_PROC m_Size = new VOID_GET_INT_INT_INT_PROC(RenderFrame.OnGetSize);
    internal static readonly VOID_SET_INT_INT_INT_PROC m_SetImageSize = new VOID_SET_INT_INT_INT_PROC(RenderFrame.OnSetImageSize);
    internal static readonly VOID_INT_BOOL_PROC m_Refresh = new VOID_INT_BOOL_PROC(RenderFrame.OnRefresh);
    internal static readonly SAVE_RENDER_IMAGE_AS_PROC m_SaveAs = new SAVE_RENDER_IMAGE_AS_PROC(RenderFrame.OnSaveAs);
    internal static readonly BOOL_INT_PROC m_CopyToClipboard = new BOOL_INT_PROC(RenderFrame.OnCopyToClipboard);
    internal static readonly PICK_RECTANGLE_ON_IMAGE_PROC m_PickRectangle = new PICK_RECTANGLE_ON_IMAGE_PROC(RenderFrame.PickRectangleOnImage);
    internal static readonly PICK_POINT_ON_IMAGE_PROC m_PickPoint = new PICK_POINT_ON_IMAGE_PROC(RenderFrame.PickPointOnImage);

    /// <summary>
    /// True registers all fourteen callbacks with the native frame layer; false passes null for
    /// each, so native code stops calling into these handlers.
    /// </summary>
    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        UnsafeNativeMethods.Rdk_RenderFrame_SetCallbacks(
          RenderFrame.m_Delete,
          RenderFrame.m_Create,
          RenderFrame.m_Destroy,
          RenderFrame.m_SetVisibility,
          RenderFrame.m_StartRendering,
          RenderFrame.m_IsRendering,
          RenderFrame.m_StopRendering,
          RenderFrame.m_Size,
          RenderFrame.m_SetImageSize,
          RenderFrame.m_Refresh,
          RenderFrame.m_SaveAs,
          RenderFrame.m_CopyToClipboard,
          RenderFrame.m_PickPoint,
          RenderFrame.m_PickRectangle);
      }
      else
      {
        UnsafeNativeMethods.Rdk_RenderFrame_SetCallbacks(
          null,
          null,
          null,
          null,
          null,
          null,
          null,
          null,
          null,
          null,
          null,
          null,
          null,
          null);
      }
    }

  }
}
#pragma warning restore CA1416
