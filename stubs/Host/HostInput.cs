// A user's typing and picking in the open modal dialog (else the open panels), as Press is a click: Type puts text in
// the field after a label of that text (or with that placeholder; an empty field name: the first field shown), Select
// picks the item of a list, drop-down or combo box, or the grid row, that shows the text, and DoubleClick double-clicks
// such a grid row. Each then tells the control's callbacks, as a platform does, so bindings and handlers follow.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;

namespace Host
{
  static class HostInput
  {
    /// <summary>A label's text as a field name: without the colon and blanks it ends in.</summary>
    static string FieldName(string text) => (text ?? "").Trim().TrimEnd(':').Trim();

    static bool IsField(Control control) => control is TextControl || control is NumericStepper || control is ComboBox;

    /// <summary>The field after the label of that text, or with that placeholder; the first field for an empty name.</summary>
    internal static Control FindField(string name)
    {
      foreach (var (_, root) in HostDialogs.Visible())
      {
        var shown = HostDialogs.Shown(root).ToList();
        if (name.Length == 0)
          return shown.FirstOrDefault(c => IsField(c) && c.Enabled);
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

    /// <summary>The text a list item or grid row shows.</summary>
    internal static IEnumerable<string> Texts(Control control, object item)
    {
      switch (control)
      {
        case ListControl list:
          yield return list.ItemTextBinding?.GetValue(item) ?? item?.ToString();
          break;
        case GridView grid:
          foreach (var column in grid.Columns)
            if (column.DataCell is TextBoxCell cell)
              yield return cell.Binding?.GetValue(item);
          break;
      }
    }

    /// <summary>The grid, list or drop-down shown that has an item showing the text, with the item's index.</summary>
    internal static (Control Control, int Index) FindItem(string text)
    {
      foreach (var (_, root) in HostDialogs.Visible())
        foreach (var control in HostDialogs.Shown(root).Where(c => (c is ListControl || c is GridView) && c.Enabled))
        {
          var items = ((control as ListControl)?.DataStore ?? (control as GridView)?.DataStore ?? Enumerable.Empty<object>()).ToList();
          var index = items.FindIndex(item => Texts(control, item).Any(t => string.Equals(t?.Trim(), text, StringComparison.OrdinalIgnoreCase)));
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
      var name = Trim(RhinoApp.ReadAnswer("Field"));
      var text = RhinoApp.ReadAnswer("Text") ?? "";
      var field = HostInput.FindField(name);
      if (field == null)
      {
        RhinoApp.WriteLine($"No open dialog or panel has a \"{name}\" field.");
        return Result.Nothing;
      }
      if (!field.Enabled)
      {
        RhinoApp.WriteLine($"\"{name}\" is disabled.");
        return Result.Nothing;
      }
      switch (field)
      {
        case NumericStepper stepper:
          if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
          {
            RhinoApp.WriteLine($"\"{text}\" is no number.");
            return Result.Nothing;
          }
          stepper.Value = value;
          ((NumericStepper.ICallback)((Eto.ICallbackSource)stepper).Callback).OnValueChanged(stepper, EventArgs.Empty);
          break;
        case TextControl box:
          box.Text = text;
          ((TextControl.ICallback)((Eto.ICallbackSource)box).Callback).OnTextChanged(box, EventArgs.Empty);
          break;
        case ComboBox combo:
          combo.Text = text;
          ((ComboBox.ICallback)((Eto.ICallbackSource)combo).Callback).OnTextChanged(combo, EventArgs.Empty);
          break;
      }
      return Result.Success;
    }

    static string Trim(string name) => (name ?? "").Trim().Trim('"').TrimEnd(':').Trim();
  }

  public class SelectCommand : Rhino.Commands.Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Select";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var text = (RhinoApp.ReadAnswer("Item") ?? "").Trim();
      var (control, index) = HostInput.FindItem(text);
      switch (control)
      {
        case ListControl list:
          list.SelectedIndex = index;
          ((ListControl.ICallback)((Eto.ICallbackSource)list).Callback).OnSelectedIndexChanged(list, EventArgs.Empty);
          return Result.Success;
        case GridView grid:
          grid.SelectedRows = new[] { index };
          ((Grid.ICallback)((Eto.ICallbackSource)grid).Callback).OnSelectionChanged(grid, EventArgs.Empty);
          return Result.Success;
      }
      RhinoApp.WriteLine($"No open dialog or panel shows \"{text}\" in a list.");
      return Result.Nothing;
    }
  }
}
