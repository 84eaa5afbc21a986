/*
 * Wraps a StylePanel for one style, created for the document of the given StylesViewModel, and
 * keeps that inner panel's DataContext in step with its own StyleViewModel.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Annotations;
using Rhino.UI;
using Eto.Serialization.Xaml;
using System;

namespace Commands.UI.AnnotationStyles
{
  class WindowsStylePanel: StyleBasePanel
  {
    public WindowsStylePanel(StylesOptionsDialogPage optionsPage, StylesViewModel stylesViewModel, StyleViewModel styleViewModel):base(false)
    {
      StylesOptionsPage = optionsPage;
      DataContext = styleViewModel;
      StylesModel = stylesViewModel;

      InitializeComponents();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
      base.OnDataContextChanged(e);
      // The constructor sets DataContext before InitializeComponents creates StylePanel, so the
      // first change arrives while StylePanel is still null.
      if (StylePanel == null)
        return;
      // The flag is set on the inner panel's outgoing view model and cleared once the reassignment
      // returns.
      var vm = StylePanel.StyleViewModel;
      if (vm != null) vm.DataContextIsChaning = true;
      StylePanel.DataContext = DataContext;
      if (vm != null) vm.DataContextIsChaning = false;
    }


    public StylesOptionsDialogPage StylesOptionsPage
    {
      get;
    }

    public StylesViewModel StylesModel
    {
      get;
    }


    void InitializeComponents()
    {
      // With no StylesViewModel the inner panel gets a null document.
      StylePanel = new StylePanel(StylesModel?.Document);

      Content = new TableLayout
      {
        Padding = new Padding(StandardLayout.Padding.Left, StandardLayout.Padding.Top, 0, StandardLayout.Padding.Bottom),
        Spacing = StandardLayout.Spacing,
        Rows = {
          new TableRow(StylePanel)
          {
            ScaleHeight = true
          }
        }
      };
    }

    public StylePanel StylePanel
    {
      get; private set;
    }

  }
}
