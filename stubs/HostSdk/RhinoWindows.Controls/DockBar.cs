// Stand-in for the host SDK's dock bar: a container for a part's control that docks at a side of the main frame or
// floats. This host has no main frame, so a bar keeps its state (side or floating, position, sizes, shown or hidden)
// and its content control, and the host program can reach the content of a bar that shows. Bars are found by id.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RhinoWindows.Controls
{
  public class DockBar
  {
    static readonly Dictionary<Guid, DockBar> g_bars = new Dictionary<Guid, DockBar>();

    Guid m_id;
    bool m_floating;
    DockBarDockLocation m_location = DockBarDockLocation.Top;
    Point m_float_point;
    uint m_float_style;

    public DockBar(Rhino.PlugIns.PlugIn plugIn, Guid id, string name)
    {
      m_id = id;
      Text = name;
    }

    /// <summary>The bars that are made and show, with their content.</summary>
    internal static IEnumerable<DockBar> Showing => g_bars.Values.Where(b => b.IsVisible);

    internal Control Content { get; private set; }

    public Guid Id
    {
      get { return m_id; }
      set
      {
        if (g_bars.TryGetValue(m_id, out var bar) && bar == this)
        {
          g_bars.Remove(m_id);
          g_bars[value] = this;
        }
        m_id = value;
      }
    }

    public string Text { get; set; }

    /// <summary>Makes the bar known by its id, docked or floating as asked; false when another bar has the id.</summary>
    public bool Create(DockBarCreateOptions options)
    {
      if (DockBarIdInUse(m_id))
        return false;
      g_bars[m_id] = this;
      m_floating = options.DockLocation == DockBarDockLocation.Floating || options.DockLocation == DockBarDockLocation.FloatingOnly;
      if (m_floating)
        m_float_point = options.FloatPoint;
      else
        m_location = options.DockLocation;
      IsVisible = options.Visible;
      return true;
    }

    /// <summary>Forgets a bar the native side destroyed.</summary>
    internal static void Destroy(Guid id) => g_bars.Remove(id);

    protected void SetContentControl(Control control) => Content = control;

    public bool IsVisible { get; private set; }
    public bool IsFloating => m_floating;
    public bool IsDocked => !m_floating;
    public bool IsDockedLeft => IsDocked && m_location == DockBarDockLocation.Left;
    public bool IsDockedRight => IsDocked && m_location == DockBarDockLocation.Right;
    public bool IsDockedTop => IsDocked && m_location == DockBarDockLocation.Top;
    public bool IsDockedBottom => IsDocked && m_location == DockBarDockLocation.Bottom;
    public bool IsDockedVertically => IsDockedLeft || IsDockedRight;
    public bool IsDockedHorizontally => IsDockedTop || IsDockedBottom;
    public DockBarDockLocation DockLocation => m_floating ? DockBarDockLocation.Floating : m_location;

    public void Show() => IsVisible = true;

    public void Hide() => IsVisible = false;

    public void Dock(DockBarDockLocation location)
    {
      if (location == DockBarDockLocation.Floating || location == DockBarDockLocation.FloatingOnly)
      {
        Float(m_float_point);
        return;
      }
      m_floating = false;
      m_location = location;
      DockBarLocationChanged?.Invoke(this, new DockBarDockLocationEventArgs(location));
    }

    public void Float(Point point)
    {
      m_floating = true;
      m_float_point = point;
      DockBarLocationChanged?.Invoke(this, new DockBarDockLocationEventArgs(DockBarDockLocation.Floating));
    }

    /// <summary>Floats a docked bar at its last floating position, docks a floating one at its last side.</summary>
    public void ToggleDocking()
    {
      if (m_floating)
        Dock(m_location);
      else
        Float(m_float_point);
      EndToggleDocking?.Invoke(this, EventArgs.Empty);
    }

    public void ResizeFloating(Size size) => Sizes.Floating = size;

    /// <summary>A drag starts and, with no mouse to follow here, ends where it started.</summary>
    public void StartDrag(Point screenPoint)
    {
      var e = new CancelEventArgs();
      BeginDrag?.Invoke(this, e);
      if (!e.Cancel)
        EndDrag?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The frame window the bar is in: none here.</summary>
    public IWin32Window GetDockingFrame() => null;

    /// <summary>Moves a floating position that is off every screen back onto the virtual screen.</summary>
    public void ForceOnScreen()
    {
      var screen = SystemInformation.VirtualScreen;
      m_float_point = new Point(Math.Max(screen.Left, Math.Min(screen.Right - 1, m_float_point.X)), Math.Max(screen.Top, Math.Min(screen.Bottom - 1, m_float_point.Y)));
    }

    /// <summary>A bar floats at once here; none waits to float.</summary>
    public bool IsDelayFloating => false;

    public bool GetDelayFloatInfo(ref DockBarInfo info) => false;

    public void GetBarInfo(ref DockBarInfo info)
    {
      info.Visible = IsVisible;
      info.Floating = m_floating;
      info.MruDockId = (uint)m_location;
      info.MruFloatStyle = m_float_style;
      info.MruDockPos = new Rectangle(Point.Empty, m_location == DockBarDockLocation.Left || m_location == DockBarDockLocation.Right ? Sizes.DockedRightOrLeft : Sizes.DockedTopOrButtom);
      info.MruFloatPos = m_float_point;
    }

    public void SetBarInfo(DockBarInfo info)
    {
      IsVisible = info.Visible;
      m_floating = info.Floating;
      if (info.MruDockId <= (uint)DockBarDockLocation.Bottom)
        m_location = (DockBarDockLocation)info.MruDockId;
      m_float_style = info.MruFloatStyle;
      m_float_point = info.MruFloatPos;
      if (!info.MruDockPos.IsEmpty)
      {
        if (m_location == DockBarDockLocation.Left || m_location == DockBarDockLocation.Right)
          Sizes.DockedRightOrLeft = info.MruDockPos.Size;
        else
          Sizes.DockedTopOrButtom = info.MruDockPos.Size;
      }
    }

    /// <summary>There is no frame to lay out here.</summary>
    public void RecalcLayout() { }

    /// <summary>There is no main frame to lay out here.</summary>
    public static void RecalcRhinoLayout() { }

    protected DockBarSizes Sizes { get; } = new DockBarSizes();
    protected DockBarSizes MinimumSizes { get; } = new DockBarSizes();
    protected DockBarSizes InitialSizes { get; } = new DockBarSizes();

    readonly HashSet<DockBarCaptionButton> m_hidden_buttons = new HashSet<DockBarCaptionButton>();

    protected void HideCaptionButton(DockBarCaptionButton button) => m_hidden_buttons.Add(button);

    protected void ShowCaptionButton(DockBarCaptionButton button) => m_hidden_buttons.Remove(button);

    protected bool ShowNameWhenDockedAtLeftOrRight { get; set; } = true;
    protected bool ForwardMouseWheelToCursorWindow { get; set; }
    protected int BorderSize { get; set; } = 1;
    protected int EdgeSize => BorderSize;
    /// <summary>The grip a docked bar is dragged by, in pixels.</summary>
    protected int GripperSize => 6;

    /// <summary>The frame around the content: a floating bar's border and caption, a docked bar's edge and grip.</summary>
    protected Size CalculateNonClientBorderSize(DockBarDockLocation location, bool includeCaption)
    {
      if (location == DockBarDockLocation.Floating || location == DockBarDockLocation.FloatingOnly)
        return new Size(2 * EdgeSize, 2 * EdgeSize + (includeCaption ? SystemInformation.ToolWindowCaptionHeight : 0));
      return new Size(EdgeSize, GripperSize + EdgeSize);
    }

    public event EventHandler<DockBarDockLocationEventArgs> DockBarLocationChanged;
    public event EventHandler EndToggleDocking;
    public event CancelEventHandler BeginDrag;
    public event EventHandler EndDrag;
    public event EventHandler EndStretchDocked;

    /// <summary>Whether the content fits a docked size: at least the minimum size of that orientation.</summary>
    public virtual bool FitsEntirelyInArea(bool dockedHorizontally, Size size)
    {
      var min = dockedHorizontally ? MinimumSizes.DockedTopOrButtom : MinimumSizes.DockedRightOrLeft;
      return size.Width >= min.Width && size.Height >= min.Height;
    }

    /// <summary>How much a docked size exceeds the minimum size of that orientation.</summary>
    public virtual Size AvailableExtraSpace(bool dockedHorizontally, Size size)
    {
      var min = dockedHorizontally ? MinimumSizes.DockedTopOrButtom : MinimumSizes.DockedRightOrLeft;
      return new Size(Math.Max(0, size.Width - min.Width), Math.Max(0, size.Height - min.Height));
    }

    public virtual Rectangle DockingTrackingRectangle(bool horizontal, Rectangle tracking) => tracking;

    /// <summary>The bar's size as it is now: floating, or docked at its side.</summary>
    public virtual Size CalcDynamicLayout(int length, uint mode) => m_floating ? Sizes.Floating : CalcFixedLayout(false, IsDockedHorizontally);

    public virtual Size CalcFixedLayout(bool stretch, bool horizontal) => horizontal ? Sizes.DockedTopOrButtom : Sizes.DockedRightOrLeft;

    /// <summary>Docked windows can't be dragged while locked.</summary>
    public static bool LockDockedWindows { get; set; }

    public static bool DockBarIdInUse(Guid id) => g_bars.ContainsKey(id);

    public static void Show(Guid id) => Show(id, true);

    public static void Show(Guid id, bool useShowHide)
    {
      if (g_bars.TryGetValue(id, out var bar))
        bar.Show();
    }

    public static void Hide(Guid id) => Hide(id, true);

    public static void Hide(Guid id, bool useShowHide)
    {
      if (g_bars.TryGetValue(id, out var bar))
        bar.Hide();
    }

    public static void Dock(Guid id, DockBarDockLocation location)
    {
      if (g_bars.TryGetValue(id, out var bar))
        bar.Dock(location);
    }

    public static void Float(Guid id, Point point)
    {
      if (g_bars.TryGetValue(id, out var bar))
        bar.Float(point);
    }
  }
}
