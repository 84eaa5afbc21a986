/*
 * Edits one persistent setting held by a SettingValueViewModel, choosing one of three layouts in
 * the constructor: a key/value grid for string dictionaries, an add/remove grid for string lists,
 * or a single typed editor with a default button and a preview. Each layout builder sets Title,
 * and the PreLoad handler copies it onto the parent window once the panel is hosted. Editors bind
 * to model.Value or model.ColorValue, converting between the control's type and the setting's text
 * form. List edits re-serialize the whole list into model.Value and then rebind the grid.
 */
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System;
using System.Globalization;
using System.Linq;

namespace Commands.UI
{
  class EditSettingValuePanel : Panel
  {
    private SettingValueViewModel model;
    string Title { get; set; }

    public EditSettingValuePanel(SettingValueViewModel model)
    {
      // The DataContext must be the model because the grids below use BindDataContext, which
      // resolves against it; the field keeps direct access for click handlers.
      this.DataContext = this.model = model;
      Control content;
      // The dictionary check runs before the list check; any other setting gets the single-value
      // editor.
      if (model.IsStringDictionary)
      {
        content = CreateDictionaryContent();
      }
      else if (model.IsStringList)
      {
        content = CreateListContent();
      }
      else
      {
        content = CreateSettingContent();
      }
      this.Content = content;

      // Title is already set by the layout builder at this point; with no parent window the title
      // is skipped.
      this.PreLoad += (sender, e)=>
      {
        if (this.ParentWindow != null)
        {
          this.ParentWindow.Title = Title;
        }
      };
    }

    private Control CreateSettingContent()
    {
      Title = Localization.LocalizeString("Edit Setting", 125);

      var setDefault = new Button { Text = Localization.LocalizeString("Set To Default", 162) };
      setDefault.Click += (sender, e) =>
      {
        model.OnDefaultButtonClicked();
      };

      // create the control based on type
      Control previewControl = null;
      // CreateTypes supplies preview factories and the first one able to display the setting's
      // type wins; with no match previewControl stays null and its cell is left empty.
      var previewType = EditOptionsPanel.CreateTypes(null, null).FirstOrDefault(r => r.CanDisplay(model.Setting.Type));
      if (previewType != null)
      {
        // The preview gets its own SettingValue set to the default, so it shows the default rather
        // than the value being edited; the cell arguments are synthetic, with row 0 and column 1.
        var val = new EditOptionsViewModel.SettingValue(model.Setting);
        val.Value = val.DefaultValue;
        previewControl = previewType.OnCreate(new CellEventArgs(null, null, 0, 1, val, 0, null));
        previewControl.DataContext = val;
      }

      // The null rows before and after pad the layout vertically so the editor rows sit between
      // them.
      return new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
          {
            null,
            new TableRow(model.Key, CreateEditControl()),
            new TableRow(new TableRow(null, setDefault), new TableLayout(null, previewControl, null)),
            null
          }
      };
    }

    /// <summary>
    /// Integer setting types use this so the spinner shows whole numbers and steps by one.
    /// </summary>
    private void MakeIntControl(NumericUpDownWithUnitParsing ctl)
    {
      ctl.DecimalPlaces = 0;
      ctl.Increment = 1.0;
    }
    private Eto.Forms.Control CreateEditControl()
    {
      var type = model.Setting.Type;
      if (model.Setting.IsEnumType)
      {
        var csvDropDown = new DropDown
        {
          DataStore = Enum.GetNames(model.Setting.Type)
        };
        var enumValues = Enum.GetValues(model.Setting.Type);
        // The first converter maps stored text to a list index. For example, an enum with values
        // 0, 4 and 8 and stored text "4" selects index 1.
        csvDropDown.SelectedIndexBinding.Bind(Binding.Property(model, m => m.Value).Convert(r=>
        {
          decimal d;
          // A stored value that does not parse as an integer, or matches no entry, selects the
          // first entry instead of failing the binding.
          if (decimal.TryParse(r, NumberStyles.Integer, CultureInfo.InvariantCulture, out d))
            for (int i = 0; i < enumValues.Length; i++)
              if (Convert.ToDecimal(enumValues.GetValue(i), CultureInfo.InvariantCulture) == d)
                return i;
          return 0;
        }, r=> 
        {
          // The drop-down stores the selected index, but the setting stores the enum's numeric
          // value as invariant text; this maps the index to the value at the same position, as
          // Enum.GetValues lists values in the same order as Enum.GetNames.
          if (r < 0 || r >= enumValues.Length)
            return model.Value;
          return Convert.ToString(Convert.ToDecimal(enumValues.GetValue(r), CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }));
        return csvDropDown;
      }
      else if (model.Setting.IsColorType)
      {
        // The picker binds to ColorValue rather than the text Value, and alpha can be edited.
        var colorPicker = new ColorPicker { AllowAlpha = true };
        colorPicker.ValueBinding.Bind(model, m => m.ColorValue, DualBindingMode.TwoWay);
        return colorPicker;
      }

      else if (model.Setting.IsNumber)
      {
        var nudval = new NumericUpDownWithUnitParsing(true);
        // Each integer type gets whole-number stepping plus that type's own minimum and maximum.
        if (type == typeof(uint))
        {
          MakeIntControl(nudval);
          nudval.MinValue = uint.MinValue;
          nudval.MaxValue = uint.MaxValue;
        }
        else if (type == typeof(ulong))
        {
          MakeIntControl(nudval);
          nudval.MinValue = ulong.MinValue;
          nudval.MaxValue = ulong.MaxValue;
        }
        else if (type == typeof(int))
        {
          MakeIntControl(nudval);
          nudval.MinValue = int.MinValue;
          nudval.MaxValue = int.MaxValue;
        }
        else if (type == typeof(long))
        {
          MakeIntControl(nudval);
          nudval.MinValue = long.MinValue;
          nudval.MaxValue = long.MaxValue;
        }
        else if (type == typeof(double) || type == typeof(decimal) || type == typeof(float))
        {
          nudval.Increment = 0.01;
          nudval.MaximumDecimalPlaces = 8;
        }
        // Text that TryParseDouble rejects is shown as NaN; values typed back are turned into text
        // by PersistentSettingsConverter.ToString.
        nudval.ValueBinding.Bind(Binding.Property(model, m => m.Value).Convert(v =>
        {
          double d;
          if (PersistentSettingsConverter.TryParseDouble(v, out d))
            return d;
          return Double.NaN;
        }, v =>
        {
          return PersistentSettingsConverter.ToString(v);
        }), DualBindingMode.TwoWay);

        return nudval;
      }

      else if (model.Setting.IsDirectory)
      {
        var edit = new Eto.Forms.TextBox { Width = 300 };
        edit.TextBinding.Bind(model, m => m.Value, DualBindingMode.TwoWay);

        var selectFolderButton = new Button { Text = "...", MinimumSize = Size.Empty };
        selectFolderButton.Click += (sender, e) =>
       {
         // The dialog opens at the current text. On Ok the new path is written to the text box,
         // and its two-way binding carries it into model.Value; cancelling changes nothing.
         var dlg = new SelectFolderDialog { Directory = edit.Text };
         if (dlg.ShowDialog(selectFolderButton) == DialogResult.Ok)
         {
           edit.Text = dlg.Directory;
         }
       };

        return new StackLayout
        {
          Orientation = Orientation.Horizontal,
          Spacing = 5,
          Items =
            {
              new StackLayoutItem(edit, true),
              selectFolderButton
            }
        };
      }

      // strings and guids
      else if (model.Setting.Type == typeof(Guid))
      {
        // The mask lays out 32 placeholders in groups of 8, 4, 4, 4 and 12 separated by fixed
        // dashes.
        var maskedTextBox = new MaskedTextBox(new FixedMaskedTextProvider(">AAAAAAAA-AAAA-AAAA-AAAA-AAAAAAAAAAAA", null, true, false));
        maskedTextBox.Width = 300;
        maskedTextBox.Font = EtoFonts.NormalFont;
        maskedTextBox.InsertMode = InsertKeyMode.Overwrite;
        maskedTextBox.TextChanging += delegate(object sender, TextChangingEventArgs e)
        {
          // Only user input is filtered: text with any character outside hexDigits is refused,
          // compared case-insensitively so lowercase hex is allowed. Changes made through the
          // binding are not filtered.
          e.Cancel = e.FromUser && e.Text.Any(c => hexDigits.IndexOf(c.ToString(), StringComparison.OrdinalIgnoreCase) < 0);
        };

        maskedTextBox.TextBinding.Bind(model, m => m.Value, DualBindingMode.TwoWay);
        return maskedTextBox;
      }

      // All remaining types, strings included, fall through to a plain two-way text box.
      var guidCtl = new TextBox { Width = 250 };
      guidCtl.TextBinding.Bind(model, m => m.Value, DualBindingMode.TwoWay);
      return guidCtl;
    }

    private Control CreateListContent()
    {
      Title = Localization.LocalizeString("Edit List", 163);
      var grid = new GridView();
      grid.Size = new Size(400, 300);
      grid.Columns.Add(new GridColumn
      {
        HeaderText = Localization.LocalizeString("Value", 164),
        Editable = false,
        DataCell = new TextBoxCell
        {
          Binding = Binding.Delegate(delegate(string m) { return m; }, delegate(string m, string v) { m = v; })
        }
      });

      // The grid's rows come from the model's StringListObject through the DataContext set in the
      // constructor.
      grid.BindDataContext(c => c.DataStore, (SettingValueViewModel m) => m.StringListObject);

      var buttonNew = new Button { Text = Localization.LocalizeString("Add", this, 2237) };
      buttonNew.Click += (s, e) =>
      {
        var new_text_content = new AddListStringPanel();
        var dialog = new CommandDialog
        {
          Title = Localization.LocalizeString("New String", this, 2238),
          ShowHelpButton = false,
          Content = new_text_content
        };

        // Pressing Ok with empty text shows a message and cancels the close, so the dialog stays
        // open for another try.
        dialog.Closing += (s1, e1) =>
        {
          if (dialog.Result == Result.Success && string.IsNullOrEmpty(new_text_content.Text.Text))
          {
            MessageBox.Show(dialog, Localization.LocalizeString("String value can't be empty", this, 2239), MessageBoxType.Information);
            e1.Cancel = true;
          }
        };

        var result = dialog.ShowModal(this.ParentWindow);
        // The result and text are checked again because the dialog can also close without Success.
        if (result == Result.Success && !string.IsNullOrEmpty(new_text_content.Text.Text))
        {
          model.StringListObject.Add(new_text_content.Text.Text);
          // The full list is serialized back into model.Value, then the grid is rebound so the new
          // row shows.
          model.Value = PersistentSettingsConverter.ToString(model.StringListObject.ToArray());
          grid.BindDataContext(c => c.DataStore, (SettingValueViewModel m) => m.StringListObject);
        }
      };

      var buttonDelete = new Button { Text = Localization.LocalizeString("Remove", this, 2240) };
      // Remove starts disabled until a row is selected and follows the selection afterwards.
      buttonDelete.Enabled = grid.SelectedRow >= 0;
      grid.SelectedItemsChanged += (s, e) => { buttonDelete.Enabled = grid.SelectedRow >= 0; };
      buttonDelete.Click += (s, e) =>
      {
        // Indexes are sorted and removed from the highest down, so earlier removals do not shift
        // later ones. With rows 1 and 3 selected, row 3 is removed first, then row 1.
        var ind = new System.Collections.Generic.List<int>(grid.SelectedRows);
        ind.Sort();
        for (var i = ind.Count - 1; i >= 0; i--)
          model.StringListObject.RemoveAt(ind[i]);
        // As with Add, the list is re-serialized into model.Value and the grid rebound.
        model.Value = PersistentSettingsConverter.ToString(model.StringListObject.ToArray());
        grid.BindDataContext(c => c.DataStore, (SettingValueViewModel m) => m.StringListObject);
      };

      var buttons = new TableLayout
      {
        Padding = 0,
        Spacing = new Size(4, 0),
        Rows =
          {
            new TableRow(buttonNew, buttonDelete, null)
          }
      };

      return new StackLayout
      {
        Spacing = 5,
        Items =
        {
          model.Key,
          new StackLayoutItem(grid, HorizontalAlignment.Stretch, true),
          buttons
        }
        };
    }

    /// <summary>
    /// Used by the Guid editor's input filter; the lookup ignores case.
    /// </summary>
    private static string hexDigits = "ABCDEF0123456789";

    private Control CreateDictionaryContent()
    {
      Title = Localization.LocalizeString("Edit String Dictionary", 165);
      // Both columns are editable and bind straight to the Key and Value of each
      // KeyValuePairSetting in the model's StringDictionary.
      var grid = new GridView();
      grid.Size = new Size(400, 300);
      grid.Columns.Add(new GridColumn
      {
        HeaderText = Localization.LocalizeString("Key", 166),
        Editable = true,
        DataCell = new TextBoxCell
        {
          Binding = Binding.Property((KeyValuePairSetting m) => m.Key)
        }
      });
      grid.Columns.Add(new GridColumn
      {
        HeaderText = Localization.LocalizeString("Value", 167),
        Editable = true,
        DataCell = new TextBoxCell
        {
          Binding = Binding.Property((KeyValuePairSetting m) => m.Value)
        }
      });

      grid.BindDataContext(c => c.DataStore, (SettingValueViewModel m) => m.StringDictionary);
      return new StackLayout
      {
        Spacing = 5,
        Items =
        {
          model.Key,
          new StackLayoutItem(grid, HorizontalAlignment.Stretch, true)
        }
      };
    }

    /// <summary>
    /// The text box is a public field so the Add handler can read the entered string after the
    /// modal dialog returns.
    /// </summary>
    private class AddListStringPanel : Panel
    {
      public Eto.Forms.TextBox Text = new Eto.Forms.TextBox { Width = 100 };
      public AddListStringPanel()
      {
        Control content = new TableLayout
        {
          Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.EtoDefault),
          Rows =
          {
            new TableRow(
                new TableCell(Localization.LocalizeString("Value:", this, 2241)),
                new TableCell(Text))
          }
        };
        Content = content;
      }
    }

    /// <summary>
    /// Copies Title onto the parent window when one exists, as the PreLoad handler does.
    /// </summary>
    private void UpdateParentWindowTitle(object sender, EventArgs e)
    {
      if (this.ParentWindow != null)
      {
        this.ParentWindow.Title = Title;
      }
    }
  }
}
