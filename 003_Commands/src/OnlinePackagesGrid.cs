/*
 * The same headerless, single-column grid as the installed list, except that its DataStore binds
 * to the Packages of an OnlinePackagesViewModel data context. Each row's cell then displays one of
 * those PackageInfo items.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Yak;

internal sealed class OnlinePackagesGrid : GridView
{
    public OnlinePackagesGrid()
    {
        Width = 400;
        ShowHeader = false;
        AllowMultipleSelection = false;

        Columns.Add(new GridColumn
        {
            DataCell = CustomCell.Create<CustomGridCellPackageStack>(),
            Width = 395
        });

        this.BindDataContext<OnlinePackagesGrid, OnlinePackagesViewModel, IEnumerable<object>>(c => c.DataStore, m => m.Packages);
    }
}
