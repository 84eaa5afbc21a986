/*
 * Shows a modal dialog that lists dimension styles with a checkbox each and returns the checked
 * ones. Choose builds the dialog. Its constructor wraps the styles in a ChooseStylesViewModel and
 * sets it as DataContext before CreateStyleGrid reads it. After ShowModal, Choose pulls the
 * checked styles out of that view model. Every style starts checked, so closing with success and
 * no changes returns them all.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI.Forms;

namespace Commands.UI.AnnotationStyles
{
  class ChooseStyles : CommandDialog
  {
    /// <summary>
    /// Returns true only when the dialog closed with Success and at least one style stayed checked;
    /// stylesToImport is a new list each call, and it is empty whenever the result is false.
    /// </summary>
    public static bool Choose(Control parent, string caption, string label, IEnumerable<DimensionStyle> styles, out List<DimensionStyle> stylesToImport)
    {
      using (var dlg = new ChooseStyles(styles, caption, label))
      {
        stylesToImport = new List<DimensionStyle>();
        dlg.ShowModal(parent);

        if (dlg.Result != Rhino.Commands.Result.Success)
          return false;

        stylesToImport.AddRange(dlg.GetIncludeList());

        return stylesToImport.Count > 0;
      }
    }

    ChooseStyles(IEnumerable<DimensionStyle> styles, string caption, string labelText)
    {
      // The DataContext must be set first, because CreateStyleGrid below reads ViewModel.Styles
      // for its data store.
      DataContext = new ChooseStylesViewModel(styles);
      ShowHelpButton = false;
      MinimumSize = new Eto.Drawing.Size(250, 300);
      Title = caption;

      var label = new Label { Text = labelText };

      var grid = CreateStyleGrid();

      Content = new TableLayout
      {
        Spacing = StandardLayout.Spacing,
        Padding = StandardLayout.Padding,
        Rows =
        {
          label,
          new TableRow { Cells = { grid }, ScaleHeight = true }
        }
      };
    }

    public ChooseStylesViewModel ViewModel => DataContext as ChooseStylesViewModel;

    GridView CreateStyleGrid()
    {
      var grid = new GridView
      {
        DataStore = ViewModel.Styles,
        ShowHeader = false,
        AllowMultipleSelection = false,
        Columns =
        {
          new GridColumn
          {
            // The checkbox column edits each row's Include in place; the name column next to it is
            // read-only.
            HeaderText = Rhino.UI.Localization.LocalizeString("Include", 1102),
            DataCell = new CheckBoxCell { Binding = Binding.Property((ChooseStylesStyleViewModel m) => m.Include) },
            AutoSize = true,
            Resizable = false,
            Editable = true,
          },
          new GridColumn
          {
            DataCell = new TextBoxCell { Binding = Binding.Delegate((ChooseStylesStyleViewModel m) => m.Name) },
            HeaderText = Rhino.UI.Localization.LocalizeString("Annotation Styles", 1103),
            Resizable = false,
            AutoSize = true,
            Sortable = false,
            Editable = false,
          }
        },
      };
      grid.BindDataContext(c => c.SelectedItems, (ChooseStylesViewModel m) =>  m.Styles);
      return grid;
    }

    /// <summary>
    /// Falls back to an empty array if the DataContext is not a ChooseStylesViewModel.
    /// </summary>
    DimensionStyle[] GetIncludeList() => ViewModel?.GetIncludeList() ?? new DimensionStyle[] {};
  }
}
