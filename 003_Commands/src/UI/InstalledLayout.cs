/*
 * Shows installed packages using BaseLayout's controls, binding the grid's rows, selected item and
 * search text two-way to the view model, and rechecking the selection whenever the search text
 * changes.
 */
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI
{
  internal class InstalledLayout : BaseLayout
  {
    public InstalledLayout() : base(new InstalledSidePanel())
    {
      _gridview.BindDataContext<GridView, PackageManagerViewModel>(c => c.DataStore, (m) => m.InstalledPackagesFilterCollection, DualBindingMode.TwoWay);

      _gridview.SelectedItemBinding.BindDataContext((PackageManagerViewModel m) => m.InstalledSelectedPackage, DualBindingMode.TwoWay);

      _searchbox.TextBinding.BindDataContext((PackageManagerViewModel m) => m.SearchTerm, DualBindingMode.TwoWay);
      // The bound search term can change which rows the grid holds, so the selection is rechecked
      // after each edit.
      _searchbox.TextChanged += Search_box_TextChanged;
    }

    private void Search_box_TextChanged(object sender, System.EventArgs e)
    {
      EnsureSomethingIsSelected();
    }
  }
}
