/*
 * Builds the dialog body: a name box and a list of styles to copy from, both bound to a
 * NewStylesViewModel. Choosing a list item sets CurrentStyle, which rewrites the bound Name, so
 * the text box follows the selection.
 */
using System;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  /// <summary> A control for naming a new style </summary>
  class NewStyleDialogPanel : Panel
  {
    Label m_label_name;
    TextBox m_text_box_name;
    Label m_lable_copy_from;

    public NewStyleDialogPanel(NewStylesViewModel viewModel, bool inMatchMode)
    {
      DataContext = viewModel;
      InitializeComponents(inMatchMode);
    }

    public NewStylesViewModel ViewModel => DataContext as NewStylesViewModel;

    void InitializeComponents(bool inMatchMode)
    {
      m_label_name = new Label
      {
        Text = Rhino.UI.Localization.LocalizeString("Name", 1094),
        Visible = !inMatchMode
      };

      // Hidden in match mode, where only the source list is shown.
      m_text_box_name = new TextBox { Visible = !inMatchMode };
      m_text_box_name.TextBinding.BindDataContext((NewStylesViewModel m) => m.Name);
      // Rejects any edit whose new text contains " : ", matching the substitution the view model
      // applies to Name.
      m_text_box_name.TextChanging += (sender, e) => {
        e.Cancel = e.NewText != null && e.NewText.Contains(" : ");
      };

      m_lable_copy_from = new Label { Text = Rhino.UI.Localization.LocalizeString("Copy settings from", 1095) };
      ListBoxCopyFrom = new ListBox
      {
        DataStore = ViewModel.Styles,
        ItemTextBinding = Binding.Delegate((NewStyleViewModel m) => m.Name)
      };
      ListBoxCopyFrom.SelectedValueBinding.BindDataContext((NewStylesViewModel m) => m.CurrentStyle);

      var tableLayout = new TableLayout
      {
        Padding = StandardLayout.Padding,
        Spacing = StandardLayout.Spacing,
        Rows =
        {
          m_label_name,
          m_text_box_name,
          m_lable_copy_from,
          new TableRow { Cells = { ListBoxCopyFrom }, ScaleHeight = true }
        }
      };
      Content = tableLayout;
    }

    /// <summary>
    /// Public so the dialog can attach its double-click handler.
    /// </summary>
    public ListBox ListBoxCopyFrom { get; private set; }
  }
}
