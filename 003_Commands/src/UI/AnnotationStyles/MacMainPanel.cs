/*
 * Builds the annotation-styles panel as a navigation list on the left and a style editor on the
 * right, both sharing the view model. Selection changes rebind the editor to the selected style,
 * and while the panel is loaded, dimension-style table events are forwarded to the view model.
 */
using System;
using Rhino.Commands;
using Rhino.DocObjects.Tables;
using Rhino.Runtime;
using Eto.Forms;

namespace Commands.UI.AnnotationStyles
{
  class MacMainPanel : Panel
  {
    NavigaionPanel NavigaionPanel { get; }
    internal StylePanel AtiveStylePanel { get; }

    public MacMainPanel(StylesViewModel stylesViewModel)
    {
      DataContext = stylesViewModel;

      NavigaionPanel = new NavigaionPanel();
      var leftSide = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(0,StandardLayout.Padding.Top, 0, StandardLayout.Padding.Bottom),
        Spacing = StandardLayout.Spacing,
        Rows = { new TableRow(NavigaionPanel) { ScaleHeight = true } }
      };

      // The editor gets the document through a null-conditional access, so a null view model
      // passes a null document.
      AtiveStylePanel = new StylePanel(stylesViewModel?.Document);

      var table = new TableLayout
      {
        Padding = Eto.Drawing.Padding.Empty,
        Spacing = StandardLayout.Spacing,
        Rows =
        {
          new TableRow(leftSide, AtiveStylePanel) {ScaleHeight=true}
        }
      };
      Content = table;
      SetStylePanelDataContext(stylesViewModel, AtiveStylePanel);
      // An empty selection is refilled with the current style or the first style before the editor
      // is rebound, so the editor is not left without a style.
      stylesViewModel.SelectionChanged += (sender, args) =>
      {
        if (stylesViewModel.SelectedItems.Count < 1)
        {
          var current = stylesViewModel.Current ?? stylesViewModel.AnnotationStyles[0];
          if (current != null)
            stylesViewModel.SelectedItems.Add(current);
        }
        SetStylePanelDataContext(stylesViewModel, AtiveStylePanel);
      };

      // Subscribes on load and unsubscribes on unload, so table events reach the view model only
      // while the panel is shown.
      LoadComplete += (sender, args) => Rhino.RhinoDoc.DimensionStyleTableEvent += stylesViewModel.OnDimensionStyleTableEvent;
      UnLoad += (sender, args) => Rhino.RhinoDoc.DimensionStyleTableEvent -= stylesViewModel.OnDimensionStyleTableEvent;
    }


    /// <summary>
    /// Writes back pending edits of the outgoing style, then switches the editor to the single
    /// selected style; if the selection is multiple or empty, the editor gets null, except on macOS
    /// where it falls back to the current or first style.
    /// </summary>
    void SetStylePanelDataContext(StylesViewModel styles, StylePanel stylePanel)
    {
      if (styles == null)
      {
        stylePanel.DataContext = null;
        return;
      }

      var svm = stylePanel.StyleViewModel;
      if (StylesViewModel.UpdateOnSelectionChange && svm != null && svm.Modified)
      {
        svm.UpdateStyleTable();
      }
      // The flag is raised only for the assignment below and lowered afterwards, bracketing the
      // data-context switch.
      if (svm!=null)
        svm.DataContextIsChaning = true;
      var selected = styles.SelectedItems.Count == 1 ? styles.SelectedItems[0] : null;
      if (selected==null && HostUtils.RunningOnOSX && styles.AnnotationStyles.Count>0)
        selected = styles.Current ?? styles.AnnotationStyles[0];
      stylePanel.DataContext = selected;
      if (svm!=null)
        svm.DataContextIsChaning = false;

      if (selected == null)
        return;

      // UI may be out of sync with the underlying data due to editing in the
      // stylePanel. Adding an event to make sure we stay in sync
      selected.NameChanged += (sender, e) =>
      {
        var index = styles.FilteredAnnotaionStyles.IndexOf(selected);
        if (index >= 0) NavigaionPanel.StylesGrid.ReloadData(index);
      };

    }
  }
}
