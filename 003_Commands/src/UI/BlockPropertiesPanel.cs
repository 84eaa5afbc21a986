/*
 * Builds the panel that edits a block definition's properties, with every control bound to a
 * BlockPropertiesViewModel taken from the DataContext. CreateDialog wraps a new panel in a
 * CommandDialog and sets the model as that dialog's DataContext, so the BindDataContext bindings
 * have a model to attach to. The constructor calls one method per section, and each adds a heading
 * and then its rows. Flags on the model (EnableReadLinkedBlocks, SourceArchiveVisible,
 * EnableFileNameControls, EnableLayerStyle, EnableUrlTestButton) show, hide, enable or disable
 * parts of sections. The file and Test buttons cast the DataContext back to the model and call its
 * command methods, passing this panel.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Commands.ViewModels;
using Eto;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace Commands.UI
{
  /// <summary>
  /// Main panel for the block definition properties dialog.
  /// </summary>
  class BlockPropertiesPanel : PropertyLayout
  {
    /// <summary>
    /// The title depends on forInsertCommand. Result starts as Cancel, so it stays Cancel unless
    /// something else changes it before the dialog closes.
    /// </summary>
    internal static CommandDialog CreateDialog(
      BlockPropertiesViewModel model,
      bool forInsertCommand)
    {
      // The two title strings are looked up against this panel's assembly, unlike the other
      // LocalizeString calls in this class.
      var assembly = typeof(BlockPropertiesPanel).Assembly;
      var dlg = new CommandDialog
      {
        Title = forInsertCommand
          ? Rhino.UI.Localization.LocalizeString("Insert File Options", assembly, 1345)
          : Rhino.UI.Localization.LocalizeString("Block Definition Properties", assembly, 70),
        MinimumSize = new Size(300, 525),
        Resizable = true,
        Content = new BlockPropertiesPanel(),
        DataContext = model,
        Result = Rhino.Commands.Result.Cancel
      };
      return dlg;
    }

    /// <summary>
    /// Labels to display for each InstanceDefinitionUpdateType.
    /// </summary>
    readonly Dictionary<InstanceDefinitionUpdateType, string> m_type_labels =
      new Dictionary<InstanceDefinitionUpdateType, string>
    {
      {
        InstanceDefinitionUpdateType.Static,
        Rhino.UI.Localization.LocalizeString("Embedded", 1479)
      },
      {
        InstanceDefinitionUpdateType.LinkedAndEmbedded,
        Rhino.UI.Localization.LocalizeString("Embedded and linked", 1480)
      },
      {
        InstanceDefinitionUpdateType.Linked,
        Rhino.UI.Localization.LocalizeString("Linked", 1481)
      }
    };

    /// <summary>
    /// Labels to display for each BlockDefinitionLayerStyle.
    /// </summary>
    readonly Dictionary<InstanceDefinitionLayerStyle, string> m_style_labels =
      new Dictionary<InstanceDefinitionLayerStyle, string>
    {
      {
        InstanceDefinitionLayerStyle.Active,
        Rhino.UI.Localization.LocalizeString("Active", 502)
      },
      {
        InstanceDefinitionLayerStyle.Reference,
        Rhino.UI.Localization.LocalizeString("Reference", 503)
      }
    };

    /// <summary>
    /// Each Add…Section call adds its heading and rows in turn, so this order sets the order in
    /// which the sections are added to the layout.
    /// </summary>
    public BlockPropertiesPanel()
    {
      Spacing = new Size(5, 5);
      // Labels get 10 units of left padding and no padding on the other sides.
      LabelPadding = new Padding(10, 0, 0, 0);

      AddNamePreviewSection();
      AddSourceArchiveSection();
      AddExternalFileSection();
      AddBlockDefinitionTypeSection();
      AddLayerStyleSection();
      AddBlockDescriptionSection();
      AddHyperlinkSection();
    }

    /// <summary>
    /// The heading and the checkbox both bind Visible to EnableReadLinkedBlocks, so the whole
    /// section is shown or hidden together.
    /// </summary>
    void AddExternalFileSection()
    {
      var read_linked_checkbox = new CheckBox
      {
        Text = Rhino.UI.Localization.LocalizeString("Read linked blocks from the file", 690)
      };
      read_linked_checkbox.BindDataContext(
        (CheckBox c)     => c.Visible,
        (BlockPropertiesViewModel vm) => vm.EnableReadLinkedBlocks);
      read_linked_checkbox.BindDataContext(
        (CheckBox c)     => c.Checked,
        (BlockPropertiesViewModel vm) => vm.ReadLinkedBlocks);
      var external_file_label_separator = new LabelSeparator
      {
        Text = Rhino.UI.Localization.LocalizeString("External File", 72)
      };
      external_file_label_separator.BindDataContext(
        (LabelSeparator ls) => ls.Visible,
        (BlockPropertiesViewModel vm) => vm.EnableReadLinkedBlocks);
      AddHeading(external_file_label_separator);
      // A null label gives a row with the control only, as in most rows of this panel.
      AddPropertyRow(null, read_linked_checkbox);
    }

    /// <summary>
    /// The name text box and a fixed 100×60 preview image sit side by side under one heading.
    /// </summary>
    void AddNamePreviewSection()
    {
      var name_tb = new TextBox();
      name_tb.TextBinding.BindDataContext((BlockPropertiesViewModel vm) => vm.BlockName);

      var bitmap_image = new ImageView
      {
        Size = new Size(100, 60)
      };
      bitmap_image.BindDataContext(
        (ImageView iv)     => iv.Image,
        (BlockPropertiesViewModel vm) => vm.PreviewBitmap);

      AddHeading(new LabelSeparator { Text = Rhino.UI.Localization.LocalizeString("Block Definition Name", 121) });
      // StackLayoutItem(name_tb, true) lets the text box expand to take the width the bordered
      // preview does not use.
      AddPropertyRow(
        null,
        new StackLayout
        {
          Orientation = Orientation.Horizontal,
          Spacing = 5,
          Items =
          {
            new StackLayoutItem(name_tb, true),
            new Scrollable
            {
              Content = bitmap_image,
              Border = BorderType.Line,
              Padding = new Padding(2)
            }
          }
        },
        hAlign: HorizontalAlignment.Stretch);
    }

    /// <summary>
    /// The heading and the file-name row both bind Visible to SourceArchiveVisible and Enabled to
    /// EnableFileNameControls, so they hide and disable as one.
    /// </summary>
    void AddSourceArchiveSection()
    {
      var filename_tb = new TextBox();
      filename_tb.TextBinding.BindDataContext((BlockPropertiesViewModel vm) => vm.SourceArchive);

      var open_file_button = new ImageButton
        { Image = Icon.FromResource("Commands.Resources.folderopen.png") };
      // The cast assumes the DataContext is a BlockPropertiesViewModel at click time. Any other
      // non-null object throws InvalidCastException.
      open_file_button.Click += (sender, e) =>
        ((BlockPropertiesViewModel)DataContext).FileButtonCommand(this);

      var source_archive_label = new LabelSeparator
        { Text = Rhino.UI.Localization.LocalizeString("File Name", 497) };
      source_archive_label.BindDataContext(
          (LabelSeparator ls) => ls.Visible,
          (BlockPropertiesViewModel vm) => vm.SourceArchiveVisible);
      source_archive_label.BindDataContext(
          (LabelSeparator ls) => ls.Enabled,
          (BlockPropertiesViewModel vm) => vm.EnableFileNameControls);
      AddHeading(source_archive_label);
      var filename_layout = new StackLayout()
      {
        Orientation = Orientation.Horizontal,
        Spacing = 5,
        Items =
        {
          new StackLayoutItem(filename_tb, true),
          open_file_button
        }
      };
      filename_layout.BindDataContext(
          (StackLayout sl) => sl.Visible,
          (BlockPropertiesViewModel vm) => vm.SourceArchiveVisible);
      filename_layout.BindDataContext(
          (StackLayout sl) => sl.Enabled,
          (BlockPropertiesViewModel vm) => vm.EnableFileNameControls);
      AddPropertyRow(
        null,
        filename_layout,
        hAlign: HorizontalAlignment.Stretch);
    }

    /// <summary>
    /// Radio buttons for InstanceDefinitionUpdateType, labelled from m_type_labels.
    /// </summary>
    void AddBlockDefinitionTypeSection()
    {
      var block_definition_type_list = new EnumRadioButtonList<InstanceDefinitionUpdateType>
      {
        Orientation = Orientation.Vertical,
        GetText = v => m_type_labels[v]
      };

      // Only enum values that have a key in m_type_labels become buttons. GetText's indexer would
      // throw KeyNotFoundException for a value with no label, so this filter keeps the lookup from
      // missing.
      block_definition_type_list.AddValue += (sender, e) =>
        e.ShouldAdd = m_type_labels.ContainsKey(e.Value);

      // The selected button is bound to the model's UpdateType.
      block_definition_type_list.SelectedValueBinding.BindDataContext(
        (BlockPropertiesViewModel vm) => vm.UpdateType);

      AddHeading(new LabelSeparator
      {
        Text = Rhino.UI.Localization.LocalizeString("Block definition type", 501)
      });
      AddPropertyRow(null, block_definition_type_list);
    }

    /// <summary>
    /// Same pattern as the type section, driven by m_style_labels. The list is greyed out when
    /// EnableLayerStyle is false.
    /// </summary>
    void AddLayerStyleSection()
    {
      var layer_style_list = new EnumRadioButtonList<InstanceDefinitionLayerStyle>
      {
        Orientation = Orientation.Vertical,
        GetText = v => m_style_labels[v]
      };

      // Filters to Active and Reference, the only keys in m_style_labels, so GetText always finds
      // a label.
      layer_style_list.AddValue += (sender, e) =>
        e.ShouldAdd = m_style_labels.ContainsKey(e.Value);

      layer_style_list.SelectedValueBinding.BindDataContext(
        (BlockPropertiesViewModel vm) => vm.LayerStyle);

      layer_style_list.BindDataContext(
        (RadioButtonList rbl) => rbl.Enabled,
        (BlockPropertiesViewModel vm) => vm.EnableLayerStyle);

      AddHeading(new LabelSeparator
      {
        Text = Rhino.UI.Localization.LocalizeString("Layer Style", 504)
      });

      AddPropertyRow(null, layer_style_list);
    }

    void AddBlockDescriptionSection()
    {
      var description_text = new TextArea();
      description_text.TextBinding.BindDataContext((BlockPropertiesViewModel vm) => vm.BlockDescription);
      AddHeading(new LabelSeparator { Text = Rhino.UI.Localization.LocalizeString("Description", 505) });

      // The multi-line description area is stretched horizontally.
      AddPropertyRow(
        null,
        description_text,
        HorizontalAlignment.Stretch,
        true);
    }

    /// <summary>
    /// Two labelled rows: a link description, then the URL with a Test button beside it.
    /// </summary>
    void AddHyperlinkSection()
    {
      var url_description_tb = new TextBox();
      url_description_tb.TextBinding.BindDataContext((BlockPropertiesViewModel vm) => vm.UrlDescription);

      var url_tb = new TextBox();
      url_tb.TextBinding.BindDataContext((BlockPropertiesViewModel vm) => vm.Url);

      var url_test_button = new Button
      {
        Text = Rhino.UI.Localization.LocalizeString("Test", 506)
      };
      // Like the file button, this casts the DataContext to the model and passes this panel to
      // TestUrlButtonCommand.
      url_test_button.Click += (sender, e) =>
        ((BlockPropertiesViewModel)DataContext).TestUrlButtonCommand(this);
      // The Test button is enabled only while the model's EnableUrlTestButton is true.
      url_test_button.BindDataContext(
        (Button b) => b.Enabled,
        (BlockPropertiesViewModel vm) => vm.EnableUrlTestButton);

      AddHeading(new LabelSeparator { Text = Rhino.UI.Localization.LocalizeString("Hyperlink", 507) });
      // Unlike the other sections, these rows carry their own labels rather than null.
      AddPropertyRow(Rhino.UI.Localization.LocalizeString("Description", 508), url_description_tb, HorizontalAlignment.Stretch);
      AddPropertyRow(Rhino.UI.Localization.LocalizeString("Url", 509), new StackLayout
      {
        Orientation = Orientation.Horizontal,
        Spacing = 5,
        Items =
        {
          new StackLayoutItem(url_tb, true),
          url_test_button
        }
      }, HorizontalAlignment.Stretch);
    }
  }
}
