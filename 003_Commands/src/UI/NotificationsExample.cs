/*
 * Shows the notification center's entries in a grid, and NotificationsPanel hosts that grid over
 * NotificationCenter.Notifications. Each row shows a severity icon, the local update time and the
 * description, and a double click or the Details button opens that notification modally. Clicking
 * a column header toggles a per-column flag and sorts the shared collection itself. The panel
 * swaps between the grid and a no-notifications message as the collection changes.
 */
using System;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;
using Rhino.Runtime.Notifications;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.UI
{
  public class NotificationsGridView : Panel
  {
    protected override void OnUnLoad(EventArgs e)
    {
      _grid.DataStore = null; // Necessary due to a memory leak with images on notifications
      base.OnUnLoad(e);
    }

    /// <summary>
    /// Both contents are built once and swapped through Content rather than rebuilt.
    /// </summary>
    readonly Control _emptyContent, _gridViewContent;
    readonly GridView _grid;
    public NotificationsGridView(TrulyObservableOrderedSet<Notification> collection)
    {
      // The grid reads the passed collection directly, and header clicks call Sort on this same
      // collection, so the grid shows whatever order that leaves.
      _grid = new GridView
      {
        DataStore = collection,
        GridLines = GridLines.None,
        AllowMultipleSelection = false,
        AllowColumnReordering = false,
        RowHeight = 24
      };

      var severityColumn = new GridColumn
      {
        DataCell = new ImageViewCell
        {
          ImageInterpolation = ImageInterpolation.High,
          Binding = Binding.Property<Notification, Notification.Severity>(n => n.SeverityLevel)
              .Convert<Image>(r =>
              {
                // Maps each severity to an embedded icon; any value not listed falls back to the
                // info icon, the same as Info.
                switch (r)
                {
                  case Notification.Severity.Debug:
                    return Icon.FromResource("Commands.Resources.debug128_128.png", this.GetType().Assembly);
                  case Notification.Severity.Info:
                    return Icon.FromResource("Commands.Resources.info128_128.png", this.GetType().Assembly);
                  case Notification.Severity.Warning:
                    return Icon.FromResource("Commands.Resources.warning128_128.png", this.GetType().Assembly);
                  case Notification.Severity.Serious:
                    return Icon.FromResource("Commands.Resources.serious128_128.png", this.GetType().Assembly);
                  case Notification.Severity.Critical:
                    return Icon.FromResource("Commands.Resources.critical128_128.png", this.GetType().Assembly);
                  default:
                    return Icon.FromResource("Commands.Resources.info128_128.png", this.GetType().Assembly);
                }
              })
        },
        Resizable = false,
        Editable = false,
        Sortable = true,
        HeaderText = Localization.LocalizeString("Severity", 1297)
      };
      _grid.Columns.Add(severityColumn);

      // The time is converted to local time and formatted with the current culture's short date
      // and short time pattern, followed by a trailing space.
      var dateColumn = new GridColumn
      {
        DataCell = new TextBoxCell
        {
          Binding = Binding.Property<Notification, DateTime>(n => n.DateUpdated)
              .Convert(r => string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:g} ", r.ToLocalTime()))
        },
        Resizable = false,
        Editable = false,
        Sortable = true,
        HeaderText = Localization.LocalizeString("Date", 1298)
      };
      _grid.Columns.Add(dateColumn);

      var titleColumn = new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property<Notification, string>(r => r.Description) },
        Resizable = false,
        Editable = false,
        Sortable = true,
        HeaderText = Localization.LocalizeString("Description", 1299)
      };
      _grid.Columns.Add(titleColumn);

      var detailsButton = new Button
      {
        Text = Localization.LocalizeString("Details", 1300),
        Enabled = false
      };
      // Acts only when a row is selected; the SelectedRowsChanged handler keeps the button
      // disabled otherwise.
      detailsButton.Click += (sender, e) =>
      {
        if (_grid.SelectedItem != null)
          ((Notification)_grid.SelectedItem).ShowModal();
      };

      _grid.CellDoubleClick += (sender, e) =>
      {
        // A double click that carries no item is ignored.
        if (e == null || e.Item == null)
          return;
        ((Notification)e.Item).ShowModal();
      };
      _grid.SelectedRowsChanged += (sender, e) => detailsButton.Enabled = _grid.SelectedItem != null;
      _grid.ColumnHeaderClick += (sender, e) =>
      {
        // A missing "SortDesc" entry counts as false, so the first click stores true, the next
        // stores false, and so on; the stored value is passed as the second argument of Sort.
        e.Column.Properties["SortDesc"] = !(e.Column.Properties.ContainsKey("SortDesc") && (bool)e.Column.Properties["SortDesc"]);
        if (e.Column.Equals(severityColumn))
          collection.Sort(n => n.SeverityLevel, (bool)e.Column.Properties["SortDesc"]);
        else if (e.Column.Equals(dateColumn))
          collection.Sort(n => n.DateUpdated, (bool)e.Column.Properties["SortDesc"]);
        else if (e.Column.Equals(titleColumn))
          collection.Sort(n => n.Description, (bool)e.Column.Properties["SortDesc"]);
      };

      // The grid expands to fill the space, and the null item in the bottom row acts as a spacer
      // that pushes the Details button to the right.
      _gridViewContent = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Padding = 0,
        Spacing = 0,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items = {
          new StackLayoutItem(_grid, expand:true),
          new StackLayout
          {
            Spacing = 10,
            Padding = 14,
            Orientation = Orientation.Horizontal,
            VerticalContentAlignment = VerticalAlignment.Stretch,
            Items =
              {
                (StackLayoutItem)null,
                detailsButton,
              }
          }
        }
      };

      _emptyContent = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Padding = 60,
        Spacing = 0,
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Items =
        {
          Localization.LocalizeString("There are no notifications at this time.", 1301)
        }
      };

      // This is re-evaluated on every change, so the message replaces the grid when the last
      // notification is removed and the grid returns with the next one.
      collection.CollectionChanged += (sender, e) => Content = collection.Count > 0 ? _gridViewContent : _emptyContent;

      // Sets the initial content, because the CollectionChanged handler runs only on later
      // changes.
      Content = collection.Count > 0 ? _gridViewContent : _emptyContent;
    }
  }


  /// <summary>
  /// The fixed Guid gives the panel a stable id, which PanelId reads back through typeof(...).GUID.
  /// </summary>
  [System.Runtime.InteropServices.Guid("9A0FA999-295D-4D77-B160-074FA2CD8E6D")]
  public class NotificationsPanel : Panel
  {
    public static Guid PanelId => typeof(NotificationsPanel).GUID;
    public string Title => GetType().Name;

    public NotificationsPanel(uint documentSerialNumber)
    {
      // Each panel builds its grid over the global NotificationCenter.Notifications collection.
      var notificationsGridView = new NotificationsGridView(NotificationCenter.Notifications);

      Content = new RhinoPanelTableLayout {
        Rows = { notificationsGridView }
      };
    }
  }
}
