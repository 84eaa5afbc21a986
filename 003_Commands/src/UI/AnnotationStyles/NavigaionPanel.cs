/*
 * Lays out a panel with a StylesGridView filling the spare height above a StylesButtonColumn, and
 * clamps the panel's width after every size change.
 */
using System;
using System.Drawing;
using Rhino.UI.Controls;
using Eto.Forms;

namespace Commands.UI.AnnotationStyles
{

  class NavigaionPanel : Panel
  {

    public NavigaionPanel()
    {
      MinimumSize = new Eto.Drawing.Size(300, 100);
      StylesGrid = new StylesGridView();
      var save_button = new StylesButtonColumn()
      {
        HorizontalContentAlignment = HorizontalAlignment.Right,
      };

      var navigation_layout = new TableLayout { Padding = new Eto.Drawing.Padding(StandardLayout.Padding.Top, 0, 0, 0), Spacing = StandardLayout.Spacing, Rows = 
      {
        new TableRow ( StylesGrid){ScaleHeight = true},
        save_button,
      } };

      Content = navigation_layout;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // Any resize wider than 300 is set back to 300, so the 300 minimum width set in the
      // constructor is also the maximum.
      if (Width > 300)
      {
        Width = 300;
      }
    }

    public StylesGridView StylesGrid { get; }

  }
}
