/*
 * Lists annotation styles in two columns: a radio button marking the current style and the style
 * name. Rows and selection are bound to the StylesViewModel's filtered list and selected objects.
 * When the view model reports a modified style, only that style's row is reloaded.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  class StylesGridView : GridView
  {
    public StylesGridView()
    {
      ShowHeader = true;
      // Multiple selection is allowed only on Windows, matching the Windows-only Delete button in
      // StylesButtonColumn.
      AllowMultipleSelection = Rhino.Runtime.HostUtils.RunningOnWindows;

      // Custom cell that draws current selection bullet
      Columns.Add(new GridColumn
      {
        HeaderText = Localization.LocalizeString("Current", 1134),
        DataCell = new CurrentCheckBoxCell(),
        AutoSize = true,
        Resizable = false,
        Editable = true
      }); 
      Columns.Add(new GridColumn
      {
        HeaderText = Localization.LocalizeString("Annotation Styles", 1135),
        DataCell = new TextBoxCell { Binding = Binding.Delegate((StyleViewModel m) => m.Name) },
        Resizable = false,
        AutoSize = true,
        Sortable = false,
        Editable = false
      });

      // Rows come from the filtered list, so a style hidden by the filter has no row.
      this.BindDataContext(c => c.DataStore, (StylesViewModel m) => m.FilteredAnnotaionStyles);
      this.BindDataContext(c => c.SelectedItems, (StylesViewModel m) => m.SelectedObjects);
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
      base.OnDataContextChanged(e);
      if (DataContext is StylesViewModel viewModel)
        viewModel.StyleModified += (sender, args) =>
        {
          // The style's position is looked up in the filtered list; -1, either not found or with
          // no Styles, skips the reload.
          var index = args.Styles?.FilteredAnnotaionStyles.IndexOf(args.Style) ?? -1;
          if (index >= 0) ReloadData(index);
        };
    }

    /// <summary>
    /// Each cell hosts a radio button centred in its column, whose Checked follows the row style's
    /// IsCurrentStyle.
    /// </summary>
    class CurrentCheckBoxCell : CustomCell
    {
      protected override Control OnCreateCell(CellEventArgs args)
      {
        var radio = new RadioButton();
        radio.BindDataContext(c => c.Checked, (StyleViewModel m) => m.IsCurrentStyle);
        return new StackLayout
        {
          Padding = Padding.Empty,
          Items =
          {
            new StackLayoutItem(radio, false)
              { HorizontalAlignment = HorizontalAlignment.Center }
          }
        };
      }
    }

  }
}
