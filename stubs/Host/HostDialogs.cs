// The host's modal dialogs: while one is open the user's clicks in it are read from the command line (the lines that
// are user actions: Press, Look, ClosePanel); any other line closes it, as a user who moves on, and is read next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Host
{
  static class HostDialogs
  {
    /// <summary>The modal dialogs open, the last shown on top.</summary>
    internal static readonly Stack<Window> Modals = new Stack<Window>();

    /// <summary>The windows open when each modal dialog was shown (those its code opens over it, such as a drop-down list, are a user's too).</summary>
    static readonly Stack<List<Window>> WindowsUnder = new Stack<List<Window>>();

    /// <summary>Command lines with one line that can be put back, for the next reader.</summary>
    internal class LineReader : TextReader
    {
      readonly TextReader m_input;
      string m_back;

      public LineReader(TextReader input) { m_input = input; }

      public override string ReadLine()
      {
        // While the host waits for the user's line, the platform's timers run.
        if (m_back == null)
          try { EtoHeadless.HeadlessPlatform.Idle(); }
          catch (Exception e) { RhinoApp.WriteLine($"A timer's event failed: {e.GetType().FullName}: {e.Message}"); }
        var line = m_back;
        if (line == null)
          EtoHeadless.HeadlessPlatform.Wait(() => line = m_input.ReadLine());
        m_back = null;
        return line;
      }

      public void PutBack(string line) => m_back = line;
    }

    /// <summary>The thread that reads the command line; only its dialogs take the user's clicks.</summary>
    internal static System.Threading.Thread CommandLineThread;

    internal static void ModalLoop(Window dialog, Func<bool> closed)
    {
      var reader = System.Threading.Thread.CurrentThread == CommandLineThread ? RhinoApp.In as LineReader : null;
      Modals.Push(dialog);
      WindowsUnder.Push(EtoHeadless.HeadlessPlatform.Windows.ToList());
      try
      {
        while (!closed() && reader != null)
        {
          RhinoApp.Write($"{dialog.Title}: ");
          var line = reader.ReadLine();
          if (line == null)
            break;
          var name = line.Trim().Split(' ').FirstOrDefault() ?? "";
          if (!(Rhino.Commands.Command.Registered.TryGetValue(name, out var command) && command is HostCommands.IUserAction))
          {
            RhinoApp.WriteLine("");
            reader.PutBack(line);
            break;
          }
          RhinoApp.WriteLine(line);
          HostApp.Execute(line);
        }
      }
      finally
      {
        Modals.Pop();
        WindowsUnder.Pop();
      }
    }

    /// <summary>The windows and panels a user sees: the top modal dialog with the windows opened over it, else the active document's open panels and the open windows.</summary>
    internal static IEnumerable<(string Caption, Control Control)> Visible()
    {
      if (Modals.Count > 0)
        return EtoHeadless.HeadlessPlatform.Windows.Except(WindowsUnder.Peek()).Select(w => (w.Title, (Control)w)).Concat(new[] { (Modals.Peek().Title, (Control)Modals.Peek()) }).ToList();
      var serialNumber = RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;
      return Panels.Open.Where(p => p.DocumentSerialNumber == serialNumber && p.Panel is Control).Select(p => (p.Caption, (Control)p.Panel))
        .Concat(EtoHeadless.HeadlessPlatform.Windows.Select(w => (w.Title, (Control)w))).ToList();
    }

    /// <summary>The control and those it shows, in layout order: only the selected page of a tab control, nothing hidden.</summary>
    internal static IEnumerable<Control> Shown(Control control)
    {
      if (control == null || !control.Visible)
        yield break;
      yield return control;
      var children = control is TabControl tabs ? tabs.Pages.Where(p => tabs.Pages.IndexOf(p) == tabs.SelectedIndex).Cast<Control>()
        : (control as Container)?.Controls ?? Enumerable.Empty<Control>();
      foreach (var child in children)
        foreach (var shown in Shown(child))
          yield return shown;
    }

    /// <summary>What a control shows, in one line; null for one that shows no text.</summary>
    internal static string Describe(Control control)
    {
      switch (control)
      {
        case Rhino.UI.Controls.ToggleSwitch toggleSwitch:
          // A drawn on/off switch: its tool tip names it (else it is a switch); a switch the selection differs in shows so.
          return $"[{(string.IsNullOrEmpty(toggleSwitch.ToolTip) ? "switch" : toggleSwitch.ToolTip)}]{(toggleSwitch.Indeterminate ? " (varies)" : toggleSwitch.IsOn ? " (on)" : "")}"
            + (toggleSwitch.Enabled ? "" : " (disabled)");
        case ToggleButton toggle:
          return $"[{(string.IsNullOrEmpty(toggle.Text) ? toggle.ToolTip : toggle.Text)}]{(toggle.Checked ? " (on)" : "")}" + (toggle.Enabled ? "" : " (disabled)");
        case SegmentedButton segmented:
          // Its items, each by its text (an image item by its tool tip), the selected ones marked.
          return string.Join(" ", segmented.Items.Select(i => $"[{(string.IsNullOrEmpty(i.Text) ? i.ToolTip : i.Text)}]{(i.Selected ? " (on)" : "")}"));
        case Button button:
          // An image button shows no text: its tool tip names it.
          return $"[{(string.IsNullOrEmpty(button.Text) ? button.ToolTip : button.Text)}]" + (button.Enabled ? "" : " (disabled)");
        case ImageView image:
          // An image shows no text: its tool tip tells what it shows (a light on or off, its kind).
          return string.IsNullOrEmpty(image.ToolTip) ? null : $"<{image.ToolTip}>";
        case LinkButton link:
          return string.IsNullOrEmpty(link.Text) ? null : $"<{link.Text}>";
        case RadioButton radio:
          return $"({(radio.Checked ? "o" : " ")}) {radio.Text}";
        case CheckBox check:
          return $"[{(check.Checked == true ? "x" : " ")}] {check.Text}";
        case TextBox box:
          return $"{(string.IsNullOrEmpty(box.PlaceholderText) ? "Text" : box.PlaceholderText)}: {box.Text}";
        case Rhino.UI.Controls.NumericUpDownWithUnitParsing box when box.IsAlternateTextVisible && !string.IsNullOrEmpty(box.AlternateText):
          // A number box that shows its alternate text (e.g. where the selection's values vary).
          return box.AlternateText;
        case Rhino.UI.Controls.Slider slider:
          // The host's drawn slider shows its value (its alternate text where the selection's values vary).
          return slider.Varies && !string.IsNullOrEmpty(slider.AlternateText) ? slider.AlternateText : slider.Value1?.ToString(System.Globalization.CultureInfo.InvariantCulture);
        case DateTimePicker picker:
          return picker.Value?.ToString(picker.Mode == DateTimePickerMode.Date ? "yyyy-MM-dd" : picker.Mode == DateTimePickerMode.Time ? "HH:mm" : "yyyy-MM-dd HH:mm",
            System.Globalization.CultureInfo.InvariantCulture);
        case NumericStepper stepper:
          return stepper.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        case TextArea area:
          return string.IsNullOrEmpty(area.Text) ? null : area.Text;
        case Label label:
          return string.IsNullOrEmpty(label.Text) ? null : label.Text;
        case DropDown list:
          // A drop-down shows no item while its selected index is past its items (they are filled later).
          return list.SelectedIndex >= (list.DataStore?.Count() ?? 0) || list.SelectedValue == null ? null : $"({list.ItemTextBinding?.GetValue(list.SelectedValue) ?? list.SelectedValue}) of {list.DataStore?.Count() ?? 0}";
        case TabControl tabs:
          return string.Join(" ", tabs.Pages.Select((p, i) => i == tabs.SelectedIndex ? $"[{p.Text}]" : p.Text));
        case Rhino.UI.Controls.ThumbView thumbs:
          // A thumbnail view's items that show, by their titles, the selected ones marked.
          var items = (thumbs.Items ?? new System.Collections.ArrayList()).OfType<Rhino.UI.Controls.Thumb>().Where(t => !t.Hidden).ToList();
          return string.Concat(items.Select(t => $"  {(t.Selected ? "* " : "")}{t.Title}\n")) + $"  {items.Count} item(s)";
        case GridView grid:
          return string.Concat((grid.DataStore ?? Enumerable.Empty<object>()).Select((item, row) => "  " + string.Join(" | ", grid.Columns.Select(c => Cell(grid, c.DataCell, row, item)).Where(t => !string.IsNullOrEmpty(t))) + "\n"))
            + $"  {grid.DataStore?.Count() ?? 0} row(s)";
        case TreeGridView tree:
          // A tree grid's rows: its items, each expanded item's children indented beneath it.
          var rows = TreeRows(tree).ToList();
          return string.Concat(rows.Select((r, row) => "  " + new string(' ', 2 * r.Depth) + string.Join(" | ", tree.Columns.Select(c => Cell(tree, c.DataCell, row, r.Item)).Where(t => !string.IsNullOrEmpty(t))) + "\n"))
            + $"  {rows.Count} row(s)";
        default:
          return null;
      }
    }

    /// <summary>The rows a tree grid shows: its items in order, the children of the expanded ones after each.</summary>
    internal static IEnumerable<(ITreeGridItem Item, int Depth)> TreeRows(TreeGridView tree)
    {
      IEnumerable<(ITreeGridItem, int)> Rows(ITreeGridStore<ITreeGridItem> store, int depth)
      {
        for (var i = 0; store != null && i < store.Count; i++)
        {
          var item = store[i];
          yield return (item, depth);
          if (item.Expanded && item is ITreeGridStore<ITreeGridItem> children)
            foreach (var child in Rows(children, depth + 1))
              yield return child;
        }
      }
      return Rows(tree.DataStore, 0);
    }

    /// <summary>What a grid's cell shows for an item: a custom cell's control bound to it, or the cell's bound text.</summary>
    internal static string Cell(Grid grid, Cell cell, int row, object item)
    {
      switch (cell)
      {
        case CustomCell custom:
          // A custom cell makes its control with its CreateCell delegate, or (a cell class of its own) its OnCreateCell.
          var args = new CellEventArgs(grid, cell, row, item, CellStates.None);
          var control = custom.CreateCell != null ? custom.CreateCell(args)
            : (Control)typeof(CustomCell).GetMethod("OnCreateCell", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(custom, new object[] { args });
          if (control == null)
            return null;
          control.DataContext = item;
          return string.Join(" | ", Shown(control).Select(Describe).Where(t => t != null));
        case TextBoxCell text:
          return text.Binding?.GetValue(item);
        case CheckBoxCell check:
          return check.Binding?.GetValue(item) == true ? "[x]" : "[ ]";
        case ImageTextCell imageText:
          return imageText.TextBinding?.GetValue(item);
        default:
          return null;
      }
    }
  }

  /// <summary>Prints what the open modal dialog (else each open panel) shows: its texts, fields, buttons and grid rows.</summary>
  public class LookCommand : Rhino.Commands.Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Look";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // An open context menu's items, before what it opened over.
      var menu = EtoHeadless.HeadlessPlatform.ContextMenu;
      if (menu != null)
        RhinoApp.WriteLine("[Context menu]\n" + string.Concat(PressCommand.MenuItems(menu.Items).Where(i => !(i is SeparatorMenuItem))
          .Select(i => $"  {i.Text}{(i.Enabled ? "" : " (disabled)")}\n")).TrimEnd('\n'));
      var shown = HostDialogs.Visible().ToList();
      if (shown.Count == 0)
      {
        RhinoApp.WriteLine("No dialog or panel is open.");
        return Result.Nothing;
      }
      foreach (var (caption, control) in shown)
      {
        RhinoApp.WriteLine($"[{caption}]");
        foreach (var text in HostDialogs.Shown(control).Select(HostDialogs.Describe).Where(t => t != null))
          RhinoApp.WriteLine(text);
      }
      return Result.Success;
    }
  }
}
