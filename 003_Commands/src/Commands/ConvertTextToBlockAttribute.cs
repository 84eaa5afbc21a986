/*
 * Lets the user pick text objects, asks in a dialog for a key, prompt and default value for each,
 * then replaces each text's content with a block-attribute UserText field built from those
 * answers. PickText collects the objects, DialogPanel builds one FieldDef per picked object, and
 * RunCommand pairs them back up by position. Both loops walk getter.Objects() in the same order,
 * so the n-th FieldDef in panel.Fields belongs to the n-th picked object. The text objects change
 * only after the dialog closes with Success; a cancelled dialog leaves every object untouched.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Command = Rhino.Commands.Command;

namespace Commands.Commands
{
  public class ConvertTextToBlockAttribute : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("ConvertTextToBlockAttribute");
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      using (var getter = new PickText())
      {
        getter.SetCommandPrompt(Localization.LocalizeString("Select text objects to convert to block attributes", 1176));
        // A minimum of 1 and a maximum of 0 asks for at least one object with no upper limit.
        getter.GetMultiple(1, 0);
        if (getter.CommandResult() != Result.Success)
          return getter.CommandResult();

        DialogPanel panel = new DialogPanel(getter);
        CommandDialog dlg = new CommandDialog
        {
          Resizable = true,
          Title = Localization.LocalizeString("Convert Text To Block Attribute", 1177),
          MinimumSize = new Size(400, 200),
          Content = panel
        };
        Result rc = dlg.ShowModal(RhinoEtoApp.MainWindow);
        if (rc != Result.Success)
          return rc;

        // i indexes panel.Fields, which holds exactly one entry per picked object in pick order,
        // so the count and order must match getter.Objects().
        int i = 0;
        foreach (ObjRef objref in getter.Objects())
        {
          FieldDef def = panel.Fields[i++];
          TextObject textObject = objref.Object() as TextObject;
          // Builds the field expression from the dialog values as typed. For example, Key "Name"
          // with an empty prompt and default gives %<UserText("block", "Name", "", "")>%.
          textObject.TextGeometry.RichText = "%<UserText(\"block\", \"" + def.Key + "\", \"" + def.Prompt + "\", \"" + def.DefaultValue + "\")>%";
          textObject.CommitChanges();
        }

        doc.Views.Redraw();

        return Result.Success;
      }
    }

    /// <summary>
    /// Limits picking to text objects, so the casts to TextObject in both loops see only text.
    /// </summary>
    class PickText : GetObject
    {
      public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
      {
        return rhObject is TextObject;
      }
    }

    /// <summary>
    /// Row model for one text object. The getters turn an unset value into an empty string, so
    /// concatenating it into the field expression never yields "null".
    /// </summary>
    class FieldDef : ViewModel
    {
      public string Key
      {
        get => _key ?? string.Empty;
        set => SetProperty(value, ref _key);
      }
      private string _key;
      public string Prompt
      {
        get => _prompt ?? string.Empty;
        set => SetProperty(value, ref _prompt);
      }
      private string _prompt;
      public string DefaultValue
      {
        get => _defaultValue ?? string.Empty;
        set => SetProperty(value, ref _defaultValue);
      }
      private string _defaultValue;
    }
    /// <summary>
    /// Scrollable grid with a header row and then one editable row per picked text object. It also
    /// fills Fields as it builds the rows.
    /// </summary>
    class DialogPanel : Scrollable
    {
      public List<FieldDef> Fields { get; } = new List<FieldDef>();
      public DialogPanel(PickText getter)
      {
        Border = BorderType.None;

        var table = new RhinoDialogTableLayout(false);
        table.Rows.Add(new TableRow(NewHeader(Rhino.UI.Localization.LocalizeString("Key", this, 1178)),
                  NewHeader(Rhino.UI.Localization.LocalizeString("Prompt", this, 1179)),
                  NewHeader(Rhino.UI.Localization.LocalizeString("Default value", this, 1180))));
        int index = 0;
        foreach (ObjRef objref in getter.Objects())
        {
          TextObject textObject = objref.Object() as TextObject;
          // index is pre-incremented, so row numbering starts at 1. A missing text passes null,
          // which NewRow treats like blank text.
          table.Rows.Add(NewRow(textObject?.TextGeometry?.PlainText, ++index));
        }
        // A null row in an Eto table layout takes up the leftover height, which keeps the data
        // rows packed at the top.
        table.Rows.Add(null);

        Content = table;
      }

      /// <summary>
      /// Non-blank text becomes the trimmed key with an empty prompt. Blank text gets a numbered
      /// key and prompt instead; the third object with blank text, for example, gets "key3" and
      /// "Value for key3".
      /// </summary>
      TableRow NewRow(string text, int index)
      {
        var field = new FieldDef
        {
          Key = string.IsNullOrWhiteSpace(text) ? string.Format(Localization.LocalizeString("key{0}", this, 1181), index) : text.Trim(),
          Prompt = string.IsNullOrWhiteSpace(text) ? string.Format(Localization.LocalizeString("Value for key{0}", this, 1182), index) : string.Empty,
        };
        Fields.Add(field);
        // All three boxes share the same FieldDef as DataContext, and the two-way bindings write
        // each edit straight back into that FieldDef in Fields.
        var keyTextBox = NewTextBox(field);
        var promptTextBox = NewTextBox(field);
        var defaultTextBox = NewTextBox(field);
        keyTextBox.TextBinding.BindDataContext((FieldDef m) => m.Key, DualBindingMode.TwoWay);
        promptTextBox.TextBinding.BindDataContext((FieldDef m) => m.Prompt, DualBindingMode.TwoWay);
        defaultTextBox.TextBinding.BindDataContext((FieldDef m) => m.DefaultValue, DualBindingMode.TwoWay);
        return new TableRow(
          NewCell(keyTextBox),
          NewCell(promptTextBox),
          NewCell(defaultTextBox));
      }

      TableCell NewHeader(string text)
      {
        StaticAlignedLabel header = new StaticAlignedLabel {TextAlignment = TextAlignment.Left, Text = text};
        return NewCell(header);
      }

      TableCell NewCell(Control control)
      {
        // ScaleWidth on every cell makes the three columns share the extra width when the dialog
        // is resized.
        return new TableCell(control) {ScaleWidth = true};
      }

      TextBox NewTextBox(FieldDef def)
      {
        return new TextBox {DataContext = def};
      }
    }
  }
}
