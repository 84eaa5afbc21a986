/*
 * Shows the layer states saved in one Rhino document in a grid, with controls to save, restore,
 * update, delete, rename and import them, and check boxes that pick which layer properties a state
 * covers. The constructor finds the document from its serial number, takes that document's view
 * model and sets it as DataContext, so every BindDataContext call below binds against it. It then
 * builds either the Windows or the Mac layout. The builders store the grid, search box and gear
 * menu in fields, and the click, edit and key handlers later use those fields. When no view model
 * is found, Content is never set and the panel stays empty.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;
using Eto.Serialization.Xaml;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Runtime;
using Command = Eto.Forms.Command;
using Panel = Eto.Forms.Panel;
using SearchBox = Eto.Forms.SearchBox;
using TableLayout = Eto.Forms.TableLayout;
using TableRow = Eto.Forms.TableRow;
using System.Runtime.InteropServices;

namespace Commands.Commands.LayerStateManager
{
  /// <summary>
  /// LayerStatePanel is a user interface panel
  /// </summary>
  [Guid("6DF55E69-E102-4A72-B181-11664046C93F")]

  public class LayerStatePanel : Panel, IPanel, IHelp
  {
    /// <summary>
    /// Set while the layout is built; OnSaveClick clears it before saving.
    /// </summary>
    private SearchBox m_search_box;
    /// <summary>
    /// Created in CreateGridRow before the grid's context menu is built, because
    /// CreateGridContextMenu calls CancelEdit on it.
    /// </summary>
    private GridView m_grid;
    /// <summary>
    /// Mac only; kept in a field so the gear button's click handler can show it under the button.
    /// </summary>
    private ContextMenu m_gear_menu;

    /// <summary>
    /// The panel host passes the serial number of the document the panel belongs to.
    /// </summary>
    public LayerStatePanel(uint documentSerialNumber)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
      // The view model is cached in the document's runtime data under its type, so the callback
      // builds one only when the document has none stored yet; a null document leaves ViewModel
      // null.
      ViewModel = doc?.RuntimeData.GetValue(typeof(LayerStateViewModel),
          (RhinoDoc rhinoDoc) => { return new LayerStateViewModel(rhinoDoc.RuntimeSerialNumber); });
      // Without a view model no layout is built, so every builder below runs only when ViewModel
      // is non-null.
      if (ViewModel == null)
        return;

      // Set before the layout is built so child controls inherit it and their bindings, written
      // against LayerStateViewModel, resolve to this instance.
      DataContext = ViewModel;
      Content = HostUtils.RunningOnWindows ? CreatePanelLayoutWin() : CreatePanelLayoutMac();
    }

    #region properties

    /// <summary>
    /// Read from the Guid attribute on the class.
    /// </summary>
    public static Guid PanelId => typeof(LayerStatePanel).GUID;

    private LayerStateViewModel ViewModel { get; }

    #endregion

    #region dynamic create layout

    /// <summary>
    /// Windows order from top to bottom: button row, search box, grid (which takes the spare
    /// height), then each settings header above its check box grid.
    /// </summary>
    private TableLayout CreatePanelLayoutWin()
    {
      var button_layout = CreateButtonLayoutWin();
      m_search_box = CreateSearchBox();
      var grid_row = CreateGridRow();
      var model_checkbox = CreateModelPropertiesSeparatorWin();
      var model_layout = CreateModelPropertiesLayout();
      var viewport_checkbox = CreateViewportPropertiesSeparatorWin();
      var viewport_layout = CreateViewportPropertiesLayout();

      var layout = new RhinoPanelTableLayout
      {
        Rows =
        {
          // Buttons
          new TableRow(new TableCell(button_layout, true)),

          // Filter/Search Text
          new TableRow(m_search_box),

          // Grid
          grid_row,

          // Model Settings
          new TableRow(model_checkbox),
          new TableRow(model_layout),

          // Viewport Settings
          new TableRow(viewport_checkbox),
          new TableRow(viewport_layout)
        }
      };

      return layout;
    }

    /// <summary>
    /// The Mac layout puts the search box first and places the add/remove, gear and help row under
    /// the grid instead of above it.
    /// </summary>
    private TableLayout CreatePanelLayoutMac()
    {
      TableLayout button_layout = CreateButtonLayoutMac();
      m_search_box = CreateSearchBox();
      var grid_row = CreateGridRow();
      var model_checkbox = CreateModelPropertiesSeparatorMac();
      var model_layout = CreateModelPropertiesLayout();
      var viewport_checkbox = CreateViewportPropertiesSeparatorMac();
      var viewport_layout = CreateViewportPropertiesLayout();


      var layout = new RhinoPanelTableLayout();
      {
        layout.Rows.Add(m_search_box);
        layout.Rows.Add(grid_row);
        layout.Rows.Add(button_layout);
        layout.Rows.Add(model_checkbox);
        layout.Rows.Add(model_layout);
        layout.Rows.Add(viewport_checkbox);
        layout.Rows.Add(viewport_layout);
      }

      return layout;
    }

    /// <summary>
    /// Save, import and help use fixed images. Restore and delete bind both Enabled and Image to
    /// the view model, so they follow its state as the selection changes.
    /// </summary>
    private StackLayout CreateButtonLayoutWin()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var buttons = new RhinoButtonRow();

      // save
      var btnSave = buttons.AddButton(vm.SaveImage, vm.SaveTooltip);
      btnSave.Click += OnSaveClick;

      // restore
      var restore = buttons.AddButton(vm.RestoreTooltip);
      // TwoWay, so the button's enabled state and RestoreEnabled on the view model track each
      // other.
      restore.BindDataContext(r => r.Enabled, (LayerStateViewModel m) => m.RestoreEnabled, DualBindingMode.TwoWay);
      restore.BindDataContext(r => r.Image, (LayerStateViewModel m) => m.RestoreImage);
      restore.Click += (sender, e) => vm.RestoreLayerState();

      // delete
      var delete = buttons.AddButton(vm.DeleteTooltip);
      delete.BindDataContext(d => d.Enabled, (LayerStateViewModel m) => m.DeleteEnabled, DualBindingMode.TwoWay);
      delete.BindDataContext(d => d.Image, (LayerStateViewModel m) => m.DeleteImage);
      delete.Click += (sender, e) => vm.DeleteLayerState();

      // import
      var import = buttons.AddButton(vm.ImportImage, vm.ImportTooltip);
      import.Click += OnImportClick;

      // help
      var help = buttons.AddButton(vm.HelpImage, vm.HelpTooltip);
      help.Click += (sender, e) => vm.ShowRhinoHelpUrl();

      return buttons;
    }

    /// <summary>
    /// The box text is bound to FilterText, and Filter is run after every key release so the list
    /// updates while typing.
    /// </summary>
    private SearchBox CreateSearchBox()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var search_box = new SearchBox { PlaceholderText = vm.SearchPlaceholder };
      search_box.TextBinding.BindDataContext((LayerStateViewModel m) => m.FilterText);
      search_box.KeyUp += (sender, e) => vm.Filter();

      return search_box;
    }

    /// <summary>
    /// One row: add/remove control, gear popup, an empty cell as a spacer, then help. Add saves a
    /// new state; remove deletes and is enabled only while DeleteEnabled is true.
    /// </summary>
    private TableLayout CreateButtonLayoutMac()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var addRemove = new AddRemoveButton();
      addRemove.AddEnabled = true;
      addRemove.AddCommand = new Command(OnSaveClick);
      addRemove.BindDataContext(c => c.RemoveEnabled, (LayerStateViewModel m) => m.DeleteEnabled, DualBindingMode.TwoWay);
      addRemove.RemoveCommand = new Command((sender, e) => vm.DeleteLayerState());

      var gear = new Button { Style = "mac-popup-gear" };
      m_gear_menu = CreateGearContextMenu();
      // Opens the menu built once below instead of building a new one on each click.
      gear.Click += (sender, args) => m_gear_menu.Show(gear);

      var help = new Button { Style = "mac-help", ToolTip = vm.HelpTooltip };
      help.Click += (sender, e) => vm.ShowRhinoHelpUrl();

      var row = new TableRow();
      row.Cells.Add(addRemove);
      row.Cells.Add(gear);
      row.Cells.Add(null);
      row.Cells.Add(help);

      return new TableLayout { Spacing = new Size(8, 8), Rows = { row } };
    }

    /// <summary>
    /// Clears the grid's DataStore before disposing so the grid lets go of the view model's
    /// collection, which stays cached in the document after the panel is gone.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (null != m_grid)
        m_grid.DataStore = null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// One editable column shows each state's image and text, and renaming is done by editing that
    /// cell. Multiple selection is allowed only on Windows.
    /// </summary>
    private TableRow CreateGridRow()
    {
      m_grid = new GridView
      {
        AllowColumnReordering = false,
        AllowMultipleSelection = HostUtils.RunningOnWindows,
        DataStore = ViewModel?.LayerStates,
        ShowHeader = true
      };

      var columns = m_grid.Columns;

      var column1 = new GridColumn
      {
        AutoSize = true,
        DataCell = new ImageTextCell
        {
          ImageBinding = Binding.Property((LayerState s) => s.Image),
          TextBinding = Binding.Property((LayerState s) => s.Text)
        },
        Editable = true,
        HeaderText = Localization.LocalizeString("Layer State", 1386),
        Sortable = true
      };
      columns.Add(column1);

      // Built after m_grid is assigned because the menu builder uses m_grid.
      m_grid.ContextMenu = CreateGridContextMenu();
      // Grid selection and the view model's SelectedObjects track each other in both directions.
      m_grid.BindDataContext(c => c.SelectedItems, (LayerStateViewModel m) => m.SelectedObjects, DualBindingMode.TwoWay);
      m_grid.MouseDown += OnGridViewMouseDown;
      m_grid.MouseDoubleClick += OnGridMouseDoubleClick;
      m_grid.CellEdited += OnGridCellEdited;
      // Each header click flips the sort direction. ViewModel is not checked here because the grid
      // is built only when the constructor found one.
      m_grid.ColumnHeaderClick += (sender, e) => ViewModel.SortAscending = !ViewModel.SortAscending;
      m_grid.KeyDown += OnGridViewKeyDown;

      return new TableRow(m_grid) { ScaleHeight = true };
    }

    /// <summary>
    /// Outside edit mode the key is marked handled so it goes no further; while a cell is being
    /// edited it is left unhandled so the editor still gets it.
    /// </summary>
    private void OnGridViewKeyDown(object sender, KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (!m_grid.IsEditing)
        e.Handled = true;
    }

    /// <summary>
    /// Header for the model settings. On Windows the check box sits inside a CheckBoxSeparator; its
    /// Checked value and the separator's Enabled state come from the view model.
    /// </summary>
    private CheckBoxSeparator CreateModelPropertiesSeparatorWin()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var label = new CheckBoxSeparator { Text = vm.ModelSettingsLabel };
      label.CheckBox.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ModelPropertiesChecked);
      label.BindDataContext(c => c.Enabled, (LayerStateViewModel m) => m.ModelPropertiesEnabled);

      return label;
    }

    /// <summary>
    /// Mac version of the model header: a plain check box bound to the same two view model
    /// properties.
    /// </summary>
    private CheckBox CreateModelPropertiesSeparatorMac()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var label = new CheckBox { Text = vm.ModelSettingsLabel };
      label.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ModelPropertiesChecked);
      label.BindDataContext(c => c.Enabled, (LayerStateViewModel m) => m.ModelPropertiesEnabled);

      return label;
    }

    /// <summary>
    /// Header for the viewport settings, built the same way as the Windows model header but bound
    /// to the viewport properties.
    /// </summary>
    private CheckBoxSeparator CreateViewportPropertiesSeparatorWin()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var label = new CheckBoxSeparator { Text = vm.ViewportSettingsLabel };
      label.CheckBox.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ViewportPropertiesChecked);
      label.BindDataContext(c => c.Enabled, (LayerStateViewModel m) => m.ViewportPropertiesEnabled);

      return label;
    }

    /// <summary>
    /// Mac version of the viewport header: a plain check box.
    /// </summary>
    private CheckBox CreateViewportPropertiesSeparatorMac()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var label = new CheckBox { Text = vm.ViewportSettingsLabel };
      label.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ViewportPropertiesChecked);
      label.BindDataContext(c => c.Enabled, (LayerStateViewModel m) => m.ViewportPropertiesEnabled);

      return label;
    }

    /// <summary>
    /// Eight check boxes, each bound to its own model setting flag on the view model.
    /// </summary>
    private TableLayout CreateModelPropertiesLayout()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var current = new FancyCheckBox { Text = vm.CurrentLabel };
      current.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.CurrentChecked);

      var visible = new FancyCheckBox { Text = vm.VisibleLabel };
      visible.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.VisibleChecked);

      var locked = new FancyCheckBox { Text = vm.LockedLabel };
      locked.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.LockedChecked);

      var color = new FancyCheckBox { Text = vm.ColorLabel };
      color.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ColorChecked);

      var linetype = new FancyCheckBox { Text = vm.LinetypeLabel };
      linetype.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.LinetypeChecked);

      var printcolor = new FancyCheckBox { Text = vm.PrintColorLabel };
      printcolor.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.PrintColorChecked);

      var printwidth = new FancyCheckBox { Text = vm.PrintWidthLabel };
      printwidth.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.PrintWidthChecked);

      var material = new FancyCheckBox { Text = vm.MaterialLabel };
      material.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.MaterialChecked);

      // Each box is given the other seven as siblings, so adding a box means adding it to every
      // one of these lists.
      current.SetSiblings(visible, locked, color, linetype, printcolor, printwidth, material);
      visible.SetSiblings(current, locked, color, linetype, printcolor, printwidth, material);
      locked.SetSiblings(current, visible, color, linetype, printcolor, printwidth, material);
      color.SetSiblings(current, visible, locked, linetype, printcolor, printwidth, material);
      linetype.SetSiblings(current, visible, locked, color, printcolor, printwidth, material);
      printcolor.SetSiblings(current, visible, locked, color, linetype, printwidth, material);
      printwidth.SetSiblings(current, visible, locked, color, linetype, printcolor, material);
      material.SetSiblings(current, visible, locked, color, linetype, printcolor, printwidth);

      // add padding between the two columns------------------------------.
      // widen the label----------------------------------------.          |
      // |                                                      V          V
      var leftColumn = new Panel { Content = current, MinimumSize = new Size(120, 0) };
      // The 15 pixel left padding indents the boxes under their header.
      var layoutWidth = new TableLayout { Padding = new Padding(15, 0, 0, 0), Spacing = new Size(4, 4) };
      {
        // Two columns of four. Left: current, visible, locked, color. Right: linetype, print
        // color, print width, material. Only the first left cell is wrapped in a 120 wide panel,
        // which sets the width of the whole left column.
        layoutWidth.Rows.Add(new TableRow(new TableCell(leftColumn), new TableCell(linetype)));
        layoutWidth.Rows.Add(new TableRow(visible, printcolor));
        layoutWidth.Rows.Add(new TableRow(locked, printwidth));
        layoutWidth.Rows.Add(new TableRow(color, material));
      }

      // The whole group is enabled or disabled through one view model flag, separate from the
      // header's own Enabled binding.
      layoutWidth.BindDataContext(c => c.Enabled, (LayerStateViewModel m) => m.ModelPropertiesLayoutEnabled);
      return layoutWidth;
    }

    /// <summary>
    /// Same scheme as the model layout with four viewport flags in a 2 by 2 grid: visible and color
    /// on the left, print color and print width on the right.
    /// </summary>
    private TableLayout CreateViewportPropertiesLayout()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var visible = new FancyCheckBox { Text = vm.VpVisibleLabel };
      visible.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ViewportVisibleChecked);

      var color = new FancyCheckBox { Text = vm.VpColorLabel };
      color.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ViewportColorChecked);

      var printcolor = new FancyCheckBox { Text = vm.VpPrintColorLabel };
      printcolor.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ViewportPrintColorChecked);

      var printwidth = new FancyCheckBox { Text = vm.VpPrintWidthLabel };
      printwidth.BindDataContext(c => c.Checked, (LayerStateViewModel m) => m.ViewportPrintWidthChecked);

      // Each of the four is given the other three as siblings.
      visible.SetSiblings(color, printcolor, printwidth);
      color.SetSiblings(visible, printcolor, printwidth);
      printcolor.SetSiblings(visible, color, printwidth);
      printwidth.SetSiblings(visible, color, printcolor);

      // add padding between the two columns---------------------------.
      // widen the label----------------------------------------.     |
      // |                                                      V     V
      var leftColumn = new Panel { Content = visible, MinimumSize = new Size(120, 0) };
      var layoutWidth = new TableLayout { Padding = new Padding(15, 0, 0, 0), Spacing = new Size(4, 4) };
      {
        layoutWidth.Rows.Add(new TableRow(new TableCell(leftColumn), new TableCell(printcolor)));
        layoutWidth.Rows.Add(new TableRow(color, printwidth));
      }

      layoutWidth.BindDataContext(c => c.Enabled, (LayerStateViewModel m) => m.ViewportPropertiesLayoutEnabled);
      return layoutWidth;
    }

    private ContextMenu CreateGridContextMenu()
    {
      // Requires m_grid to be assigned already.
      m_grid.CancelEdit();

      var vm = ViewModel;
      if (null == vm)
        return null;

      var context = new ContextMenu();

      var restore = new ButtonMenuItem { Text = vm.RestoreTooltip };
      restore.Click += (sender, e) => vm.RestoreLayerState();

      var delete = new ButtonMenuItem { Text = vm.DeleteTooltip };
      delete.Click += (sender, e) => vm.DeleteLayerState();

      var rename = new ButtonMenuItem { Text = vm.RenameTooltip };
      rename.Click += (sender, e) =>
      {
        m_grid.Focus();
        // Starts editing column 0 of the first selected row, which leads to OnGridCellEdited when
        // the edit ends.
        m_grid.BeginEdit(m_grid.SelectedRows.FirstOrDefault(), 0);
      };

      var save = new ButtonMenuItem { Text = vm.SaveTooltip };
      save.Click += OnSaveClick;

      var update = new ButtonMenuItem { Text = vm.UpdateTooltip };
      update.Click += (sender, e) => vm.UpdateLayerState();

      context.Items.Add(restore);
      context.Items.Add(new SeparatorMenuItem());
      context.Items.Add(delete);
      context.Items.Add(rename);
      context.Items.Add(new SeparatorMenuItem());
      context.Items.Add(save);
      context.Items.Add(update);

      // Menu items are not bound, so their Enabled state is read from the view model each time the
      // menu opens. Rename and update follow RestoreEnabled; delete follows DeleteEnabled.
      context.Opening += (sender, e) =>
      {
        restore.Enabled = vm.RestoreEnabled;
        delete.Enabled = vm.DeleteEnabled;
        rename.Enabled = vm.RestoreEnabled;
        update.Enabled = vm.RestoreEnabled;
      };

      return context;
    }

    /// <summary>
    /// Mac gear menu. It repeats the grid menu actions and adds import, which has no separate
    /// button on Mac.
    /// </summary>
    private ContextMenu CreateGearContextMenu()
    {
      var vm = ViewModel;
      if (null == vm)
        return null;

      var context = new ContextMenu();

      var save = new ButtonMenuItem { Text = Localization.LocalizeString("Save layer state", 1680) };
      save.Click += OnSaveClick;

      var update = new ButtonMenuItem { Text = Localization.LocalizeString("Update selected layer state", 1681) };
      update.Click += (sender, e) => vm.UpdateLayerState();

      var restore = new ButtonMenuItem { Text = Localization.LocalizeString("Restore layer state", 1682) };
      restore.Click += (sender, e) => vm.RestoreLayerState();

      var delete = new ButtonMenuItem { Text = Localization.LocalizeString("Delete selected layer state", 1683) };
      delete.Click += (sender, e) => vm.DeleteLayerState();

      var rename = new ButtonMenuItem { Text = Localization.LocalizeString("Rename selected layer state", 1684) };
      // Same rename path as the grid menu: focus the grid, then edit the first selected row.
      rename.Click += (sender, e) =>
      {
        m_grid.Focus();
        m_grid.BeginEdit(m_grid.SelectedRows.FirstOrDefault(), 0);
      };

      var import = new ButtonMenuItem { Text = Localization.LocalizeString("Import layer states from file", 1685) };
      import.Click += OnImportClick;

      context.Items.Add(save);
      context.Items.Add(update);
      context.Items.Add(new SeparatorMenuItem());
      context.Items.Add(restore);
      context.Items.Add(new SeparatorMenuItem());
      context.Items.Add(delete);
      context.Items.Add(rename);
      context.Items.Add(new SeparatorMenuItem());
      context.Items.Add(import);

      // Enabled states are refreshed on each opening, as in the grid menu; save and import stay
      // enabled.
      context.Opening += (sender, e) =>
      {
        update.Enabled = vm.RestoreEnabled;
        restore.Enabled = vm.RestoreEnabled;
        delete.Enabled = vm.DeleteEnabled;
        rename.Enabled = vm.RestoreEnabled;
      };

      return context;
    }
    #endregion

    private void OnGridViewMouseDown(object sender, MouseEventArgs e)
    {
      // Passes the event on to the panel's own mouse handling first.
      base.OnMouseDown(e);
      // A right or middle click ends any cell edit, so opening the context menu does not leave a
      // cell being edited.
      if (e.Buttons != MouseButtons.Primary)
      {
        m_grid.CancelEdit();
      }
    }

    private void OnGridMouseDoubleClick(object sender, MouseEventArgs e)
    {
      // Marked handled and editing cancelled so a double click restores the state instead of
      // opening the cell for editing.
      e.Handled = true;
      m_grid.CancelEdit();

      var vm = ViewModel;
      if (null != ViewModel)
        Application.Instance.AsyncInvoke(() => vm.RestoreLayerState());
    }

    /// <summary>
    /// Runs when a cell edit ends. The typed text is trimmed and compared with the stored name
    /// ignoring case; only a real change reaches RenameLayerState.
    /// </summary>
    private void OnGridCellEdited(object sender, GridViewCellEventArgs e)
    {
      var vm = ViewModel;
      if (null != ViewModel && e.Item is LayerState layerState)
      {
        // rename layer state
        var trimmed = layerState.Text.Trim();
        // Example: name "Plan" edited to " plan " trims to "plan", which matches ignoring case, so
        // no rename is attempted and changes of letter case alone are ignored.
        if (!string.Equals(layerState.Name, trimmed, StringComparison.OrdinalIgnoreCase))
        {
          // A result of zero or more is the row to select; a negative result is a failure, and a
          // warning is shown only when an error text was returned.
          var index = vm.RenameLayerState(layerState.Name, trimmed, out string error);

          m_grid.Focus();
          if (index >= 0)
            m_grid.SelectedRows = new[] { index };
          else if (!string.IsNullOrEmpty(error))
            MessageBox.Show(RhinoEtoApp.MainWindow, error, vm.Title, MessageBoxType.Warning);
        }
      }
    }

    /// <summary>
    /// Shared by the Windows save button, the Mac add command and both menus' save items.
    /// </summary>
    private void OnSaveClick(object sender, EventArgs e)
    {
      var vm = ViewModel;
      if (null != ViewModel)
      {
        // The search text is cleared first so the filter text bound to the view model is empty
        // when the new state is added.
        m_search_box.Text = string.Empty;
        var index = vm.SaveLayerState();
        // On success the new row is opened for editing at once so the user can type its name.
        if (index >= 0)
        {
          m_grid.Focus();
          m_grid.BeginEdit(index, 0);
        }
      }
    }

    /// <summary>
    /// Asks for a Rhino .3dm file; an empty file name means the dialog was cancelled and nothing
    /// happens.
    /// </summary>
    private void OnImportClick(object sender, EventArgs e)
    {
      var vm = ViewModel;
      if (null != ViewModel)
      {
        var filename = RhinoGet.GetFileName(GetFileNameMode.OpenRhinoOnly, "*.3dm", vm.ImportTooltip, RhinoEtoApp.MainWindow);
        if (!string.IsNullOrEmpty(filename))
        {
          // A negative result means failure and message explains it; otherwise the result is the
          // number of states imported.
          var index = vm.ImportLayerStates(filename, out string message);

          m_grid.Focus();
          if (index < 0)
            MessageBox.Show(RhinoEtoApp.MainWindow, message, vm.Title, MessageBoxType.Warning);
          else
          {
            string results;
            // The count picks the message: 0 and 1 have their own strings, others are formatted,
            // so 5 gives "5 layer states imported."
            if (0 == index)
              results = Localization.LocalizeString("0 layer states imported.", 1686);
            else if (1 == index)
              results = Localization.LocalizeString("1 layer state imported.", 1687);
            else
              results = string.Format(Localization.LocalizeString("{0} layer states imported.", 1688), index);

            MessageBox.Show(RhinoEtoApp.MainWindow, results, vm.Title, MessageBoxType.Information);
          }
        }
      }
    }

    #region IPanel

    /// <summary>
    /// Closing and hiding both tell the view model the panel is not shown; PanelShown tells it the
    /// panel is shown.
    /// </summary>
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      ViewModel?.OnShowHidePanel(false);
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      ViewModel?.OnShowHidePanel(false);
    }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      ViewModel?.OnShowHidePanel(true);
    }

    #endregion

    /// <summary>
    /// Help page path returned for IHelp.
    /// </summary>
    public string HelpUrl => "Commands/LayerStateManager.htm";
  }
}
