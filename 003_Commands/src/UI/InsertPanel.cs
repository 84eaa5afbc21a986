/*
 * Builds the Eto panel for an insert dialog, binding each control through BindDataContext to an
 * InsertCommandViewModel that serves as the DataContext, so the view model holds nearly all the
 * state. The constructor stacks rows from top to bottom: a name picker with a file-browse button,
 * link and URL rows, a description box, an insert-as choice next to a preview image, and a grid of
 * insertion point, scale and rotation options. Context-menu commands on the preview write display
 * mode and projection back into the view model. Pressing Enter clicks the parent dialog's default
 * button. The URL and browse click handlers cast DataContext directly, so it must be an
 * InsertCommandViewModel before either is clicked.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Commands.ViewModels;
using static Commands.Commands.InsertCommandArguments;
using Bind = Eto.Forms.Binding;

namespace Commands.UI
{
  public class InsertPanel : RhinoDialogPanel
  {
    /// <summary>
    /// The initial display mode and projection only decide which preview context-menu item starts
    /// checked. The precision must be stored before CreateOptions runs, because NewNumberControl
    /// reads it.
    /// </summary>
    public InsertPanel(
        DisplayMode initialDisplayMode,
        DefinedViewportProjection initialProjection,
        int decimalDisplayPrecision)
    {
      DecimalDisplayPrecision = decimalDisplayPrecision;

      var separator = RhinoLayout.NewLabelSeparator();
      separator.TextBinding.BindDataContext((InsertCommandViewModel m) => m.LinkDescription);
      // The link separator is hidden whenever LinkDescription is null, empty or whitespace.
      separator.BindDataContext(c => c.Visible, (InsertCommandViewModel m) => m.LinkDescription, r => !string.IsNullOrWhiteSpace(r));
      var urlSep = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("URL:", 510));
      // The URL label and the link button below follow the same visibility rule on Url, so they
      // show and hide together.
      urlSep.BindDataContext(c => c.Visible, (InsertCommandViewModel m) => m.Url, r => !string.IsNullOrWhiteSpace(r));
      var urlButton = new LinkButton();
      urlButton.TextBinding.BindDataContext((InsertCommandViewModel m) => m.UrlDescription);
      urlButton.Click += (sender, e) =>
      {
        string url = ((InsertCommandViewModel)DataContext).Url;
        if (!string.IsNullOrEmpty(url) && url.IndexOf("//", StringComparison.Ordinal) < 0)
          url = "http://" + url;
        Eto.Forms.Application.Instance.Open(url);
      };
      urlButton.BindDataContext(c => c.Visible, (InsertCommandViewModel m) => m.Url, r => !string.IsNullOrWhiteSpace(r));

      var description = new TextArea { Size = new Size(10, 10) }; // making it small lets the width be larger
      description.TextBinding.BindDataContext((InsertCommandViewModel r) => r.BlockDescription);
      // Whether the user can edit the description is decided by the view model's
      // BlockDescriptionIsReadOnly flag.
      description.BindDataContext(c => c.ReadOnly, (InsertCommandViewModel m) => m.BlockDescriptionIsReadOnly);

      // The null middle cell leaves an empty column between the insert-as group and the preview.
      var panelRow = new TableRow
      {
        Cells =
        {
          CreateInsertAsGroup(),
          null,
          CreatePreviewImage(initialDisplayMode, initialProjection)
        }
      };
      // The order of these Add calls sets the vertical order of the sections. The description row
      // is the only one with ScaleHeight, so it takes any extra dialog height.
      var top = new RhinoDialogTableLayout(true);
      top.Rows.Add(CreateNameRow());
      top.Rows.Add(separator);
      top.Rows.Add(TableLayout.Horizontal(urlSep, urlButton).With(r => r.Spacing = RhinoLayout.Spacing(SpacingType)));
      top.Rows.Add(RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Description:", 511)));
      top.Rows.Add(new TableRow(description) { ScaleHeight = true });
      top.Rows.Add(new RhinoNestedTableLayout(SpacingType, new[] { panelRow }));
      top.Rows.Add(CreateOptions());
      Content = top;

      // If the parent window is not a Dialog, or it has no default button, Enter does nothing.
      KeyDown += (sender, args) =>
      {
        if (args.Key == Keys.Enter)
        {
          var dialog = ParentWindow as Dialog;
          dialog?.DefaultButton?.PerformClick();
        }
      };
    }
    /// <summary>
    /// Sets the minimum number of decimal places shown by every numeric stepper this panel creates.
    /// </summary>
    int DecimalDisplayPrecision { get; }

    /// <summary>
    /// Gives the label for each insert mode. GetText indexes this dictionary directly, so an
    /// InsertAsMode value missing from it would throw KeyNotFoundException when the radio list is
    /// built.
    /// </summary>
    static readonly Dictionary<InsertAsMode, string> g_insert_mode_names = new Dictionary<InsertAsMode, string>
    {
      { InsertAsMode.Block, Localization.LocalizeString("Block instance", 512) },
      { InsertAsMode.Objects, Localization.LocalizeString("Individual Objects", 513) },
      { InsertAsMode.ObjectsInGroup, Localization.LocalizeString("As Group", 514) },
    };

    /// <summary>
    /// Every nested layout and group box in the panel uses this one spacing.
    /// </summary>
    RhinoLayout.SpacingType SpacingType => RhinoLayout.SpacingType.Normal;

    Panel CreateInsertAsGroup()
    {
      // Lists the InsertAsMode values vertically, labelled from g_insert_mode_names, with the
      // selection bound two-way to InsertAs.
      var radiobuttonlist = new EnumRadioButtonList<InsertAsMode>();
      radiobuttonlist.Orientation = Orientation.Vertical;
      radiobuttonlist.GetText = v => g_insert_mode_names[v];
      var radio = radiobuttonlist;
      radio.SelectedValueBinding.BindDataContext((InsertCommandViewModel m) => m.InsertAs);

      return new RhinoGroupBox(SpacingType)
      {
        Text = Localization.LocalizeString("Insert as", 515),
        Content = radio
      };
    }

    TableLayout CreatePreviewImage(DisplayMode initialDisplayMode, DefinedViewportProjection initialProjection)
    {
      // A fixed 125 by 75 view that shows the view model's PreviewBitmap.
      var imageView = new ImageView { Size = new Size(125, 75) };
      imageView.BindDataContext(c => c.Image, (InsertCommandViewModel m) => m.PreviewBitmap);

      var contentPanel = new Panel
      {
        Content = imageView,
        ContextMenu = new ContextMenu()
      };

      // The first RadioCommand created becomes the Controller of every later command in the same
      // loop, grouping them so only one display mode is checked at a time. The projection loop
      // uses its own controller, so the two groups are independent.
      RadioCommand displayModeController = null;
      foreach (var dm in System.Enum.GetNames(typeof(DisplayMode)))
      {
        var cmd = new RadioCommand((s, e) => ChangeDisplayMode(dm));
        if (displayModeController == null)
          displayModeController = cmd;
        cmd.Controller = displayModeController;
        // Enum names are compared, so the item named after initialDisplayMode starts checked. The
        // same raw name becomes the menu text and the argument passed to ChangeDisplayMode.
        if (dm == System.Enum.GetName(typeof(DisplayMode), initialDisplayMode))
          cmd.Checked = true;
        var item = cmd.CreateMenuItem();
        item.Text = dm;
        contentPanel.ContextMenu.Items.Add(item);
      }
      // Separates the display-mode group from the projection group in the menu.
      contentPanel.ContextMenu.Items.AddSeparator();
      RadioCommand projectionController = null;
      foreach (var dm in System.Enum.GetNames(typeof(DefinedViewportProjection)))
      {
        var cmd = new RadioCommand((s, e) => ChangeDefinedViewportProjection(dm));
        if (projectionController == null)
          projectionController = cmd;
        cmd.Controller = projectionController;
        if (dm == System.Enum.GetName(typeof(DefinedViewportProjection), initialProjection))
          cmd.Checked = true;
        var item = cmd.CreateMenuItem();
        item.Text = dm;
        contentPanel.ContextMenu.Items.Add(item);
      }

      var imageScrollableView = new Scrollable
      {
        Border = BorderType.Line,
        Padding = new Padding(2),
        Content = contentPanel
      };
      // AutoSized keeps the bordered image at its natural size instead of stretching it with the
      // cell.
      return TableLayout.AutoSized(imageScrollableView, null, true);
    }

    void ChangeDisplayMode(string mode)
    {
      var viewModel = DataContext as InsertCommandViewModel;

      // Parses the menu's enum name case-insensitively and assigns it only when it differs from
      // the current value. A missing view model or an unparseable name leaves everything
      // unchanged.
      if (viewModel != null && System.Enum.TryParse<DisplayMode>(mode, true, out var result) && viewModel.PreviewDisplayMode != result)
        viewModel.PreviewDisplayMode = result;
    }

    void ChangeDefinedViewportProjection(string projection)
    {
      var viewModel = DataContext as InsertCommandViewModel;

      // Follows the same parse-and-compare rule as ChangeDisplayMode, applied to
      // PreviewProjection.
      if (viewModel != null && System.Enum.TryParse<DefinedViewportProjection>(projection, true, out var result) && viewModel.PreviewProjection != result)
        viewModel.PreviewProjection = result;
    }

    TableLayout CreateNameRow()
    {
      var blockNameComboBox = new DropDown();
      // The items come from BlockList, and the selected index is bound two-way to
      // BlockListSelectedIndex.
      blockNameComboBox.BindDataContext(c => c.DataStore, (InsertCommandViewModel m) => m.BlockList);
      blockNameComboBox.SelectedIndexBinding.BindDataContext((InsertCommandViewModel m) => m.BlockListSelectedIndex);

      var showOpenDialogButton = RhinoLayout.NewFileOpenImageButton();
      // Forwards the click to the view model, passing the button as the sender.
      showOpenDialogButton.Click += (sender, e) => ((InsertCommandViewModel)DataContext).BrowseForFileButtonClick(sender);
      showOpenDialogButton.BindDataContext(c => c.Enabled, (InsertCommandViewModel m) => m.EnableFileNameButton);

      var nameRow = new RhinoNestedTableLayout(SpacingType);
      // The drop-down sits in a nested layout with empty cells on each side, and its cell scales
      // so it takes the width left between the label and the button.
      nameRow.Rows.Add(new TableRow(RhinoLayout.NewLabel(Localization.LocalizeString("Name:", 516)), new TableCell(new RhinoNestedTableLayout(SpacingType, null, blockNameComboBox, null), true), showOpenDialogButton));
      return nameRow;
    }

    Label L(string text)
    {
      // Centers the label vertically so it lines up with the stepper beside it.
      return new Label { Text = text, VerticalAlignment = VerticalAlignment.Center };
    }

    NumericStepper NewNumberControl()
    {
      // Shows at least one decimal place, so a precision of 0 or below gives 1 and a precision of
      // 4 gives 4. The step arrows change the value by 0.1.
      return new NumericStepper { DecimalPlaces = Math.Max(1, DecimalDisplayPrecision), Increment = 0.1 };
    }

    TableLayout CreateOptions()
    {
      var promptInsertionPointCheck = new CheckBox { Text = Localization.LocalizeString("Prompt", 517) };
      promptInsertionPointCheck.CheckedBinding.BindDataContext((InsertCommandViewModel m) => m.PromptInsertionPoint);
      var insertionPointXNumber = NewNumberControl();
      insertionPointXNumber.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.InsertionPointX);
      // Unlike scale and rotation, the insertion coordinates become ReadOnly while Prompt is
      // checked rather than being disabled by a separate view-model flag.
      insertionPointXNumber.BindDataContext(c => c.ReadOnly, (InsertCommandViewModel m) => m.PromptInsertionPoint);
      var insertionPointYNumber = NewNumberControl();
      insertionPointYNumber.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.InsertionPointY);
      insertionPointYNumber.BindDataContext(c => c.ReadOnly, (InsertCommandViewModel m) => m.PromptInsertionPoint);
      var insertionPointZNumber = NewNumberControl();
      insertionPointZNumber.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.InsertionPointZ);
      insertionPointZNumber.BindDataContext(c => c.ReadOnly, (InsertCommandViewModel m) => m.PromptInsertionPoint);

      var promptScaleCheck = new CheckBox { Text = Localization.LocalizeString("Prompt", 518) };
      promptScaleCheck.CheckedBinding.BindDataContext((InsertCommandViewModel m) => m.PromptScale);

      var scaleUniformlyCheck = new CheckBox { Text = Localization.LocalizeString("Uniform", 519) };
      scaleUniformlyCheck.CheckedBinding.BindDataContext((InsertCommandViewModel m) => m.UniformlyScale);
      // Uniform and X share EnableScaleXControls, while Y and Z share EnableScaleYZControls, so
      // the view model can disable Y and Z without disabling X.
      scaleUniformlyCheck.BindDataContext(c => c.Enabled, (InsertCommandViewModel m) => m.EnableScaleXControls);
      var scaleXNumber = NewNumberControl();
      scaleXNumber.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.ScaleX);
      scaleXNumber.BindDataContext(c => c.Enabled, (InsertCommandViewModel m) => m.EnableScaleXControls);
      var scaleYNumber = NewNumberControl();
      scaleYNumber.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.ScaleY);
      scaleYNumber.BindDataContext(c => c.Enabled, (InsertCommandViewModel m) => m.EnableScaleYZControls);
      var scaleZNumber = NewNumberControl();
      scaleZNumber.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.ScaleZ);
      scaleZNumber.BindDataContext(c => c.Enabled, (InsertCommandViewModel m) => m.EnableScaleYZControls);

      var promptRotationCheck = new CheckBox { Text = Localization.LocalizeString("Prompt", 520) };
      promptRotationCheck.CheckedBinding.BindDataContext((InsertCommandViewModel m) => m.PromptRotation);
      var rotationNumber = NewNumberControl();
      rotationNumber.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.Rotation);
      rotationNumber.BindDataContext(c => c.Enabled, (InsertCommandViewModel m) => m.EnableRotationControls);

      // Builds a three-column grid for insertion point, scale and rotation. Rotation has only an
      // angle, so the Y and Z rows have two cells, and the Uniform row puts content only in the
      // scale column.
      var allOptions = new RhinoNestedTableLayout(SpacingType);
      allOptions.Rows.Add(new TableRow(
        new TableCell(new LabelSeparator { Text = Localization.LocalizeString("Insertion point", 521) }, true),
        new TableCell(new LabelSeparator { Text = Localization.LocalizeString("Scale", 522) }, true),
        new TableCell(new LabelSeparator { Text = Localization.LocalizeString("Rotation", 523) }, true)));
      allOptions.Rows.Add(new TableRow(promptInsertionPointCheck, promptScaleCheck, promptRotationCheck));
      allOptions.Rows.Add(new TableRow(null, scaleUniformlyCheck, null));
      allOptions.Rows.Add(new TableRow(
        TableLayout.Horizontal(L(Localization.LocalizeString("X:", 524)), insertionPointXNumber),
        TableLayout.Horizontal(L(Localization.LocalizeString("X:", 525)), scaleXNumber),
        TableLayout.Horizontal(L(Localization.LocalizeString("Angle:", 526)), rotationNumber)
      ));
      allOptions.Rows.Add(new TableRow(
        TableLayout.Horizontal(L(Localization.LocalizeString("Y:", 527)), insertionPointYNumber),
        TableLayout.Horizontal(L(Localization.LocalizeString("Y:", 528)), scaleYNumber)
      ));
      allOptions.Rows.Add(new TableRow(
        TableLayout.Horizontal(L(Localization.LocalizeString("Z:", 529)), insertionPointZNumber),
        TableLayout.Horizontal(L(Localization.LocalizeString("Z:", 530)), scaleZNumber)
      ));
      // Ends the grid with an empty row after the Z row.
      allOptions.Rows.Add(null);
      return allOptions;
    }
  }
}
