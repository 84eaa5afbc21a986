/*
 * Builds the two-column print options body, with a scrolling stack of five collapsible settings
 * sections on the left and a bound print preview on the right. The constructor creates a
 * PrintOptionsViewModel, stores it in the static ViewModel property and sets it as the layout's
 * DataContext. The controls built by the static panel builders bind to that view model through
 * BindDataContext, so they pick it up once they sit inside this layout. PrintOptionsTable calls
 * one builder per section, and each builder nests TableLayouts of labels, drop-downs, steppers,
 * radio buttons and check boxes. Some controls reach the view model another way. The margin
 * buttons read their commands from the static property while being built, and the Set... button
 * and the view drop-down handler cast the control's DataContext when the event fires. For this
 * reason the static property must be set before PrintOptionsTable runs.
 */
using Commands.ViewModels;
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.UI;
using Rhino.UI.Controls;
using GroupBox = Eto.Forms.GroupBox;
using Button = Eto.Forms.Button;
using ComboBox = Eto.Forms.ComboBox;
using Label = Eto.Forms.Label;
using TextBox = Eto.Forms.TextBox;
using UnitSystem = Rhino.UnitSystem;

namespace Commands.UI
{
  /// <summary>
  /// Root layout of the print options body. Its single row holds the scrolling settings column and
  /// the preview, and its DataContext carries the view model down to every nested control.
  /// </summary>
  class MainBody : TableLayout
  {
    /// <summary>
    /// Static, so it is shared by every MainBody, and each construction replaces it with a new view
    /// model. The margin panel reads its button commands from here while it is being built, so this
    /// must be assigned before PrintOptionsTable is called.
    /// </summary>
    public static PrintOptionsViewModel ViewModel { get; set; }

    /// <summary>
    /// Bottom padding used under most sub-tables so that the rows inside a section keep an even gap
    /// of 6.
    /// </summary>
    private const int BOTTOM_TBL_PADDING = 6;

    /// <summary>
    /// Top padding for sub-tables that follow another row or a separator; it is also the side
    /// length of m_spacing_size.
    /// </summary>
    private const int TOP_TBL_PADDING = 4;

    /// <summary>
    /// Square size of 4 by 4, taken from TOP_TBL_PADDING in both directions.
    /// </summary>
    private readonly Size m_spacing_size = new Size(TOP_TBL_PADDING, TOP_TBL_PADDING);

    /// <summary>
    /// The view model is built from the document serial number and the persistent settings. It is
    /// assigned to ViewModel and DataContext before PrintOptionsTable runs, because
    /// MarginsAndPositionsOptionsPanel reads commands from the static property during construction.
    /// </summary>
    public MainBody(uint documentRuntimeSerialNumber, PersistentSettings settings)
    {
      // Set table layout - this is the base layout that everything is added to
      ViewModel = new PrintOptionsViewModel(documentRuntimeSerialNumber, settings);
      // Eto controls inherit DataContext from their parent. Every BindDataContext call in the
      // panel builders therefore resolves against this view model once its control is placed under
      // this layout.
      DataContext = ViewModel;

      Padding = Padding.Empty;
      // Ten pixels separate the settings column from the preview column.
      Spacing = new Size(10, 10);
      BackgroundColor = Color.FromArgb(251);
      Width = 400;

      // The section stack scrolls on its own without a border. The right and bottom padding of 10
      // leaves a gap between the content and the scrollable's edges.
      var scrollable_left = new Scrollable
      {
        Content = PrintOptionsTable(),
        Border = BorderType.None,
        Padding = new Padding(0, 0, 10, 10)
      };
      // Each binding below ties one preview property to one view model property. Changes made in
      // the settings panels reach the preview through the view model, with no direct link between
      // the controls.
      var print_preview = new DrawPreview();
      print_preview.BindDataContext(c => c.PaperSize, (PrintOptionsViewModel m) => m.PaperSize);
      print_preview.BindDataContext(c => c.PaperUnits, (PrintOptionsViewModel m) => m.PaperUnits);
      // The preview receives orientation only through Portrait. Landscape is bound to its radio
      // button but is not passed to the preview.
      print_preview.BindDataContext(c => c.PortraitOrientation, (PrintOptionsViewModel m) => m.Portrait);
      print_preview.BindDataContext(c => c.CustomPaperSize, (PrintOptionsViewModel m) => m.CustomPaperSize);
      print_preview.BindDataContext(c => c.Vcs, (PrintOptionsViewModel m) => m.Vcs);
      print_preview.BindDataContext(c => c.Image, (PrintOptionsViewModel m) => m.PrintPreviewImage);
      print_preview.BindDataContext(c => c.UseCustomPaperSize, (PrintOptionsViewModel m) => m.UseCustomPaperSize);
      // FileNameLocation follows the selected index of the Filename drop-down in the Visibility
      // section, so the preview is given whatever position is chosen there.
      print_preview.BindDataContext(c => c.FileNameLocation, (PrintOptionsViewModel m) => m.FilenameTextOptionsSelectedIndex);
      // Assigned directly from the constructor argument rather than through a binding.
      print_preview.DocumentSerialNumber = documentRuntimeSerialNumber;
      // DataContext is set here explicitly as well as inherited, so the preview's bindings resolve
      // against the same view model as the settings column.
      var scrollable_right = new Scrollable { DataContext = ViewModel, Content = print_preview };


      // Only the preview cell is marked to scale. When the window widens, the extra width goes to
      // the preview and the settings column keeps its own width.
      Rows.Add(new TableRow(new TableCell(scrollable_left), new TableCell(scrollable_right, true)));
    }

    /// <summary>
    /// Stacks the five collapsible sections in display order: Destination, View and Output Scale,
    /// Margins and Position, Linetypes and Line Widths, Visibility. Each expander's Expanded flag
    /// is bound to its own view model property, so opening or closing a section is reflected in the
    /// view model.
    /// </summary>
    static TableLayout PrintOptionsTable()
    {
      var destinationSettingsExpander = new Expander { Header = Localization.LocalizeString("Destination", 1587), Content = DestinationOptionsPanel() };
      destinationSettingsExpander.BindDataContext(c => c.Expanded, (PrintOptionsViewModel m) => m.DestinationSettingsExpanderExpandedState);

      var viewAndOutputScaleExpander = new Expander { Header = Localization.LocalizeString("View and Output Scale", 1588), Content = ViewAndOutputScaleOptionsPanel() };
      viewAndOutputScaleExpander.BindDataContext(c => c.Expanded, (PrintOptionsViewModel m) => m.ViewAndOutputScaleExpanderExpandedState);

      var marginsAndPositionExpander = new Expander { Header = Localization.LocalizeString("Margins and Position", 1589), Content = MarginsAndPositionsOptionsPanel() };
      marginsAndPositionExpander.BindDataContext(c => c.Expanded, (PrintOptionsViewModel m) => m.MarginsandPositionExpanderExpandedState);

      var linetypesAndLineWidthsExpander = new Expander { Header = Localization.LocalizeString("Linetypes and Line Widths", 1590), Content = LineTypesAndLineWidthsOptionsPanel() };
      linetypesAndLineWidthsExpander.BindDataContext(c => c.Expanded, (PrintOptionsViewModel m) => m.LinetypesAndLineWidthsExpanderExpandedState);

      var visbilityExpander = new Expander { Header = Localization.LocalizeString("Visibility", 1591), Content = VisibilityOptionsPanel() };
      visbilityExpander.BindDataContext(c => c.Expanded, (PrintOptionsViewModel m) => m.VisibilityExpanderExpandedState);

      // Vertical spacing of 15 separates the sections, and the fixed width of 333 sets the width
      // of the section stack inside the scrollable.
      var table = new TableLayout
      {
        Padding = new Padding(0),
        Spacing = new Size(0, 15),
        Width = 333
      };

      // Rows are added in display order, so reordering these calls reorders the sections on
      // screen.
      table.Rows.Add(destinationSettingsExpander);
      table.Rows.Add(viewAndOutputScaleExpander);
      table.Rows.Add(marginsAndPositionExpander);
      table.Rows.Add(linetypesAndLineWidthsExpander);
      table.Rows.Add(visbilityExpander);

      return table;
    }

    /// <summary>
    /// Builds the Destination section: paper size, an optional custom size row, resolution,
    /// orientation, output type and output color. Each part is its own sub-table, and the parts are
    /// stacked into one panel at the end.
    /// </summary>
    static Panel DestinationOptionsPanel()
    {
        // SIZE
        var size_label = new Label {Text = Localization.LocalizeString("Size:", 1592), VerticalAlignment = VerticalAlignment.Center };
      var paper_size_dd = new DropDown();
      // The selection is bound by index. PageSizeSelectedIndex therefore refers to a position in
      // PageSizes, and the two must stay in the same order.
      paper_size_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.PageSizes);
      paper_size_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.PageSizeSelectedIndex);

      var tbl_size = new TableLayout {Spacing = new Size(10, 10), Padding = new Padding(0, 0, 0, BOTTOM_TBL_PADDING)};
      // Only the drop-down cell scales, so the label keeps its natural width and the drop-down
      // fills the rest of the row.
      tbl_size.Rows.Add(new TableRow(new TableCell(size_label), new TableCell(paper_size_dd, true)));
      // SIZE - CUSTOM
      var custom_size_width = new NumericStepper
      {
          DecimalPlaces = 1, Increment = 0.1, MinValue = 1, Width = 65
      };
      // The width and height steppers share the same limits: one decimal place, steps of 0.1 and a
      // minimum of 1. A typed width of 0.4 is held at 1, while 8.5 is kept as entered.
      custom_size_width.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.CustomPaperWidth);

      var size_label_x = new Label {Text = Localization.LocalizeString("x", 1595)};

      var custom_size_height = new NumericStepper
      {
          DecimalPlaces = 1, Increment = 0.1, MinValue = 1, Width = 65
      };
      custom_size_height.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.CustomPaperHeight);

      var paper_size_unit_dd = new DropDown();
      // Units for the custom size come from CustomPaperSizeUnitList, and the choice is stored as
      // an index in CustomPaperSizeUnitsSelectedIndex.
      paper_size_unit_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.CustomPaperSizeUnitList);
      paper_size_unit_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.CustomPaperSizeUnitsSelectedIndex);

      // A left padding of 30 indents the custom size row beneath the Size row.
      var tbl_cust_size = new TableLayout {Spacing = new Size(10, 10), Padding = new Padding(30, 0, 0, BOTTOM_TBL_PADDING)};
      // The row reads width, x, height, units, and only the units drop-down stretches.
      tbl_cust_size.Rows.Add(new TableRow(new TableCell(custom_size_width), new TableCell(size_label_x), new TableCell(custom_size_height), new TableCell(paper_size_unit_dd , true)));

      // The whole custom size row is visible only while ShowCustomPaperSizeControls is true.
      tbl_cust_size.BindDataContext(c => c.Visible, (PrintOptionsViewModel m) => m.ShowCustomPaperSizeControls);

      // RESOLUTION
      var resolution_label = new Label {Text = Localization.LocalizeString("Resolution:", 1596), VerticalAlignment = VerticalAlignment.Center };

      // Resolution has a minimum of 1 and no maximum, and one decimal place allows values such as
      // 72.5.
      var resolution_number = new NumericStepper {MinValue = 1, DecimalPlaces = 1};
      resolution_number.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.Resolution);

      var resolution_dot_per_dd = new DropDown();
      // The unit for the resolution number comes from ResolutionDots and is kept by index in
      // ResolutionDotsSelectedIndex.
      resolution_dot_per_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.ResolutionDots);
      resolution_dot_per_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.ResolutionDotsSelectedIndex);

      // The top padding of 4 separates the resolution row from the rows above it.
      var tbl_resolution = new TableLayout {Spacing = new Size(10, 10), Padding = new Padding(0, TOP_TBL_PADDING, 0, BOTTOM_TBL_PADDING)};
      tbl_resolution.Rows.Add(new TableRow(new TableCell(resolution_label), new TableCell(resolution_number), new TableCell(resolution_dot_per_dd, true)));

      // ORIENTATION
      var orientation_separator = new LabelSeparator { Text = Localization.LocalizeString("Orientation", 924)};

      var portrait_radio_button = new RadioButton { Text = Localization.LocalizeString("Portrait", 1593)};
      portrait_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.Portrait);

      // Passing the portrait button as controller puts both buttons in one radio group, so
      // checking one clears the other. Each button still writes its own view model property,
      // Portrait or Landscape.
      var landscape_radio_button = new RadioButton(portrait_radio_button) { Text = Localization.LocalizeString("Landscape", 1594)};
      landscape_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.Landscape);

      var orient_tbl = new TableLayout { Spacing = new Size(10, 6) };
      var landscape_portrait_radio_button_tbl = new TableLayout {Padding = new Padding(10, TOP_TBL_PADDING, 0, BOTTOM_TBL_PADDING)};
      landscape_portrait_radio_button_tbl.Rows.Add(new TableRow(new TableCell(portrait_radio_button)));
      landscape_portrait_radio_button_tbl.Rows.Add(new TableRow(new TableCell(landscape_radio_button)));

      // Hides the orientation separator and both buttons together while
      // ShowPortraitOrLandscapeControls is false.
      orient_tbl.BindDataContext(c => c.Visible, (PrintOptionsViewModel m) => m.ShowPortraitOrLandscapeControls);

      orient_tbl.Rows.Add(orientation_separator);
      orient_tbl.Rows.Add(landscape_portrait_radio_button_tbl);

      // OUTPUT TYPE
      var output_separator = new LabelSeparator { Text = Localization.LocalizeString("Output Type", 1597)};

      var vectorOutput_radio_button = new RadioButton { Text = Localization.LocalizeString("Vector Output", 1598)};
      vectorOutput_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.VectorOutput);

      // Vector and raster form their own group, separate from the orientation group, because each
      // group has a different first button as its controller.
      var rasterOutput_radio_button = new RadioButton(vectorOutput_radio_button) { Text = Localization.LocalizeString("Raster Output", 1599)};
      rasterOutput_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.RasterOutput);

      var output_tbl = new TableLayout { Spacing = new Size(10, 6) };
      output_tbl.Rows.Add(new TableRow(new TableCell(output_separator, true)));
      var vertical_layout = new TableLayout {Padding = new Padding(10, TOP_TBL_PADDING, 0, BOTTOM_TBL_PADDING)};
      vertical_layout.Rows.Add(new TableRow(new TableCell(vectorOutput_radio_button)));
      vertical_layout.Rows.Add(new TableRow(new TableCell(rasterOutput_radio_button)));
      // The inner table is cast to a TableCell so it forms the row beneath the separator. Its left
      // padding of 10 indents the two buttons.
      output_tbl.Rows.Add(new TableRow((TableCell)vertical_layout));

      // OUTPUT COLOR
      var output_color_separator = new LabelSeparator { Text = Localization.LocalizeString("Output Color", 1600)};

      var print_color_radio_button = new RadioButton { Text = Localization.LocalizeString("Print Color", 1601)};
      print_color_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.PrintColor);

      var display_color_radio_button = new RadioButton(print_color_radio_button) { Text = "Display Color" };
      display_color_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.DisplayColor);

      // All three color buttons use the print-color button as their controller. Together they form
      // one three-way group bound to PrintColor, DisplayColor and BlackAndWhite.
      var black_and_white_output_radio_button = new RadioButton(print_color_radio_button) { Text = Localization.LocalizeString("Black and White", 1602)};
      black_and_white_output_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.BlackAndWhite);

      var output_color_tbl = new TableLayout {Spacing = new Size(10, 6)};
      output_color_tbl.Rows.Add(new TableRow(new TableCell(output_color_separator, true)));
      var output_color_tbl_layout = new TableLayout {Padding = new Padding(10, TOP_TBL_PADDING, 0, BOTTOM_TBL_PADDING)};
      output_color_tbl_layout.Rows.Add(new TableRow(print_color_radio_button));
      output_color_tbl_layout.Rows.Add(new TableRow(display_color_radio_button));
      output_color_tbl_layout.Rows.Add(new TableRow(black_and_white_output_radio_button));

      output_color_tbl.Rows.Add(new TableRow(output_color_tbl_layout));

      // Stacks the six sub-tables in one column. Each cell scales so the rows take the full
      // section width, and the left padding of 5 offsets all of them from the expander edge.
      var panel = new Panel
      {
        Content = new TableLayout
        {
          Spacing = new Size(10, 0),
          Padding = new Padding(5, 0, 0, 0),
          Rows =
          {
            new TableRow(new TableCell(tbl_size, true)),
            new TableRow(new TableCell(tbl_cust_size, true)),
            new TableRow(new TableCell(tbl_resolution, true)),
            new TableRow(new TableCell(orient_tbl, true)),
            new TableRow(new TableCell(output_tbl, true)),
            new TableRow(new TableCell(output_color_tbl, true)),
          }
        }
      };

      return panel;
    }

    /// <summary>
    /// Builds the View and Output Scale section. It covers which view to print (the current view
    /// from a drop-down, multiple layouts or all layouts), the area within it (viewport, extents or
    /// a picked window) and the paper-to-model scale.
    /// </summary>
    static Panel ViewAndOutputScaleOptionsPanel()
    {
      // Created first so that the Set... button's handler can capture it. The handler later reads
      // the panel's DataContext, which the panel inherits once it sits in the body.
      var content = new Panel();

      // VIEW OPTIONS
      var currentView_radio_button = new RadioButton();
      // This radio button has no text, and the view drop-down placed beside it serves as its
      // label. It is also the controller of the group that holds Multiple Layouts and All Layouts.
      currentView_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.UseViewport);

      var dd_viewport_selection = new DropDown();
      dd_viewport_selection.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.ViewAndLayoutNames);
      // The chosen view or layout is stored as a position in ViewAndLayoutNames.
      dd_viewport_selection.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.SelectedViewIndex);

      // Additional views options
      var viewport_radio_button = new RadioButton { Text = Localization.LocalizeString("Viewport", 1603)};
      viewport_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.Viewport);

      // Viewport, Extents and Window form a second group that is independent of the current-view
      // group.
      var extents_radio_button = new RadioButton(viewport_radio_button) { Text = Localization.LocalizeString("Extents", 1604)};
      extents_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.Extents);

      var window_radio_button = new RadioButton(viewport_radio_button) { Text = Localization.LocalizeString("Window", 1605)};
      window_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.Window);

      var get_print_window_btn = new Button { Text = Localization.LocalizeString("Set...", 1606) };

      // Set... starts a pick through EtoExtensions.PushPickButton, passing this panel as the
      // control. The callback then asks the panel's view model to obtain the print window.
      get_print_window_btn.Click += (sender, e) => {
        EtoExtensions.PushPickButton(content, (s, e2) =>
        {
          GetPrintWindow(ref content);
        });
      };

      // When the view drop-down closes while Window is the chosen area, the area switches back to
      // Viewport. If the drop-down's DataContext is not a PrintOptionsViewModel, or if Window is
      // off, nothing changes.
      dd_viewport_selection.DropDownClosed += (sender, args) =>
      {
        if (!(dd_viewport_selection.DataContext is PrintOptionsViewModel po_vm)) return;

        if (!po_vm.Window) return;

        po_vm.Viewport = true;
      };

      // A left padding of 6 separates the Set... button from the Window radio button.
      var get_window_tbl = new TableLayout { Padding = new Padding(6, 0, 0, 0) };
      get_window_tbl.Rows.Add(new TableRow(new TableCell(get_print_window_btn)));

      // Rows
      var view_window_tbl = new TableLayout { Spacing = new Size(20, 10), Padding = new Padding(25, 0, 0, 0) };
      // A left padding of 25 indents the three area options under the current-view row.
      view_window_tbl.Rows.Add(new TableRow(new TableCell(viewport_radio_button)));
      view_window_tbl.Rows.Add(new TableRow(new TableCell(extents_radio_button)));
      // The trailing null cell forms an empty last column. Eto scales the last column when no
      // column is marked, so this cell takes the spare width and Window and Set... keep their
      // natural size.
      view_window_tbl.Rows.Add(new TableRow(new TableCell(window_radio_button), new TableCell(get_window_tbl), null));

      // All views options
      var multiple_layouts_radio_button = new RadioButton(currentView_radio_button) { Text = Localization.LocalizeString("Multiple Layouts", 1607)};
      // Multiple Layouts and All Layouts share the current-view button's group. Choosing either
      // one clears the current-view choice, and the reverse also holds.
      multiple_layouts_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.MultipleLayouts);

      var all_layouts_radio_button = new RadioButton(currentView_radio_button) { Text = "All Layouts" };
      all_layouts_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.AllLayouts);

      var multiple_layouts_entry = new TextBox();
      // The layout list typed for Multiple Layouts is kept in MultipleLayoutsText.
      multiple_layouts_entry.BindDataContext(c => c.Text, (PrintOptionsViewModel m) => m.MultipleLayoutsText);

      var current_view_tbl = new TableLayout { Spacing = new Size(4, 10) };
      current_view_tbl.Rows.Add(new TableRow(new TableCell(currentView_radio_button), new TableCell(dd_viewport_selection, true)));

      var all_views_tbl = new TableLayout { Spacing = new Size(10, 10) };
      all_views_tbl.Rows.Add(new TableRow(new TableCell(multiple_layouts_radio_button), new TableCell(multiple_layouts_entry)));
      // Both layout rows are enabled while DisableLayouts is true and greyed out while it is
      // false, because the property is used directly as the Enabled value.
      all_views_tbl.BindDataContext(c => c.Enabled, (PrintOptionsViewModel m) => m.DisableLayouts);

      var all_layout_tbl = new TableLayout { Spacing = new Size(10, 10) };
      all_layout_tbl.Rows.Add(new TableRow(new TableCell(all_layouts_radio_button)));
      all_layout_tbl.BindDataContext(c => c.Enabled, (PrintOptionsViewModel m) => m.DisableLayouts);

      // SCALE -

      var scale_title_sep = new LabelSeparator();
      // The separator text comes from ScaleExpanderText, so the view model supplies the title of
      // the scale block.
      scale_title_sep.BindDataContext(c => c.Text, (PrintOptionsViewModel m) => m.ScaleExpanderText);

      var plot_scale_dd = new DropDown();
      // Only the values of PlotScaleList are shown, because the projection drops the keys. The
      // list position is the only link back to an entry.
      plot_scale_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.PlotScaleList.Select(kvp => kvp.Value));
      // The initial selection is set here to the second entry. Unlike the other drop-downs in this
      // section, it has no binding to the view model.
      plot_scale_dd.SelectedIndex = 1;

      var on_paper_label = new Label { Text = Localization.LocalizeString("On Paper", 1608), VerticalAlignment = VerticalAlignment.Center };

      var paper_scale_number_box = new NumericStepper();
      // The paper and model amounts are read as a ratio. For example, an OnPaperValue of 1 with an
      // InModelValue of 100 reads as 1 on paper = 100 in model, each amount in the unit chosen
      // beside it.
      paper_scale_number_box.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.OnPaperValue);

      var paper_unit_dd = new DropDown();
      paper_unit_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.PaperUnitStrings);
      // The paper unit is chosen by index in PaperUnitStrings.
      paper_unit_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.PaperUnitsSelectedIndex);


      var equals_label = new Label { Text = Localization.LocalizeString("=", 1609), VerticalAlignment = VerticalAlignment.Center };

      var in_model_label = new Label { Text = Localization.LocalizeString("In Model", 1610), VerticalAlignment = VerticalAlignment.Center };

      var model_scale_number_box = new NumericStepper();
      model_scale_number_box.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.InModelValue);

      var model_unit_dd = new DropDown();
      // Model units come from ModelUnitSystemVm and are selected by index in
      // ModelUnitSystemSelectedIndex.
      model_unit_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.ModelUnitSystemVm);
      model_unit_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.ModelUnitSystemSelectedIndex);

      // A single-cell table holding the equals sign. It is indented 20 so that it sits between the
      // paper row and the model row.
      var scale_calc_tbl = new TableLayout { Spacing = new Size(0, 0), Padding = new Padding(20, 0, 0, 0) };
      scale_calc_tbl.Rows.Add(new TableRow(new TableCell(equals_label)));


      var title_second_tbl = new TableLayout { Spacing = new Size(10, 10) };
      title_second_tbl.Rows.Add(new TableRow(new TableCell(plot_scale_dd, true)));

      var scale_setting_tbl = new TableLayout { Spacing = new Size(10, 5), Padding = new Padding(25, 0, 0, 0) };
      // Each scale row has four columns: label, an empty spacer cell, the stepper and the units
      // drop-down. The null cell adds one more Spacing gap of 10 between the label and the
      // stepper.
      scale_setting_tbl.Rows.Add(new TableRow(new TableCell(on_paper_label), new TableCell(null), new TableCell(paper_scale_number_box), new TableCell(paper_unit_dd)));
      scale_setting_tbl.Rows.Add(new TableRow(new TableCell(scale_calc_tbl)));
      scale_setting_tbl.Rows.Add(new TableRow(new TableCell(in_model_label), new TableCell(null), new TableCell(model_scale_number_box), new TableCell(model_unit_dd)));

      // Rows appear in display order: current view, area options, multiple layouts, all layouts,
      // scale title, scale preset drop-down, then the paper and model values.
      var scale_tbl = new TableLayout { Spacing = new Size(0, 10) };
      scale_tbl.Rows.Add(current_view_tbl);
      scale_tbl.Rows.Add(view_window_tbl);
      scale_tbl.Rows.Add(all_views_tbl);
      scale_tbl.Rows.Add(all_layout_tbl);
      scale_tbl.Rows.Add(scale_title_sep);
      scale_tbl.Rows.Add(title_second_tbl);
      scale_tbl.Rows.Add(scale_setting_tbl);

      content.Content = scale_tbl;

      return content;
    }

    /// <summary>
    /// Reads the panel's DataContext at click time. If it is not a PrintOptionsViewModel, the
    /// null-conditional call does nothing.
    /// </summary>
    static void GetPrintWindow(ref Panel pl)
    {
      var dc = pl.DataContext as PrintOptionsViewModel;
      dc?.GetPrintWindow();
    }

    /// <summary>
    /// Builds the Margins and Position section: a margin preset list, a margin editor supplied by
    /// the view model, two buttons that run view model commands, and the centering and offset
    /// controls.
    /// </summary>
    static Panel MarginsAndPositionsOptionsPanel()
    {
      var margin_selection_dd = new DropDown();
      margin_selection_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.MarginsSelectionList);
      // The margin preset is kept as a position in MarginsSelectionList.
      margin_selection_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.MarginsListSelectedIndex);

      var custom_margin = new Panel();
      // The view model provides the margin editor control itself, and this panel shows whatever
      // control GetMarginTable holds.
      custom_margin.BindDataContext(c => c.Content, (PrintOptionsViewModel m) => m.GetMarginTable);

      // These commands are read straight from the static ViewModel while the panel is built, not
      // through the data context. The buttons therefore keep the commands of the view model that
      // was current at that moment.
      var match_view_port_btn = new Button {Text = Localization.LocalizeString("Match viewport aspect ratio", 1611), Command = ViewModel.MatchViewPortAspectRatioCmd };
      var match_max_printable_btn = new Button {Text = Localization.LocalizeString("Match maximum printable area", 1612), Command = MainBody.ViewModel.MatchMaximumPrintableAreaCmd };

      var position_separator = new LabelSeparator { Text = Localization.LocalizeString("Position", 1613)};

      var centered_check_box = new CheckBox { Text = "Centered" };
      centered_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.CenteredCheckBox);

      var offset_from_label = new Label { Text = Localization.LocalizeString("Offset From:", 1614), VerticalAlignment = VerticalAlignment.Center };

      var offset_from_dd = new DropDown();
      offset_from_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.OffsetXyFromSelectionList);
      // The offset origin and the offset unit bind SelectedIndex through a property expression
      // instead of SelectedIndexBinding. Either way, the bound value is a position in the bound
      // list.
      offset_from_dd.BindDataContext(c => c.SelectedIndex, (PrintOptionsViewModel m) => m.OffsetXyFromSelectedIndex);

      //  Two numbers on the second row
      var xOffset_label = new Label { Text = Localization.LocalizeString("X=", 1615), VerticalAlignment = VerticalAlignment.Center };
      // The X and Y offset steppers use a fixed width of 60 with the stepper's default decimals
      // and step.
      var xOffset_dbl_num = new NumericStepper { Width = 60 };
      xOffset_dbl_num.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.OffsetX);

      var yOffset_label = new Label { Text = Localization.LocalizeString("Y=", 1616), VerticalAlignment = VerticalAlignment.Center };
      var yOffset_dbl_num = new NumericStepper { Width = 60 };
      yOffset_dbl_num.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.OffsetY);

      var offset_unit_dd = new DropDown();
      offset_unit_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.OffsetXyUnitSelectionList);
      offset_unit_dd.BindDataContext(c => c.SelectedIndex, (PrintOptionsViewModel m) => m.OffsetXyUnitSelectedIndex);

      var custom_margin_tbl = new TableLayout { Spacing = new Size(10, 10) };
      custom_margin_tbl.Rows.Add(new TableRow(new TableCell(margin_selection_dd, true)));

      var match_buttons_tbl = new TableLayout { Spacing = new Size(10, 10) };
      match_buttons_tbl.Rows.Add(new TableRow(new TableCell(match_view_port_btn, true)));
      match_buttons_tbl.Rows.Add(new TableRow(new TableCell(match_max_printable_btn, true)));

      var position_separator_tbl = new TableLayout();
      position_separator_tbl.Rows.Add(new TableRow(new TableCell(position_separator, true)));

      var position_with_scaling_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(10, 0, 0, 0) };
      position_with_scaling_tbl.Rows.Add(new TableRow(new TableCell(centered_check_box)));

      var offset_from_tbl = new TableLayout { Spacing = new Size(10, 10) };
      offset_from_tbl.Rows.Add(new TableRow(new TableCell(offset_from_label), new TableCell(offset_from_dd, true)));

      // The offset origin row and the offset values row are both enabled by OffsetValuesEnabled,
      // while the Centered check box stays enabled in either case.
      offset_from_tbl.BindDataContext(c => c.Enabled, (PrintOptionsViewModel m) => m.OffsetValuesEnabled);

      var offset_tbl = new TableLayout { Spacing = new Size(10, 10) };
      offset_tbl.Rows.Add(new TableRow(new TableCell(xOffset_label), new TableCell(xOffset_dbl_num), new TableCell(yOffset_label), new TableCell(yOffset_dbl_num), new TableCell(offset_unit_dd, true)));

      offset_tbl.BindDataContext(c => c.Enabled, (PrintOptionsViewModel m) => m.OffsetValuesEnabled);

      position_with_scaling_tbl.Rows.Add(new TableRow(new TableCell(offset_from_tbl, true)));
      position_with_scaling_tbl.Rows.Add(new TableRow(new TableCell(offset_tbl, true)));

      // A left padding of 20 indents the margin list, the editor and the match buttons.
      var offset_paper_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(20, 0, 0, 0) };
      offset_paper_tbl.Rows.Add(new TableRow(new TableCell(custom_margin_tbl, true)));
      offset_paper_tbl.Rows.Add(new TableRow(new TableCell(custom_margin, true)));
      offset_paper_tbl.Rows.Add(new TableRow(new TableCell(match_buttons_tbl, true)));

      // The position block is indented 10, and the check box and offset rows inside it are
      // indented a further 10.
      var position_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(10, 0, 0, 0) };
      position_tbl.Rows.Add(new TableRow(new TableCell(position_separator_tbl, true)));
      position_tbl.Rows.Add(new TableRow(new TableCell(position_with_scaling_tbl, true)));

      var layout_grp = new TableLayout { Spacing = new Size(10, 10) };
      layout_grp.Rows.Add(new TableRow(new TableCell(offset_paper_tbl, true)));
      layout_grp.Rows.Add(new TableRow(new TableCell(position_tbl, true)));

      var layout_panel = new Panel {Content = layout_grp};

      return layout_panel;
    }

    /// <summary>
    /// Builds the Linetypes and Line Widths section. It holds a two-way choice of linetype scaling
    /// with a note under each option, the line width scale and default width, and sizes for point
    /// objects, arrowheads and text dots.
    /// </summary>
    static Panel LineTypesAndLineWidthsOptionsPanel()
    {
      var linetype_separator = new LabelSeparator { Text = Localization.LocalizeString("Linetype", 1617)};

      var matchpaternDef_radio_button = new RadioButton { Text = Localization.LocalizeString("Match patten definition", 1618)};
      matchpaternDef_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.MatchPaternDefinition);

      // The label is disabled so it draws in the greyed style, and word wrapping lets the long
      // note break within its padded table.
      var linetypeNote_label = new Label()
      {
          Text = Localization.LocalizeString("(Pattern lengths on paper match pattern definition)", 1619),
          Wrap = WrapMode.Word,
          Enabled = false,
          VerticalAlignment = VerticalAlignment.Center,
      };

      // Shares the match-pattern button's group, so only one linetype mode is checked at a time.
      var matchViewportDisplay_radio_button = new RadioButton(matchpaternDef_radio_button) { Text = Localization.LocalizeString("Match viewport display", 1620)};
      matchViewportDisplay_radio_button.BindDataContext(c => c.Checked, (PrintOptionsViewModel m) => m.MatchViewportDisplay);

      var matchViewportNote_label = new Label()
      {
          Text = Localization.LocalizeString("(Line patterns on paper look the same as in the model viewport)", 1621),
          Wrap = WrapMode.Word,
          Enabled = false,
          VerticalAlignment = VerticalAlignment.Center,
      };

      // Line width
      var maxlinewidth_separator = new LabelSeparator { Text = Localization.LocalizeString("Line Width", 1622) };

      var scaleby_label = new Label { Text = Localization.LocalizeString("Scale by", 1623), VerticalAlignment = VerticalAlignment.Center };
      // The line width scale steps by 0.1 and shows two decimals, so one step moves 1.00 to 1.10.
      var scaleby_dbl_num = new NumericStepper { DecimalPlaces = 2, Increment = 0.1 };
      scaleby_dbl_num.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.Scale);

      var defaultLineWidth_label = new Label { Text = Localization.LocalizeString("Default line width", 1624), VerticalAlignment = VerticalAlignment.Center };

      var defaultLineWidth_dd = new DropDown();
      // DefaultLineWidth is shown by its keys, so the selected index refers to the key order of
      // that collection.
      defaultLineWidth_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.DefaultLineWidth.Select(s => s.Key));
      defaultLineWidth_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.DefaultLineWidthSelectedIndex);


      // NON-SCALING ITEMS
      var nonScalingItems_separator = new LabelSeparator { Text = "Non-scaling objects" };

      var pointObjects_label = new Label { Text = Localization.LocalizeString("Point Objects", 1625), VerticalAlignment = VerticalAlignment.Center };
      var pointObjects_dbl_num = new NumericStepper { DecimalPlaces = 2, Increment = 0.1 };
      pointObjects_dbl_num.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.PointObjects);

      var arrowheadSize_label = new Label { Text = Localization.LocalizeString("Arrowhead size", 1626), VerticalAlignment = VerticalAlignment.Center };
      var arrowheadSize_dbl_num = new NumericStepper { DecimalPlaces = 2, Increment = 0.1 };
      arrowheadSize_dbl_num.ValueBinding.BindDataContext((PrintOptionsViewModel m) => m.ArrowHeadSize);

      var textItems_label = new Label { Text = Localization.LocalizeString("Text dot font size", 1627), VerticalAlignment = VerticalAlignment.Center };

      var textItems_dd = new DropDown();
      textItems_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.TextDotFontSize);
      textItems_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.TextDotFontSizeSelectedIndex);

      // The unit label follows the default line width drop-down and is aligned to the bottom of
      // its row.
      var mm_label = new Label { Text = Localization.LocalizeString("mm", 1628), VerticalAlignment = VerticalAlignment.Bottom };


      var linetye_obj_tbl = new TableLayout { Spacing = new Size(10, 10) };
      linetye_obj_tbl.Rows.Add(new TableRow(new TableCell(linetype_separator, true)));
      var match_pattern_def_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(15, 0, 0, 0) };
      match_pattern_def_tbl.Rows.Add(new TableRow(new TableCell(matchpaternDef_radio_button)));
      // A left padding of 35 places the note 20 pixels further in than its radio button, which is
      // padded by 15. A right padding of 20 narrows the note so it wraps.
      var pattern_def_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(35, 0, 20, 0) };
      pattern_def_tbl.Rows.Add(new TableRow(new TableCell(linetypeNote_label)));
      var view_port_display_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(15, 0, 0, 0) };
      view_port_display_tbl.Rows.Add(new TableRow(new TableCell(matchViewportDisplay_radio_button)));
      // A right padding of 60 narrows the second note more than the first (20 for the first), so
      // the second note wraps earlier.
      var display_note_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(35, 0, 60, 0) };
      display_note_tbl.Rows.Add(new TableRow(new TableCell(matchViewportNote_label)));

      var dir_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(0, 0, 0, 0) };
      dir_tbl.Rows.Add(new TableRow(new TableCell(linetye_obj_tbl, true)));
      dir_tbl.Rows.Add(new TableRow(new TableCell(match_pattern_def_tbl, true)));
      dir_tbl.Rows.Add(new TableRow(new TableCell(pattern_def_tbl, true)));
      dir_tbl.Rows.Add(new TableRow(new TableCell(view_port_display_tbl, true)));
      dir_tbl.Rows.Add(new TableRow(new TableCell(display_note_tbl, true)));

      var maxlinewidht_tbl = new TableLayout { Spacing = new Size(10, 10) };
      maxlinewidht_tbl.Rows.Add(new TableRow(new TableCell(maxlinewidth_separator, true)));

      // Both rows share columns, so the Scale by stepper and the default width drop-down line up.
      // The drop-down row adds a third column for the mm label.
      var scaleby_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(20, 0, 20, 0) };
      scaleby_tbl.Rows.Add(new TableRow(new TableCell(scaleby_label), new TableCell(scaleby_dbl_num, true)));
      scaleby_tbl.Rows.Add(new TableRow(new TableCell(defaultLineWidth_label), new TableCell(defaultLineWidth_dd, true), new TableCell(mm_label)));

      var maxlinewidth_item_tbl = new TableLayout { Spacing = new Size(10, 10) };
      maxlinewidth_item_tbl.Rows.Add(new TableRow(new TableCell(maxlinewidht_tbl, true)));
      maxlinewidth_item_tbl.Rows.Add(new TableRow(new TableCell(scaleby_tbl, true)));

      var nonscalingItems_dir_sep_tbl = new TableLayout { Spacing = new Size(10, 10) };
      nonscalingItems_dir_sep_tbl.Rows.Add(new TableRow(new TableCell(nonScalingItems_separator, true)));

      var nonscalingItems_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(20, 0, 0, 0) };
      // Each stepper row ends with its own mm label, created inline. The text dot row has no unit
      // column.
      nonscalingItems_tbl.Rows.Add(new TableRow(new TableCell(pointObjects_label), new TableCell(pointObjects_dbl_num, true), new TableCell(new Label { Text = Localization.LocalizeString("mm", 1629), VerticalAlignment = VerticalAlignment.Bottom })));
      nonscalingItems_tbl.Rows.Add(new TableRow(new TableCell(arrowheadSize_label), new TableCell(arrowheadSize_dbl_num, true), new TableCell(new Label { Text = Localization.LocalizeString("mm", 1630), VerticalAlignment = VerticalAlignment.Bottom })));
      nonscalingItems_tbl.Rows.Add(new TableRow(new TableCell(textItems_label), new TableCell(textItems_dd, true)));


      var layout_grp = new TableLayout { Spacing = new Size(10, 10) };
      layout_grp.Rows.Add(new TableRow(new TableCell(nonscalingItems_dir_sep_tbl, true)));
      layout_grp.Rows.Add(new TableRow(new TableCell(nonscalingItems_tbl, true)));

      var linetype_lw_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(10, 0, 0, 0) };
      linetype_lw_tbl.Rows.Add(new TableRow(new TableCell(dir_tbl, true)));
      linetype_lw_tbl.Rows.Add(new TableRow(new TableCell(maxlinewidth_item_tbl, true)));
      linetype_lw_tbl.Rows.Add(new TableRow(new TableCell(layout_grp, true)));

      var layout_panel = new Panel { Content = linetype_lw_tbl };

      return layout_panel;
    }

    /// <summary>
    /// Builds the Visibility section: ten check boxes for what is shown, then two drop-downs that
    /// place the notes and the filename, both listing the same TextOptions.
    /// </summary>
    static Panel VisibilityOptionsPanel()
    {
      var show_separator = new LabelSeparator { Text = Localization.LocalizeString("Show", 1631)};

      var back_black_check_box = new CheckBox { Text = Localization.LocalizeString("Background Color", 1632) };
      // Each check box is bound to the view model property of the same meaning, for example
      // Background Color to BackgroundColor.
      back_black_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.BackgroundColor);

      var back_bitmap_check_box = new CheckBox { Text = "Background Bitmap" };
      back_bitmap_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.BackgroundBitmap);

      var wallpaper_check_box = new CheckBox { Text = Localization.LocalizeString("Wallpaper", 1633) };
      wallpaper_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.Wallpaper);

      var lights_check_box = new CheckBox { Text = Localization.LocalizeString("Lights", 1634) };
      lights_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.Lights);

      var clipping_planes_check_box = new CheckBox { Text = Localization.LocalizeString("Clipping Planes", 1635) };
      clipping_planes_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.ClippingPlanes);

      var only_selected_objects_check_box = new CheckBox { Text = Localization.LocalizeString("Only Selected Objects", 1636) };
      only_selected_objects_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.OnlySelectedObjects);

      var locked_objects_check_box = new CheckBox { Text = Localization.LocalizeString("Locked Objects", 1637) };
      locked_objects_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.LockedObjects);

      var grid_check_box = new CheckBox { Text = "Grid" };
      grid_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.Grid);

      var grid_axes_check_box = new CheckBox { Text = "Grid Axes" };
      grid_axes_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.GridAxes);

      var margins_check_box = new CheckBox { Text = "Margins" };
      margins_check_box.CheckedBinding.BindDataContext((PrintOptionsViewModel m) => m.Margins);

      var text_label = new LabelSeparator { Text = Localization.LocalizeString("Text", 1638) };

      var notes_label = new Label { Text = Localization.LocalizeString("Notes", 1639), VerticalAlignment = VerticalAlignment.Center };

      var notes_dd = new DropDown();
      notes_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.TextOptions);
      notes_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.NotesTextOptionsSelectedIndex);

      var filename_lable = new Label { Text = Localization.LocalizeString("Filename", 1640), VerticalAlignment = VerticalAlignment.Center };

      var filename_dd = new DropDown();
      // Notes and Filename share the TextOptions list but keep separate indexes. The filename
      // index is also bound to the preview's FileNameLocation.
      filename_dd.BindDataContext(c => c.DataStore, (PrintOptionsViewModel m) => m.TextOptions);
      filename_dd.SelectedIndexBinding.BindDataContext((PrintOptionsViewModel m) => m.FilenameTextOptionsSelectedIndex);

      var show_titl_sep_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(10, 0, 0, 0) };
      show_titl_sep_tbl.Rows.Add(new TableRow(new TableCell(show_separator, true)));
      // A left padding of 35 indents the check boxes under the Show separator, which is itself
      // indented 10.
      var show_items_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(35, 0, 0, 0) };
      show_items_tbl.Rows.Add(new TableRow(new TableCell(back_black_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(back_bitmap_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(wallpaper_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(lights_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(clipping_planes_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(only_selected_objects_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(locked_objects_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(grid_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(grid_axes_check_box, true)));
      show_items_tbl.Rows.Add(new TableRow(new TableCell(margins_check_box, true)));
      var text_title_sep_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(10, 0, 0, 0) };
      text_title_sep_tbl.Rows.Add(new TableRow(new TableCell(text_label, true)));
      // A right padding of 30 keeps the two text drop-downs short of the section's right edge.
      var text_items_tbl = new TableLayout { Spacing = new Size(10, 10), Padding = new Padding(35, 0, 30, 0) };
      text_items_tbl.Rows.Add(new TableRow(new TableCell(notes_label), new TableCell(notes_dd, true)));
      text_items_tbl.Rows.Add(new TableRow(new TableCell(filename_lable), new TableCell(filename_dd, true)));
      var vis_common_tbl = new TableLayout { Spacing = new Size(10, 10) };
      vis_common_tbl.Rows.Add(new TableRow(new TableCell(show_titl_sep_tbl, true)));
      vis_common_tbl.Rows.Add(new TableRow(new TableCell(show_items_tbl, true)));
      vis_common_tbl.Rows.Add(new TableRow(new TableCell(text_title_sep_tbl, true)));
      vis_common_tbl.Rows.Add(new TableRow(new TableCell(text_items_tbl, true)));
      // An empty final row. Eto gives spare height to the last row when no row is set to scale, so
      // extra space lands here instead of stretching the text rows.
      vis_common_tbl.Rows.Add(new TableRow(new TableCell(null, true)));

      var visiblity_panel = new Panel { Content = vis_common_tbl };

      return visiblity_panel;
    }
  }
}
