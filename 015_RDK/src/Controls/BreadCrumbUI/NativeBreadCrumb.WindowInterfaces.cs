/*
 * Wraps a native breadcrumb control pointer so it can be used through IBreadCrumb and the window
 * interfaces. Window members forward to IRhinoUiWindow native calls on CppPointer, while the
 * background color and top margin go through IRhinoUiHolder calls. The color accessors, Rebuild
 * and the explicit IBreadCrumb.BackgroundColor throw NotSupportedException, so only the public
 * BackgroundColor setter changes the color. Height and Hidden return fixed values, and Dispose
 * does nothing.
 */
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.UI.Controls;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino;
using System;

namespace RDK.Controls.BreadCrumbUI
{
  internal sealed class NativeBreadCrumb : IBreadCrumb, IRhRdkBreadcrumbCtrl, IWindow, IHasCppImplementation, IDisposable
  {
    public void Dispose()
    {
    }

    public void Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC)
    {
      // The rectangle is passed as its left, top, right and bottom edges, not as position and
      // size.
      UnsafeNativeMethods.IRhinoUiWindow_Move(CppPointer, rect.Left, rect.Top, rect.Right, rect.Bottom, bRepaint, bRepaintNC);
    }

    public bool Created => UnsafeNativeMethods.IRhinoUiWindow_IsCreated(CppPointer);

    public bool Shown
    {
      get => UnsafeNativeMethods.IRhinoUiWindow_IsShown(CppPointer);
      set => UnsafeNativeMethods.IRhinoUiWindow_Show(CppPointer, value);
    }

    public bool Enabled
    {
      get => UnsafeNativeMethods.IRhinoUiWindow_IsEnabled(CppPointer);
      set => UnsafeNativeMethods.IRhinoUiWindow_Enable(CppPointer, value);
    }

    public Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        using (var name = new StringHolder())
        using (var local = new StringHolder())
        {
          IntPtr pName = name.NonConstPointer();
          // The caption is read twice: the call with true fills the first, English part of the
          // pair and the call with false fills the localized part.
          UnsafeNativeMethods.IRhinoUiWindow_Caption(CppPointer, pName, true);
          IntPtr pLocalizedName = local.NonConstPointer();
          UnsafeNativeMethods.IRhinoUiWindow_Caption(CppPointer, pLocalizedName, false);
          return new Rhino.UI.LocalizeStringPair(name.ToString(), local.ToString());
        }
      }
    }

    public IntPtr Parent
    {
      // The getter returns the parent last assigned; the setter also re-parents it through the
      // native call.
      get => m_parent;
      set { m_parent = value; UnsafeNativeMethods.IRhinoUiWindow_SetParent(CppPointer, value); }
    }

    internal IntPtr m_p_cpp = System.IntPtr.Zero;
    private IntPtr m_parent = System.IntPtr.Zero;

    /// <summary>
    /// Stores the native pointer that every forwarding call passes on.
    /// </summary>
    public NativeBreadCrumb(IntPtr native_ptr)
    {
      m_p_cpp = native_ptr;
    }

    public IntPtr Window => UnsafeNativeMethods.IRhinoUiWindow_GetWindow(CppPointer);

    /// <summary>
    /// The IBreadCrumb view of BackgroundColor throws on both get and set; the class's own
    /// write-only BackgroundColor below is the path that changes the color.
    /// </summary>
    System.Drawing.Color IBreadCrumb.BackgroundColor
    {
      get => throw new NotSupportedException ();
      set => throw new NotSupportedException ();
    }
    
    public System.Drawing.Color BackgroundColor { 
      // The color is sent to the native holder as a 32-bit ARGB integer.
      set => UnsafeNativeMethods.IRhinoUiHolder_SetBackgroundColor(m_p_cpp, value.ToArgb()); }

    public int TopMargin
    {
      // Index 0 selects the top margin in the holder's margin calls.
      get => UnsafeNativeMethods.IRhinoUiHolder_GetMargin (m_p_cpp, 0);
      set => UnsafeNativeMethods.IRhinoUiHolder_SetMargin(m_p_cpp, 0, value);
    }
    
    /// <summary>
    /// Height is a fixed 100 and Hidden is always false; neither one asks the native control.
    /// </summary>
    public int Height => 100;
    public bool Hidden => false;

    private RdkBreadCrumbViewModel m_viewmodel;
    
    /// <summary>
    /// The view model is only stored here; nothing in this class reads it.
    /// </summary>
    public RdkBreadCrumbViewModel ViewModel
    {
      get => m_viewmodel;
      set => m_viewmodel = value;
    }

    public void ViewModelActivated()
    {
    }

    public void Rebuild()
    {
      throw new NotSupportedException ();
    }

    public System.Drawing.Color TextColor()
    {
      throw new NotSupportedException ();
    }

    public void SetTextColor(System.Drawing.Color c)
    {
      throw new NotSupportedException ();
    }

    public System.Drawing.Color GrayTextColor()
    {
      throw new NotSupportedException ();
    }

    public void SetGrayTextColor(System.Drawing.Color c)
    {
      throw new NotSupportedException ();
    }

    public System.Drawing.Color TopHotColor()
    {
      throw new NotSupportedException ();
    }

    public void SetTopHotColor(System.Drawing.Color c)
    {
      throw new NotSupportedException ();
    }

    public System.Drawing.Color BottomHotColor()
    {
      throw new NotSupportedException ();
    }

    public void SetBottomHotColor(System.Drawing.Color c)
    {
      throw new NotSupportedException ();
    }

    public System.Drawing.Color BorderColor()
    {
      throw new NotSupportedException ();
    }

    public void SetBorderColor(System.Drawing.Color c)
    {
      throw new NotSupportedException ();
    }

    public IntPtr CppPointer => m_p_cpp;
  }
}
