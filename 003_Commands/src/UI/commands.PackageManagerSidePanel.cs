/*
 * Shows the details of one package taken from the panel's DataContext and lets the user install
 * the version chosen in the drop-down. Every child control binds to a PackageInformation view
 * model, so assigning a new DataContext refreshes every field at once and also clears the progress
 * text. The Update button runs an asynchronous install through a new YakClient and sends progress
 * strings to the shared progress label. After a successful install it sets restart-required flags
 * on the plug-in and on the parent's PackageManagerViewModel.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI
{
  class InstalledPackagesSidePanel : Panel
  {
    /// <summary>
    /// Get-only auto property that is assigned once in the constructor; both the progress callback
    /// and the install handler write status text to it.
    /// </summary>
    Label Progresslabel
    {
      get;
    }

    public InstalledPackagesSidePanel()
    {
      // Subscribing here clears any status message left over from the previous package whenever
      // the panel is given a different package.
      DataContextChanged += InstalledPackagesSidePanel_DataContextChanged;
      var name = new Label
      {
        TextAlignment = Eto.Forms.TextAlignment.Left,
      };
      name.BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => m.Name);

      var url = new LinkButton();
      url.BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => m.Url);
      url.Click += (sender, e) =>
      {
        if (!String.IsNullOrEmpty(url.Text)
            && Uri.TryCreate(url.Text, UriKind.Absolute, out Uri link)
            && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
        {
          // AbsoluteUri passes on the normalized form of the parsed link rather than the raw label
          // text.
          System.Diagnostics.Process.Start(link.AbsoluteUri);
        }
      };

      var authors = new Label
      {
        TextAlignment = Eto.Forms.TextAlignment.Left,
      };
      authors.BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => m.Authors);

      var updated = new Label
      {
        TextAlignment = Eto.Forms.TextAlignment.Left,
      };
      updated.BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => m.UpdatedAt);

      var desc = new TextArea();
      desc.BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => m.Description);
      desc.Wrap = true;
      desc.ReadOnly = true;

      var version = new Label
      {
        TextAlignment = Eto.Forms.TextAlignment.Left,
      };
      version.BindDataContext(c => c.Text, (ViewModels.PackageInformation m) => m.Version);
      // The version text and the "update available" note share the same bound colour, so they
      // always render in matching colours.
      version.BindDataContext(c => c.TextColor, (ViewModels.PackageInformation m) => m.VersionUpdateColor);

      var update_available = new Label
      {
        Text = Localization.LocalizeString( " update available", 1753),
        TextAlignment = Eto.Forms.TextAlignment.Left
      };
      update_available.BindDataContext(c => c.TextColor, (ViewModels.PackageInformation m) => m.VersionUpdateColor);
      // The note is shown only while the model reports UpdateAvailable.
      update_available.BindDataContext(c => c.Visible, (ViewModels.PackageInformation m) => m.UpdateAvailable);

      var versions = new DropDown();
      versions.BindDataContext(
            c => c.DataStore,
          (ViewModels.PackageInformation m) => m.Versions);
      // The selected index is bound to DropDownIndex, so each package model keeps its own
      // drop-down position.
      versions.SelectedIndexBinding.BindDataContext((ViewModels.PackageInformation m) => m.DropDownIndex);

      Progresslabel = new Label();
      // Progress<T> runs this callback for each Report call made during the install.
      IProgress<string> progress_handler = new Progress<string>((string value) =>
      {
        // Invoke runs the assignment on the UI thread, so a report raised on a worker thread can
        // still set the label text.
        Application.Instance.Invoke(() => Progresslabel.Text = value);
      });

      var btnInstall = new Button
      {
        Text = Localization.LocalizeString("Update", 1543),
      };
      // The button stays disabled when the model lists no versions, for example when Versions has
      // a Count of 0.
      btnInstall.BindDataContext(c => c.Enabled, (ViewModels.PackageInformation m) =>
            m.Versions.Count > 0);

      btnInstall.Click += async (sender, e) =>
      {
        // The button inherits the panel's DataContext; when that is null or not a
        // PackageInformation, the click does nothing.
        if ((sender as Button)?.DataContext is ViewModels.PackageInformation model)
        {
          // A new client is built on each click, with packages going into the folder that
          // AutoInstallPlugInFolder returns.
          Yak.YakClient yakClient = new Yak.YakClient()
          {
            PackageFolder = Rhino.Runtime.HostUtils.AutoInstallPlugInFolder(true)
          };

          try
          {
            await yakClient.Install(model.Name, model.SelectedVersion, progress_handler);
          }
          catch (Exception ex)
          {
            // The early return shows the error text and leaves both restart flags unchanged.
            Progresslabel.Text = ex.Message;
            return;
          }
          // The flags are set only when the parent control's DataContext is a
          // PackageManagerViewModel; otherwise the install completes silently.
          if (Parent.DataContext is ViewModels.PackageManagerViewModel pm)
          {
            // Both the plug-in-wide static flag and the view model's flag are raised, so UI bound
            // to either one learns that a restart is needed.
            CommandsPlugIn.PackageManagerApplicationRestartRequired = true;
            pm.GlobalRestartRequired = true;
          }
        }
      };

      // A single bold UI font is shared by every caption label in the grid below.
      var label_font = Fonts.GetUiFont(Fonts.Style.Bold, Fonts.Size.Normal).ToEto();

      // Three rows: captioned detail fields, a description area, and a bottom strip holding the
      // progress text and the Update button.
      Content = new TableLayout
      {
        Rows = {
               new TableRow(new TableCell[] {
                 new TableLayout
                 {
                   Padding = new Padding(5),
                   Spacing = new Size(5,5),
                   Rows =
                   {
                    new TableRow(
                        new Label {Text = Localization.LocalizeString("Name:", 1497), TextAlignment = Eto.Forms.TextAlignment.Right, Font = label_font },
                        name),
                    new TableRow(
                        new Label {Text = Localization.LocalizeString("Author:", 1544), TextAlignment = Eto.Forms.TextAlignment.Right, Font = label_font },
                        authors),
                    new TableRow(
                        new Label {Text = Localization.LocalizeString("Installed:", 1499), TextAlignment = Eto.Forms.TextAlignment.Right, Font = label_font },
                        new TableCell(new TableLayout(new TableRow(new TableCell(version), new TableCell(update_available)))) ),
                    new TableRow(
                        new Label {Text = Localization.LocalizeString("Version:", 1494), TextAlignment = Eto.Forms.TextAlignment.Right, Font = label_font },
                        TableLayout.AutoSized(versions)),
                    new TableRow(
                        new Label {Text = Localization.LocalizeString("Updated: ", 1754), TextAlignment = Eto.Forms.TextAlignment.Right, Font = label_font },
                        updated),
                    new TableRow(
                        new Label {Text = Localization.LocalizeString("Url:", 1755), TextAlignment = Eto.Forms.TextAlignment.Right, Font = label_font },
                        url),
                  }
                }
              }),
               new TableRow(new TableCell[] {
                  new TableLayout
                  {
                    // The description row is the only row marked ScaleHeight, so it takes up extra
                    // height when the panel grows.
                    Padding = new Padding(5),
                    Spacing = new Size(5,5),
                    Rows =
                    {
                      new Label{Text = Localization.LocalizeString("Description:", 1756), TextAlignment = Eto.Forms.TextAlignment.Left, Font = label_font },
                      new TableRow(desc){ScaleHeight = true},
                    }
                  }
                }) { ScaleHeight = true },
               new TableRow(new TableCell[] {
                    new StackLayout
                    {
                      // The progress label is aligned left and does not expand, while the button
                      // expands and sits at the bottom edge.
                      Orientation = Orientation.Vertical,
                      Padding = new Padding(5),
                      Spacing =5,
                      HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Right,
                      Items =
                      {
                          new StackLayoutItem ( Progresslabel,
                                                Eto.Forms.HorizontalAlignment.Left,
                                                false ),
                          new StackLayoutItem ( btnInstall,
                                                Eto.Forms.VerticalAlignment.Bottom,
                                                true )
                      }
                    }
                  })
              }
      };
    }

    /// <summary>
    /// Runs on every DataContext change, including a change to null.
    /// </summary>
    void InstalledPackagesSidePanel_DataContextChanged(object sender, EventArgs e)
    {
      Progresslabel.Text = String.Empty;
    }
  }
}
