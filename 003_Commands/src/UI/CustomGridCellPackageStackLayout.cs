/*
 * Builds the horizontal row shown for one package in a grid cell. It holds a 32-pixel icon, a bold
 * name above a word-wrapped truncated description, and a small table pairing the installed and
 * available versions with their status icons. Every child binds to a PackageInformation data
 * context, so each cell follows the package it is given.
 */
using Eto.Drawing;
using Eto.Forms;
using Commands.ViewModels;
using Rhino.Resources;

namespace Commands.UI
{
  class CustomGridCellPackageStackLayout : StackLayout
  {
    public CustomGridCellPackageStackLayout():base()
    {
      var name = new Label { Font = EtoFonts.BoldHeadingFont};
      name.BindDataContext(c => c.Text, (PackageInformation m) => m.Name);

      var summary = new Label { Font = EtoFonts.SmallFont, Wrap = Eto.Forms.WrapMode.Word };
      summary.BindDataContext(c => c.Text, (PackageInformation m) => m.TruncatedDescription);

      var icon = new Eto.Forms.ImageView { Height = 32, Width = 32 };
      icon.BindDataContext(c => c.Image, (PackageInformation m) => m.Icon);

      var version = new Label { TextAlignment = Eto.Forms.TextAlignment.Right };
      // Convert prefixes the raw version, so a version of 1.2.0 displays as "v1.2.0".
      version.TextBinding.BindDataContext(Binding.Property((PackageInformation m) => m.Version).Convert(r => $"v{r}"));

      // Available version
      var versionAvailable = new Label { TextAlignment = Eto.Forms.TextAlignment.Right };
      versionAvailable.TextBinding.BindDataContext(Binding.Property((PackageInformation m) => m.VersionUpdate).Convert(r => $"v{r}"));
      // Visibility follows UpdateAvailable, so the available-version text only shows when an
      // update exists.
      versionAvailable.BindDataContext(c => c.Visible, (PackageInformation m) => m.UpdateAvailable, false, false);

      var iconInstalled = new ImageView { Width = 16 };
      iconInstalled.BindDataContext(c => c.Image, (PackageInformation m) => m.IconInstalled);

      var iconAvailable = new ImageView { Width = 16 };
      iconAvailable.BindDataContext(c => c.Image, (PackageInformation m) => m.IconUpdate);

  // Only the summary item expands, so a long description grows downward under the name instead of
  // pushing the name away.
  var textLayout = new StackLayout
      {
        Padding = 5,
        Items =
        {
          name,
          new StackLayoutItem(summary, true),
        }
      };

      // The trailing null row takes up leftover height, keeping the two version rows together at
      // the top of the cell.
      var versionLayout = new TableLayout
      {
        Spacing = new Size(10,5),
        Rows =
        {
          new TableRow(version, iconInstalled),
          new TableRow(versionAvailable, iconAvailable),
          null
        },
      };

      Items.Add(icon);
      // Only the text block is expanded, so the icon and version table keep their natural widths
      // and the text takes whatever remains of the 420-pixel row.
      Items.Add(new StackLayoutItem(textLayout,true));
      Items.Add(versionLayout);

      Orientation = Orientation.Horizontal;
      Spacing = 5;
      Padding = new Padding(10, 5);
      Width = 420;
    }
  }
}
