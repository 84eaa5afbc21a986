/*
 * Builds the plug-in manager's info tab as a scrollable panel. Its header, description and
 * file-type list are bound to a PluginInformation data context, while the commands list is filled
 * from the PluginInfo property by Refresh. Nothing in this class sets the DataContext, so the
 * owner must set both DataContext and PluginInfo. The "details" link opens a modal properties
 * dialog built from four helper layouts, each reading the same PluginInformation. Link buttons in
 * that dialog use ICommand properties created in the constructor, whose handlers read PluginInfo
 * when clicked to open web pages, start an email, copy text to the clipboard or reveal the plug-in
 * file.
 */
#pragma warning disable 1591
#region usings
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.Resources;
using Rhino.Runtime;
using Rhino.PlugIns;
#endregion

namespace Commands.UI
{
  /// <summary>
  /// Panel that is the info tab of PluginManager Dialog
  /// </summary>
  class PluginInfoPanel: Scrollable
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public PluginInfoPanel()
    {
      // Only non-macOS hosts get a line border; on macOS the panel keeps its default border.
      if (!HostUtils.RunningOnOSX)
        Border = BorderType.Line;

      // Creates the ICommand properties once, so every properties dialog opened later binds its
      // link buttons to the same command instances.
      PropertiesDialogButtonHandlers();
      var title = new Label
      {
        Font = EtoFonts.BoldHeadingFont,
        TextAlignment = TextAlignment.Center,
        Wrap = WrapMode.Word
      };
      // The label text follows Name on the PluginInformation data context, so it stays empty until
      // a DataContext is assigned.
      title.BindDataContext<Label, PluginInformation, string>(c => c.Text, m => m.Name);
      // Double-clicking the title reveals the plug-in file, the same action as the File Name link
      // in the properties dialog; it reads PluginInfo, not the DataContext.
      title.MouseDoubleClick += (sender, args) => MenuOpenContainingFolder_Click();

      var organization = new Label
      {
        Font = EtoFonts.NormalFont,
        Wrap = WrapMode.Word,
        TextAlignment = TextAlignment.Center
      };
      organization.BindDataContext<Label, PluginInformation, string>(c => c.Text, m => m.Organization);

      var version = new Label
      {
        TextAlignment = TextAlignment.Center,
      };
      version.BindDataContext<Label, PluginInformation, string>(c => c.Text, m => m.Version);

      var managed = new Label
      {
        Text = Localization.LocalizeString("Installed by Package Manager", 2200),
        TextColor = Colors.DarkGreen,
        TextAlignment = TextAlignment.Center,
        VerticalAlignment = VerticalAlignment.Center
      };
      // The binding replaces the label text with PackageManagerText once a data context is
      // present.
      managed.BindDataContext<Label, PluginInformation, string>(c => c.Text, m => m.PackageManagerText);

      var icon = new ImageView();
      // The icon image comes from IconImage2X on the bound data context.
      icon.BindDataContext<ImageView, PluginInformation, Image>(c => c.Image,
        m =>
          m.IconImage2X);
      // Double-clicking the icon reveals the plug-in file, the same as double-clicking the title.
      icon.MouseDoubleClick += (sender, args) => MenuOpenContainingFolder_Click();

      // Stacks the title, organization, version and package-manager labels in a single centered
      // column.
      var header = new TableLayout
      {
        Padding = new Padding(2, 2),
        Spacing = new Size(4, 4),
        Rows =
        {
          title,
          organization,
          version,
          managed
        }
      };

      // The icon cell is not scaled, so the icon keeps its natural width and the text table sits
      // beneath it.
      var headerLayout = new TableLayout
      {
        Padding = new Padding(2, 4),
        Spacing = new Size(4, 4),
        Rows =
        {
          new TableRow(new TableCell(icon, false)),
          header
        }
      };
      var desc = new TextArea { ReadOnly = true };
      // Shows Info.Description of the bound plug-in; ReadOnly keeps the text from being edited in
      // the panel.
      desc.BindDataContext<TextArea, PluginInformation, string>(c => c.Text, m => m.Info.Description);
      // Copies the header's background so the text area does not stand out from the surrounding
      // layout.
      desc.BackgroundColor = headerLayout.BackgroundColor;

      var descPanel = new Panel
      {
        Padding = new Padding(5, 5),
        Content = new TableLayout
        {
          Spacing = new Size(4, 4),
          Rows =
          {
            new TableRow(new TableCell((new Label { Text = Localization.LocalizeString("Description:", 1477), TextAlignment = TextAlignment.Left }))),
            new TableRow(new TableCell(desc))
          }
        }
      };

      // Icons are loaded as embedded resources of this assembly, so each name must match the
      // manifest resource name exactly.
      var thisAssembly = GetType().Assembly;
      var commandsIcon = Icon.FromResource("Commands.Resources.commands.png", thisAssembly);
      var importsIcon = Icon.FromResource("Commands.Resources.import.png", thisAssembly);

      // The commands list is not bound. It is kept in a field so Refresh can fill it and
      // SelectCommand can select an entry in it.
      m_lb_commands = new ListBox { Height = 120, BackgroundColor = descPanel.BackgroundColor };
      var fileTypeDescriptions = new ListBox { Height = 80, BackgroundColor = descPanel.BackgroundColor };
      // The file-type list binds its DataStore to FileTypeDescriptionsList, so it updates with the
      // data context rather than through Refresh.
      fileTypeDescriptions.BindDataContext<ListBox, PluginInformation, System.Collections.Generic.IEnumerable<object>>(
        c => c.DataStore,
        m => m.FileTypeDescriptionsList);

      var middleLayout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        Padding = new Padding(5, 5),
        Spacing = 10,
      };
      // create commands list
      var tableCommands = new Label { Text = Localization.LocalizeString("Commands", 1359), VerticalAlignment = VerticalAlignment.Top, TextAlignment = TextAlignment.Left };
      // Two nested tables: one row holds the icon and caption, the one below holds the list box.
      var layoutCommands = new TableLayout
      {
        Spacing = new Size(4, 4),
        Rows =
        {
          new TableLayout
          {
            Spacing = new Size(4, 4),
            Rows =
            {
              new TableRow {
                // ScaleHeight lets this header row take any extra height inside its inner table.
                ScaleHeight = true,
                Cells = { new TableCell(commandsIcon), new TableCell(tableCommands) }
              }
            }
          },
          new TableLayout
          {
            Rows =
            {
              new TableRow {
                Cells = { new TableCell(m_lb_commands) }
              }
            }
          },
        }
      };
      middleLayout.Items.Add(layoutCommands);

      // create File Type Descriptions list
      var tableFileTypeDescriptions = new Label { Text = Localization.LocalizeString("File Types", 1360), VerticalAlignment = VerticalAlignment.Top, TextAlignment = TextAlignment.Left };
      // Same structure as the commands block: an icon and caption row above the bound file-type
      // list.
      var layoutFileTypeDescriptions = new TableLayout
      {
        Spacing = new Size(4, 4),
        Rows =
        {
          new TableLayout
          {
            Spacing = new Size(4, 4),
            Rows =
            {
              new TableRow {
                ScaleHeight = true,
                Cells = { new TableCell(importsIcon), new TableCell(tableFileTypeDescriptions) }
              }
            }
          },
          new TableLayout
          {
            Rows =
            {
              new TableRow {
                Cells = { new TableCell(fileTypeDescriptions) }
              }
            }
          },
        }
      };
      middleLayout.Items.Add(layoutFileTypeDescriptions);
      // The "details" link is the panel's entry point to the modal properties dialog.
      var openPluginAboutDialog = new LinkButton
      {
        Text = Localization.LocalizeString("details", 1561),
        Font = EtoFonts.NormalFont,
      };
      openPluginAboutDialog.Click += M_btn_properties_Click;
      // Expand lets this item take the leftover vertical space in the stack, keeping the link
      // below the two lists.
      middleLayout.Items.Add(new StackLayoutItem
      {
        Control = openPluginAboutDialog,
        HorizontalAlignment = HorizontalAlignment.Left,
        Expand = true
      });

      // the child panel that includes the description panel and area with the
      // commands and file types
      Content = new TableLayout {
        Rows = {
          new TableRow { Cells = { new TableCell(headerLayout) } },
          new TableRow { Cells = { new TableCell(new Rhino.UI.Controls.Divider(), true)} },
          new TableRow { ScaleHeight = true, Cells= { new TableCell(descPanel) } },
          new TableRow { Cells = { new TableCell(middleLayout) } }
        }
      };
    }

    /// <summary>
    /// The getter is private, so callers can only assign it. Refresh, SelectCommand, the dialog and
    /// every link handler read it, and most of the handlers dereference it without checking for
    /// null.
    /// </summary>
    public PluginInformation PluginInfo { private get; set; }

    /// <summary>
    /// Rebuilds the command list from PluginInfo.CommandList in enumeration order. With a null
    /// PluginInfo the list is left empty. For example, a CommandList of "Alpha", "Beta" gives two
    /// rows in that order.
    /// </summary>
    public void Refresh()
    {
      m_lb_commands.Items.Clear();
      if (PluginInfo == null)
        return;

      m_lb_commands.Items.Clear();
      foreach (string command in PluginInfo.CommandList)
      {
        m_lb_commands.Items.Add(command);
      }
    }

    /// <summary>
    /// Uses a case-insensitive invariant-culture match and selects the first matching item, so
    /// "line" selects "Line". If nothing matches, the current selection is left unchanged. Only
    /// items already added by Refresh can be found.
    /// </summary>
    public void SelectCommand(string command)
    {
      var item = m_lb_commands.Items.FirstOrDefault(x => string.Equals(x.Text, command, StringComparison.InvariantCultureIgnoreCase));
      if (item != null)
        m_lb_commands.SelectedValue = item;
    }

    /// <summary>
    /// The "details" link handler delegates to the dialog builder, so code outside the panel can
    /// also call ShowPluginPropertiesDialog.
    /// </summary>
    void M_btn_properties_Click(object sender, EventArgs e)
    {
      ShowPluginPropertiesDialog();
    }

    /// <summary>
    /// Returns without showing anything when PluginInfo is null. Otherwise it builds a fixed
    /// 558x700 dialog with only a Cancel button and shows it modally over the Rhino main window,
    /// blocking until it closes.
    /// </summary>
    public void ShowPluginPropertiesDialog()
    {
      if (PluginInfo == null) return;
      var thisAssembly = GetType().Assembly;
      var plug = PluginInfo;
      // Asks the plug-in for a 75x75 icon. The embedded rhp_file75px.png is used as the fallback
      // when it returns null.
      var img= plug.Info.Icon(new System.Drawing.Size(75, 75));
      var imgPlugin = Icon.FromResource("Commands.Resources.rhp_file75px.png", thisAssembly);

      if (img != null)
      {
        // Converts the icon to an Eto bitmap and wraps it as an Icon at scale 1, replacing the
        // fallback.
        var bitmapPlugin = img.ToEto();
        imgPlugin = new Icon(1f, bitmapPlugin);
      }
      var dialog = new CommandDialog
      {
        Title = Localization.LocalizeString("Plug-in Properties", 1348),
        Buttons = CommandDialog.ShowButtons.Cancel,
        Size = new Size(558, 700),
        MinimumSize = new Size(558, 700),
        Resizable = false,
        ShowHelpButton = false,
        Content = new TableLayout {
          Rows = {
            new TableRow {Cells = {PropertiesHeaderStackLayout(ref imgPlugin, ref plug),}},
            new TableRow {Cells = {PropertiesContactInfoScrollable(ref plug)}},
            new TableRow {Cells = {PropertiesCommandsAndFileTypesStackLayout(ref plug)}},
            new TableRow {Cells = {PropertiesTechnicalInfo(ref plug)}}
          }
        }
      };
      dialog.ShowModal(RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// Lays out the icon on the left and a text column on the right. The column holds the name, a
    /// row with the version and plug-in type, and the load time.
    /// </summary>
    StackLayout PropertiesHeaderStackLayout(ref Icon imgPlugin, ref PluginInformation plug)
    {
      var headerStackLayout = new StackLayout
      {
        Padding = new Padding(0, 10),
        Orientation = Orientation.Horizontal,
        Spacing = 4,
        HorizontalContentAlignment = HorizontalAlignment.Left,
        Items = { imgPlugin },
      };
      var textStackLayout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Padding = new Padding(10, 0),
        Spacing = 4,
        Items =
        {
          new Label
          {
            Text = plug.Name,
            Font = EtoFonts.HeadingFont
          }
        }
      };
      textStackLayout.Items.Add(new StackLayout
      {
        Padding = new Padding(0, 4),
        Orientation = Orientation.Horizontal,
        Spacing = 35,
        Items =
        {
          new Label
          {
            // The version here comes from Info.Version, while the panel header binds the Version
            // property of PluginInformation.
            Text = Localization.LocalizeString("Version: ", 1349) + plug.Info.Version
          },
          new StackLayout
          {
            Orientation = Orientation.Horizontal,
            Padding = Padding.Empty,
            Spacing = 4,
            Items = { new StackLayoutItem(PluginInfo.IconTypeImage, VerticalAlignment.Bottom),
              new StackLayoutItem($"{plug.Type} {Localization.LocalizeString("Plug-in", 1350)}", VerticalAlignment.Top) }
          }
        }
      });
      textStackLayout.Items.Add(new Label
      {
        Text = Localization.LocalizeString("Load Time: ", 1351) + PluginLoadTimeToString(plug.Info.PlugInLoadTime)
      });
      headerStackLayout.Items.Add(textStackLayout);
      return headerStackLayout;
    }


    /// <summary>
    /// Places publisher details on the left and the description on the right. The empty middle cell
    /// stretches to take the remaining width and pushes the two sections apart.
    /// </summary>
    TableLayout PropertiesContactInfoScrollable(ref PluginInformation plug)
    {
      var layout = new TableLayout();

      var scrollableLayout = new TableLayout();
      scrollableLayout.Rows.Add(new TableRow(
        new TableCell(PublisherInfo(ref plug), false),
        new TableCell(), // this creates a new right side which creates a space between left and right section sometimes
        new TableCell(Description(ref plug), false)));

      Scrollable publisherinfoScrollable;
      // On macOS the section sits in a padded GroupBox. On other hosts it goes into a bordered
      // Scrollable with 10 pixels of vertical padding.
      if (HostUtils.RunningOnOSX)
      {
        var group = new GroupBox {Padding = new Padding(20, 20), Content = scrollableLayout};
        // An empty caption keeps the GroupBox used only as a frame, with no title.
        group.Text = string.Empty;
        layout.Rows.Add(new TableRow(group));
      }
      else
      {
        publisherinfoScrollable = new Scrollable()
        {
          Padding = new Padding(0, 10),
          Border = BorderType.Line,
          Content = scrollableLayout
        };
        layout.Rows.Add(publisherinfoScrollable);
      }
      return layout;
    }

    /// <summary>
    /// Description Panel creates panel for the middle right section of the dialog
    /// </summary>
    /// <param name="plug"></param>
    /// <returns></returns>
    static Panel Description(ref PluginInformation plug)
    {
      // Unlike the panel's bound description, this text is read once when the dialog is built.
      var descriptionTextArea = new TextArea()
      {
        ReadOnly = true,
        Text = plug.Info.Description
      };
      var descPanel = new Panel
      {
        Padding = new Padding(5, 5),
        Content = new TableLayout
        {
          Spacing = new Size(4, 4),
          Rows =
          {
            new TableRow(new TableCell((new Label { Text = Localization.LocalizeString("Description:", 1477), TextAlignment = TextAlignment.Left }))),
            new TableRow(new TableCell(descriptionTextArea))
          }
        }
      };
      // Set after the panel is built so the text area picks up the panel's background color.
      descriptionTextArea.BackgroundColor = descPanel.BackgroundColor;
      return descPanel;
    }

    /// <summary>
    /// Publisher information is the left section which details the author and how they can be contact
    /// </summary>
    /// <param name="plug"></param>
    /// <returns></returns>
    Panel PublisherInfo(ref PluginInformation plug)
    {
      // Text longer than 35 characters is cut to its first 35 plus "...", so a 40-character URL
      // displays as 38 characters. A null value stays null, because the comparison with a null
      // length is false. The tooltip still shows the full address.
      string webSite = plug.Info.WebSite;
      if (webSite?.Length > 35)
        webSite = webSite?.Substring(0, 35) + "...";

      // The update URL uses the same 35-character truncation as the web site.
      string updateURL = plug.Info.UpdateUrl;
      if (updateURL?.Length > 35)
        updateURL = updateURL?.Substring(0, 35) + "...";
      string organization = plug.Info.Organization;

      var catTabs = new Panel();
      var layout = new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          new TableLayout { Padding = new Padding(10, 5), Spacing = new Size(4, 4), Width = 300,
            Rows =
            {
              new TableRow(
                new TableCell(new Label { Text = Localization.LocalizeString("Publisher:", 1352), TextAlignment = TextAlignment.Right }, false),
                new TableCell(new Label { Text = plug.Info.Organization.Replace("&", "&&"), TextAlignment = TextAlignment.Left }, false)),
              new TableRow(),
              new TableRow(
                new TableCell(new Label { Text = Localization.LocalizeString("Address:", 1353),TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Top },false),
                new TableCell(new Label { Text = plug.Info.Address, Wrap = WrapMode.None, Width = 100, TextAlignment = TextAlignment.Left }, false)),
              new TableRow(
                new TableCell(new Label { Text = Localization.LocalizeString("Country:", 1354), TextAlignment = TextAlignment.Right }, false),
                new TableCell(new Label { Text = plug.Info.Country, TextAlignment = TextAlignment.Left }, false)),
              new TableRow(),
              new TableRow(
                new TableCell(new Label { Text = Localization.LocalizeString("Phone:", 1355), TextAlignment = TextAlignment.Right }, false),
                new TableCell(new Label { Text = plug.Info.Phone, TextAlignment = TextAlignment.Left }, false)),
              new TableRow(),
              new TableRow(
                new TableCell(new Label { Text = Localization.LocalizeString("Email:", 1357), TextAlignment = TextAlignment.Right }, false),
                new TableCell(new LinkButton{ Text = plug.Info.Email, Command = EmailLinkBtn, ToolTip = Localization.LocalizeString("Send email", 1380) }, false)),
              new TableRow(
                new TableCell(new Label { Text = Localization.LocalizeString("Updates:", 1478), TextAlignment = TextAlignment.Right }, false),
                new TableCell(new LinkButton { Text = updateURL, Command = UpdateUrlBtn, ToolTip = Localization.LocalizeString("Open website", 1381) + " " + plug.Info.UpdateUrl }, false)),
              new TableRow(
                new TableCell(new Label { Text = Localization.LocalizeString("Web site:", 1358), TextAlignment = TextAlignment.Right }, false),
                new TableCell(new LinkButton { Text = webSite, Command = WebLinkBtn, ToolTip = Localization.LocalizeString("Open website", 1381) + " " + plug.Info.WebSite }, false))
            }}
        }
      };
      catTabs.Content = layout;

      return catTabs;
    }

    /// <summary>
    /// Maps each listed load-time value to a localized caption; any other value returns an empty
    /// string.
    /// </summary>
    static string PluginLoadTimeToString(PlugInLoadTime pluginlt)
    {
      switch (pluginlt)
      {
        case PlugInLoadTime.AtStartup:
          return Localization.LocalizeString("At Startup", 1369);
        case PlugInLoadTime.Disabled:
          return Localization.LocalizeString("Disabled", 1370);
        case PlugInLoadTime.WhenNeeded:
          return Localization.LocalizeString("When Needed", 1371);
        case PlugInLoadTime.WhenNeededIgnoreDockingBars:
          return Localization.LocalizeString("When Needed Ignore Docking Bars", 1372);
        case PlugInLoadTime.WhenNeededOrOptionsDialog:
          return Localization.LocalizeString("When Needed or Options Dialog", 1373);
        case PlugInLoadTime.WhenNeededOrTabbedDockBar:
          return Localization.LocalizeString("When Needed or Tabbed Dock Bar", 1374);
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Shows commands and file types as two read-only 250x150 text areas side by side, one entry
    /// per line. The command text comes from plug.Commands, while Refresh reads CommandList.
    /// </summary>
    StackLayout PropertiesCommandsAndFileTypesStackLayout(ref PluginInformation plug)
    {
      var tableCommands = new TextArea()
      {
        ReadOnly = true,
        Width = 250,
        Height = 150,
      };

      var strCommands = new StringBuilder();
      foreach (string command in plug.Commands)
      {
        // AppendLine adds a newline after every entry, including the last.
        strCommands.AppendLine(command);
      }
      tableCommands.Text=strCommands.ToString();

      var tableFileExtensions = new TextArea()
      {
        ReadOnly = true,
        Width = 250,
        Height = 150
      };

      var strFileTypeDescriptions = new StringBuilder();
      foreach (string fileType in plug.Info.FileTypeDescriptions)
      {
        strFileTypeDescriptions.AppendLine(fileType);
      }
      tableFileExtensions.Text = strFileTypeDescriptions.ToString();

      var thisAssembly = GetType().Assembly;
      var commandsIcon = Icon.FromResource("Commands.Resources.commands.png", thisAssembly);
      // The dialog's file-type caption uses the folderopen icon, while the panel uses import.png.
      var importsIcon = Icon.FromResource("Commands.Resources.folderopen.png", thisAssembly);

      var layout = new StackLayout
      {
        Orientation = Orientation.Horizontal,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Padding = new Padding(0, 10),
        Spacing = 20,
        Items =
        {
          new StackLayout
          {
            Orientation = Orientation.Vertical,
            VerticalContentAlignment = VerticalAlignment.Stretch,
            Items =
            {
              new StackLayout
              {
                Padding = new Padding(0, 4),
                Spacing = 4,
                Orientation = Orientation.Horizontal,
                Items =
                {
                  new StackLayoutItem(commandsIcon, VerticalAlignment.Bottom),
                  new StackLayoutItem(new Label {Text=Localization.LocalizeString("Commands", 1359),VerticalAlignment = VerticalAlignment.Top },VerticalAlignment.Top)
                }
              },
              tableCommands
            }
          }
        }
      };

      // The file-types column is added after construction so it appears to the right of the
      // commands column.
      layout.Items.Add(new StackLayout
      {
        Orientation = Orientation.Vertical,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        Items =
        {
          new StackLayout
          {
            Padding = new Padding(0, 4),
            Spacing = 4,
            Orientation = Orientation.Horizontal,
            Items =
            {
              new StackLayoutItem(importsIcon, VerticalAlignment.Bottom),
              new StackLayoutItem(new Label { Text=Localization.LocalizeString("File Types", 1360),VerticalAlignment = VerticalAlignment.Top },VerticalAlignment.Top)
            }
          },
          tableFileExtensions
        }
      });

      return layout;
    }

    /// <summary>
    /// Builds the technical section: a caption, a divider, then a table with the plug-in id and
    /// file name as link buttons.
    /// </summary>
    StackLayout PropertiesTechnicalInfo(ref PluginInformation plug)
    {
      string clipboard = Localization.LocalizeString("Copy to clipboard", 1382);

      var reg = plug.Info.RegistryPath;
      var unavail = Localization.LocalizeString("Unavailable", 1383);
      if (reg == null)
      {
        reg = unavail;
      }
      else if (reg.Length > 50)
        reg = reg.Substring(0, 50) + "...";

      string fileName = plug.Info.FileName;
      // File names longer than 50 characters show their first 50 plus "...". A 60-character path
      // displays as 53 characters, while the tooltip keeps the full path. FileName must be
      // non-null here.
      if (fileName.Length > 50)
        fileName = fileName.Substring(0, 50) + "...";
      string contFolder = Localization.LocalizeString("Open containing folder", 1384);

      var layout = new StackLayout()
      {
        Padding = new Padding(0, 10),
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          new StackLayoutItem(new Label {Text=Localization.LocalizeString("Technical Information",1361), TextAlignment=TextAlignment.Left}, HorizontalAlignment.Left),
          new StackLayoutItem(new Rhino.UI.Controls.Divider(), HorizontalAlignment.Stretch, true),
          new StackLayoutItem(new TableLayout
          {
            Padding = new Padding(6, 6, 2, 0),
            Spacing = new Size(10, 4),
            Rows =
            {
              new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("GUID ID:", 1362), TextAlignment = TextAlignment.Right }, false),
                new TableCell(new LinkButton { Text = plug.Id.ToString(), Command = GuidLinkBtn, ToolTip = $"{clipboard} {plug.Id}" }, false)),
              new TableRow(),
              new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("File Name:", 1363), TextAlignment = TextAlignment.Right }, false),
                new TableCell(new LinkButton { Text = fileName, Command = MenuOpenContaingFolder, Width = 390, ToolTip = contFolder + " " + plug.Info.FileName }, false)),
              new TableRow()
            }
          })
        }
      };

      return layout;
    }

    /// <summary>
    /// Email command to send to the publisher
    /// </summary>
    ICommand EmailLinkBtn { get; set; }

    /// <summary>
    /// Command that opens default web browser and goes to the publisher's website
    /// </summary>
    ICommand WebLinkBtn { get; set; }

    /// <summary>
    /// Command that opens the default web browser and goes to the publisher's website to download updates
    /// </summary>
    ICommand UpdateUrlBtn { get; set; }

    /// <summary>
    /// Copies the plug-in id to the clipboard
    /// </summary>
    ICommand GuidLinkBtn { get; set; }

    /// <summary>
    /// Copies the registry path of the plugin to the clipboard
    /// </summary>
    ICommand RegPathLinkBtn { get; set; }

    /// <summary>
    /// Opens the containing folder when the Filename is clicked
    /// </summary>
    ICommand MenuOpenContaingFolder { get; set; }

    /// <summary>
    /// UpdateUrlBtn Button Handler
    /// </summary>
    void UpdateURLBtn_Click()
    {
      // The full update URL from PluginInfo is passed to Process.Start, not the truncated link
      // text.
      string _url = PluginInfo.Info.UpdateUrl;
      if (_url.Length == 1) return;
      Process.Start(_url);
    }

    /// <summary>
    /// LinkBtn Button Handler
    /// </summary>
    void LinkBtn_Click()
    {
      string _email = PluginInfo.Info.Email;
      if (_email.Length == 1) return;
      // Prefixing the address with "mailto:" and starting it as a process hands it to whatever
      // program handles mailto addresses.
      var runEmail = new Process
      {
        StartInfo =
        {
          FileName = "mailto:" + _email
        }
      };
      runEmail.Start();
    }

    /// <summary>
    /// WebLinkBtn Button Handler
    /// </summary>
    void WebLinkBtn_Click()
    {
      // Opens the full web site address read from PluginInfo, not the truncated link text.
      string _webpage = PluginInfo.Info.WebSite;
      if (_webpage.Length == 1) return;
      Process.Start(_webpage);
    }

    /// <summary>
    /// Suffix for the command-line confirmation after a copy, localized once when the panel is
    /// constructed.
    /// </summary>
    readonly string m_cliptext = Localization.LocalizeString("was successfully copied to clipboard", 1367);

    /// <summary>
    /// GuidLinkBtn Button Handler
    /// </summary>
    void GuidLinkBtn_Click()
    {
      // The null-conditional yields null when PluginInfo is null, so the handler returns before
      // touching the clipboard.
      string guidid = PluginInfo?.Id.ToString();
      if (string.IsNullOrEmpty(guidid)) return;
      // Assigning Text on a new Eto Clipboard instance places the string on the system clipboard.
      var clip = new Clipboard
      {
        Text = guidid
      };
      // Echoes "<id> <confirmation>" to the Rhino command line so the user sees what was copied.
      RhinoApp.WriteLine(string.Format("{0} {1}", PluginInfo.Id, m_cliptext));
    }

    /// <summary>
    /// Registry path button handler
    /// </summary>
    void RegPathLinkBtn_Click()
    {
      // Returns early when PluginInfo, or its registry path, is null or empty.
      string regpath = PluginInfo?.Info.RegistryPath;
      if (string.IsNullOrEmpty(regpath)) return;
      var clip = new Clipboard
      {
        Text = regpath
      };
      // Confirms the copy on the command line in the form "<path> <confirmation>".
      RhinoApp.WriteLine(PluginInfo.Info.RegistryPath + " " + m_cliptext);
    }

    /// <summary>
    /// Filename button handler
    /// </summary>
    void MenuOpenContainingFolder_Click()
    {
      // Only Windows and macOS are handled; on any other host a click does nothing.
      string _fname = PluginInfo.Info.FileName;
      if (HostUtils.RunningOnWindows)
      {
        // On Windows a missing file produces a command-line message instead of launching Explorer.
        if (!File.Exists(_fname))
        {
          RhinoApp.WriteLine(Localization.LocalizeString("Plug-in path not found", 1347));
        }
        else
        {
          // The /select switch opens Explorer with the plug-in file highlighted; the path is
          // quoted so spaces survive.
          Process.Start("explorer.exe", $"/select,\"{_fname}\"");
        }
      }
      else if (HostUtils.RunningOnOSX)
      {
        // Backslashes are escaped before quotes, so the backslashes added for quotes are not
        // doubled again. For example, a"b becomes a\"b and a\b becomes a\\b.
        string escapedName = _fname?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        // "open -R" reveals the file in Finder rather than opening it.
        Process.Start("open", $"-R \"{escapedName}\"");
      }
    }

    /// <summary>
    /// Assigned only in the constructor and shared by Refresh and SelectCommand.
    /// </summary>
    readonly ListBox m_lb_commands;

    /// <summary>
    /// Connect command to commandbtns
    /// </summary>
    void PropertiesDialogButtonHandlers()
    {
      // Each RelayCommand ignores its parameter and calls the matching handler, which reads
      // PluginInfo at the moment of the click.
      EmailLinkBtn = new RelayCommand<object>((object obj) => { LinkBtn_Click(); });
      WebLinkBtn = new RelayCommand<object>((object obj) => { WebLinkBtn_Click(); });
      GuidLinkBtn = new RelayCommand<object>((object obj) => { GuidLinkBtn_Click(); });
      RegPathLinkBtn = new RelayCommand<object>((object obj) => { RegPathLinkBtn_Click(); });
      UpdateUrlBtn = new RelayCommand<object>((object obj) => { UpdateURLBtn_Click(); });
      MenuOpenContaingFolder = new RelayCommand<object>((object obj) => { MenuOpenContainingFolder_Click(); });
    }
  }
}
#pragma warning restore 1591
