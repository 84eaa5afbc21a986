/*
 * Wraps Win32 calls from User32 and Gdi32 for the toolbar code: window placement and regions, key
 * state, finding the WinForms control under a screen point, window rectangles, menu editing, the
 * elevation shield on buttons, and screen DPI scaling. Native structs stay private, and public
 * overloads convert them to System.Drawing and WinForms types. The shared static state is two
 * fields: the keyboard callback, which is bridged to RhinoApp.KeyboardEvent, and a DPI value that
 * is read once from the screen device context and then cached.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Rhino;

namespace Toolbars
{
  static class RhInteropServices
  {
    #region windows constants
    /// <summary>
    /// These SWP flags are combined with bitwise OR into the nFlags argument of SetWindowPos.
    /// </summary>
    public const uint SWP_NOMOVE = 0x2;
    public const uint SWP_NOZORDER = 0x4;
    public const uint SWP_NOREDRAW = 0x8;
    public const uint SWP_NOACTIVATE = 0x10;
    public const uint SWP_FRAMECHANGED = 0x20;  /* The frame changed: send WM_NCCALCSIZE */
    public const uint SWP_SHOWWINDOW = 0x40;
    public const uint SWP_HIDEWINDOW = 0x80;
    public const uint SWP_NOCOPYBITS = 0x100;
    public const uint SWP_NOOWNERZORDER = 0x200; /* Don't do owner Z ordering */
    public const uint SWP_NOSENDCHANGING = 0x400; /* Don't send WM_WINDOWPOSCHANGING */
    /// <summary>
    /// Aliases that carry the same bit as the flag they name, so either spelling sets the same bit.
    /// </summary>
    public const uint SWP_DRAWFRAME = SWP_FRAMECHANGED;
    public const uint SWP_NOREPOSITION = SWP_NOOWNERZORDER;
    public const uint SWP_DEFERERASE = 0x2000;
    public const uint SWP_ASYNCWINDOWPOS = 0x4000;
    #endregion

    #region Keyboard Hook
    /// <summary>
    /// Shared by SetKeyboardHook, which assigns it, and RhinoAppKeyboardEvent, which invokes it;
    /// null means no hook is active.
    /// </summary>
    static System.Action m_keyboard_hook_callback;
    #endregion

    public const int WS_EX_COMPOSITED = 0x02000000;

    /// <summary>
    /// These are the special hWndInsertAfter values for SetWindowPos, and each get builds a new
    /// IntPtr.
    /// </summary>
    public static IntPtr HWND_TOP { get { return new IntPtr(0); } }
    public static IntPtr HWND_BOTTOM { get { return new IntPtr(1); } }
    public static IntPtr HWND_TOPMOST { get { return new IntPtr(-1); } }
    public static IntPtr HWND_NOTOPMOST { get { return new IntPtr(-2); } }

    [DllImport("Gdi32", SetLastError = true, CharSet = CharSet.Auto)]
    public extern static int DeleteObject(IntPtr hObj);

    [DllImport("User32", SetLastError = true)]
    public extern static int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint nFlags);

    [DllImport("user32.dll")]
    public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, int bRedraw);

    [DllImport("User32", SetLastError = true)]
    public extern static int IsWindowVisible(IntPtr hWnd);

    public const uint WM_KEYDOWN = 0x100;
    public const uint WM_KEYUP = 0x101;
    public const uint WM_SYSKEYDOWN = 0x0104;
    public const uint WM_ERASEBKGND = 0x14;

    public const uint VK_SHIFT = 0x10;
    public const uint VK_CONTROL = 0x11;
    public const uint VK_ESCAPE = 0x1B;

    [DllImport("User32", SetLastError = true)]
    extern static short GetKeyState(int vKey);

    /// <summary>
    /// Holds a snapshot of one key's state, produced by GetKeyState(Keys) below.
    /// </summary>
    internal struct KeyStateInfo
    {
      /// <summary>
      /// Chaining to this() zero-initializes the struct so the auto-property setters may be used in
      /// the constructor.
      /// </summary>
      public KeyStateInfo(Keys key, bool ispressed, bool istoggled) : this()
      {
        Key = key;
        IsPressed = ispressed;
        IsToggled = istoggled;
      }
      /// <summary>
      /// The <see cref="System.Windows.Forms.Keys"/> value whose state this structure represents.
      /// </summary>
      public Keys Key { get; private set; }
      /// <summary>
      /// true if the key is down; otherwise, false.
      /// </summary>
      public bool IsPressed { get; private set; }
      /// <summary>
      /// In the case of "toggle" keys such as CapsLock, true if the toggle is on.
      /// In the case of non-toggle keys, this value is irrelevant.
      /// </summary>
      public bool IsToggled { get; private set; }
    }

    /// <summary>
    /// Converts the Keys value to an int virtual-key code, reads the raw 16-bit state, and turns it
    /// into pressed and toggled flags.
    /// </summary>
    public static KeyStateInfo GetKeyState(Keys key)
    {
      // Obtain information about a "toggle" key.
      short keyState = GetKeyState((int)key);
      byte[] state = BitConverter.GetBytes(keyState);
      // A set bit 15 makes the short negative, so a negative value means the key is down.
      bool isPressed = keyState < 0;

      // For normal keys, KeyIsDown, the high bit of the value is set (bit 15)
      // and so the integer value is negative.
      // For "toggle" keys such as CapsLock, the low bit is set (bit 0) if the key is toggled.
      bool isToggled = isPressed
         ? (state[0] + keyState) != 0
         : (state[0]) != 0;

      return new KeyStateInfo(key, isPressed, isToggled);
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct POINTSTRUCT
    {
      public int x;
      public int y;
    }

    [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
    static extern IntPtr WindowFromPoint([In] POINTSTRUCT pt);

    /// <summary>
    /// Expects screen coordinates; it returns null when no window lies under the point, and
    /// Control.FromHandle also yields null for a window that is not a WinForms control.
    /// </summary>
    public static Control WindowFromPoint(Point point)
    {
      var hwnd = WindowFromPoint(new POINTSTRUCT { x = point.X, y = point.Y });
      if (hwnd == IntPtr.Zero)
      {
        return null;
      }
      return Control.FromHandle(hwnd);
    }

    #region IsCursorInThisWindow
    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
      public int left;
      public int top;
      public int right;
      public int bottom;
    }

    [DllImport("User32", SetLastError = true, EntryPoint = "GetWindowRect")]
    extern static int GetWindowRectNative(IntPtr hWnd, ref RECT lpRect);

    /// <summary>
    /// lpRect is overwritten only when the native call succeeds; on a zero result it keeps its
    /// prior value and the zero is returned to the caller.
    /// </summary>
    public static int GetWindowRect(IntPtr hWnd, ref Rectangle lpRect)
    {
      var rc = new RECT();
      int result = GetWindowRectNative(hWnd, ref rc);
      if (result != 0)
        lpRect = Rectangle.FromLTRB(rc.left, rc.top, rc.right, rc.bottom);
      return result;
    }

    [DllImport("User32", SetLastError = true)]
    public extern static IntPtr GetParent(IntPtr hWnd);

    [DllImport("User32", SetLastError = true)]
    public extern static int BringWindowToTop(IntPtr hWnd);

    [DllImport("User32", SetLastError = true)]
    public extern static int ScreenToClient(IntPtr hWnd, ref Point lpPoint);
    #endregion

    #region Button Elevation

    /// <summary>
    /// Stores the callback first, so the handler sees the new value. A non-null hook subscribes
    /// RhinoAppKeyboardEvent, and null unsubscribes it.
    /// </summary>
    public static void SetKeyboardHook(System.Action hook)
    {
      m_keyboard_hook_callback = hook;
      try
      {
        if (m_keyboard_hook_callback != null)
          RhinoApp.KeyboardEvent += RhinoAppKeyboardEvent;
        else
          RhinoApp.KeyboardEvent -= RhinoAppKeyboardEvent;
      }
      catch (Exception ex)
      {
        // Failures are reported to Rhino rather than rethrown, so the caller continues.
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// The key code is ignored, and every Rhino keyboard event simply fires the stored callback
    /// when one is set.
    /// </summary>
    static void RhinoAppKeyboardEvent(int key)
    {
      if (m_keyboard_hook_callback != null)
        m_keyboard_hook_callback();
    }

    [DllImport("User32", SetLastError = true)]
    public extern static int SetMenuItemBitmaps(IntPtr hMenu, uint uPosition, uint uFlags, IntPtr hBitmapUnchecked, IntPtr hBitmapChecked);

    [DllImport("User32", SetLastError = true)]
    public extern static int DeleteMenu(IntPtr hMenu, uint uPosition, uint uFlags);

    [DllImport("User32", SetLastError = true)]
    public extern static int DrawMenuBar(IntPtr hWnd);

    public const uint LM_STRETCH = 0x1;
    public const uint LM_HORZ = 0x2;
    public const uint LM_MRUWIDTH = 0x4;
    public const uint LM_HORZDOCK = 0x8;
    public const uint LM_VERTDOCK = 0x10;
    public const uint LM_LENGTHY = 0x20;
    public const uint LM_COMMIT = 0x40;

    public const uint MF_BYCOMMAND = 0x0;
    public const uint MF_BYPOSITION = 0x400;

    /// <summary>The menu flags by name.</summary>
    public static class MF
    {
      /// <summary>
      /// Exposes MF_BYPOSITION under a short name, as in MF.BYPOSITION.
      /// </summary>
      public const uint BYPOSITION = MF_BYPOSITION;
    }

    /// <summary>Button control messages.</summary>
    static class BCM
    {
      public const uint BCM_SETSHIELD = 0x160C;
    }

    [DllImport("User32", SetLastError = true)]
    public extern static IntPtr LoadCursorFromFile(string fileName);

    // SendMessage w/ IntPtr-sized values.
    [DllImport("user32.dll")]
    static extern IntPtr SendMessageW(HandleRef hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// A null button is ignored. The button gets FlatStyle.System, then the message with lParam 1
    /// turns the shield on; reading b.Handle creates the handle if it does not exist yet.
    /// </summary>
    public static void EnableElevateIcon_BCM_SETSHIELD(Button b)
    {
      if (b == null) return;
      // For a standard button, FlatStyle.System does that.
      // For a toolbar item, we must directly send a message.
      b.FlatStyle = FlatStyle.System;

      SendMessageW(new HandleRef(b, b.Handle), BCM.BCM_SETSHIELD, IntPtr.Zero, new IntPtr(1));
    }
    #endregion Button Elevation

    #region Windows DPI Helpers
    [DllImport("gdi32.dll")]
    static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    /// <summary>
    /// Cache for ScreenDpi; zero means it has not been read yet.
    /// </summary>
    static int g_dpi;

    /// <summary>
    /// Each side is multiplied by DpiScale and truncated. For example, 24x24 at 144 DPI gives
    /// 36x36, and a width of 25 gives 37, not 37.5.
    /// </summary>
    public static Size ScaleSizeForDpi(Size size)
    {
      double d = DpiScale;
      double h = size.Height * d;
      return new Size(((int)(size.Width * d)), ((int)h));
    }

    /// <summary>
    /// Computed against the 96 DPI baseline, so 96 gives 1.0 and 144 gives 1.5.
    /// </summary>
    public static double DpiScale
    {
      get
      {
        var dpi = ScreenDpi();
        return 1.0 * dpi / 96.0;
      }
    }
    public static bool DpiScaleIsOne
    {
      get
      {
        var dpi = ScreenDpi();
        return dpi == 96;
      }
    }

    /// <summary>
    /// Reads the horizontal DPI of the screen DC once, releases the DC, and snaps the value before
    /// caching it.
    /// </summary>
    private static int ScreenDpi()
    {
      if (0 == g_dpi)
      {
        // http://msdn.microsoft.com/en-us/library/ms533690
        var hdc = GetDC(IntPtr.Zero);
        g_dpi = GetDeviceCaps(hdc, 88);  // 88: LOGPIXELSX
        ReleaseDC(IntPtr.Zero, hdc);
        double r = g_dpi / 96.0;
        // Ratios below 1.49 snap to 96 and those below 1.99 snap to 144. For example, 120 becomes
        // 96 and 168 becomes 144, while 192 (ratio 2.0) is kept as read.
        if (r < 1.49) g_dpi = 96;
        else if (r < 1.99) g_dpi = 144;
      }

      return g_dpi;
    }

    [DllImport("user32.dll")]
    static extern IntPtr GetDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);
    #endregion
  }
}
