/*
 * Hosts the annotation styles list, a grid that takes all the spare width beside a column of
 * buttons. The StylesViewModel becomes the DataContext, so both child controls inherit it.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Annotations;
using Rhino.UI;
using Eto.Serialization.Xaml;
using Rhino;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// Shows the styles grid with a column of buttons to its right
  /// </summary>
  internal class WindowsMainPanel : Panel
  {
    public WindowsMainPanel(StylesViewModel viewModel)
    {
      DataContext = viewModel;
      InitializeComponents();
    }

    /// <summary>
    /// Null when the DataContext is not a StylesViewModel, because StylesViewModel is read with an
    /// "as" cast.
    /// </summary>
    public RhinoDoc Document => StylesViewModel?.Document;

    public StylesViewModel StylesViewModel => DataContext as StylesViewModel;

    void InitializeComponents()
    {
      var gridView = new StylesGridView
      {
        AllowColumnReordering = false
      };

      var buttonColumn = new StylesButtonColumn();

      var controls = new StackLayout { Padding = new Padding(StandardLayout.Padding.Left, 0, 0, 0), Spacing = StandardLayout.Spacing.Width, Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Stretch, Items = { new StackLayoutItem(gridView, expand: true), buttonColumn } };

      Content = new TableLayout
      {
        Padding = new Padding(0, StandardLayout.Padding.Top, 0, StandardLayout.Padding.Bottom),
        Spacing = StandardLayout.Spacing,
        Rows = {
          new TableRow(controls)
          {
            // Lets the single row take all the panel's height, so the grid and buttons stretch
            // vertically.
            ScaleHeight = true
          }
        }
      };
    }
  }
}
