// The host's side of the parts' Windows Forms windows: a modal dialog a part shows takes the next command lines while
// it is open (as a user works in it; the end of input closes it), a file or folder dialog reads the name it asks for,
// and a user's clicks and typing reach the windows that show: the top modal dialog while one is open, else the open
// forms, pop-ups and dock bars. A control is found by its text, its name or its kind (class name).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;

namespace Host
{
  static class WindowsForms
  {
    static readonly HashSet<Form> g_answering = new HashSet<Form>();

    internal static void Start()
    {
      // The host's command thread runs no Windows Forms message loop (a part's Eto dialog waits here without one), so
      // the windows a part makes do not take over that thread's synchronization context: work awaited on it would
      // wait for a loop that never runs.
      WindowsFormsSynchronizationContext.AutoInstall = false;
      Application.Idle += OnIdle;
      // An error in a window's event (a paint, a click) is reported as the host reports a command's error; the
      // window stays open.
      Application.ThreadException += (sender, e) => Rhino.Runtime.HostUtils.ExceptionReport(e.Exception);
    }

    static Form TopModal => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !f.IsDisposed);

    static string Title(Control control) => !string.IsNullOrEmpty(control.Text) ? control.Text : !string.IsNullOrEmpty(control.Name) ? control.Name : control.GetType().Name;

    /// <summary>While a modal dialog shows, its command lines are read here, until it closes.</summary>
    static void OnIdle(object sender, EventArgs e)
    {
      var form = TopModal;
      if (form == null || !g_answering.Add(form))
        return;
      try
      {
        // A file or folder dialog asks on the command line, as the host's own file dialogs do.
        if (form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) is CommonDialog common && (common is FileDialog || common is FolderBrowserDialog))
        {
          var answer = RhinoApp.ReadAnswer(Title(form))?.Trim('"');
          if (string.IsNullOrEmpty(answer) || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
            form.DialogResult = DialogResult.Cancel;
          else if (common is FileDialog)
          {
            // What a user does: the name typed into the dialog's name box, then its Open or Save button.
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(common)).Text = answer;
            ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(common)).PerformClick();
          }
          else
          {
            ((FolderBrowserDialog)common).SelectedPath = answer;
            form.DialogResult = DialogResult.OK;
          }
          return;
        }
        // A message box draws its text: it is printed as the host prints its own messages.
        var message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;
        RhinoApp.WriteLine(message == null ? $"Dialog \"{Title(form)}\"" : $"[{form.Text}] {message}");
        while (form.Visible && !form.IsDisposed && form.DialogResult == DialogResult.None)
        {
          // What the window posted for itself (a background task's end, a layout) runs before the next line.
          Application.DoEvents();
          System.Threading.Thread.Sleep(20);
          Application.DoEvents();
          RhinoApp.Write($"{Title(form)}: ");
          var line = RhinoApp.In.ReadLine();
          if (line == null)
          {
            RhinoApp.WriteLine("");
            form.Close();
            break;
          }
          RhinoApp.WriteLine(line);
          HostApp.Execute(line);
        }
      }
      finally
      {
        g_answering.Remove(form);
      }
    }

    /// <summary>Prints a control, its menu items and its children.</summary>
    internal static void List(Control control, int depth)
    {
      var indent = new string(' ', 2 * depth);
      RhinoApp.WriteLine($"{indent}{control.GetType().Name} {control.Name} \"{control.Text}\"{(control.Enabled ? "" : " (disabled)")}");
      if (control is ToolStrip strip)
        foreach (var item in Items(strip.Items))
          RhinoApp.WriteLine($"{indent}  {item.GetType().Name} {item.Name} \"{item.Text}\"");
      foreach (Control child in control.Controls)
        List(child, depth + 1);
    }

    /// <summary>The windows a user can work in now.</summary>
    internal static IEnumerable<Control> Windows()
    {
      var modal = TopModal;
      if (modal != null)
        return new[] { modal };
      return Application.OpenForms.Cast<Form>().Where(f => f.Visible).Cast<Control>()
        .Concat(MIROZO.WinForms.PopupUserControl.Open.Select(p => p.Content))
        .Concat(RhinoWindows.Controls.DockBar.Showing.Select(b => b.Content).Where(c => c != null));
    }

    static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

    static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items) =>
      items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? Items(d.DropDownItems) : Enumerable.Empty<ToolStripItem>()));

    static bool Named(string text, string name, string wanted) =>
      string.Equals((text ?? "").Replace("&", ""), wanted, StringComparison.OrdinalIgnoreCase) || string.Equals(name, wanted, StringComparison.OrdinalIgnoreCase);

    static Control FindControl(string wanted) =>
      Windows().SelectMany(w => new[] { w }.Concat(Descendants(w))).FirstOrDefault(c => Named(c.Text, c.Name, wanted) || c.GetType().Name.Equals(wanted, StringComparison.OrdinalIgnoreCase));

    static ToolStripItem FindItem(string wanted) =>
      Windows().SelectMany(w => new[] { w }.Concat(Descendants(w)))
        .SelectMany(c => (c is ToolStrip strip ? Items(strip.Items) : Enumerable.Empty<ToolStripItem>()).Concat(c.ContextMenuStrip != null ? Items(c.ContextMenuStrip.Items) : Enumerable.Empty<ToolStripItem>()))
        .FirstOrDefault(i => Named(i.Text, i.Name, wanted));

    static void Invoke(Control control, string method, EventArgs e) =>
      typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() == typeof(EventArgs) ? typeof(EventArgs) : typeof(MouseEventArgs) }, null).Invoke(control, new object[] { e });

    /// <summary>A click on a button, box or menu item of a window; null when no window has it.</summary>
    internal static Result? Press(string text)
    {
      var control = FindControl(text);
      if (control != null)
      {
        if (!control.Enabled)
        {
          RhinoApp.WriteLine($"\"{text}\" is disabled.");
          return Result.Nothing;
        }
        // What a click does: the control's click handling (a button sets its dialog result, a box toggles).
        Invoke(control, "OnClick", EventArgs.Empty);
        return Result.Success;
      }
      var item = FindItem(text);
      if (item == null)
        return null;
      if (!item.Enabled)
      {
        RhinoApp.WriteLine($"\"{text}\" is disabled.");
        return Result.Nothing;
      }
      item.PerformClick();
      return Result.Success;
    }

    static Control Ask(string prompt)
    {
      var wanted = RhinoApp.ReadAnswer(prompt) ?? "";
      var control = FindControl(wanted);
      if (control == null)
        RhinoApp.WriteLine($"No open window has a \"{wanted}\" control.");
      return control;
    }

    /// <summary>The control of that text, name or kind in the windows a user can work in; null (and a note) when none has it.</summary>
    internal static Control Find(string wanted)
    {
      var control = FindControl(wanted);
      if (control == null)
        RhinoApp.WriteLine($"No open window has a \"{wanted}\" control.");
      return control;
    }

    /// <summary>Typing into a text box, combo box or number box (the text replaces what was there).</summary>
    internal static Result Type(Control control, string text)
    {
      if (control == null)
        return Result.Failure;
      if (control is NumericUpDown number)
        number.Value = decimal.Parse(text, CultureInfo.InvariantCulture);
      else
        control.Text = text;
      return Result.Success;
    }

    /// <summary>Picking an item of a list, combo box, list view or tree by its text.</summary>
    internal static Result Select(Control control, string text)
    {
      if (control == null)
        return Result.Failure;
      switch (control)
      {
        case ListBox list when Index(list.Items.Count, i => list.GetItemText(list.Items[i]), text) is int i:
          list.SelectedIndex = i;
          return Result.Success;
        case ComboBox combo when Index(combo.Items.Count, i => combo.GetItemText(combo.Items[i]), text) is int i:
          combo.SelectedIndex = i;
          return Result.Success;
        case ListView view when view.Items.Cast<ListViewItem>().FirstOrDefault(item => Named(item.Text, item.Name, text)) is ListViewItem item:
          view.SelectedItems.Clear();
          item.Selected = item.Focused = true;
          return Result.Success;
        case TreeView tree when Nodes(tree.Nodes).FirstOrDefault(node => Named(node.Text, node.Name, text)) is TreeNode node:
          tree.SelectedNode = node;
          return Result.Success;
      }
      RhinoApp.WriteLine($"\"{Title(control)}\" has no item \"{text}\".");
      return Result.Failure;
    }

    static int? Index(int count, Func<int, string> text, string wanted) =>
      Enumerable.Range(0, count).Select(i => (int?)i).FirstOrDefault(i => string.Equals(text(i.Value), wanted, StringComparison.OrdinalIgnoreCase));

    static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

    /// <summary>A mouse click at a point of a control (in its own coordinates), with the left or (a word after the point) right button.</summary>
    internal static Result Click()
    {
      // An Eto control of that kind in the Eto dialog or panels a user sees (a drawn one: only mouse clicks reach it), else a Windows Forms one.
      var wanted = RhinoApp.ReadAnswer("Control") ?? "";
      var drawn = HostInput.FindByKind(wanted);
      var control = drawn == null ? Find(wanted) : null;
      if (control == null && drawn == null)
        return Result.Failure;
      var words = (RhinoApp.ReadAnswer("Point (x,y)") ?? "").Split(',');
      if (words.Length != 2 || !int.TryParse(words[0], out var x) || !int.TryParse(words[1], out var y))
        return Result.Cancel;
      // The button is a word after the point on the same line; the left one when none is given.
      var button = RhinoApp.Pending.Count > 0 && "Right".Equals(RhinoApp.ReadAnswer("Button <Left> ( Left Right )"), StringComparison.OrdinalIgnoreCase) ? MouseButtons.Right : MouseButtons.Left;
      if (drawn != null)
        return HostInput.Click(drawn, x, y, button == MouseButtons.Right);
      Cursor.Position = control.PointToScreen(new System.Drawing.Point(x, y));
      Invoke(control, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
      Invoke(control, "OnMouseDown", new MouseEventArgs(button, 1, x, y, 0));
      Invoke(control, "OnMouseUp", new MouseEventArgs(button, 1, x, y, 0));
      return Result.Success;
    }
  }

  /// <summary>Lists the controls of the windows a user can work in: each one's kind, name and text, indented by depth.</summary>
  public class ControlsCommand : Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Controls";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      foreach (var window in WindowsForms.Windows())
        WindowsForms.List(window, 0);
      return Result.Success;
    }
  }

  /// <summary>A mouse click in a control of an open window.</summary>
  public class ClickCommand : Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Click";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => WindowsForms.Click();
  }
}
