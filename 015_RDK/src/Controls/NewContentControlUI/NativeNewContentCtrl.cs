/*
 * Presents a native new-content control through INewContentCtrl by forwarding each window
 * operation to UnsafeNativeMethods calls on one pointer given to the constructor. Window calls go
 * through CppPointer, while colour and margin calls read m_p_cpp directly, which holds the same
 * pointer. Dispose frees nothing. The only managed state is the stored parent handle and the view
 * model.
 */
using System;
using System.Drawing;
using Rhino.Runtime.InteropWrappers;

namespace RDK.Controls.NewContentControlUI
{
  internal sealed class NativeNewContentCtrl : INewContentCtrl
  {
    internal IntPtr m_p_cpp = IntPtr.Zero;
    private IntPtr m_parent = IntPtr.Zero;

    public NativeNewContentCtrl(IntPtr native_ptr)
    {
      m_p_cpp = native_ptr;
    }

    public void Dispose()
    {
      // do nothing         
    }

    public IntPtr Window
    {
      get 
      {
        return UnsafeNativeMethods.IRhinoUiWindow_GetWindow(CppPointer);
      }
    }

    public void Move(Rectangle rect, bool bRepaint, bool bRepaintNC)
    {
      // The rectangle is passed as edges, not as a size: a rect at (10,20) sized 100x50 goes as
      // 10, 20, 110, 70.
      UnsafeNativeMethods.IRhinoUiWindow_Move(CppPointer, rect.Left, rect.Top, rect.Right, rect.Bottom, bRepaint, bRepaintNC);
    }

    public bool Created
    {
      get 
      { 
        return UnsafeNativeMethods.IRhinoUiWindow_IsCreated(CppPointer);
      }
    }

    public bool Shown
    {
      get 
      {
        return UnsafeNativeMethods.IRhinoUiWindow_IsShown(CppPointer);
      }
      set 
      {
        UnsafeNativeMethods.IRhinoUiWindow_Show(CppPointer, value);
      }
    }

    public bool Enabled
    {
      get 
      {
        return UnsafeNativeMethods.IRhinoUiWindow_IsEnabled(CppPointer);
      }
      set 
      {
        UnsafeNativeMethods.IRhinoUiWindow_Enable(CppPointer, value);
      }
    }

    public Color BackgroundColor
    {

      set
      {
        // ToArgb packs the colour into one int as alpha, red, green, blue, so Color.Red arrives as
        // 0xFFFF0000. The property has no getter.
        UnsafeNativeMethods.IRhinoUiHolder_SetBackgroundColor(m_p_cpp, value.ToArgb());

      }
    }

    public Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        // Both string holders are released once their text has been read into the pair.
        using (var sh = new StringHolder())
        {
          using (var lsh = new StringHolder())
          {
            IntPtr ptr = sh.NonConstPointer();
            // The call with true fills sh and the call with false fills lsh. They become the
            // pair's first and second values, in that order.
            UnsafeNativeMethods.IRhinoUiWindow_Caption(CppPointer, ptr, true);
            IntPtr lc = lsh.NonConstPointer();
            UnsafeNativeMethods.IRhinoUiWindow_Caption(CppPointer, lc, false);
            return new Rhino.UI.LocalizeStringPair(sh.ToString(), lsh.ToString());
          }
        }
      }
    }

    public IntPtr Parent
    {
      get
      {
        // The getter returns the parent handle last passed to the setter.
        return m_parent;
      }
      set
      {
        // The handle is stored first so the getter can answer without asking the native window.
        m_parent = value;
        UnsafeNativeMethods.IRhinoUiWindow_SetParent(CppPointer, value);
      }
    }

    public int TopMargin
    {
      // The Margin.Top value, cast to int, selects which of the holder's margins is read or
      // written.
      get { return UnsafeNativeMethods.IRhinoUiHolder_GetMargin(m_p_cpp, (int)RdkNewContentCtrl.Margin.Top); }

      set { UnsafeNativeMethods.IRhinoUiHolder_SetMargin(m_p_cpp, (int)RdkNewContentCtrl.Margin.Top, value); }
    } // TopMargin

    /// <summary>
    /// Height and Hidden are fixed values and are not read from the native control.
    /// </summary>
    public int Height => 100;

    public bool Hidden => false;

    public RdkNewContentCtrlViewModel ViewModel { get; set; }

    public void ViewModelActivated()
    {

    }

    // The native control selects through its own view model; nothing is selected here.
    public bool SetSelection(Rhino.Render.RenderContentCollection contents) => false;

    public IntPtr CppPointer { get { return m_p_cpp; } }
  }
}
