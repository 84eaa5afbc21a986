using Commands.ViewModels;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// The licence page's control, written from its callers: the licences the host's licence calls report, one row
  /// each, filled again each time the page is activated.
  /// </summary>
  class LicenseOptionsPanel : Panel
  {
    readonly LicenseOptionsViewModel m_view_model = new LicenseOptionsViewModel();

    public LicenseOptionsPanel()
    {
      var grid = new GridView { ID = "Licenses", DataStore = m_view_model.LicenseCollection };
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Product", 35), DataCell = new TextBoxCell { Binding = Binding.Property((License l) => l.Title) } });
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Serial number", 36), DataCell = new TextBoxCell { Binding = Binding.Property((License l) => l.SerialNumber) } });
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Type", 37), DataCell = new TextBoxCell { Binding = Binding.Property((License l) => l.LicenseType) } });
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Expires", 38), DataCell = new TextBoxCell { Binding = Binding.Property((License l) => l.Expires) } });
      Content = grid;
      InitLicenseList();
    }

    /// <summary>Asks the host for the licences again.</summary>
    public void InitLicenseList() => m_view_model.LicenseCollection.Initialize();
  }
}
