using System.Collections.ObjectModel;
using System.Linq;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// The plug-in manager page's control, written from its callers: the plug-ins the host has, one row each (name,
  /// loaded, enabled), and the selected one's details in a PluginInfoPanel.
  /// </summary>
  class PluginManagerPanel : Panel
  {
    readonly ObservableCollection<PluginInformation> m_plugins = new ObservableCollection<PluginInformation>();
    readonly PluginInfoPanel m_info = new PluginInfoPanel();

    public PluginManagerPanel()
    {
      foreach (var pair in PlugIn.GetInstalledPlugIns().OrderBy(p => p.Value))
      {
        var info = PlugIn.GetPlugInInfo(pair.Key);
        var item = new PluginInformation
        {
          Id = pair.Key,
          Name = info.Name,
          Info = info,
          Type = info.PlugInType,
          Loaded = info.IsLoaded,
          LoadedString = info.IsLoaded ? "Yes" : string.Empty,
          Commands = info.CommandNames.ToList()
        };
        info.IsLoadProtected(out var load_protected);
        item.Enabled = !load_protected;
        m_plugins.Add(item);
      }
      var grid = new GridView { ID = "Plug-ins", DataStore = m_plugins };
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Name", 1350), DataCell = new TextBoxCell { Binding = Binding.Property((PluginInformation p) => p.Name) } });
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Loaded", 1351), DataCell = new TextBoxCell { Binding = Binding.Property((PluginInformation p) => p.LoadedString) } });
      grid.Columns.Add(new GridColumn { HeaderText = Localization.LocalizeString("Enabled", 1352), Editable = true, DataCell = new CheckBoxCell { Binding = Binding.Property((PluginInformation p) => p.Enabled).Convert(v => (bool?)v, v => v ?? false) } });
      grid.SelectionChanged += (sender, args) =>
      {
        m_info.DataContext = m_info.PluginInfo = grid.SelectedItem as PluginInformation;
        m_info.Refresh();
      };
      Content = new TableLayout { Spacing = new Eto.Drawing.Size(5, 5), Rows = { new TableRow(grid) { ScaleHeight = true }, m_info } };
    }

    /// <summary>Each plug-in's Enabled is kept as it is changed: nothing is left to apply.</summary>
    public bool OnApply() => true;
  }
}
