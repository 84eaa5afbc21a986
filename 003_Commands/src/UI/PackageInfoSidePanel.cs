/*
 * Builds the details pane for whichever package is selected in the online or installed list of the
 * package manager view model. The constructor first points the panel's own data context at the
 * matching selected package. It then builds labels, a version drop-down and install and uninstall
 * buttons bound to that PackageInformation and its SelectedVersion. The buttons reach the view
 * model two parents up and open a modal install or uninstall dialog. An unknown panel type throws,
 * while failures during widget building are reported to the host rather than thrown.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Commands.ViewModels;
using Eto.Forms;
using Rhino;
using Rhino.Resources;
using Rhino.Runtime;
using Yak;

namespace Commands.UI
{
  /// <summary>
  /// Side panel for package manager
  /// </summary>
  class PackageInfoSidePanel : Panel
  {
    /// <summary>
    /// Bold medium UI font used for every caption that MakeLabel creates.
    /// </summary>
    private Eto.Drawing.Font _bf = EtoFonts.GetUiFont(Rhino.UI.Fonts.Style.Bold, Rhino.UI.Fonts.Size.Medium);
    public PackageInfoSidePanel(SidePanelType type)
    {
      // Link data context to view model
      switch (type)
      {
        case SidePanelType.Online:
          // The panel's DataContext becomes the selected package, so every child binding below
          // resolves against PackageInformation rather than the view model.
          this.BindDataContext(c => c.DataContext, (PackageManagerViewModel m) => m.OnlineSelectedPackage);
          break;
        case SidePanelType.Installed:
          this.BindDataContext(c => c.DataContext, (PackageManagerViewModel m) => m.InstalledSelectedPackage);
          break;
        default:
          // Only Online and Installed are handled, and any other value throws before any widget is
          // built.
          throw new System.ArgumentException("Unexcpected side panel type","type");
      }
  
      try
      {
        #region Sidebar widgets

        // Package name and short description
        Label name = new Label { TextAlignment = TextAlignment.Left };
        name.BindDataContext(c => c.Text, (PackageInformation m) => m.Name);

        // Selected version author
        Label author = new Label { TextAlignment = TextAlignment.Left };
        // Authors come from the selected version, with each & doubled, so "A & B" becomes "A &&
        // B". With no version selected, the text is null.
        author.TextBinding.BindDataContext(Binding.Property((PackageInformation m) => m.SelectedVersion).Convert(r => r?.Authors.Replace("&","&&")));

        // Link to homepage of selected version
        LinkButton url = new LinkButton();
        url.TextBinding.BindDataContext(Binding.Property((PackageInformation m) => m.SelectedVersion).Convert(r => r?.HomepageUrl));
        // The link is clickable only while IsUrlValid is true.
        url.BindDataContext(c => c.Enabled, (PackageInformation m) => m.IsUrlValid, false, false);
        url.Click += (sender, e) =>
        {
          // The displayed text is checked again on click. It must parse as an absolute URI with an
          // http or https scheme, so an ftp address or a relative path is ignored.
          if (!string.IsNullOrEmpty(url.Text)
              && System.Uri.TryCreate(url.Text, System.UriKind.Absolute, out var homepage)
              && (homepage.Scheme == System.Uri.UriSchemeHttp || homepage.Scheme == System.Uri.UriSchemeHttps))
            Process.Start(homepage.AbsoluteUri);
        };

        // Date published of selected version
        Label date = new Label { TextAlignment = TextAlignment.Left };
        // "D" gives the current culture's long date pattern, and the text is null when no version
        // is selected.
        date.TextBinding.BindDataContext(Binding.Property((PackageInformation m) => m.SelectedVersion).Convert(r => r?.CreatedAt.ToString("D")));

        // Selected version description
        TextArea description = new TextArea { Wrap = true, ReadOnly = true, BackgroundColor = Eto.Drawing.Colors.Transparent };
        description.TextBinding.BindDataContext(Binding.Property((PackageInformation m) => m.SelectedVersion).Convert(r => r?.Description));

        // Installed version
        Label installed = new Label { TextAlignment = TextAlignment.Left };
        installed.BindDataContext(c => c.Text, (PackageInformation m) => m.InstalledVersion);

        // Versions to install
        DropDown versions = new DropDown();
        // The drop-down lists VersionsFilterCollection and labels each Yak.Version by its Number.
        // The chosen item is bound to SelectedVersion, which in turn drives the author, URL, date
        // and description bindings above.
        versions.BindDataContext(c => c.DataStore, (PackageInformation m) => m.VersionsFilterCollection);
        versions.ItemTextBinding = Binding.Delegate((Yak.Version r) => r.Number);
        versions.SelectedValueBinding.BindDataContext((PackageInformation m) => m.SelectedVersion);
        versions.BindDataContext(c => c.Enabled, (PackageInformation m) => m.HasVersions, false, false);

        // Progress reporting about installing packages
        var progress = new Progress<string>(value => { RhinoApp.WriteLine(value); });

        // Install button
        Button installButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Install", 2178) };
        installButton.BindDataContext(c => c.Enabled, (PackageInformation m) => m.HasVersions, false,false);
        installButton.Click += (sender, e) =>
        {
          // Get packageinformation
          var pki = (sender as Button)?.DataContext as PackageInformation;
          if (pki is null)
            return;
          // Get view model
          var pmvm = (this.Parent?.Parent as Control)?.DataContext as PackageManagerViewModel;
          if (pmvm is null)
          {
            // Without a view model, the user sees a message and the host gets an exception report,
            // instead of the dialog opening.
            MessageBox.Show(Rhino.UI.Localization.LocalizeString("Something went wrong. Please close the Package Manager and try again.", 2071), MessageBoxType.Information);
            HostUtils.ExceptionReport(
              new System.InvalidOperationException("Variable pmvm should not be null"));
            return;
          }

          // Make dialog with progress bar
          var modal = new InstallDialog(pmvm, pki);
          // Centering is deferred until the dialog has loaded. ShowModal blocks until the dialog
          // closes.
          modal.LoadComplete += (sender2, e2) => { modal.CenterFormOnParentWindow(); };
          modal.ShowModal(this.ParentWindow);
        };

        // Uninstall button
        Button uninstallButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Uninstall", 724) };
        // Enabled only while the package is installed. The handler below otherwise mirrors the
        // install button.
        uninstallButton.BindDataContext(c => c.Enabled, (PackageInformation m) => m.IsInstalled, false, false);
        uninstallButton.Click += (sender, e) =>
        {
          // Get packageinformation
          var pki = (sender as Button)?.DataContext as PackageInformation;
          if (pki is null)
            return;
          // Get view model
          var pmvm = (this.Parent?.Parent as Control)?.DataContext as PackageManagerViewModel;
          if (pmvm is null)
          {
            MessageBox.Show(Rhino.UI.Localization.LocalizeString("Something went wrong. Please close the Package Manager and try again.", 2071), MessageBoxType.Information);
            HostUtils.ExceptionReport(
              new System.InvalidOperationException("Variable pmvm should not be null"));
            return;
          }

          // Make dialog with progress bar
          var modal = new UninstallDialog(pmvm, pki);
          modal.LoadComplete += (sender2, e2) => { modal.CenterFormOnParentWindow(); };
          modal.ShowModal(this.ParentWindow);
        };

        #region rows
        // Stays null for an installed panel, but still fills index 1 of the info table, and that
        // slot is removed after Content is set.
        TableRow row4 = null;
        
        // Downloads (online only)
        if (type == SidePanelType.Online)
        {
          Label downloads = new Label { TextAlignment = TextAlignment.Left };
          // Zero downloads show as empty text rather than "0", while 1500 shows as "1500".
          downloads.TextBinding.BindDataContext(Binding.Property((PackageInformation m) => m.DownloadCount).Convert(r => r > 0 ? r.ToString() : null));
          row4 = new TableRow(MakeLabel(Rhino.UI.Localization.LocalizeString("Downloads", 2072)), new TableCell(downloads, true));
        }
        var layout = new TableLayout
        {
          Rows =
        {
          new TableRow(new TableCell(new TableLayout
          {
            Spacing = new Eto.Drawing.Size(5,5),
            Rows =
            {
              new TableRow(MakeLabel(Rhino.UI.Localization.LocalizeString("Name", 2073)),new TableCell(name,true)),
              row4,
              new TableRow(MakeLabel(Rhino.UI.Localization.LocalizeString("Author", 2074)),new TableCell(author,true)),
              new TableRow(MakeLabel(Rhino.UI.Localization.LocalizeString("Installed", 2075)),new TableCell(installed,true)),
              new TableRow(MakeLabel(Rhino.UI.Localization.LocalizeString("Version", 2076)),TableLayout.AutoSized(versions)),
              new TableRow(MakeLabel(Rhino.UI.Localization.LocalizeString("Date published", 2077)),date),
              new TableRow(MakeLabel(Rhino.UI.Localization.LocalizeString("Url", 2078)),url),
            }
          })),
          },
        };
        // The description caption sits above the text area, and ScaleHeight on both the inner and
        // outer rows lets the description take the spare vertical space.
        layout.Rows.Add(new TableRow(new TableCell(new TableLayout
        {
          Padding = new Eto.Drawing.Padding(0, 5),
          Spacing = new Eto.Drawing.Size(5, 5),
          Rows =
          {
            MakeLabel(Rhino.UI.Localization.LocalizeString("Description", 2079)),
            new TableRow(new TableCell(description)) {ScaleHeight = true},
          }
        }))
        { ScaleHeight = true });
        // The install and uninstall buttons stack vertically and align right below the
        // description.
        layout.Rows.Add(new TableRow(new StackLayout
        {
          Orientation = Orientation.Vertical, 
          Padding = new Eto.Drawing.Padding(0,5,0,0),
          Spacing = 5,
          Items =
          {
            new StackLayoutItem(installButton,HorizontalAlignment.Right), 
            new StackLayoutItem(uninstallButton,HorizontalAlignment.Right)
          }
        }));
        #endregion rows
        
        this.Content = layout;

        //After building the content, remove the downloads row from layout if this is an installed package side panel
        if (row4 == null)
        {
          //Get the rows for the main layout
          TableLayout layoutTable = this.Content as TableLayout;
          // This removal relies on the fixed structure built above: the first row's first cell
          // holds the info table, and index 1 is the downloads slot. Reordering those rows would
          // remove the wrong one.
          Collection<TableRow> mainRow = layoutTable.Rows;

          //From the first row, the first cell, we have the only Table Layout that has all the info rows in this sidepanel
          TableCell infoTableCell = mainRow[0].Cells[0];
          TableLayout infoLayout = infoTableCell.Control as TableLayout;

          //From the table layout, get the rows and remove the downloads row at index 1
          Collection<TableRow> infoLayoutRow = infoLayout.Rows;
          // Removing index 1 shifts Author and every later row up by one.
          infoLayoutRow.RemoveAt(1);
        }


        #endregion
      }
      catch (System.Exception ex)
      {
        // The exception is logged and reported to the host but not rethrown, so the constructor
        // still returns.
        HostUtils.DebugString("Exception caught during Package Manager PackageInfoSidePanel");
        HostUtils.ExceptionReport(ex);
      }
    }

    private Label MakeLabel(string text)
    {
      // Every caption shares the bold _bf font and left alignment.
      return new Label { Text = text ,Font = _bf, TextAlignment = TextAlignment.Left};
    }
  }
}
