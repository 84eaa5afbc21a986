// Stand-in for an Eto.Forms platform (none is served): every handler interface is answered by a proxy
// that keeps the properties set on it and returns defaults otherwise. Windows show nothing; a modal
// dialog returns the result the code set; timers elapse while the host waits for the user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eto;

namespace EtoHeadless
{
  public class HeadlessPlatform : Platform
  {
    public override string ID => "Headless";

    public override bool IsDesktop => true;

    public HeadlessPlatform()
    {
      foreach (var type in typeof(Platform).Assembly.GetTypes())
      {
        // Widgets' handlers and the shared ones (system colours, icon frames, ...), which widgets reach too.
        if (type.IsInterface && type.IsNested && !type.ContainsGenericParameters && (typeof(Widget.IHandler).IsAssignableFrom(type) || type.Name.EndsWith("Handler")))
        {
          var create = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create)).MakeGenericMethod(type, typeof(HandlerProxy));
          Add(type, () => create.Invoke(null, null));
        }
      }
      Add<Eto.Drawing.Fonts.IHandler>(() => new HeadlessFonts());
      // A message box is no widget: it shows its text (HeadlessPlatform.ShowMessage), and its answer is none of its buttons.
      Add<Eto.Forms.MessageBox.IHandler>(() => DispatchProxy.Create<Eto.Forms.MessageBox.IHandler, HandlerProxy>());
      // There is one clipboard: what one Clipboard puts on it another reads back (it is not the system's clipboard).
      var clipboard = DispatchProxy.Create<Eto.Forms.Clipboard.IHandler, HandlerProxy>();
      Add<Eto.Forms.Clipboard.IHandler>(() => clipboard);
    }

    /// <summary>The modeless windows open (shown and not closed).</summary>
    public static readonly List<Eto.Forms.Window> Windows = new List<Eto.Forms.Window>();

    /// <summary>The context menu shown last, open until one of its items is clicked (the host clicks it).</summary>
    public static Eto.Forms.ContextMenu ContextMenu;

    /// <summary>The control that has the focus (none until one is focused).</summary>
    public static Eto.Forms.Control Focused;

    /// <summary>Shows a message box's caption and text; the host sets it.</summary>
    public static Action<string, string> ShowMessage;

    /// <summary>Takes the user's clicks in a modal dialog while it is open (until the function says it closed); the host sets it.</summary>
    public static Action<Eto.Forms.Window, Func<bool>> ModalLoop;

    /// <summary>Reads the file (or folder) name a file or folder dialog of that title is given; null or empty cancels it; the host sets it.</summary>
    public static Func<string, string> AskFileName;

    /// <summary>The timers started and not stopped, with when each was started or last elapsed.</summary>
    public static readonly Dictionary<Eto.Forms.UITimer, DateTime> Timers = new Dictionary<Eto.Forms.UITimer, DateTime>();

    /// <summary>
    /// The application waits for the user (the host reads a line): each timer started whose interval has passed elapses,
    /// as a platform's do while it waits; a user takes a second for a line, so a timer of a second or less has. A timer
    /// whose event throws stops.
    /// </summary>
    public static void Idle()
    {
      foreach (var timer in Timers.Keys.ToList())
        if (Timers.TryGetValue(timer, out var since) && (timer.Interval <= 1 || DateTime.Now >= since.AddSeconds(timer.Interval)))
        {
          Timers[timer] = DateTime.Now;
          try { ((Eto.Forms.UITimer.ICallback)((ICallbackSource)timer).Callback).OnElapsed(timer, EventArgs.Empty); }
          catch
          {
            Timers.Remove(timer);
            throw;
          }
        }
    }

    /// <summary>Held by the user-interface thread (the host's command line) while it runs, and by an action another thread
    /// hands to it: that action waits until the thread waits (HeadlessPlatform.Wait), as a platform's message loop takes it
    /// up only then (after five seconds it runs anyway: a thread that waits for it is not left hanging).</summary>
    internal static readonly object UserInterfaceWork = new object();

    /// <summary>The calling thread is the user-interface thread from now on (the host's command line starts).</summary>
    public static void EnterUserInterface() => System.Threading.Monitor.Enter(UserInterfaceWork);

    /// <summary>The user-interface thread's work ends (the host's command line ends).</summary>
    public static void ExitUserInterface() => System.Threading.Monitor.Exit(UserInterfaceWork);

    /// <summary>The user-interface thread waits (for the user's line, for work it started): meanwhile what other threads
    /// hand to it runs.</summary>
    public static void Wait(Action wait)
    {
      var held = 0;
      for (; System.Threading.Monitor.IsEntered(UserInterfaceWork); held++)
        System.Threading.Monitor.Exit(UserInterfaceWork);
      try { wait(); }
      finally
      {
        for (; held > 0; held--)
          System.Threading.Monitor.Enter(UserInterfaceWork);
      }
    }

    /// <summary>Starts the Eto application on this platform, once.</summary>
    public static void Start()
    {
      if (Eto.Forms.Application.Instance == null)
        new Eto.Forms.Application(new HeadlessPlatform());
    }
  }

  public class HandlerProxy : DispatchProxy
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    /// <summary>A grid's rows: its data store's items; a tree grid's, those it shows (the expanded ones' children after each).</summary>
    IEnumerable<object> Rows()
    {
      IEnumerable<Eto.Forms.ITreeGridItem> TreeRows(Eto.Forms.ITreeGridStore<Eto.Forms.ITreeGridItem> store) =>
        Enumerable.Range(0, store?.Count ?? 0).SelectMany(i => new[] { store[i] }.Concat(store[i].Expanded ? TreeRows(store[i] as Eto.Forms.ITreeGridStore<Eto.Forms.ITreeGridItem>) : Enumerable.Empty<Eto.Forms.ITreeGridItem>()));
      var store = m_values.TryGetValue("DataStore", out var items) ? items : null;
      return store is Eto.Forms.ITreeGridStore<Eto.Forms.ITreeGridItem> tree ? TreeRows(tree) : (store as IEnumerable<object>) ?? Enumerable.Empty<object>();
    }

    /// <summary>Set while no modal dialog of this handler is shown.</summary>
    readonly System.Threading.ManualResetEventSlim m_closed = new System.Threading.ManualResetEventSlim(true);

    /// <summary>What a platform calls once it shows a window (Eto lets its platforms reach it; Eto loaded the window already).</summary>
    static void LoadComplete(Eto.Forms.Window window)
    {
      var control = typeof(Eto.Forms.Control);
      if (!(bool)control.GetProperty("IsLoadComplete", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window))
        control.GetMethod("TriggerLoadComplete", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { EventArgs.Empty });
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
      var name = method.Name;
      // The application runs what is handed to its user-interface thread on the caller's thread, once that thread waits; one
      // at a time, as that one thread would (two searches' list updates don't interleave, nor with a dialog being built).
      if ((name == "Invoke" || name == "AsyncInvoke") && args.Length == 1 && args[0] is Action action && method.DeclaringType == typeof(Eto.Forms.Application.IHandler))
      {
        var taken = System.Threading.Monitor.TryEnter(HeadlessPlatform.UserInterfaceWork, 5000);
        try { action(); }
        finally
        {
          if (taken)
            System.Threading.Monitor.Exit(HeadlessPlatform.UserInterfaceWork);
        }
        return null;
      }
      // A modal dialog, once loaded as a platform loads a window it shows, stays up while its own code closes it (work it
      // shows the progress of), for two seconds at most; then the user's clicks in it are read (HeadlessPlatform.ModalLoop),
      // and one the code leaves open is closed, as a user who does not wait would.
      if (name == "ShowModal" && typeof(Eto.Forms.Dialog.IHandler).IsAssignableFrom(method.DeclaringType))
      {
        m_closed.Reset();
        var dialog = m_values.TryGetValue("Widget", out var widget) ? widget as Eto.Forms.Window : null;
        if (dialog != null)
        {
          LoadComplete(dialog);
          ((Eto.Forms.Control.ICallback)((ICallbackSource)dialog).Callback).OnShown(dialog, EventArgs.Empty);
        }
        HeadlessPlatform.Wait(() => m_closed.Wait(TimeSpan.FromSeconds(2)));
        if (!m_closed.IsSet && dialog != null)
          HeadlessPlatform.ModalLoop?.Invoke(dialog, () => m_closed.IsSet);
        m_closed.Set();
        return null;
      }
      // A file or folder dialog takes the name the user gives it (HeadlessPlatform.AskFileName; an open dialog lists it as its one
      // file): OK with a name, else Cancel.
      if (name == "ShowDialog" && (this is Eto.Forms.FileDialog.IHandler || this is Eto.Forms.SelectFolderDialog.IHandler))
      {
        var title = m_values.TryGetValue("Title", out var dialogTitle) ? dialogTitle as string : null;
        var picked = HeadlessPlatform.AskFileName?.Invoke(string.IsNullOrEmpty(title) ? (this is Eto.Forms.SelectFolderDialog.IHandler ? "Folder" : "File name") : title);
        if (string.IsNullOrEmpty(picked))
          return Eto.Forms.DialogResult.Cancel;
        m_values[this is Eto.Forms.SelectFolderDialog.IHandler ? "Directory" : "FileName"] = picked;
        if (this is Eto.Forms.OpenFileDialog.IHandler)
          m_values["Filenames"] = new[] { picked };
        return Eto.Forms.DialogResult.Ok;
      }
      if (name == "ShowDialog" && method.DeclaringType == typeof(Eto.Forms.MessageBox.IHandler))
        HeadlessPlatform.ShowMessage?.Invoke(m_values.TryGetValue("Caption", out var caption) ? caption as string : null, m_values.TryGetValue("Text", out var text) ? text as string : null);
      // A modeless window is open from Show to Close (HeadlessPlatform.Windows); as a platform does, it is told when it is
      // first shown and when it is closed.
      if (name == "Show" && m_values.TryGetValue("Widget", out var shown) && shown is Eto.Forms.Window window && !HeadlessPlatform.Windows.Contains(window))
      {
        HeadlessPlatform.Windows.Add(window);
        LoadComplete(window);
        ((Eto.Forms.Control.ICallback)((ICallbackSource)window).Callback).OnShown(window, EventArgs.Empty);
      }
      // A context menu shown is told it opens, as a platform tells it.
      if (name == "Show" && this is Eto.Forms.ContextMenu.IHandler && m_values.TryGetValue("Widget", out var menu))
      {
        HeadlessPlatform.ContextMenu = menu as Eto.Forms.ContextMenu;
        ((Eto.Forms.ContextMenu.ICallback)((ICallbackSource)menu).Callback).OnOpening(HeadlessPlatform.ContextMenu, EventArgs.Empty);
      }
      if (name == "Close" && args.Length == 0)
      {
        m_closed.Set();
        if (m_values.TryGetValue("Widget", out var closing) && closing is Eto.Forms.Window open && HeadlessPlatform.Windows.Remove(open))
          ((Eto.Forms.Window.ICallback)((ICallbackSource)open).Callback).OnClosed(open, EventArgs.Empty);
      }
      // A timer runs from Start to Stop (HeadlessPlatform.Idle elapses it).
      if (this is Eto.Forms.UITimer.IHandler && (name == "Start" || name == "Stop") && m_values.TryGetValue("Widget", out var timer))
      {
        if (name == "Start")
          HeadlessPlatform.Timers[(Eto.Forms.UITimer)timer] = DateTime.Now;
        else
          HeadlessPlatform.Timers.Remove((Eto.Forms.UITimer)timer);
        return null;
      }
      // A font family made by name keeps it (its typefaces are not listed here).
      if (name == "Create" && this is Eto.Drawing.FontFamily.IHandler && args.Length == 1 && args[0] is string family)
      {
        m_values["Name"] = m_values["LocalizedName"] = family;
        m_values["Typefaces"] = new Eto.Drawing.FontTypeface[0];
        return null;
      }
      // A bitmap keeps the image it is made from (a stream's or a file's; one made by size is blank): its size and pixels are that image's.
      if (name == "Create" && this is Eto.Drawing.Bitmap.IHandler && (args[0] is System.IO.Stream || args[0] is string || args[0] is int))
      {
        using (var made = args[0] is System.IO.Stream stream ? new System.Drawing.Bitmap(stream) : args[0] is string file ? new System.Drawing.Bitmap(file) : new System.Drawing.Bitmap((int)args[0], (int)args[1]))
        {
          m_values["Pixels"] = new System.Drawing.Bitmap(made);
          m_values["Size"] = new Eto.Drawing.Size(made.Width, made.Height);
        }
        return null;
      }
      if (name == "GetPixel" && m_values.TryGetValue("Pixels", out var kept) && kept is System.Drawing.Bitmap pixels)
      {
        var pixel = pixels.GetPixel((int)args[0], (int)args[1]);
        return Eto.Drawing.Color.FromArgb(pixel.R, pixel.G, pixel.B, pixel.A);
      }
      // Radio buttons made with one as their controller are one group, as a platform's are: checking one unchecks the others.
      if (name == "Create" && this is Eto.Forms.RadioButton.IHandler && m_values.TryGetValue("Widget", out var radio))
      {
        var first = ((HandlerProxy)((args[0] as Eto.Widget) ?? (Eto.Widget)radio).Handler).m_values;
        m_values["Group"] = first.TryGetValue("Group", out var group) ? group : first["Group"] = new List<Eto.Forms.RadioButton>();
        ((List<Eto.Forms.RadioButton>)m_values["Group"]).Add((Eto.Forms.RadioButton)radio);
        return null;
      }
      // A check box or radio button tells of a change of its state, set by the code or a click, as a platform's do.
      if (name == "set_Checked" && m_values.TryGetValue("Widget", out var box) && (box is Eto.Forms.CheckBox || box is Eto.Forms.RadioButton))
      {
        var changed = !Equals(m_values.TryGetValue("Checked", out var was) ? was : false, args[0]);
        m_values["Checked"] = args[0];
        if (args[0] is true && m_values.TryGetValue("Group", out var radios))
          foreach (var other in ((List<Eto.Forms.RadioButton>)radios).Where(r => r.Handler != this && r.Checked).ToList())
            other.Checked = false;
        if (changed && box is Eto.Forms.CheckBox check)
          ((Eto.Forms.CheckBox.ICallback)((ICallbackSource)check).Callback).OnCheckedChanged(check, EventArgs.Empty);
        else if (changed)
          ((Eto.Forms.RadioButton.ICallback)((ICallbackSource)box).Callback).OnCheckedChanged((Eto.Forms.RadioButton)box, EventArgs.Empty);
        return null;
      }
      // A font is of the family it is made with (a system font: Mono's default font's), as a platform's are.
      if (name == "Create" && this is Eto.Drawing.Font.IHandler)
      {
        m_values["Family"] = args[0] as Eto.Drawing.FontFamily ?? (args[0] as Eto.Drawing.FontTypeface)?.Family ?? new Eto.Drawing.FontFamily(System.Drawing.SystemFonts.DefaultFont.FontFamily.Name);
        return null;
      }
      // A grid view's selected items are its data store's items at the selected rows.
      if (name == "get_SelectedItems" && this is Eto.Forms.GridView.IHandler)
      {
        var store = m_values.TryGetValue("DataStore", out var items) ? (items as IEnumerable<object>)?.ToList() : null;
        var rows = m_values.TryGetValue("SelectedRows", out var selected) ? selected as IEnumerable<int> : null;
        return (rows ?? Enumerable.Empty<int>()).Where(r => store != null && r >= 0 && r < store.Count).Select(r => store[r]).ToList();
      }
      // A tree grid's selected items are the items at the selected rows (of the rows it shows: the expanded ones' children after each).
      if (name == "get_SelectedItems" && this is Eto.Forms.TreeGridView.IHandler)
      {
        var treeRows = Rows().ToList();
        var rows = m_values.TryGetValue("SelectedRows", out var selected) ? selected as IEnumerable<int> : null;
        return (rows ?? Enumerable.Empty<int>()).Where(r => r >= 0 && r < treeRows.Count).Select(r => treeRows[r]).ToList();
      }
      // A grid lays its rows out at its row height (the code's, else 20 pixels) under its header (as high, where it shows one), and
      // its columns shown side by side at their widths (the code's, else 100 pixels): the cell at a point is the row's item there
      // in the column there (none past the last column; no item past the last row or on the header).
      if (name == "GetCellAt" && m_values.TryGetValue("Widget", out var gridWidget) && gridWidget is Eto.Forms.Grid grid && args[0] is Eto.Drawing.PointF at)
      {
        var height = grid.RowHeight > 0 ? grid.RowHeight : 20;
        var row = (int)Math.Floor(at.Y / height) - (grid.ShowHeader ? 1 : 0);
        var items = Rows().ToList();
        var item = row >= 0 && row < items.Count ? items[row] : null;
        var columns = grid.Columns.Where(c => c.Visible).ToList();
        var left = 0f;
        var column = at.X < 0 ? null : columns.FirstOrDefault(c => at.X < (left += c.Width > 0 ? c.Width : 100));
        var index = column == null ? -1 : grid.Columns.IndexOf(column);
        var cellType = row < 0 ? Eto.Forms.GridCellType.ColumnHeader : item != null ? Eto.Forms.GridCellType.Data : Eto.Forms.GridCellType.None;
        return grid is Eto.Forms.TreeGridView ? (object)new Eto.Forms.TreeGridCell(column, index, cellType, item) : new Eto.Forms.GridCell(column, index, item == null ? -1 : row, cellType, item);
      }
      // A grid edits a cell from BeginEdit until CommitEdit or CancelEdit; a new data store has no row selected.
      if (this is Eto.Forms.Grid.IHandler && (name == "BeginEdit" || name == "CommitEdit" || name == "CancelEdit"))
      {
        m_values["IsEditing"] = name == "BeginEdit";
        return method.ReturnType == typeof(bool) ? (object)true : null;
      }
      if (name == "set_DataStore" && this is Eto.Forms.Grid.IHandler)
        m_values.Remove("SelectedRows");
      // A grid view follows its data store: when a selected item leaves it, the grid has nothing selected and tells of it.
      if (name == "set_DataStore" && this is Eto.Forms.GridView.IHandler && args[0] is System.Collections.Specialized.INotifyCollectionChanged changing)
        changing.CollectionChanged += (sender, e) =>
        {
          var rows = (m_values.TryGetValue("SelectedRows", out var selected) ? selected as IEnumerable<int> : null) ?? new int[0];
          if (m_values.TryGetValue("DataStore", out var current) && current == sender && e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Move
            && rows.Any(r => r >= e.OldStartingIndex && r < e.OldStartingIndex + (e.OldItems?.Count ?? 0)))
          {
            m_values.Remove("SelectedRows");
            var grid = (Eto.Forms.Grid)m_values["Widget"];
            ((Eto.Forms.Grid.ICallback)((ICallbackSource)grid).Callback).OnSelectionChanged(grid, EventArgs.Empty);
          }
        };
      // The control focused last (by the code or a user's click) has the focus; the keys a user presses go to it.
      if (name == "Focus" && this is Eto.Forms.Control.IHandler && m_values.TryGetValue("Widget", out var focused))
      {
        HeadlessPlatform.Focused = focused as Eto.Forms.Control;
        return null;
      }
      if (name == "get_HasFocus" && this is Eto.Forms.Control.IHandler)
        return m_values.TryGetValue("Widget", out var widget) && widget == HeadlessPlatform.Focused;
      // A grid has no row selected until the code selects one.
      if (name == "get_SelectedRows" && !m_values.ContainsKey("SelectedRows"))
        return new int[0];
      // An icon the code loads (from a file, stream or resource) has the one frame of the image it was given.
      if (name == "get_Frames" && this is Eto.Drawing.Icon.IHandler && !m_values.ContainsKey("Frames"))
        return m_values["Frames"] = new[] { new Eto.Drawing.IconFrame(1, new Eto.Drawing.Bitmap(16, 16, Eto.Drawing.PixelFormat.Format32bppRgba)) };
      // A number stepper keeps its value within the bounds the code set, as a platform's does.
      if (name == "set_Value" && this is Eto.Forms.NumericStepper.IHandler && args[0] is double number)
        args[0] = Math.Max(m_values.TryGetValue("MinValue", out var min) ? (double)min : double.MinValue, Math.Min(m_values.TryGetValue("MaxValue", out var max) ? (double)max : double.MaxValue, number));
      // A control has one size, its width and height; what the code set (-1: none, as in Eto) stands, else it has the size its
      // container lays it out at: the container's, less its padding, as a platform's panels and layouts fill their cells (a
      // window, or a control in no container, has none). A platform tells each control of its size as it loads.
      if (this is Eto.Forms.Control.IHandler && (name == "set_Width" || name == "set_Height" || name == "get_Width" || name == "get_Height" || name == "get_Size"))
      {
        var set = m_values.TryGetValue("Size", out var was) ? (Eto.Drawing.Size)was : new Eto.Drawing.Size(-1, -1);
        if (name.StartsWith("set_"))
        {
          m_values["Size"] = name == "set_Width" ? new Eto.Drawing.Size((int)args[0], set.Height) : new Eto.Drawing.Size(set.Width, (int)args[0]);
          return null;
        }
        var parent = (m_values.TryGetValue("Widget", out var sized) ? sized as Eto.Forms.Control : null)?.Parent;
        var padding = (parent as Eto.Forms.Panel)?.Padding ?? (parent as Eto.Forms.TableLayout)?.Padding ?? Eto.Drawing.Padding.Empty;
        // (A window the code gave no size opens at its minimum size, as a platform's does.)
        var least = this is Eto.Forms.Window.IHandler && m_values.TryGetValue("MinimumSize", out var minimum) ? (Eto.Drawing.Size)minimum : Eto.Drawing.Size.Empty;
        int Width() => set.Width >= 0 ? set.Width : Math.Max(least.Width, (parent?.Width ?? 0) - padding.Horizontal);
        int Height() => set.Height >= 0 ? set.Height : Math.Max(least.Height, (parent?.Height ?? 0) - padding.Vertical);
        return name == "get_Width" ? Width() : name == "get_Height" ? Height() : (object)new Eto.Drawing.Size(Width(), Height());
      }
      if (name == "OnLoadComplete" && this is Eto.Forms.Control.IHandler && m_values.TryGetValue("Widget", out var loaded) && loaded is Eto.Forms.Control laidOut && laidOut.Width > 0 && laidOut.Height > 0)
        ((Eto.Forms.Control.ICallback)((ICallbackSource)laidOut).Callback).OnSizeChanged(laidOut, EventArgs.Empty);
      // A scrollable shows its content from its scroll position, as large as it is.
      if (name == "get_VisibleRect" && this is Eto.Forms.Scrollable.IHandler && m_values.TryGetValue("Widget", out var scrollable))
        return new Eto.Drawing.Rectangle(m_values.TryGetValue("ScrollPosition", out var position) ? (Eto.Drawing.Point)position : Eto.Drawing.Point.Empty, ((Eto.Forms.Control)scrollable).Size);
      // The screen is the display's (the X server's, as Windows Forms sees it).
      if ((name == "get_Bounds" || name == "get_WorkingArea") && this is Eto.Forms.Screen.IHandler)
      {
        var area = name == "get_Bounds" ? System.Windows.Forms.Screen.PrimaryScreen.Bounds : System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
        return new Eto.Drawing.RectangleF(area.X, area.Y, area.Width, area.Height);
      }
      // It is the one screen, so the primary one, of standard density: a logical pixel is a device pixel (scale 1).
      if ((name == "get_IsPrimary" || name == "get_Scale" || name == "get_RealScale") && this is Eto.Forms.Screen.IHandler)
        return name == "get_IsPrimary" ? (object)true : 1f;
      // A text box's text is empty until one is typed or set (set to none, it is empty), as a platform's is.
      if (name == "get_Text" && this is Eto.Forms.TextBox.IHandler)
        return m_values.TryGetValue("Text", out var typed) && typed != null ? typed : "";
      if (name.StartsWith("set_") && args.Length == 1)
      {
        m_values[name.Substring(4)] = args[0];
        return null;
      }
      if (name.StartsWith("get_") && args.Length == 0 && m_values.TryGetValue(name.Substring(4), out var value))
        return value;
      // A control shows the system's font until the code sets one, as a platform's do.
      if (name == "get_Font" && this is Eto.Forms.Control.IHandler)
        return m_values["Font"] = Eto.Drawing.SystemFonts.Default();
      // Controls are enabled and visible until the code disables or hides them.
      if (name == "get_Enabled" || name == "get_Visible")
        return true;
      // A list shows no item selected until one is picked.
      if (name == "get_SelectedIndex" && this is Eto.Forms.ListControl.IHandler)
        return -1;
      // A tab control shows its first page, none while it has none.
      if (name == "get_SelectedIndex" && this is Eto.Forms.TabControl.IHandler && m_values.TryGetValue("Widget", out var tabs) && (tabs as Eto.Forms.TabControl)?.Pages.Count == 0)
        return -1;
      // A window's logical pixel is one device pixel, as on a standard density screen.
      if (name == "get_LogicalPixelSize")
        return 1f;
      // Containers pass their loading on to the controls they show, as a platform's do.
      if (name == "get_RecurseToChildren")
        return true;
      if (name == "get_VisualControls")
        return (m_values.TryGetValue("Widget", out var container) ? (container as Eto.Forms.Container)?.Controls : null) ?? new Eto.Forms.Control[0];
      var type = method.ReturnType;
      // Every window is on the one screen there is (the display, above).
      if (type == typeof(Eto.Forms.Screen))
        return m_values[name.StartsWith("get_") ? name.Substring(4) : name] = new Eto.Forms.Screen();
      if (type == typeof(IEnumerable<Eto.Forms.Screen>))
        return m_values[name.Substring(4)] = new[] { new Eto.Forms.Screen() };
      // A list the code never filled is empty, as a platform's is (an icon loaded from a stream has no frames here); a list
      // control has no data store until one is set, so Eto gives it its default items (an enum drop-down's values) as it loads.
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) && !(name == "get_DataStore" && this is Eto.Forms.ListControl.IHandler))
        return Array.CreateInstance(type.GetGenericArguments()[0], 0);
      return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
  }
}
