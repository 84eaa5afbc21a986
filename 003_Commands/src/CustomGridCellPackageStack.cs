/*
 * Builds the layout of one package row, with every widget bound to a PackageInfo data context so
 * the owning grid cell can reuse the same control for whichever package it shows. An icon, a
 * name-and-description stack and a version label sit side by side in a single table row, which is
 * wrapped in an inner vertical stack that becomes this control's only item.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;

internal class CustomGridCellPackageStack :StackLayout
{
    public CustomGridCellPackageStack()
    {
        var PackageName = new Label
        {
            Font =Fonts.BoldHeadingFont.ToEto()
        };
        PackageName.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.Name);

        // The fixed 75 by 35 size with word wrapping keeps the shortened description inside a
        // small box, so longer text wraps rather than widening the row.
        var truncatedDescription = new Label
        {
            Width = 75,
            Height = 35,
            Wrap = WrapMode.Word
        };
        truncatedDescription.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.TruncatedDescription);

        var packageIcon = new ImageView
        {
        };
        packageIcon.BindDataContext<ImageView, PackageInfo, Image>(c => c.Image, m => m.Icon);

        var packageVersion = new Label();
        packageVersion.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.Version);

        var packageNameDescriptionStack =new StackLayout
        {
            Padding = 4,
            Width = 300,
            Items = { PackageName, truncatedDescription }
        };

        var payload = new StackLayout();

        //vertical
        Orientation =Orientation.Vertical;
        HorizontalContentAlignment = HorizontalAlignment.Stretch;

        //horizontal
        TableLayout packageItems;

        // The 398 width is close to the 395 column width that the hosting grids give this cell, so
        // the row nearly fills its column.
        packageItems = new TableLayout
        {
            Width = 398,
            Spacing = new Size(4, 4),
            Rows =
            {
                new TableRow(
                    new TableCell(packageIcon),
                    new TableCell(packageNameDescriptionStack),
                    new TableCell(packageVersion)
                )
            }
        };
        payload.Items.Add(packageItems);

        Padding = Padding.Empty;
        Orientation = Orientation.Vertical;
        Spacing =4;

        Items.Add(payload);
    }



}
