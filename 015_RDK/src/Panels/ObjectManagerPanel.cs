/*
 * Shows a Rhino document's object manager contents in an Eto tree grid, with a toolbar button for
 * each object manager client, a filter box, hover previews and context menus built from RDK
 * commands. SetViewModel creates an ObjectManagerViewModel for a document and listens for its
 * "Collection" change, which swaps the grid's data store and refreshes the toolbar icons. Menu
 * entries record the client id, instance id and command id, and on execution call back into the
 * panel, which looks the command up again, runs it and redisplays. Document observer and IPanel
 * callbacks pass document changes to the view model, creating one when none exists.
 * m_events_enabled pairs control-event registration with removal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using Eto.Forms;
using Eto.Drawing;
using RDK.Controls;
using RDK.Controls.Thumbnaillist;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.DataSources;
using Bitmap = Eto.Drawing.Bitmap;

namespace RDK.Panels
{
  /// <summary>
  /// Panel class to show the object manager tree of a document
  /// </summary>
  [Guid("22A30314-4A1F-4609-AA66-F4765256141A")]
  public class ObjectManagerPanel : Panel, Rhino.IRhinoDocObserver, Rhino.UI.IPanel
  {
    #region IPanel

    /// <summary>
    /// Required public constructor with zero parameters for dynamically loaded panels.
    /// </summary>
    public ObjectManagerPanel()
    {
      // Components are built before the layout because InitializeLayout places the button row,
      // hamburger control and search box created in InitializeComponents; control events are
      // attached only once loading completes.
      InitializeComponents();
      InitializeLayout();
      base.LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Creates the panel for the document with the given runtime serial number.
    /// </summary>
    public ObjectManagerPanel(uint serialnumber)
    {
      InitializeComponents();
      InitializeLayout();
      base.LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
      // A serial number of zero leaves the panel without a view model until PanelShown or
      // ActiveRhinoDocChanged creates one, and UpdateToolbar then returns at once.
      if (serialnumber != 0)
        SetViewModel(Rhino.RhinoDoc.FromRuntimeSerialNumber(serialnumber));
      UpdateToolbar();
    }

    /// <summary>
    /// Gets a panel id which is the type guid for this implementation of Dialog(Form)Panel
    /// </summary>
    public static System.Guid PanelId
    {
      // Read from the Guid attribute on this class.
      get { return typeof(ObjectManagerPanel).GUID; }
    }

    #endregion // IPanel

    #region data

    /// <summary>
    /// Null until SetViewModel runs; most handlers do nothing while it is null.
    /// </summary>
    ObjectManagerViewModel ViewModel;
    TreeGridView m_tree_grid_view;
    /// <summary>
    /// Replaced by the view model's collection each time it raises a "Collection" property change.
    /// </summary>
    TreeGridItemCollection m_collection;
    RhinoButtonRow m_button_row;
    /// <summary>
    /// One button per object manager client, in iterator order; each button's Tag holds that
    /// client's Guid.
    /// </summary>
    List<ImageButton> m_toolbar_buttons;
    SearchBox m_search_box;
    PreviewForm m_preview_form;
    /// <summary>
    /// Id of the item whose preview is open, or empty when none is, so the next hovered item with a
    /// preview always opens a new form.
    /// </summary>
    string m_current_preview_id;
    HamburgerCtrl m_hamburger_ctrl;
    /// <summary>
    /// Lets RegisterControlEvents and UnRegisterControlEvents be called repeatedly without
    /// attaching a handler twice or removing one that was never added.
    /// </summary>
    bool m_events_enabled;
    #endregion // data

    /// <summary>
    /// Overridden Dispose function
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (_isDisposed) return;
      if (null != ViewModel)
      {
        ViewModel.Dispose();
        ViewModel = null;
      }
      // The preview is a separate form, so it is closed here along with the panel.
      ClosePreview();
      _isDisposed = true;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Initializes the components.
    /// </summary>
    void InitializeComponents()
    {
      m_collection = new TreeGridItemCollection();
      m_button_row = new RhinoButtonRow();
      m_toolbar_buttons = new List<ImageButton>();
      m_search_box = new SearchBox() { PlaceholderText = "Filter" };
      m_current_preview_id = "";
      m_hamburger_ctrl = new HamburgerCtrl()
      {
        Width = 21,
        Height = 21,
        ToolTip = LOC.STR("Object Manager menu"),
      };
      PopulateToolbar();
    }

    /// <summary>
    /// An empty instance_id means the command came from a client-level menu, so the client's
    /// commands are searched; otherwise the item with that instance id is found first and its
    /// commands are searched. Every failed lookup returns false without running anything; after a
    /// command runs, DisplayData refreshes the tree and the command's own result is returned.
    /// </summary>
    bool ExceuteContextMenuCommand(Guid idClient, string instance_id, uint idCmd)
    {
      if (null == ViewModel)
        return false;

      uint doc_id = ViewModel.DocumentId;
      RdkObjectManager object_mgr = new RdkObjectManager();
      RdkObjectManagerClient mgr_client = object_mgr.FindClient(idClient);
      if (null == mgr_client)
        return false;

      UserInterfaceCommandArray commands = null;
      if (string.IsNullOrEmpty(instance_id))
      { // Group
        commands = mgr_client.GetCommands(doc_id);
        if (null == commands)
          return false;
      }
      else
      { // Individual item
        RdkObjectManagerItem mgr_item = mgr_client.FindItem(doc_id, instance_id);
        if (null == mgr_item)
          return false;
        commands = mgr_item.GetCommands();
        if (null == commands)
          return false;
      }

      // Command is executed
      var uic = commands.Find(idCmd);
      if (uic == null)
        return false;
      var retval = uic.Execute();
      ViewModel.DisplayData();
      return retval;
    }

    /// <summary>
    /// Walks the client iterator until Next returns null, making one button per client with the
    /// client's name as tooltip; images are set later by UpdateToolbar because they depend on the
    /// document.
    /// </summary>
    void PopulateToolbar()
    {
      RdkObjectManager object_mgr = new RdkObjectManager();
      var iterator = object_mgr.NewIterator();
      var obj_mgr_client = iterator.Next();
      while (null != obj_mgr_client)
      {
        ImageButton button = new ImageButton();
        button.ToolTip = obj_mgr_client.Name();
        button.Tag = obj_mgr_client.Id();
        button.Click += OnImageButtonClicked;
        button.MouseDown += OmImageButtonMouseDown;
        m_toolbar_buttons.Add(button);
        obj_mgr_client = iterator.Next();
      }
      foreach (ImageButton button in m_toolbar_buttons)
        m_button_row.AddButton(button);
      iterator.Dispose();
      object_mgr.Dispose();
    }

    /// <summary>
    /// Looks up each button's client by its Tag Guid and sets the client's 16-pixel icon for the
    /// current document; a button whose client or icon is missing keeps its current image.
    /// </summary>
    void UpdateToolbar()
    {
      if (null == ViewModel)
        return;

      uint doc_id = ViewModel.DocumentId;
      RdkObjectManager object_mgr = new RdkObjectManager();
      foreach (ImageButton button in m_toolbar_buttons)
      {
        Guid client_id = (Guid)button.Tag;
        RdkObjectManagerClient mgr_client = object_mgr.FindClient(client_id);
        if (null != mgr_client)
        {
          System.Drawing.Bitmap bitmap = mgr_client.Icon(doc_id, 16);
          if (null != bitmap)
          {
            Bitmap eto_bitmap = bitmap.ToEto();
            button.Image = eto_bitmap;
          }
        }
      }
    }

    /// <summary>
    /// Menu entries get an empty instance id, so executing one takes the client-level path in
    /// ExceuteContextMenuCommand; null is returned when the client has no commands.
    /// </summary>
    ContextMenu CreateClientContextMenu(RdkObjectManagerClient client, uint doc_id)
    {
      ContextMenu context_menu = new ContextMenu();
      UserInterfaceCommandArray commands = client.GetCommands(doc_id);
      if (commands.Count() > 0)
      {
        for (int i = 0; i < commands.Count(); i++)
        {
          UserInterfaceCommand command = commands.At(i);
          ContextMenuItem context_menu_item = new ContextMenuItem(this, client.Id(), "", command.Id);
          context_menu_item.MenuText = command.MenuString();
          context_menu_item.Enabled = true;
          context_menu_item.Checked = command.Enabled;
          context_menu.Items.Add(context_menu_item, 0);
          if (command.MenuSeparatorAfter)
            context_menu.Items.AddSeparator(0);
        }
      }

      if (context_menu.Items.Count <= 0)
        return null;

      return context_menu;
    }
    /// <summary>
    /// Entries carry the item's client id and instance id, so executing one takes the item path in
    /// ExceuteContextMenuCommand; null is returned when the item has no commands.
    /// </summary>
    ContextMenu CreateItemContextMenu(RdkObjectManagerItem item)
    {
      ContextMenu context_menu = new ContextMenu();
      UserInterfaceCommandArray commands = item.GetCommands();
      if (commands.Count() > 0)
      {
        for (int i = 0; i < commands.Count(); i++)
        {
          UserInterfaceCommand command = commands.At(i);
          ContextMenuItem context_menu_item = new ContextMenuItem(this, item.ClientId(), item.InstanceId(), command.Id);
          context_menu_item.MenuText = command.MenuString();
          context_menu_item.Enabled = true;
          context_menu_item.Checked = command.Enabled;
          context_menu.Items.Add(context_menu_item, 0);
          if (command.MenuSeparatorAfter)
            context_menu.Items.AddSeparator(0);
        }
      }

      if (context_menu.Items.Count <= 0)
        return null;

      return context_menu;
    }

    /// <summary>
    /// Replaces each pixel in place with a gray of level 0.3 R + 0.59 G + 0.11 B and alpha 1; for
    /// example, pure red (1, 0, 0) becomes gray 0.3, fully opaque.
    /// </summary>
    private void GrayscaleImage(Bitmap bmp)
    {
      for (int y = 0; y < bmp.Height; ++y)
      {
        for (int x = 0; x < bmp.Width; ++x)
        {
          Color c = bmp.GetPixel(x, y);
          float r = (float) c.R * 0.3f + (float) c.G * 0.59f + (float) c.B * 0.11f;
          Color newcolor = Color.FromGrayscale(r, 1);
          bmp.SetPixel(x, y, newcolor);
        }
      }
    }

    /// <summary>
    /// Initializes the layout.
    /// </summary>
    void InitializeLayout()
    {
      // Falls back to a scale of 1 when there is no main window; at a logical pixel size of 1.5
      // the channel columns become (int)(18 × 1.5) = 27 wide.
      float pixel_size = RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 1f;
      int name_column_width = (int)(100f * pixel_size);
      int channel_column_width = (int)(18f * pixel_size);

      m_tree_grid_view = new TreeGridView
      {
        Border = BorderType.None,
        Width = Width,
        AllowMultipleSelection = true,
        ShowHeader = true,
        Columns =
        {
          new GridColumn
            {
              // The "name" ID is what DisplayPreview checks, so previews appear only over this
              // column.
              DataCell = new ImageTextCell
              {
                TextBinding = Binding.Property<ObjectManagerItem, string>(r => r.Name),
                ImageBinding = Binding.Property<ObjectManagerItem, Image>(r => r.Image),
              },
              HeaderText = "Name",
              Editable = true,
              Sortable = true,
              AutoSize = true,
              ID = "name"
            },
        }
      };

      if (Rhino.Runtime.HostUtils.RunningOnOSX) //Editable cell bug on Mac. In-place editor fails after some events
      {
        m_tree_grid_view.Columns[0].Editable = false;
      }

      // Five narrow columns follow the name column, each with a VariantCell built with its index 0
      // to 4.
      for (int i = 0; i < 5; i++)
        {
        m_tree_grid_view.Columns.Add(new GridColumn 
        { 
          DataCell = new VariantCell(i),
          AutoSize = true,
          Sortable = false,
          Editable = true,
          Width = channel_column_width,
        });
      }

      TableLayout table_layout = new TableLayout();
      table_layout.Padding = new Padding(1);
      table_layout.Spacing = new Size(5, 0);
      // The trailing null cell takes the spare width, keeping the buttons and hamburger control at
      // their natural size on the left.
      table_layout.Rows.Add(new TableRow(new TableCell(m_button_row, false), new TableCell(m_hamburger_ctrl, false), null));
      TableLayout top_bar_tablelayout = table_layout;

      TableLayout m_table_layout = new TableLayout()
      {
        Rows =
        {
          top_bar_tablelayout,
          m_search_box,
          m_tree_grid_view
        }
      };

      Content = m_table_layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        m_tree_grid_view.MouseLeave += OnMouseLeave;
        m_tree_grid_view.MouseMove += OnMouseMove;
        m_tree_grid_view.MouseUp += OnMouseUp;
        m_tree_grid_view.MouseDown += OnMouseDown;
        m_tree_grid_view.SelectedRowsChanged += OnSelectedRowsChanged;
        m_tree_grid_view.SelectedItemChanged += OnSelectedItemChanged;
        m_tree_grid_view.Expanded += OnItemExpandedCollapsedStateChanged;
        m_tree_grid_view.Collapsed += OnItemExpandedCollapsedStateChanged;
        m_search_box.TextChanged += OnSearchBoxTextChanged;
        m_hamburger_ctrl.MouseUp += OnHamburgerCtrlClick;
        m_events_enabled = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_tree_grid_view.MouseLeave -= OnMouseLeave;
        m_tree_grid_view.MouseMove -= OnMouseMove;
        m_tree_grid_view.MouseUp -= OnMouseUp;
        m_tree_grid_view.MouseDown -= OnMouseDown;
        m_tree_grid_view.SelectedRowsChanged -= OnSelectedRowsChanged;
        m_tree_grid_view.SelectedItemChanged -= OnSelectedItemChanged;
        m_tree_grid_view.Expanded -= OnItemExpandedCollapsedStateChanged;
        m_tree_grid_view.Collapsed -= OnItemExpandedCollapsedStateChanged;
        m_search_box.TextChanged -= OnSearchBoxTextChanged;
        m_hamburger_ctrl.MouseUp -= OnHamburgerCtrlClick;
        m_events_enabled = false;
      }
    }

    /// <summary>
    /// The view model receives the hash of the item's string Id together with the new expanded
    /// state.
    /// </summary>
    void OnItemExpandedCollapsedStateChanged(object sender, TreeGridViewItemEventArgs e) 
    {
      if (null != ViewModel)
      {
        if (e.Item is ObjectManagerItem item)
          ViewModel.OnItemExpandedCollapsedStateChanged(item.Id.GetHashCode(), item.Expanded);
      }
    }

    /// <summary>
    /// A right press on a toolbar button hides every client for the document and then shows only
    /// the clicked one; left clicks are handled by OnImageButtonClicked.
    /// </summary>
    private void OmImageButtonMouseDown(object sender, MouseEventArgs e)
    {
      if (MouseButtons.Alternate == e.Buttons && null != ViewModel)
      {
        ImageButton button = sender as ImageButton;
        Guid client_id = (Guid)button.Tag;
        uint doc_id = ViewModel.DocumentId;
        RdkObjectManager object_mgr = new RdkObjectManager();
        var iterator = object_mgr.NewIterator();
        var obj_mgr_client = iterator.Next();
        while (null != obj_mgr_client)
        {
          obj_mgr_client.Show(doc_id, false);
          obj_mgr_client = iterator.Next();
        }
        iterator.Dispose();
        RdkObjectManagerClient mgr_client = object_mgr.FindClient(client_id);
        if (null != mgr_client)
        {
          mgr_client.Show(ViewModel.DocumentId, true);
        }
        object_mgr.Dispose();
        // Marked handled so the press goes no further once the visibility change has been made.
        e.Handled = true;
        ViewModel.DisplayData();
      }
    }

    /// <summary>
    /// Unhooks itself and clears the panel's ContextMenu, so a closed menu is not shown again until
    /// CreateContextMenu or CreateHamburgerMenu builds a new one.
    /// </summary>
    void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (!(sender is ContextMenu context_menu))
        return;
      context_menu.Closed -= OnContextMenuClosed;
      context_menu = null;
      ContextMenu = null;
    }

    void OnImageButtonClicked(object sender, EventArgs e)
    {
      if (null == ViewModel)
        return;

      ImageButton button = sender as ImageButton;
      Guid client_id = (Guid)button.Tag;
      uint doc_id = ViewModel.DocumentId;
      RdkObjectManager object_mgr = new RdkObjectManager();
      RdkObjectManagerClient mgr_client = object_mgr.FindClient(client_id);
      if (null != mgr_client)
      {
        // Passing IsHidden toggles the client: a hidden client is shown and a shown one is hidden.
        mgr_client.Show(ViewModel.DocumentId, mgr_client.IsHidden(doc_id));
        RdkObjectManagerItem pRoot = mgr_client.RootItem(doc_id);
        if (null != pRoot)
        {
          // The icon is taken from the client's root item after the toggle, so it can reflect the
          // new visibility.
          button.Image = pRoot.Icon(16).ToEto();
        }
      }
      ViewModel.DisplayData();
    }

    void OnMouseDown(object sender, MouseEventArgs e)
    {
      // On macOS a right press is marked handled here, and the menu is built and shown on release
      // in OnMouseUp.
      if (Rhino.Runtime.HostUtils.RunningOnOSX && MouseButtons.Alternate == e.Buttons)
      {
        e.Handled = true;
      }
    }

    void OnMouseUp(object sender, MouseEventArgs e)
    {
      if (Rhino.Runtime.HostUtils.RunningOnOSX && MouseButtons.Alternate == e.Buttons)
      {
        e.Handled = true;
        // The menu is rebuilt for the current selection first; it stays null unless exactly one
        // item with commands is selected, and then nothing is shown.
        CreateContextMenu();
        ContextMenu?.Show(this);
      }
    }

    void OnMouseMove(object sender, MouseEventArgs e)
    {
      DisplayPreview(e);
    }

    void OnMouseLeave(object sender, MouseEventArgs e)
    {
      ClosePreview();
    }

    /// <summary>
    /// A preview appears only while the pointer is over the name cell of an item that has a
    /// PreviewImage, and the form is recreated only when the hovered item's Id changes, so moving
    /// within one row keeps the same form.
    /// </summary>
    private void DisplayPreview(MouseEventArgs e)
    {
      bool is_preview_item = false;
      if (null != ViewModel)
      {
        TreeGridCell cell = m_tree_grid_view.GetCellAt(e.Location);
        if (cell != null && cell.Column != null && cell.Column.ID != null && cell.Column.ID.Equals("name"))
        {
          ObjectManagerItem omi = cell.Item as ObjectManagerItem;
          if (null != omi && null != omi.PreviewImage)
          {
            is_preview_item = true;
            if (!m_current_preview_id.Equals(omi.Id))
            {
              ClosePreview();
              m_current_preview_id = omi.Id;
              Size size = omi.PreviewImage.Size;
              // Places the form its own width to the left of the grid at the pointer's height; a
              // 64-pixel-wide preview at pointer y = 120 sits at grid point (-64, 120), converted
              // to screen coordinates.
              Eto.Drawing.PointF preview_location = new PointF(-size.Width, e.Location.Y);
              PointF location = m_tree_grid_view.PointToScreen(preview_location);
              m_preview_form = new PreviewForm(omi.Name, omi.Id, omi.PreviewImage, size.Width, size.Height);
              Point point = new Point(location);
              m_preview_form.Location = point;
              m_preview_form.Show();
            }
          }
        }
      }
      // Any other position, or no view model, closes the preview.
      if (!is_preview_item)
        ClosePreview();
    }

    void ClosePreview()
    {
      m_preview_form?.Close();
      m_preview_form = null;
      m_current_preview_id = string.Empty;
    }

    void OnSelectedRowsChanged(object sender, EventArgs e)
    {
      // The right-click menu is rebuilt on every selection change, so it already matches the
      // selection when the menu is opened.
      CreateContextMenu();
    }

    void OnSelectedItemChanged(object sender, EventArgs e)
    {
    }

    void OnSearchBoxTextChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      // The view model does the filtering; the filtered tree arrives through ViewModelChanged.
      ViewModel.SetSearchPattern(m_search_box.Text);
    }

    void OnHamburgerCtrlClick(object sender, EventArgs e)
    {
      CreateHamburgerMenu();
    }

    /// <summary>
    /// Builds a menu from the manager-level commands for the document, wrapping each command in a
    /// MenuCommand, then shows it at once; it is stored in ContextMenu so OnContextMenuClosed can
    /// clear it.
    /// </summary>
    void CreateHamburgerMenu()
    {
      ContextMenu context_menu = new ContextMenu();
      uint doc_id = ViewModel.DocumentId;
      RdkObjectManager object_mgr = new RdkObjectManager();
      UserInterfaceCommandArray commands = object_mgr.GetCommands(doc_id);
      if (commands.Count() > 0)
      {
        for (int i = 0; i < commands.Count(); i++)
        {
          UserInterfaceCommand command = commands.At(i);
          context_menu.Items.Add(new MenuCommand(command), 0);
          if (command.MenuSeparatorAfter)
            context_menu.Items.AddSeparator(0);
        }
      }
      object_mgr.Dispose();
      ContextMenu = context_menu;
      context_menu.Closed += OnContextMenuClosed;
      context_menu.Show();
    }

    void CreateContextMenu()
    { 
      // Cleared first, so a menu built for an earlier selection never outlives a new selection.
      ContextMenu = null; // Destroy window when the mouse click down.
      // Multiple or empty selections get no menu.
      if (1 != m_tree_grid_view.SelectedItems.Count())
        return;

      var current = m_tree_grid_view.SelectedItem as ObjectManagerItem;
      if (null == current)
        return;

      ContextMenu context_menu = null;
      uint doc_id = ViewModel.DocumentId;
      RdkObjectManager object_mgr = new RdkObjectManager();
      RdkObjectManagerClient mgr_client = object_mgr.FindClient(current.Client);
      if (null != mgr_client)
      {
        RdkObjectManagerItem mgr_item = mgr_client.FindItem(doc_id, current.Id);
        if (null != mgr_item)
        {
          context_menu = CreateItemContextMenu(mgr_item);
        }
      }
      object_mgr.Dispose();
      if (null == context_menu)
        return;

      context_menu.Closed += OnContextMenuClosed;
      ContextMenu = context_menu;
    }
    /// <summary>
    /// Disposes any earlier view model before creating one for doc; the grid is then bound to
    /// m_collection, which holds whatever the view model published while running DisplayData, or
    /// the initial empty collection.
    /// </summary>
    public void SetViewModel(Rhino.RhinoDoc doc)
    {
      ViewModel?.Dispose();
      ViewModel = new ObjectManagerViewModel(doc);
      ViewModel.PropertyChanged += ViewModelChanged;
      ViewModel.DisplayData();
      m_tree_grid_view.DataStore = m_collection;
    }

    private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs 
      e)
    {
      // Control events are detached while the data store is replaced and the toolbar refreshed, so
      // selection or expansion events raised by the swap reach no handler.
      if (e.PropertyName.CompareTo("Collection") == 0)
      {
        UnRegisterControlEvents();
        UpdateToolbar();
        m_collection = ViewModel.Collection;
        m_tree_grid_view.DataStore = m_collection;
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Sets Expanded on every node at every depth, walking top-level items and then recursing
    /// through ExpandChild.
    /// </summary>
    public void ExpandAll()
    {
      foreach (ObjectManagerItem item in m_collection)
      {
        item.Expanded = true;
        foreach (ObjectManagerItem child in item.Children)
        {
          ExpandChild(child);
        }
      }
    }

    void ExpandChild(ObjectManagerItem node)
    {
      node.Expanded = true;
      foreach (ObjectManagerItem child in node.Children)
      {
        ExpandChild(child);
      }
    }

    /// <summary>
    /// Rebuilds the grid selection from each item's Selected flag, with control events detached so
    /// UnselectAll and the new SelectedRows do not trigger OnSelectedRowsChanged.
    /// </summary>
    void SelectItems()
    {
      if (null == ViewModel)
        return;

      UnRegisterControlEvents();
      m_tree_grid_view.UnselectAll();
      var object_mgr = new RdkObjectManager();
      var doc_id = ViewModel.DocumentId;
      List<int> selected_items = new List<int>();
      foreach (ObjectManagerItem item in m_collection)
      {
        SelectItems(object_mgr, doc_id, item, ref selected_items);
      }
      // Rows are chosen by each item's Index, so those indexes must match the grid's row
      // positions.
      m_tree_grid_view.SelectedRows = selected_items.ToArray();
      RegisterControlEvents();
    }

    void SelectItems(RdkObjectManager obj_mgr, uint doc_id, ObjectManagerItem item, ref List<int> selected_items)
    {
      // Depth-first, each parent's index is added before its children's.
      if (item.Selected)
        selected_items.Add(item.Index);
      TreeGridItemCollection children = item.Children;
      foreach (var child in children)
      {
        SelectItems(obj_mgr, doc_id, child as ObjectManagerItem, ref selected_items);
      }
    }
    public void RhinoDocClosed(Rhino.RhinoDocObserverArgs e)
    {
      if (ViewModel != null)
        ViewModel.RhinoDocClosed();
    }

    /// <summary>
    /// Reuses the existing view model for the new document if there is one; otherwise a view model
    /// is created for it.
    /// </summary>
    public void ActiveRhinoDocChanged(Rhino.RhinoDocObserverArgs e)
    {
      if (ViewModel != null)
      {
        ViewModel.ActiveRhinoDocChanged(e.RuntimeSerialNumber);
      }
      else
      {
        SetViewModel(Rhino.RhinoDoc.FromRuntimeSerialNumber(e.RuntimeSerialNumber));
      }
    }

    /// <summary>
    /// Behaves like ActiveRhinoDocChanged, using the serial number of the document the panel is
    /// shown for.
    /// </summary>
    void IPanel.PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      if (ViewModel != null)
      {
        ViewModel.ActiveRhinoDocChanged(documentSerialNumber);
      }
      else
      {
        SetViewModel(Rhino.RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber));
      }
    }

    /// <summary>
    /// Hiding and closing both tell the view model its document closed; the view model itself stays
    /// in place.
    /// </summary>
    void IPanel.PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      if (ViewModel != null)
        ViewModel.RhinoDocClosed();
    }

    void IPanel.PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      if (ViewModel != null)
        ViewModel.RhinoDocClosed();
    }

    private bool _isDisposed;

    /// <summary>
    /// Context menu entry that runs an object manager command
    /// </summary>
    class ContextMenuItem : CheckCommand
    {
      /// <summary>
      /// These ids are all the panel needs to look the command up again when the entry is executed,
      /// since the command objects are not kept.
      /// </summary>
      private readonly uint m_idCmd;
      private readonly Guid m_idClient;
      private readonly string m_instance_id;
      private readonly ObjectManagerPanel m_panel;

      /// <summary>
      /// Constructor
      /// </summary>
      public ContextMenuItem(ObjectManagerPanel panel, Guid idClient, string instance_id, uint idCmd)
      {
        m_idClient = idClient;
        m_idCmd = idCmd;
        m_panel = panel;
        m_instance_id = instance_id;
      }

      protected override void OnExecuted(EventArgs e)
      {
        base.OnExecuted(e);
        // Runs through the panel so the command is resolved for the panel's current document and
        // the tree is redisplayed afterwards.
        m_panel.ExceuteContextMenuCommand(m_idClient, m_instance_id, m_idCmd);
      }
    }
  }
}
