/*
 * Creates a list box that shows the view model's styles by name. Its selection is bound both ways
 * to the data context's Current and copied into SelectedObjects as an empty or one-element array.
 */
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.UI.AnnotationStyles
{
  class StylesListBox : ListBox
  {
    StylesListBox()
    {
    }

    public static StylesListBox NewListBox(StylesViewModel viewModel)
    {
      var list_box = new StylesListBox
      {
        DataStore = viewModel.AnnotationStyles,
        ItemTextBinding = Binding.Delegate((StyleViewModel m) => m.Name)
      };
      list_box.SelectedValueBinding.BindDataContext((StylesViewModel m) => m.Current, DualBindingMode.TwoWay);
      list_box.SelectedValueChanged += (sender, args) =>
        {
          viewModel.SelectedObjects = list_box.SelectedValue == null
            ? new object[0]
            : new[] { list_box.SelectedValue };
        };
      return list_box;
    }
  }
}
