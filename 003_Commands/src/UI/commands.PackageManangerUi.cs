/*
 * Builds and shows the modal Package Manager dialog with Online and Installed tabs, each pairing a
 * package grid with a details side panel. Selecting a grid row copies the selected item into the
 * matching side panel's DataContext, which updates that panel's bindings. Typing in a search box
 * replaces the view model's Packages filter and selects the first match. Grids, search boxes and
 * view models are static properties so the key handlers can reach them. The constructor does not
 * return until the modal dialog closes.
 */
using Commands.UI;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Forms;
using System;
using System.Linq;

namespace Commands.UI
{
  class PackageManagerUi
  {
    /// <summary>
    /// Replaced with a new panel on each ScrollablePanel call, so the online selection handler
    /// always writes to the panel that is in the current layout.
    /// </summary>
    private static Panel g_online_infopanel = new OnlinePackagesInfoSidePanel();

    bool PackagesLoaded
    {
      get;
      set;
    }

    public PackageManagerUi()
    {
      // ScrollablePanel runs while this initializer runs, so every static grid, search box and
      // view model is assigned before the dialog is shown.
      CommandDialog window = new CommandDialog
      {
        Title = Localization.LocalizeString("Package Manager", 1486),
        MinimumSize = new Size(640, 480),
        Size = new Size(800, 600),
        Resizable = true,
        Content = ScrollablePanel()
      };

      // The main Rhino window is the owner, and ShowModal returns only after the dialog is closed.
      window.ShowModal(RhinoEtoApp.MainWindow);
    }

    static SearchBox OnlinePackagesSearchbox
    {
      set;
      get;
    }

    static SearchBox InstalledPackagesSearchBox
    {
      get;
      set;
    }


    static GridView OnlinePackagesGridview
    {
      get;
      set;
    }

    static GridView InstalledPackagesGridView
    {
      get;
      set;
    }

    static OnlinePackagesViewModel OnlinePackagesvm
    {
      get;
      set;
    }

    static InstalledPackagesViewModel InstalledPackagesvm
    {
      get;
      set;
    }

    Scrollable ScrollablePanel()
    {
      Scrollable scrollable = new Scrollable
      {
        Border = BorderType.None,
        Width = 400
      };

      // New view models are created each time the dialog opens, replacing the static ones that the
      // search handlers filter.
      OnlinePackagesvm = new OnlinePackagesViewModel();
      InstalledPackagesvm = new InstalledPackagesViewModel();

      var label = new Label();
      // The label has no DataContext of its own; it inherits OnlinePackagesvm from Online_Content,
      // so it is visible only while RestartRequired is true.
      label.BindDataContext<Label, OnlinePackagesViewModel, bool>(c => c.Visible, m => m.RestartRequired);

      g_online_infopanel = new OnlinePackagesInfoSidePanel();
      var installed_infopanel = new InstalledPackagesInfoSidePanel();

      OnlinePackagesGridview = new OnlinePackagesGrid
      {
        AllowMultipleSelection = false
      };

      OnlinePackagesGridview.SelectionChanged += (sender, args) =>
      {
        // The as cast gives null when no row is selected or the item is not a PackageInfo, and
        // that null becomes the panel's DataContext.
        g_online_infopanel.DataContext = (OnlinePackagesGridview.SelectedItem as PackageInfo);
      };

      InstalledPackagesGridView = new InstalledPackagesGrid();

      InstalledPackagesGridView.SelectionChanged += (sender, args) =>
      {
        // Same wiring as the online grid: the installed side panel always reflects the row
        // currently selected in the installed grid.
        installed_infopanel.DataContext = (InstalledPackagesGridView.SelectedItem as PackageInfo);
      };

      DropDown dropdown = new DropDown();

      OnlinePackagesSearchbox = new SearchBox();
      // Filtering runs on KeyUp, so the filter is rebuilt after every key release, not only on
      // Enter.
      OnlinePackagesSearchbox.KeyUp += OnlinePackagesSearchbox_KeyUp;

      InstalledPackagesSearchBox = new SearchBox();
      InstalledPackagesSearchBox.KeyUp += InstalledPackagesSearchBox_KeyUp;

      var image = Icon.FromResource("Commands.Resources.filter.png", GetType().Assembly);

      // The guard avoids calling SelectRow(0) when there are no packages to select.
      if (OnlinePackagesvm.Packages.Any())
        OnlinePackagesGridview.SelectRow(0);

      dropdown.Items.Add("Rhino Package Server");
      dropdown.Items.Add("Local Server");
      dropdown.SelectedIndex = 0;

      var Online_Content = new TableLayout
      {
        DataContext = OnlinePackagesvm,
        Padding = new Padding(10),
        Spacing = new Size(6, 6),
        Rows =
          {
            new TableRow( new TableLayout
                          {
                            Spacing = new Size(6, 6),
                            Rows =
                            {
                              new TableRow(new TableCell(label, false)),
                              new TableRow(OnlinePackagesGridview, g_online_infopanel){ ScaleHeight = true},
                            }
                          }),
          }
      };

      if (OnlinePackagesvm.Packages.Any())
        OnlinePackagesGridview.SelectRow(0);


      // The Installed tab puts its search box and filter icon above the grid, and the grid row
      // takes up the extra height.
      var Installed_Content = new TableLayout
      {
        DataContext = InstalledPackagesvm,
        Padding = new Padding(10),
        Spacing = new Size(6, 6),
        Rows =
           {
            new TableRow( new TableLayout {
                Padding = new Padding(0),
                Spacing = new Size(5, 5),
                Rows = { new TableRow(new TableCell(InstalledPackagesSearchBox, true), new TableCell(image, false)) } }),
            new TableRow( new TableLayout {
                Spacing = new Size(6, 6),
                Rows = { new TableRow { Cells = { InstalledPackagesGridView, installed_infopanel }, ScaleHeight = true }
                }
              }),
          }
      };

      if (InstalledPackagesvm.Packages.Any())
        InstalledPackagesGridView.SelectRow(0);


      // Each tab page is given the same view model as its content, keeping the bindings inside the
      // tab pointed at that view model.
      var sidepanel = new TabControl
      {
        Pages =
          {
            new TabPage(Online_Content) { DataContext = OnlinePackagesvm, Text = Localization.LocalizeString("Online", 1491) },
            new TabPage(Installed_Content) { DataContext = InstalledPackagesvm, Text = Localization.LocalizeString("Installed", 1492) },
          }
      };


      scrollable.Content = sidepanel;

      // Set only after the full tab layout has been built and assigned to the scrollable.
      PackagesLoaded = true;

      return scrollable;
    }

    void InstalledPackagesSearchBox_KeyUp(object sender, KeyEventArgs e)
    {
      // Both the name and the typed text are lowercased, so matching ignores case; for example
      // "Foo" finds both "foobar" and "FooBar".
      InstalledPackagesvm.Packages.Filter = filter => filter.Name.ToLowerInvariant().Contains(InstalledPackagesSearchBox.Text.ToLowerInvariant());

      // Reselecting row 0 after the filter changes selects the first matching package; when
      // nothing matches, the selection is left alone.
      if (InstalledPackagesvm.Packages.Any())
        InstalledPackagesGridView.SelectRow(0);
    }

    void OnlinePackagesSearchbox_KeyUp(object sender, KeyEventArgs e)
    {
      // Same case-insensitive matching as the installed filter; clearing the box matches every name
      // because Contains("") is true.
      OnlinePackagesvm.Packages.Filter = filter => filter.Name.ToLowerInvariant().Contains(OnlinePackagesSearchbox.Text.ToLowerInvariant());

      if (OnlinePackagesvm.Packages.Any())
        OnlinePackagesGridview.SelectRow(0);

    }
  }
}
