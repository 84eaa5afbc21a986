/*
 * Shows the details of one PackageInfo taken from the data context: name, author, a version
 * picker, the installed version, the long description, progress text and an Install button. Every
 * control binds to that data context, so replacing the data context refills the panel for another
 * package. At that moment the DataContextChanged handler empties the progress label. The Install
 * button runs whatever command the PackageInfo exposes as SetCommand, so the panel itself contains
 * no install steps.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

internal class OnlinePackagesInfoSidePanel : Panel
{
    /// <summary>
    /// This label is kept as a property, unlike the other labels, so the DataContextChanged handler
    /// can reach it after construction.
    /// </summary>
    Label Progresslabel { get; set; }

    public OnlinePackagesInfoSidePanel()
    {
        DataContextChanged += PackagesInfoSidePanel_DataContextChanged;
        var PackageName = new Label();
        PackageName.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.Name);
        var PackageAuthor = new Label();
        PackageAuthor.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.Authors);
        var PackageUrl = new Label();
        PackageUrl.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.Url);

        var PackageNewestVersion = new Label();
        PackageNewestVersion.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.Version);
        var packageVersionMenu = new DropDown();
        // The drop-down lists the package's version strings. Its selected index binds to
        // DropDownIndex, which ties the version the user picks to an index stored on the
        // PackageInfo.
        packageVersionMenu.BindDataContext<DropDown, PackageInfo, System.Collections.Generic.IEnumerable<object>>(c => c.DataStore, m => m.Versions);
        packageVersionMenu.SelectedIndexBinding.BindDataContext<PackageInfo>(m => m.DropDownIndex);

        var PackageLongDescription = new TextArea { Wrap = true, ReadOnly = true };
        PackageLongDescription.BindDataContext<TextArea, PackageInfo, string>(c => c.Text, m => m.Description);

        var installedVersion = new Label();
        installedVersion.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.InstalledVersion);
        // The same label binds twice: its text comes from InstalledVersion and its colour from
        // VersionUpdateColor. This lets the model colour the installed version differently, for
        // example when it is behind the catalog.
        installedVersion.BindDataContext<Label, PackageInfo, Color>(c => c.TextColor, m => m.VersionUpdateColor);

        Progresslabel = new Label();
        // Shows progress messages from the PackageInfo. The DataContextChanged handler blanks this
        // label whenever a different package is shown.
        Progresslabel.BindDataContext<Label, PackageInfo, string>(c => c.Text, m => m.ProgressText);
        var restartRequired = new Label {
            TextAlignment = TextAlignment.Right,
            Text = Localization.LocalizeString("Application Restart Required", 290),
            TextColor = Color.FromArgb(200, 0, 0, 255)
        };
        // The label stays hidden unless RestartRequired is true. restartLabel below binds to the
        // same flag, so the notice appears both in the top row and beside the Install button.
        restartRequired.BindDataContext<Label, PackageInfo, bool>(c => c.Visible, m => m.RestartRequired);

        var restartLabel = new Label {
            TextAlignment = TextAlignment.Right,
            Text = Localization.LocalizeString("Application Restart Required", 290),
            TextColor = Color.FromArgb(200, 0, 0, 255)
        };
        restartLabel.BindDataContext<Label, PackageInfo, bool>(c => c.Visible, m => m.RestartRequired);

        var installButton = new Button { Text = Localization.LocalizeString("Install", 1496) };
        // The button has no Click handler; pressing it executes the ICommand bound from the
        // PackageInfo's SetCommand property.
        installButton.BindDataContext<Button, PackageInfo, System.Windows.Input.ICommand>(c => c.Command, m => m.SetCommand);

        // The outer layout runs from top to bottom: the restart notice, a nested label and value
        // grid, a divider, the description area, and the bottom stack holding the progress text,
        // restart notice and button.
        Content = new TableLayout
        {
            Rows =
            {
                new TableRow( /* restart required */
                    new TableCell(restartLabel, true)
                ),
                new TableRow(
                    new TableCell
                    {
                        Control = new TableLayout
                        {
                            Padding = 4,
                            Spacing = new Size(6, 6),
                            Rows =
                            {
                                new TableRow(
                                    new TableCell(new Label { Text = Localization.LocalizeString("Name:", 1493) }),
                                    new TableCell(PackageName, true)
                                ),

                                new TableRow(
                                    new TableCell(new Label { Text = Localization.LocalizeString("Author:", 1498) }),
                                    new TableCell(PackageAuthor, true)
                                ),
                                new TableRow(
                                    new TableCell(new Label { Text = Localization.LocalizeString("Version:", 1494) }),
                                    new TableCell(packageVersionMenu),
                                    new TableCell(null) { ScaleWidth = true }
                                ),
                                new TableRow(
                                    new TableCell(new Label { Text = Localization.LocalizeString("Installed: ", 1495) }),
                                    new TableCell(installedVersion, true)
                                )
                            }
                        }
                    }
                ),
                new TableRow(
                    new TableCell(new Divider(), true)
                ),
                new TableRow
                {
                    ScaleHeight = true,
                    Cells =
                    {
                        new TableLayout
                        {
                            // The description row scales in height, so resizing the panel grows or
                            // shrinks the read-only text area while the rows above keep their
                            // natural height.
                            Rows =
                            {
                                new Panel
                                {
                                    Padding = 5,
                                    Content = new TableLayout
                                    {
                                        Rows =
                                        {
                                            new TableRow(PackageLongDescription) { ScaleHeight = true },
                                        }
                                    }
                                }
                            }
                        }
                    }
                },

                new TableRow(
                    new TableCell(new StackLayout
                        /* restart required */
                        {
                            Orientation = Orientation.Vertical,
                            Padding = 5,
                            HorizontalContentAlignment = HorizontalAlignment.Right,
                            Items =
                                {
                                    // Progress Indidcator data bindings
                                    new StackLayoutItem( Progresslabel, HorizontalAlignment.Center, false),
                                    new StackLayoutItem( restartRequired, HorizontalAlignment.Center, false),

                                    new StackLayoutItem(installButton, VerticalAlignment.Bottom, true)
                                }
                            }
                        )
                )
            }
        };
    }

    // used to clear the progress label each time the panel is changed
    void PackagesInfoSidePanel_DataContextChanged(object sender, EventArgs e)
    {
        // This runs on every data context change, so a progress or error message left over from a
        // previous package is not shown against the newly selected one.
        Progresslabel.Text = string.Empty;
    }
}
