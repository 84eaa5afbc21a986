// A user's typing and picking in the open modal dialog (else the open panels), as Press is a click: Type puts text in
// the field after a label of that text (or with that placeholder; an empty field name: the first field shown; #n: the
// n-th; a grid row showing the text in an editable column: that cell, edited in place), Select picks the item of a list, drop-down or combo box, or the grid row (tree grids too), that shows the text,
// and DoubleClick double-clicks such a grid row (in its last column, or the column of the header named after the row's
// text) or a thumbnail view's item of that title; Expand opens a tree grid's row that has rows under it, as its arrow does. Each then tells the control's callbacks, as a platform does, so bindings and handlers follow. A field no Eto
// dialog or panel has is looked for in the open Windows Forms windows (`Type <control> <text>`), as is the list of
// `Select <control> <item>`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;

namespace Host
{
  static partial class HostInput
  {
    /// <summary>A label's text as a field name: without the colon and blanks it ends in.</summary>
    static string FieldName(string text) => (text ?? "").Trim().TrimEnd(':').Trim();

    /// <summary>A control a user types in (labels, buttons and check boxes show text too, but take none).</summary>
    static bool IsField(Control control) => control is TextBox || control is TextArea || control is NumericStepper || control is ComboBox || control is DateTimePicker;

    /// <summary>The field after the label of that text, or with that placeholder; the first field for an empty name.</summary>
    internal static Control FindField(string name)
    {
      foreach (var (_, root) in HostDialogs.Visible())
      {
        var shown = HostDialogs.Shown(root).ToList();
        if (name.Length == 0)
          return shown.FirstOrDefault(c => IsField(c) && c.Enabled);
        // "#2": the second field shown.
        if (name.StartsWith("#") && int.TryParse(name.Substring(1), out var nth) && nth > 0)
          return shown.Where(IsField).Skip(nth - 1).FirstOrDefault();
        for (var i = 0; i < shown.Count; i++)
        {
          if (shown[i] is TextBox box && string.Equals(FieldName(box.PlaceholderText), name, StringComparison.OrdinalIgnoreCase))
            return box;
          if (shown[i] is Label label && string.Equals(FieldName(label.Text), name, StringComparison.OrdinalIgnoreCase))
          {
            var field = shown.Skip(i + 1).FirstOrDefault(IsField);
            if (field != null)
              return field;
          }
        }
      }
      return null;
    }

    /// <summary>The Eto control of that kind (its class or a base class of it, e.g. Drawable) that the dialog or panels a user sees show; null for none.</summary>
    internal static Control FindByKind(string kind) =>
      HostDialogs.Visible().SelectMany(v => HostDialogs.Shown(v.Control)).FirstOrDefault(c =>
      {
        for (var type = c.GetType(); type != null && type != typeof(Control); type = type.BaseType)
          if (string.Equals(type.Name, kind, StringComparison.OrdinalIgnoreCase))
            return true;
        return false;
      });

    /// <summary>
    /// A mouse click at a point of the control (a drawn one painted as shown): the platform tells it the mouse moved there, went
    /// down and came up; a right click then shows the context menu of the control, or of the nearest control holding it that has one.
    /// </summary>
    internal static Result Click(Control control, int x, int y, bool right)
    {
      var callback = (Control.ICallback)((Eto.ICallbackSource)control).Callback;
      // A drawn control the user sees was painted when it was shown, as a platform paints it.
      if (control is Drawable drawable)
        using (var graphics = new Eto.Drawing.Graphics(new Eto.Drawing.Bitmap(Math.Max(1, drawable.Width), Math.Max(1, drawable.Height), Eto.Drawing.PixelFormat.Format32bppRgba)))
          ((Drawable.ICallback)callback).OnPaint(drawable, new PaintEventArgs(graphics, new Eto.Drawing.RectangleF(drawable.Size)));
      var at = new Eto.Drawing.PointF(x, y);
      var button = right ? MouseButtons.Alternate : MouseButtons.Primary;
      callback.OnMouseMove(control, new MouseEventArgs(MouseButtons.None, Keys.None, at));
      callback.OnMouseDown(control, new MouseEventArgs(button, Keys.None, at));
      callback.OnMouseUp(control, new MouseEventArgs(button, Keys.None, at));
      for (var owner = control; right && owner != null; owner = owner.Parent)
        if (owner.ContextMenu != null)
        {
          owner.ContextMenu.Show(control, at);
          break;
        }
      return Result.Success;
    }

    /// <summary>The texts a list item or grid row shows (a grid's: each cell's, as Look prints them).</summary>
    internal static IEnumerable<string> Texts(Control control, object item, int index)
    {
      switch (control)
      {
        case ListControl list:
          yield return list.ItemTextBinding?.GetValue(item) ?? item?.ToString();
          break;
        case Grid grid:
          foreach (var column in grid.Columns)
            foreach (var text in (HostDialogs.Cell(grid, column.DataCell, index, item) ?? "").Split(new[] { " | " }, StringSplitOptions.None))
              yield return text;
          break;
      }
    }

    /// <summary>
    /// Selects the tree grid's row (of the rows it shows) and tells the grid, as a platform does: of the selection, then of the
    /// click on the row and the mouse going up there (where the grid lays the row out, its GetCellAt finds it), past its last
    /// column, so no cell's own action (a switch, a menu) runs.
    /// </summary>
    internal static void SelectTreeRow(TreeGridView tree, int index)
    {
      tree.Focus();
      tree.SelectedRows = new[] { index };
      var item = tree.SelectedItem = HostDialogs.TreeRows(tree).ElementAt(index).Item;
      var callback = (Grid.ICallback)((Eto.ICallbackSource)tree).Callback;
      callback.OnSelectionChanged(tree, EventArgs.Empty);
      var height = tree.RowHeight > 0 ? tree.RowHeight : 20;
      var at = new Eto.Drawing.PointF(tree.Columns.Where(c => c.Visible).Sum(c => c.Width > 0 ? c.Width : 100) + 1, (index + (tree.ShowHeader ? 1 : 0) + 0.5f) * height);
      callback.OnCellClick(tree, new GridCellMouseEventArgs(null, index, -1, item, MouseButtons.Primary, Keys.None, at));
      ((Control.ICallback)callback).OnMouseUp(tree, new MouseEventArgs(MouseButtons.Primary, Keys.None, at));
    }

    /// <summary>The grid, list or drop-down shown that has an item showing the text, with the item's index.</summary>
    internal static (Control Control, int Index) FindItem(string text)
    {
      foreach (var (_, root) in HostDialogs.Visible())
        foreach (var control in HostDialogs.Shown(root).Where(c => (c is ListControl || c is Grid) && c.Enabled))
        {
          var items = control is TreeGridView tree ? HostDialogs.TreeRows(tree).Select(r => (object)r.Item).ToList()
            : ((control as ListControl)?.DataStore ?? (control as GridView)?.DataStore ?? Enumerable.Empty<object>()).ToList();
          var index = Enumerable.Range(0, items.Count).Where(i => Texts(control, items[i], i).Any(t => string.Equals(t?.Trim(), text, StringComparison.OrdinalIgnoreCase)))
            .DefaultIfEmpty(-1).First();
          if (index >= 0)
            return (control, index);
        }
      return (null, -1);
    }
  }

  public class TypeCommand : Rhino.Commands.Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Type";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var answer = RhinoApp.ReadAnswer("Field") ?? "";
      var name = Trim(answer);
      var text = RhinoApp.ReadAnswer("Text") ?? "";
      var field = HostInput.FindField(name);
      // A grid row that shows the text in a column a user can edit: the user edits that cell in place.
      if (field == null && name.Length > 0 && HostInput.EditCell(name, text) is Result edited)
        return edited;
      // A drawn control after the label (a slider, say) takes no typing: a user double-clicks it, types in the edit box
      // it opens and presses Enter.
      if (field == null && name.Length > 0 && HostInput.FindDrawn(name) is Drawable drawn)
        return HostInput.TypeInEditBox(drawn, text);
      if (field == null)
      {
        // Not an Eto field: a control of an open Windows Forms window, by its text, name or kind.
        if (WindowsForms.Windows().Any())
          return WindowsForms.Type(WindowsForms.Find(answer), text);
        RhinoApp.WriteLine($"No open dialog or panel has a \"{name}\" field.");
        return Result.Nothing;
      }
      if (!field.Enabled)
      {
        RhinoApp.WriteLine($"\"{name}\" is disabled.");
        return Result.Nothing;
      }
      return HostInput.TypeText(field, text);
    }

    static string Trim(string name) => (name ?? "").Trim().Trim('"').TrimEnd(':').Trim();
  }

  static partial class HostInput
  {
    /// <summary>Puts the text in the field, then tells the field's callbacks, as a platform does.</summary>
    internal static Result TypeText(Control field, string text)
    {
      switch (field)
      {
        // A number box that reads lengths takes the text as typed (its units are its own to read).
        case Rhino.UI.Controls.NumericUpDownWithUnitParsing lengthBox:
          lengthBox.Text = text;
          KeepInRange(lengthBox);
          ((NumericStepper.ICallback)((Eto.ICallbackSource)lengthBox).Callback).OnValueChanged(lengthBox, EventArgs.Empty);
          break;
        case NumericStepper stepper:
          if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
          {
            RhinoApp.WriteLine($"\"{text}\" is no number.");
            return Result.Nothing;
          }
          stepper.Value = value;
          KeepInRange(stepper);
          ((NumericStepper.ICallback)((Eto.ICallbackSource)stepper).Callback).OnValueChanged(stepper, EventArgs.Empty);
          break;
        case TextControl box:
          box.Text = text;
          ((TextControl.ICallback)((Eto.ICallbackSource)box).Callback).OnTextChanged(box, EventArgs.Empty);
          break;
        case DateTimePicker picker:
          // A date and time picker takes a date (and time) it can show: one before its earliest date or after its latest
          // it refuses, as a platform's picker does; in time mode the date stays.
          if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
          {
            RhinoApp.WriteLine($"\"{text}\" is no date.");
            return Result.Nothing;
          }
          if (picker.Mode == DateTimePickerMode.Time)
            date = (picker.Value ?? DateTime.Today).Date + date.TimeOfDay;
          if (date < picker.MinDate || (picker.MaxDate > picker.MinDate && date > picker.MaxDate))
          {
            RhinoApp.WriteLine($"The picker shows no {date:yyyy-MM-dd HH:mm}.");
            return Result.Nothing;
          }
          picker.Value = date;
          ((DateTimePicker.ICallback)((Eto.ICallbackSource)picker).Callback).OnValueChanged(picker, EventArgs.Empty);
          break;
        case ComboBox combo:
          combo.Text = text;
          ((ComboBox.ICallback)((Eto.ICallbackSource)combo).Callback).OnTextChanged(combo, EventArgs.Empty);
          break;
      }
      return Result.Success;
    }

    /// <summary>A number typed past the range the code set (its largest above its smallest) is kept in it, as a platform's number box does.</summary>
    static void KeepInRange(NumericStepper stepper)
    {
      if (stepper.MaxValue > stepper.MinValue)
        stepper.Value = Math.Max(stepper.MinValue, Math.Min(stepper.MaxValue, stepper.Value));
    }

    /// <summary>
    /// Edits the cell of the grid row (tree grids too) that shows the text, in its first editable column showing it: the row
    /// is selected, the grid told the edit begins, the text goes through the cell's binding, and the grid is told the edit
    /// ended, as a platform does (an edit the grid's code cancels as it begins takes no text). Null where no editable cell shows the text.
    /// </summary>
    internal static Result? EditCell(string rowText, string text)
    {
      var (control, index) = FindItem(rowText);
      if (!(control is Grid grid))
        return null;
      var item = grid is TreeGridView tree ? HostDialogs.TreeRows(tree).ElementAt(index).Item : ((GridView)grid).DataStore.ElementAt(index);
      var column = grid.Columns.FirstOrDefault(c => c.Editable && string.Equals(HostDialogs.Cell(grid, c.DataCell, index, item)?.Trim(), rowText, StringComparison.OrdinalIgnoreCase));
      var binding = (column?.DataCell as TextBoxCell)?.Binding ?? (column?.DataCell as ImageTextCell)?.TextBinding;
      if (binding == null)
        return null;
      if (grid is TreeGridView treeGrid)
        SelectTreeRow(treeGrid, index);
      else
      {
        grid.SelectedRows = new[] { index };
        ((Grid.ICallback)((Eto.ICallbackSource)grid).Callback).OnSelectionChanged(grid, EventArgs.Empty);
      }
      var args = new GridViewCellEventArgs(column, index, grid.Columns.IndexOf(column), item);
      var callback = (Grid.ICallback)((Eto.ICallbackSource)grid).Callback;
      grid.BeginEdit(index, args.Column);
      callback.OnCellEditing(grid, args);
      if (!grid.IsEditing)
      {
        RhinoApp.WriteLine($"\"{rowText}\" can't be edited.");
        return Result.Nothing;
      }
      binding.SetValue(item, text);
      grid.CommitEdit();
      callback.OnCellEdited(grid, args);
      return Result.Success;
    }

    /// <summary>The first drawn control after the label of that text.</summary>
    internal static Drawable FindDrawn(string name)
    {
      foreach (var (_, root) in HostDialogs.Visible())
      {
        var shown = HostDialogs.Shown(root).ToList();
        var at = shown.FindIndex(c => c is Label label && string.Equals(FieldName(label.Text), name, StringComparison.OrdinalIgnoreCase));
        if (at >= 0 && shown.Skip(at + 1).OfType<Drawable>().FirstOrDefault() is Drawable drawn)
          return drawn;
      }
      return null;
    }

    /// <summary>
    /// Double-clicks the drawn control; in the edit box that opens, types the text and presses Enter (the key goes to the
    /// box's field, then to each container up to its window, as a platform passes it on).
    /// </summary>
    internal static Result TypeInEditBox(Drawable drawn, string text)
    {
      var before = EtoHeadless.HeadlessPlatform.Windows.ToList();
      ((Control.ICallback)((Eto.ICallbackSource)drawn).Callback).OnMouseDoubleClick(drawn, new MouseEventArgs(MouseButtons.Primary, Keys.None, Eto.Drawing.PointF.Empty));
      var box = EtoHeadless.HeadlessPlatform.Windows.Except(before).FirstOrDefault();
      var field = box == null ? null : HostDialogs.Shown(box).FirstOrDefault(IsField);
      if (field == null)
      {
        RhinoApp.WriteLine("The double click opens no box to type in.");
        return Result.Nothing;
      }
      var typed = TypeText(field, text);
      if (typed != Result.Success)
        return typed;
      PressKey(field, Keys.Enter);
      return Result.Success;
    }

    /// <summary>The key goes down and up in the control, then in each container up to its window, as a platform passes it on.</summary>
    internal static void PressKey(Control field, Keys key)
    {
      foreach (var kind in new[] { KeyEventType.KeyDown, KeyEventType.KeyUp })
        for (Control control = field; control != null; control = control.Parent)
        {
          var callback = (Control.ICallback)((Eto.ICallbackSource)control).Callback;
          if (kind == KeyEventType.KeyDown)
            callback.OnKeyDown(control, new KeyEventArgs(key, kind));
          else
            callback.OnKeyUp(control, new KeyEventArgs(key, kind));
        }
    }
  }

  /// <summary>A key a user presses (`Key Delete`): it goes to the control that has the focus (a grid a row was picked in).</summary>
  public class KeyCommand : Rhino.Commands.Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Key";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var text = (RhinoApp.ReadAnswer("Key", key: true) ?? "").Trim();
      if (!Enum.TryParse<Keys>(text, true, out var key))
      {
        RhinoApp.WriteLine($"No key \"{text}\".");
        return Result.Nothing;
      }
      var focused = EtoHeadless.HeadlessPlatform.Focused;
      if (focused == null || !HostDialogs.Visible().Any(v => HostDialogs.Shown(v.Control).Contains(focused)))
      {
        RhinoApp.WriteLine("No control of an open dialog or panel has the focus.");
        return Result.Nothing;
      }
      HostInput.PressKey(focused, key);
      return Result.Success;
    }
  }

  public class SelectCommand : Rhino.Commands.Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Select";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var text = (RhinoApp.ReadAnswer("Item") ?? "").Trim();
      // Two words: the list (a Windows Forms control by its text, name or kind), then its item.
      if (RhinoApp.Pending.Count > 0)
      {
        var wanted = text;
        var item = (RhinoApp.ReadAnswer("Item") ?? "").Trim();
        return WindowsForms.Select(WindowsForms.Find(wanted), item);
      }
      var (control, index) = HostInput.FindItem(text);
      switch (control)
      {
        case ListControl list:
          list.SelectedIndex = index;
          ((ListControl.ICallback)((Eto.ICallbackSource)list).Callback).OnSelectedIndexChanged(list, EventArgs.Empty);
          return Result.Success;
        case GridView grid:
          grid.Focus();
          grid.SelectedRows = new[] { index };
          ((Grid.ICallback)((Eto.ICallbackSource)grid).Callback).OnSelectionChanged(grid, EventArgs.Empty);
          return Result.Success;
        case TreeGridView tree:
          HostInput.SelectTreeRow(tree, index);
          return Result.Success;
      }
      RhinoApp.WriteLine($"No open dialog or panel shows \"{text}\" in a list.");
      return Result.Nothing;
    }
  }

  public class DoubleClickCommand : Rhino.Commands.Command, HostCommands.IUserAction
  {
    public override string EnglishName => "DoubleClick";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var text = (RhinoApp.ReadAnswer("Row") ?? "").Trim();
      var header = RhinoApp.Pending.Count > 0 ? RhinoApp.ReadAnswer("Column") : null;
      var (control, index) = HostInput.FindItem(text);
      if (!(control is Grid grid))
      {
        // A thumbnail view's item of that title: the view takes the two clicks on it, as a platform's mouse gives them.
        foreach (var (_, root) in HostDialogs.Visible())
          foreach (var thumbs in HostDialogs.Shown(root).OfType<Rhino.UI.Controls.ThumbView>())
            if (thumbs.Items?.OfType<Rhino.UI.Controls.Thumb>().FirstOrDefault(t => !t.Hidden && string.Equals(t.Title, text, StringComparison.OrdinalIgnoreCase)) is Rhino.UI.Controls.Thumb thumb)
            {
              thumbs.Click(thumb, true);
              return Result.Success;
            }
        RhinoApp.WriteLine($"No open dialog or panel shows \"{text}\" in a grid or thumbnail view.");
        return Result.Nothing;
      }
      var column = header == null ? grid.Columns.LastOrDefault() : grid.Columns.FirstOrDefault(c => string.Equals(c.HeaderText, header, StringComparison.OrdinalIgnoreCase));
      if (column == null)
      {
        RhinoApp.WriteLine($"The grid has no \"{header}\" column.");
        return Result.Nothing;
      }
      object item;
      if (grid is TreeGridView tree)
      {
        item = HostDialogs.TreeRows(tree).ElementAt(index).Item;
        HostInput.SelectTreeRow(tree, index);
      }
      else
      {
        item = ((GridView)grid).DataStore.ElementAt(index);
        grid.SelectedRows = new[] { index };
        ((Grid.ICallback)((Eto.ICallbackSource)grid).Callback).OnSelectionChanged(grid, EventArgs.Empty);
      }
      // A custom cell shows a control of its own: the double click reaches that control (and what it shows).
      if (column.DataCell is CustomCell custom)
      {
        var args = new CellEventArgs(grid, custom, index, item, CellStates.Selected);
        var cell = custom.CreateCell != null ? custom.CreateCell(args)
          : (Control)typeof(CustomCell).GetMethod("OnCreateCell", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(custom, new object[] { args });
        if (cell != null)
        {
          cell.DataContext = item;
          foreach (var shown in HostDialogs.Shown(cell).ToList())
            ((Control.ICallback)((Eto.ICallbackSource)shown).Callback).OnMouseDoubleClick(shown, new MouseEventArgs(MouseButtons.Primary, Keys.None, Eto.Drawing.PointF.Empty));
        }
      }
      ((Grid.ICallback)((Eto.ICallbackSource)grid).Callback).OnCellDoubleClick(grid,
        new GridCellMouseEventArgs(column, index, grid.Columns.IndexOf(column), item, MouseButtons.Primary, Keys.None, Eto.Drawing.PointF.Empty));
      // The grid itself sees the double click and the button's release after it.
      var gridCallback = (Control.ICallback)((Eto.ICallbackSource)grid).Callback;
      gridCallback.OnMouseDoubleClick(grid, new MouseEventArgs(MouseButtons.Primary, Keys.None, Eto.Drawing.PointF.Empty));
      gridCallback.OnMouseUp(grid, new MouseEventArgs(MouseButtons.Primary, Keys.None, Eto.Drawing.PointF.Empty));
      return Result.Success;
    }
  }

  public class ExpandCommand : Rhino.Commands.Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Expand";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var text = (RhinoApp.ReadAnswer("Row") ?? "").Trim();
      var (control, index) = HostInput.FindItem(text);
      var item = control is TreeGridView tree ? HostDialogs.TreeRows(tree).ElementAt(index).Item as TreeGridItem : null;
      if (item == null || item.Children.Count == 0)
      {
        RhinoApp.WriteLine($"No open dialog or panel shows \"{text}\" in a tree with rows under it.");
        return Result.Nothing;
      }
      // The tree tells its handlers before and after the row opens, as a platform does when the row's arrow is clicked.
      var grid = (TreeGridView)control;
      var callback = (TreeGridView.ICallback)((Eto.ICallbackSource)grid).Callback;
      var expanding = new TreeGridViewItemCancelEventArgs(item);
      callback.OnExpanding(grid, expanding);
      if (expanding.Cancel)
        return Result.Nothing;
      item.Expanded = true;
      callback.OnExpanded(grid, new TreeGridViewItemEventArgs(item));
      return Result.Success;
    }
  }
}
