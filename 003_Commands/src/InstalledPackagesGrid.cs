/*
 * A single-column grid with no header and single selection, where each row renders a
 * CustomGridCellPackageStack. Its DataStore follows the Packages of an InstalledPackagesViewModel
 * data context.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Yak;

internal sealed class  InstalledPackagesGrid : GridView
{
    public InstalledPackagesGrid()
    {
        Width = 400;
        ShowHeader = false;
        AllowMultipleSelection = false;

        Columns.Add(new GridColumn
        {
            DataCell = CustomCell.Create<CustomGridCellPackageStack>(),
            Width = 395
        });

        this.BindDataContext<InstalledPackagesGrid, InstalledPackagesViewModel, IEnumerable<object>>(c => c.DataStore, m => m.Packages);
    }
}
