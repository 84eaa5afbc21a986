/*
 * Builds the third registration page: two instruction labels above a scrollable list of check
 * boxes, one per external product, bound to the Registration3 view model's Registration record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using ValidationClient.UI.ViewModels;
using EtoUI.Model;
using Rhino.UI;

namespace ValidationClient.UI.Views
{
  class Registration3View : Panel
  {
    private readonly Registration3 reg;

    public Registration3View(Registration3 reg)
    {
      this.reg = reg;
      Content = new TableLayout(
        new TableRow(new Label { Text = Localization.LocalizeString("What related software tools do you use?",446), TextAlignment = TextAlignment.Left }),
        new TableRow(new Label { Text = Localization.LocalizeString("Check all that apply:",447), TextAlignment = TextAlignment.Left }),
        new Scrollable { Content = RelatedTools(), Border = BorderType.None }
      );
    }

    private Control RelatedTools()
    {
      var stack = new TableLayout
      {
        Padding = new Padding(15, 0, 0, 0)
      };
      // Each product becomes a check box whose Tag holds its Id.
      foreach (var d in reg.DbContext.ExternalProducts)
      {
        var checkBox = new CheckBox
        {
          Text = d.Name,
          Tag = d.Id
        };

        // Checked when ProductIds contains the Id. Changes go through SetProduct, and a null state
        // is passed as false.
        checkBox.CheckedBinding.BindDataContext<Registration3>(r => r.Registration.ProductIds.Contains((int)checkBox.Tag), (r, val) =>
            r.Registration.SetProduct((int)checkBox.Tag, val.GetValueOrDefault()));

        stack.Rows.Add(checkBox);
      }

      return stack;
    }
  }
}
