/*
 * Builds the shared page for package lists: a yellow restart banner, a search row with a spinner,
 * and below it a single-column package grid with a pre-release check box beside a side panel.
 * Subclasses bind the grid's data store, selected item and search text to their own view-model
 * members. The public helpers keep a row selected, keep the side panel's empty state in step with
 * the selection, clear the online results and select the search text.
 */
using System.Linq;
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI
{
  internal abstract class BaseLayout : TableLayout
  {
    /// <summary>
    /// Protected so subclasses can bind DataStore and SelectedItemBinding; it is created in this
    /// constructor, so it is already set when a derived constructor body runs.
    /// </summary>
    protected readonly GridView _gridview;
    protected readonly SearchBox _searchbox;
    protected readonly CheckBox _prerelease;
    /// <summary>
    /// Supplied by the subclass and placed in the right-hand cell; ResetSidePanel drives its
    /// NoResults state.
    /// </summary>
    private readonly BaseSidePanel _sidepanel;
    public BaseLayout(BaseSidePanel sidePanel)
    {
      _sidepanel = sidePanel;
      var l = new Label
      {
        Text = Localization.LocalizeString("Changes detected that cannot be completed while Rhino is open. Please restart Rhino.", 2177),
        TextColor = Colors.Black
      };
      var icon = Icon.FromResource("Commands.Resources.warning128_128.png", (System.Reflection.Assembly)null);
      var image = new ImageView { Image = icon, Width = 16, Height = 16 };
      var restartLayout = new StackLayout
      {
        BackgroundColor = Colors.LightYellow,
        Orientation = Orientation.Horizontal,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Padding = 5,
        Spacing = 5,
        Items = { image, l }
      };
      // The banner shows only while the PackageManagerViewModel in the DataContext reports
      // GlobalRestartRequired.
      restartLayout.BindDataContext<StackLayout, PackageManagerViewModel>(c => c.Visible, (m) => m.GlobalRestartRequired, DualBindingMode.TwoWay, false);

      _gridview = new GridView
      {
        ShowHeader = false,
        AllowMultipleSelection = false
        // DataContext and binding is set in the specific layout, the DataContext does not get established
        // until after the layout has been created.
      };
      // One header-less column whose cell is a custom stack layout, so each package shows as a
      // 60-pixel-tall row.
      _gridview.Columns.Add(new GridColumn
      {
        DataCell = CustomCell.Create<CustomGridCellPackageStackLayout>()
      });
      _gridview.Width = 435;
      _gridview.RowHeight = 60;

      _searchbox = new SearchBox
      {
        PlaceholderText = Localization.LocalizeString("Search", 1127),
        AutoSelectMode = AutoSelectMode.Always,
        TabIndex = 0
      };

      var spinner = new Spinner();
      // The spinner's Enabled state follows the view model's Spin flag.
      spinner.BindDataContext<Spinner, PackageManagerViewModel>(c => c.Enabled, (m) => m.Spin, DualBindingMode.TwoWay, false);

      var searchLayout = new TableLayout()
      {
        Padding = 0,
        Spacing = new Size(10, 10),
        Rows = { new TableRow(new TableCell(_searchbox, true), new TableCell(spinner, false)) }
      };

      _prerelease = new CheckBox{Text = Localization.LocalizeString("Include pre-releases", 1128) };
      _prerelease.BindDataContext(c => c.Checked, (PackageManagerViewModel m) => m.IncludePrereleases, DualBindingMode.TwoWay);

      var onlineLayout =new StackLayout()
      {
        Spacing = 10,
        Items =
        {
          new StackLayoutItem(_gridview, VerticalAlignment.Stretch, true),
          new StackLayoutItem(_prerelease, false)
        }
      };

      // The grid column keeps its 435-pixel width, while the side panel cell scales to take the
      // remaining width.
      var lower = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(
            new TableCell(onlineLayout, false),
            new TableCell(_sidepanel, true)
          )
        }
      };

      Rows.Add(restartLayout);
      Rows.Add(searchLayout);
      Rows.Add(lower);
      Padding = new Padding(10);
      Spacing = new Size(10, 10);
    }

    public void EnsureSomethingIsSelected()
    {
      // A grid that is missing, unbound or empty has nothing to select, so the side panel is
      // forced into its no-results state instead.
      if (_gridview == null || _gridview.DataStore == null || !_gridview.DataStore.Any())
      {
        ResetSidePanel(true);
        return;
      }

      // Picks row 0 only when nothing is selected, so an existing selection is left alone.
      if (!_gridview.SelectedRows.Any())
        _gridview.SelectRow(0);
    }

    public void ResetSidePanel(bool forceClear = false)
    {
      // For example, calling ResetSidePanel() while a row is selected gives false; forceClear or
      // an empty selection gives true.
      _sidepanel.NoResults = forceClear || _gridview.SelectedItem == null;
    }

    public void ClearGridView()
    {
      // If the DataContext is not yet a PackageManagerViewModel, the cast yields null and nothing
      // is cleared.
      var pmvm = _gridview.DataContext as PackageManagerViewModel;
      pmvm?.OnlinePackagesFilterCollection.Clear();
    }

    public void SelectText()
    {
      // Selecting all the text lets the next typed term replace the previous one.
      _searchbox.SelectAll();
    }
  }
}
