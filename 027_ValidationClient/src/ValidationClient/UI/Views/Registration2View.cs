/*
 * Builds the second registration page. It has a profession drop-down row, an areas-of-interest
 * heading and a scrollable list of discipline check boxes, all bound to the Registration2 view
 * model's Registration record.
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
  class Registration2View : Panel
  {
    private readonly Registration2 reg;

    public Registration2View(Registration2 reg)
    {
      this.reg = reg;

      Content = new TableLayout(
        new TableRow(new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Profession", 444), Style = "heading", TextAlignment = TextAlignment.Left }), new TableCell(ProfessionDropDown()))),
        new TableRow(new Label { Text = Localization.LocalizeString("Areas of Interest:", 445), TextAlignment = TextAlignment.Left }),
        new Scrollable { Content = AreasOfInterestCheckBoxes(), Border = BorderType.None }
      );
    }

    private Control AreasOfInterestCheckBoxes()
    {
      var stack = new TableLayout
      {
        Padding = new Padding(15, 0, 0, 0)
      };
      // One check box per discipline, with the discipline Id stored in Tag for the binding.
      foreach (var d in reg.DbContext.Disciplines)
      {
        var checkBox = new CheckBox
        {
          Text = d.Name,
          Tag = d.Id
        };

        // A box is checked when DisciplineIds contains its Id. Toggling it calls SetDiscipline,
        // and a null checked state becomes false through GetValueOrDefault.
        checkBox.CheckedBinding.BindDataContext<Registration2>(r => r.Registration.DisciplineIds.Contains((int)checkBox.Tag), (r, val) =>
          r.Registration.SetDiscipline((int)checkBox.Tag, val.GetValueOrDefault()));

        stack.Rows.Add(checkBox);
      }

      return stack;
    }

    private Control ProfessionDropDown()
    {
      var dropDown = new DropDown();
      dropDown.ItemTextBinding = Binding.Delegate<Profession, string>(r => r.Name);
      dropDown.ItemKeyBinding = Binding.Delegate<Profession, string>(r => r.Id.ToString());
      dropDown.DataStore = (IEnumerable<object>)reg.DbContext.Professions;

      // Profession Ids travel as strings: ToString fills the selected key and int.Parse turns a
      // chosen key back into ProfessionId.
      dropDown.SelectedKeyBinding.BindDataContext<Registration2>(r => r.Registration.ProfessionId.ToString(), (r, val) =>
        r.Registration.ProfessionId = int.Parse(val));
      return dropDown;
    }
  }
}
