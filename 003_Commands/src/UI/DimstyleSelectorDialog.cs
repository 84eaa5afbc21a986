/*
 * Shows a dropdown of annotation style names with the current one preselected.
 * SelectedDimstyleName returns the dropdown's selected key. The preselection uses Single, which
 * throws if currentDimstyleName matches no name or more than one name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.UI.Forms;
using Eto.Forms;

namespace Commands.UI
{
  public class DimstyleSelectorDialog : BaseDialog
  {
    readonly DropDown m_dimstyles_dropdown;
    public string SelectedDimstyleName => m_dimstyles_dropdown.SelectedKey;

    public DimstyleSelectorDialog(IEnumerable<string> dimStyleNames, string currentDimstyleName)
    {
      Title = Rhino.UI.Localization.LocalizeString("Select Annotation Style", 753);

      m_dimstyles_dropdown = new DropDown()
      {
        DataStore = dimStyleNames,
        SelectedIndex = dimStyleNames.Select((n, i) => new { name = n, idx = i }).
          Single(ao => ao.name == currentDimstyleName).idx
      };
      Content = new TableLayout { Rows = { m_dimstyles_dropdown, null } };
    }
  }
}
