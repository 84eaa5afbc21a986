/*
 * Builds an options panel that lists the settings of an EditOptionsViewModel in a two-column grid.
 * The key column uses HeaderCell, and the value column uses a PropertyCell that picks a cell type
 * from CreateTypes by each row's Type. A search box and a check box bind two-way to the view
 * model's FilterString and DisplayModifiedItemsOnly, and the grid's DataStore binds to
 * SettingsFilterCollection, so filtering is done by the view model. On load the panel calls the
 * view model's OnLoad and restores the last selected row, which is saved in plug-in settings
 * whenever the selection changes.
 */
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.Resources;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Commands.UI
{
  class EditOptionsPanel : Panel
  {
    /// <summary>
    /// Yields the value-cell types, with BooleanCellType first and DefaultCellType last, since
    /// DefaultCellType's CanDisplay accepts any type. The boolean binding converts bool to bool?
    /// and maps a null back to false. When buttonBinding is null the edit button gets no command,
    /// and when settingBinding is null a double-click does nothing.
    /// </summary>
    public static IEnumerable<PropertyCellType> CreateTypes(IndirectBinding<ICommand> buttonBinding = null, IndirectBinding<ICommand> settingBinding = null)
    {
      yield return new BooleanCellType
      {
        ItemBinding = Binding.Property((EditOptionsViewModel.SettingValue m) => m.BoolValue).Convert(v => (bool?)v, v => v ?? false),
      };
      yield return new ColorCellType
      {
        EditButtonBinding = buttonBinding,
        DoubleClickBinding = settingBinding
      };
      yield return new EllipsisTextCellType()
      {
        EditButtonBinding = buttonBinding,
        DoubleClickBinding = settingBinding
      };
      yield return new EnumCellType()
      {
        EditButtonBinding = buttonBinding,
        DoubleClickBinding = settingBinding
      };
      yield return new DefaultCellType()
      {
        EditButtonBinding = buttonBinding,
        DoubleClickBinding = settingBinding
      };
    }

    /// <summary>
    /// Grid of filtered settings, holding the key column and the value column added in the
    /// constructor.
    /// </summary>
    readonly GridView m_results;

    static Font NormalFont => EtoFonts.NormalFont;
    /// <summary>
    /// Creates a new Font on every read, with the normal font's family and size in bold.
    /// </summary>
    static Font BoldFont
    {
      get
      {
        var font = NormalFont;
        return new Font(font.Family, font.Size, FontStyle.Bold);
      }
    }

    /// <summary>
    /// Settings section keyed by this type's full name, where the selected row index is kept
    /// between loads.
    /// </summary>
    private PersistentSettings Settings => CommandsPlugIn.Instance.Settings.AddChild(GetType().FullName);

    public EditOptionsPanel()
    {
      var filter = new SearchBox
      {
        PlaceholderText = Localization.LocalizeString("Type to filter keys...", 120)
      };
      // Search text reaches FilterString only after a 0.4 second delay, not on every keystroke.
      filter.BindDataContext(Binding.Property((SearchBox c) => c.Text).AfterDelay(0.4, true), Binding.Property((EditOptionsViewModel m) => m.FilterString), DualBindingMode.TwoWay);

      var onlyViewChanged = new CheckBox { Text = Localization.LocalizeString("Only display modified values", 122) };
      onlyViewChanged.CheckedBinding.BindDataContext((EditOptionsViewModel m) => m.DisplayModifiedItemsOnly, mode: DualBindingMode.TwoWay);

      m_results = new GridView();
      m_results.SelectedRowsChanged += Results_SelectedRowsChanged;
      m_results.MouseDoubleClick += (sender, args) =>
      {
        if (DataContext is EditOptionsViewModel viewModel)
        {
          // A Ctrl plus alternate-button double-click writes one line per filtered entry (its text
          // form, a comma, then its Value in quotes) to AdvancedSettings.txt on the desktop. It
          // then reports the path, and the message is skipped if the write throws.
          if (args.Buttons == MouseButtons.Alternate && args.Modifiers.HasFlag(Keys.Control))
          {
            using (var sw = new System.IO.StringWriter())
            {
              foreach (var filterKey in viewModel.SettingsFilterCollection)
                sw.WriteLine(string.Format("{0},\"{1}\"", filterKey, filterKey.Value));

              try
              {
                var settingsFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "AdvancedSettings.txt");
                System.IO.File.WriteAllText(settingsFile, sw.ToString());
                MessageBox.Show(this, $"Settings list written to file '{settingsFile}'", MessageBoxButtons.OK);
              }
              catch (System.Exception) { /* eat it */ }
            }
          }
        }
      };

      // Key column with a fixed width of 320 that shows each setting's path through HeaderCell.
      var keyColumn = new GridColumn
      {
        Sortable = false,
        AutoSize = false,
        Width = 320,
        HeaderText = Localization.LocalizeString("Name", 123),
        DataCell = new HeaderCell(),
      };
      m_results.Columns.Add(keyColumn);

      // Both bindings ignore the row item and read the command from the panel's DataContext, so
      // one view-model command serves every row; they expect that DataContext to be an
      // EditOptionsViewModel when read.
      IndirectBinding<ICommand> editButtonCommand = Binding.Delegate<EditOptionsViewModel.SettingValue, ICommand>(m => ((EditOptionsViewModel)DataContext).EditButtonCommand);
      IndirectBinding<ICommand> editSettingCommand = Binding.Delegate<EditOptionsViewModel.SettingValue, ICommand>(m => ((EditOptionsViewModel)DataContext).EditSettingCommand);

      // The row's Type is boxed to object so the PropertyCell can match it against each cell
      // type's CanDisplay.
      var valueTemplate = new PropertyCell
      {
        TypeBinding = Binding.Property((EditOptionsViewModel.SettingValue m) => (object)m.Type),
      };
      // ToList runs the CreateTypes iterator to the end before the types are added.
      CreateTypes(editButtonCommand, editSettingCommand).ToList().ForEach(valueTemplate.Types.Add);

      var valueColumn = new GridColumn
      {
        Sortable = false,
        HeaderText = Localization.LocalizeString("Value", 124),
        AutoSize = false,
        Width = 200,
        DataCell = valueTemplate
      };

      m_results.Columns.Add(valueColumn);
      // Grid rows come from SettingsFilterCollection, so the grid shows whatever the view model's
      // filter leaves.
      m_results.BindDataContext(c => c.DataStore, (EditOptionsViewModel m) => m.SettingsFilterCollection, DualBindingMode.TwoWay);

      if (HostUtils.RunningOnOSX)
      {
        LoadComplete += (sender, e) =>
        {
          // On macOS, widths are recomputed after loading: 30 is taken off the grid width, and the
          // value column gets a quarter of the rest. For an 830-wide grid, left is 800 and right
          // is 200, so the key column gets 600.
          var left = m_results.Bounds.Width - 30;
          var right = (int)(left * 0.25);
          m_results.Columns[0].Width = left - right;
          m_results.Columns[1].Width = right;
        };
      }

      var header = new StackLayout
      {
        Spacing = 5,
        Orientation = Orientation.Horizontal,
        VerticalContentAlignment = VerticalAlignment.Center,
        Items =
        {
          new StackLayoutItem(filter, expand: true),
          onlyViewChanged
        }
      };


      Content = new StackLayout
      {
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          header,
          new StackLayoutItem(m_results, expand: true)
        }
      };

      // On macOS the outer layout gets 20 of padding on every side.
      if (HostUtils.RunningOnOSX)
        (Content as StackLayout).Padding = Eto.Drawing.Padding.Empty + 20;
    }

    void Results_SelectedRowsChanged(object sender, EventArgs e)
    {
      if (!(sender is GridView grid))
        return;

      // With nothing selected, FirstOrDefault yields 0, so row 0 is stored in that case.
      var row = grid.SelectedRows.FirstOrDefault();
      if (row >= 0)
        Settings.SetInteger("SelectedRow", row);
    }

    /// <summary>
    /// Runs the view model's OnLoad before reading the row count, then restores the saved row. A
    /// saved index at or past the current count is skipped.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);

      if (DataContext is EditOptionsViewModel viewModel)
      {
        viewModel.OnLoad();

        // Defaults to row 0 when no row has been saved yet.
        var selected = Settings.GetInteger("SelectedRow", 0);
        if (selected < viewModel.SettingsFilterCollection.Count)
        {
          // Scrolls four rows past the selection so rows below it stay visible. With 100 rows and
          // row 10 saved it scrolls to 14; with row 98 saved, 102 is out of range, so it scrolls
          // to 98.
          var scrollOffset = 4;
          if (selected + scrollOffset < viewModel.SettingsFilterCollection.Count)
            m_results.ScrollToRow(selected + scrollOffset);
          else
            m_results.ScrollToRow(selected);

          m_results.SelectRow(selected);
        }
      }
    }

    /// <summary>
    /// Small borderless, topmost window with a label that reports a copied path. It does not take
    /// activation when shown and closes itself about 1.5 seconds later.
    /// </summary>
    class PopUpMessage : Form
    {
      private PopUpMessage(string message)
      {
        Resizable = false;
        WindowStyle = WindowStyle.None;
        ShowInTaskbar = false;
        CanFocus = true;
        Topmost = true;
        ShowActivated = false;
        Content = new Panel
        {
          Padding = Eto.Drawing.Padding.Empty + 10,
          BackgroundColor = Colors.Wheat,
          Content = new Label
          {
            TextColor = Colors.Black,
            Text = string.Format(Localization.LocalizeString("Path copied to clipboard: \"{0}\"", this, 2236), message)
          }
        };
      }

      /// <summary>
      /// Places the popup at a screen point. Its owner is the control's window, or the main window
      /// when the control or its window is null. It is shown against the active document when there
      /// is one.
      /// </summary>
      public static void Display(Control control, PointF location, string message)
      {
        var form = new PopUpMessage(message);
        form.Location = new Point((int)location.X, (int)location.Y);

        form.Owner = control?.ParentWindow ?? RhinoEtoApp.MainWindow;
        if (RhinoDoc.ActiveDoc is RhinoDoc doc)
          form.Show(doc);
        else
          form.Show();
      }

      UITimer _timer;

      protected override void OnShown(EventArgs e)
      {
        base.OnShown(e);

        _timer = new UITimer
        {
          Interval = 1.5
        };
        // The timer stops on its first tick so Close is queued only once; the close goes through
        // AsyncInvoke instead of running inside the handler.
        _timer.Elapsed += (s, e1) =>
        {
          _timer.Stop();
          Application.Instance.AsyncInvoke(() => Close());
        };
        _timer.Start();
      }
    }

    /// <summary>
    /// Key cell showing KeyFullPath in bold when the value differs from its default. A double-click
    /// on a non-empty label copies the path to the clipboard and shows the popup at the pointer's
    /// screen position.
    /// </summary>
    class HeaderCell : CustomCell
    {
      protected override Control OnCreateCell(CellEventArgs args)
      {
        var headerLabel = new Label
        {
          Wrap = WrapMode.None,
          VerticalAlignment = VerticalAlignment.Center,
        };
        headerLabel.TextBinding.BindDataContext((EditOptionsViewModel.SettingValue m) => m.KeyFullPath, mode: DualBindingMode.TwoWay);
        headerLabel.Bind(c => c.TextColor, args, a => a.CellTextColor, DualBindingMode.TwoWay);
        headerLabel.BindDataContext(c => c.Font, Binding.Property((EditOptionsViewModel.SettingValue m) => m.IsDefaultValue).Convert(r => r ? NormalFont : BoldFont), mode: DualBindingMode.TwoWay);
        headerLabel.MouseDoubleClick += (s, e) =>
        {
          if (s is Label label && !string.IsNullOrEmpty(label.Text))
          {
            Clipboard.Instance.Text = label.Text;
            PopUpMessage.Display(label, label.PointToScreen(e.Location), label.Text);
          }
        };
        return new Panel { Content = headerLabel };
      }
    }

    /// <summary>
    /// Base value cell made of a label bound through TextBinding, optionally followed by an edit
    /// button. Subclasses change CreateContent, TextBinding or ShowEditButton. OnCreate is sealed,
    /// so every subclass gets the same button, tooltip and mouse wiring.
    /// </summary>
    public class DefaultCellType : PropertyCellType
    {
      public IndirectBinding<ICommand> EditButtonBinding { get; set; }
      public IndirectBinding<ICommand> DoubleClickBinding { get; set; }

      public override string Identifier => this.GetType().FullName;

      /// <summary>
      /// Accepts any type, which makes this the fallback when no other cell type matches.
      /// </summary>
      public override bool CanDisplay(object itemType)
      {
        return true;
      }

      protected virtual bool ShowEditButton => true;

      public override sealed Control OnCreate(CellEventArgs args)
      {
        var content = CreateContent(args);

        Control control;
        if (ShowEditButton)
        {
          var editButton = new Button
          {
            Text = "˅",
            Font = SystemFonts.Bold(HostUtils.RunningOnOSX ? 12 : 6),
            MinimumSize = Eto.Drawing.Size.Empty
          };
          if (EditButtonBinding != null)
          {
            // The button passes the row's SettingValue as its command parameter.
            editButton.BindDataContext(c => c.CommandParameter, (EditOptionsViewModel.SettingValue m) => m, DualBindingMode.TwoWay);
            editButton.BindDataContext(c => c.Command, EditButtonBinding, DualBindingMode.TwoWay);
          }

          // The edit button is visible only on the selected row.
          editButton.Bind(c => c.Visible, args, a => a.IsSelected, DualBindingMode.TwoWay);
          editButton.BindDataContext(c => c.ToolTip, (EditOptionsViewModel.SettingValue s) => s.EditButtonToolTip, DualBindingMode.TwoWay);
          control = new StackLayout
          {
            Spacing = 5,
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Stretch,
            Items =
            {
              new StackLayoutItem(content, VerticalAlignment.Center, expand: true),
              editButton
            }
          };
        }
        else
        {
          control = content;
        }

        // Mouse handlers and the value tooltip attach to the outer control, which is the stack
        // with the button when one is shown.
        AddCellMouseEvents(control);
        control.BindDataContext(c => c.ToolTip, (EditOptionsViewModel.SettingValue s) => s.ValueToolTipText, DualBindingMode.TwoWay);
        return control;
      }

      /// <summary>
      /// A double-click runs the DoubleClickBinding command with the cell's SettingValue. An
      /// alternate-button press is marked handled and opens a menu that either resets the value to
      /// DefaultValue through ModifyValue or runs the edit-button command for that setting.
      /// </summary>
      protected void AddCellMouseEvents(Control content)
      {
        content.MouseDoubleClick += (sender, e) =>
        {
          if (DoubleClickBinding != null)
          {
            var editButton = DoubleClickBinding.GetValue(content.DataContext);
            editButton?.Execute(content.DataContext);
          }
        };

        content.MouseDown += (sender, e) =>
        {
          if (e.Buttons == MouseButtons.Alternate)
          {
            e.Handled = true;
            var setting = content.DataContext as EditOptionsViewModel.SettingValue;

            var cm = new ContextMenu
            {
              Items =
              {
                new ButtonMenuItem
                {
                  Text = Localization.LocalizeString("Set to default value", 115),
                  Command = new Command((ss, ee) =>
                  {
                    setting.ModifyValue(setting.DefaultValue);
                  })
                },
                new ButtonMenuItem
                {
                  Text = Localization.LocalizeString("Edit value", 116),
                  Command = EditButtonBinding.GetValue(content.DataContext),
                  CommandParameter = content.DataContext,
                }
              },
              DataContext = content.DataContext,
            };
            cm.Show(null);
          }
        };
      }

      /// <summary>
      /// Text shown by the default label; subclasses override it to show the enum item or the hex
      /// colour.
      /// </summary>
      protected virtual IndirectBinding<string> TextBinding
        => Binding.Property((EditOptionsViewModel.SettingValue m) => m.Value);

      protected virtual Control CreateContent(CellEventArgs args)
      {
        var textLabel = new Label
        {
          Wrap = WrapMode.None,
          VerticalAlignment = VerticalAlignment.Center,
        };
        textLabel.TextBinding.BindDataContext(TextBinding, DualBindingMode.TwoWay);
        textLabel.Bind(c => c.TextColor, args, a => a.CellTextColor, DualBindingMode.TwoWay);
        textLabel.BindDataContext(c => c.Font, Binding.Property((EditOptionsViewModel.SettingValue m) => m.IsDefaultValue).Convert(r => r ? NormalFont : BoldFont), mode: DualBindingMode.TwoWay);
        return textLabel;
      }
      /// <summary>
      /// Left empty because the cell draws through its controls.
      /// </summary>
      public override void OnPaint(CellPaintEventArgs args)
      {
      }
    }

    /// <summary>
    /// Used for setting types that implement ICollection. The value is shown as a fixed "..."
    /// converted implicitly to a control, with the edit button beside it.
    /// </summary>
    public class EllipsisTextCellType : DefaultCellType
    {
      public override bool CanDisplay(object itemType)
      {
        return itemType is Type t && typeof(ICollection).IsAssignableFrom(t);
      }
      protected override Control CreateContent(CellEventArgs args) => "...";
    }

    /// <summary>
    /// Enum cell without an edit button. The selected row shows a drop-down of SettingEnumNames
    /// bound to SelectedEnumItem. Other rows show the same item as text, because the two controls'
    /// visibilities are opposite bindings on IsSelected.
    /// </summary>
    public class EnumCellType : DefaultCellType
    {
      public override bool CanDisplay(object itemType)
      {
        return itemType is Type t && t.IsEnum;
      }

      protected override IndirectBinding<string> TextBinding => Binding.Property((EditOptionsViewModel.SettingValue s) => s.SelectedEnumItem);

      protected override bool ShowEditButton => false;

      protected override Control CreateContent(CellEventArgs args)
      {
        var dropDown = new DropDown();
        dropDown.Bind(c => c.Visible, args, a => a.IsSelected, DualBindingMode.TwoWay);
        dropDown.BindDataContext(c => c.DataStore, (EditOptionsViewModel.SettingValue s) => s.SettingEnumNames, DualBindingMode.TwoWay);
        dropDown.SelectedValueBinding.BindDataContext((EditOptionsViewModel.SettingValue s) => s.SelectedEnumItem);
        dropDown.BindDataContext(c => c.ToolTip, (EditOptionsViewModel.SettingValue s) => s.SettingEnumToolTip, DualBindingMode.TwoWay);
        // The drop-down gets the shared double-click and context-menu handlers directly, in
        // addition to the outer control.
        AddCellMouseEvents(dropDown);

        var textContent = base.CreateContent(args);
        textContent.Bind(c => c.Visible, Binding.Property(args, a => a.IsSelected).Convert(r => !r), DualBindingMode.TwoWay);
        return new TableLayout(dropDown, textContent);
      }
    }

    public class ColorCellType : DefaultCellType
    {
      public override bool CanDisplay(object itemType)
      {
        // Matches only the exact System.Drawing.Color type.
        return object.Equals(itemType, typeof(System.Drawing.Color));
      }

      /// <summary>
      /// Formats the colour as hex RGBA with alpha last; opaque pure red gives #FF0000FF.
      /// </summary>
      protected override IndirectBinding<string> TextBinding => Binding.Property((EditOptionsViewModel.SettingValue m) => m.ColorValue).Convert(r => $"#{r.Rb:X2}{r.Gb:X2}{r.Bb:X2}{r.Ab:X2}");

      protected override Control CreateContent(CellEventArgs args)
      {
        var colorControl = new Rect
        {
          Size = new Eto.Drawing.Size(16, 16),
        };
        colorControl.BindDataContext(c => c.Color, (EditOptionsViewModel.SettingValue m) => m.ColorValue);

        var textContent = base.CreateContent(args);

        return new StackLayout
        {
          Spacing = 5,
          Orientation = Orientation.Horizontal,
          VerticalContentAlignment = VerticalAlignment.Center,
          Items =
          {
            colorControl,
            new StackLayoutItem(textContent, expand: true)
          }
        };
      }

      /// <summary>
      /// 16-by-16 swatch that repaints whenever Color is set. OnPaint fills it with the ColorValue
      /// of the row in DataContext, then outlines the square in black.
      /// </summary>
      class Rect : Drawable
      {
        Eto.Drawing.Color color;

        public Eto.Drawing.Color Color
        {
          get => color;
          set
          {
            color = value;
            Invalidate();
          }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
          var setting = DataContext as EditOptionsViewModel.SettingValue;
          e.Graphics.PixelOffsetMode = Eto.Drawing.PixelOffsetMode.Half;
          if (setting != null)
            e.Graphics.FillRectangle(setting.ColorValue, e.ClipRectangle);
          e.Graphics.DrawRectangle(Colors.Black, new Eto.Drawing.Rectangle(Size));
        }
      }
    }

    /// <summary>
    /// Uses the platform boolean cell, which is expected to return a Container. Each direct Label
    /// child turns bold when the value is not the default.
    /// </summary>
    public class BooleanCellType : PropertyCellTypeBoolean
    {
      public override Control OnCreate(CellEventArgs args)
      {
        var control = (Container)base.OnCreate(args);
        // changed to bold text
        foreach (var label in control.Children.OfType<Label>())
        {
          label.BindDataContext(c => c.Font, Binding.Property((EditOptionsViewModel.SettingValue m) => m.IsDefaultValue).Convert(r => r ? NormalFont : BoldFont), mode: DualBindingMode.TwoWay);
        }
        return control;
      }
    }
  }
}
