/*
 * Shows the Object Manager tree for one Rhino document as an Eto tree grid, with a section holder
 * below it for the selected nodes' detail sections. An ObjectManagerViewModel supplies the items,
 * the selection, the search pattern and the quick-access property columns. It calls back through
 * its events, and when DisplayData changes the panel rebuilds the columns, the data store, the
 * selection and the sections. Mouse, keyboard, cell-edit and menu input become node commands, and
 * these run through MenuCommand inside undo records. Row selection goes to the view model at once,
 * but the section rebuild and the viewport redraw wait for Rhino's Idle event. Panel show, hide
 * and close callbacks switch the display conduit and the view model on or off and attach or detach
 * handlers. Per-panel state is stored in the document's Object Manager XML under a "panels" node.
 */
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.ObjectManager;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using Rhino.UI.ObjectManager;
using System.Linq;
using Rhino.Runtime;
using Rhino.Render;
using System.Xml;
using RDK.Utilities;
using Eto.Drawing;
using Rhino.PlugIns;
using Rhino.DocObjects;
using Rhino.Commands;

namespace RDK.Panels.ObjectManager
{
  using ObjectManagerViewModel = Rhino.UI.ObjectManager.ObjectManagerViewModel;
  using ApplicationSettings = Rhino.ApplicationSettings;
  /// <summary>
  /// Abstract base for Object Manager panels. A derived type must implement ProvideChildren, which
  /// the view model reaches through OnProvideChildren to fill in the children of each node. It may
  /// override the toolbar, gear-menu, help and highlight members to customise the panel.
  /// </summary>
  public abstract class ObjectManagerPanel : Eto.Forms.Panel, IRhinoDocObserver, Rhino.UI.IPanel
  {
    /// <summary>
    /// Created in the constructor from the document serial number and set to null by Dispose, which
    /// is why most methods test ViewModel for null first.
    /// </summary>
    private ObjectManagerViewModel m_view_model;
    /// <summary>
    /// Column 0 is always the "name" column. Every other column is a quick-access property column
    /// that UpdatePropertyColums removes and recreates.
    /// </summary>
    internal TreeGridView m_tree_grid_view;
    private HamburgerCtrlWithMenu m_menuButton;
    private ImageButton m_helpButton;
    private Control m_searchBox;
    private Label m_statusBar;
    private PreviewForm m_preview_form;
    /// <summary>
    /// The node whose preview form is open. DisplayPreview compares it with IsEqual so that
    /// hovering the same node again does not reopen the form.
    /// </summary>
    private ObjectManagerNode m_current_preview_node;
    /// <summary>
    /// Set just before DoDragDrop and cleared by the next mouse move made without the primary
    /// button, so HandleMouseMove cannot start a second drag while one is in progress.
    /// </summary>
    private bool m_dragging;
    /// <summary>
    /// DragOffset is cached here once at initialization, so a settings change takes effect only in
    /// panels created afterwards.
    /// </summary>
    private float m_drag_offset;
    /// <summary>
    /// Type GUIDs of every derived panel type that has been constructed, each added once. Panels
    /// uses them to find the open panel instances for a document.
    /// </summary>
    internal static List<Guid> RegisteredPanelTypes { get; private set; } = new List<Guid>();
    /// <summary>
    /// Minimum drag distance: the "DragThreshold" child's "Pixels" integer (default 4) times the
    /// main window's logical pixel size. For example, 4 pixels at a scale of 2.0 gives 8.0, and
    /// with no main window the scale is 1.0. If the settings folder or its child is missing, the
    /// result is 0, so any movement passes the check.
    /// </summary>
    private static float DragOffset
    {
      get
      {
        var folder = RdkUtilities.PersistentSettings();
        if ( null == folder ) return 0.0f;
        var dragthreshold = folder.AddChild("DragThreshold");
        if ( null == dragthreshold ) return 0.0f;
        var pixels = dragthreshold.GetInteger("Pixels", 4);
        return ( null != RhinoEtoApp.MainWindow ? RhinoEtoApp.MainWindow.LogicalPixelSize : 1.0f ) * pixels;
      }
    }

    private PointF m_startLocation = PointF.Empty;
    /// <summary>
    /// Screen position of the last MouseDown on the grid. OnMouseUp resets it to PointF.Empty,
    /// which stands for no press in progress: HandleMouseMove starts no drag and OnMouseUp toggles
    /// no image while it is Empty.
    /// </summary>
    private PointF m_start_drag_location = PointF.Empty;
    private ObjectManagerHolder m_holder;
    private Splitter m_splitter_tree_ui;
    /// <summary>
    /// The tooltip timer waits 1.5 seconds before a preview opens. The paint timer only stops
    /// itself when it fires.
    /// </summary>
    private UITimer m_tooltip_timer;
    private UITimer m_paintTimer;
    /// <summary>
    /// The item the cursor was over when the tooltip timer started. A preview opens only if the
    /// cursor is still over this same item when the timer fires.
    /// </summary>
    private ObjectManagerTreeGridItem m_tooltip_item;
    /// <summary>
    /// Node commands collected for context menus. DisposeContextMenuCommands disposes them and
    /// empties the list.
    /// </summary>
    private List<ObjectManagerNodeCommand> m_menu_commands;
    private ObjectManagerDisplayConduit m_displayConduit;
    private Eto.Forms.TableLayout m_layoutToolbar;
    /// <summary>
    /// Set by OnSelectedRowsChanged and consumed by OnRhinoAppIdle, so a burst of selection changes
    /// leads to one section rebuild and one redraw.
    /// </summary>
    private bool m_RowSelectionChanged;
    /// <summary>
    /// Guards RegisterEvents and UnregisterEvents so that repeated calls do nothing. Without it,
    /// PanelShown after the constructor would subscribe every handler twice.
    /// </summary>
    private bool m_events_enabled;
    private ObjectManagerPersistentSettings m_advancedSettings = new ObjectManagerPersistentSettings();
    private bool disposed;
    /// <summary>
    /// Fully qualified id of the node just renamed. The next DisplayData change consumes it to
    /// scroll that node into view.
    /// </summary>
    private string m_renamed_node_id;
    /// <summary>
    /// Static, so it is shared by all panels. It blocks a re-entrant OnCellEdited while a rename
    /// and the QueryData that follows it are still running.
    /// </summary>
    private static bool nodeInRenameMode = false;
    /// <summary>
    /// The order matters: components exist before the layout places them, ReadPanelData needs the
    /// view model's document, and handlers are attached last so nothing fires during setup. Virtual
    /// members used in these steps run before a derived constructor body, so they must not depend
    /// on fields set there.
    /// </summary>
    public ObjectManagerPanel(uint doc_serial)
    {
      if ( !RegisteredPanelTypes.Contains(this.GetType().GUID) )
      {
        RegisteredPanelTypes.Add(this.GetType().GUID);
      }
      m_view_model = new ObjectManagerViewModel(doc_serial);
      InitializeComponents();
      InitializeLayout();
      ReadPanelData();
      RegisterEvents();
    }

    /// <summary>
    /// Gathers the panels of every registered type that are open for the given document. Entries
    /// that are not ObjectManagerPanel are skipped, and the result is an empty array when nothing
    /// matches.
    /// </summary>
    static internal ObjectManagerPanel[] Panels(RhinoDoc doc)
    {
      var rc = new List<ObjectManagerPanel>();
      foreach ( Guid id in RegisteredPanelTypes )
      {
        var panels = Rhino.UI.Panels.GetPanels(id, doc);
        if ( null != panels )
        {
          foreach ( var panel in panels )
          {
            if ( panel is ObjectManagerPanel m )
            {
              rc.Add(m);
            }
          }
        }
      }

      return rc.ToArray();
    }

    /// <summary>
    /// Read only once, during construction, to set the status label's visibility.
    /// </summary>
    public virtual bool SupportsStatusBar => false;

    internal void SetStatusText(string status, string tooltip)
    {
      m_statusBar.Text = status;
      m_statusBar.Invalidate();
      m_statusBar.ToolTip = tooltip;
    }

    /// <summary>
    /// True between the context menu's Opening and Closed events, while the name column is made
    /// read-only. OnMenuCommandExecuted checks it to make the column editable again before a rename
    /// begins.
    /// </summary>
    private bool InContextMenu { get; set; }

    internal virtual void BeginViewModelChanged(uint idDoc)
    {
    }

    internal virtual void EndViewModelChanged(uint idDoc)
    {
    }

    internal abstract ObjectManagerNode[] ProvideChildren(ObjectManagerNode parentNode);

    /// <summary>
    /// Called from the Idle handler after the sections have been rebuilt and the viewports redrawn,
    /// not directly from the grid's selection event.
    /// </summary>
    internal virtual void OnRowSelectionChanged()
    {
    }

    public virtual Color HighlightColor => Colors.LightBlue;

    /// <summary>
    /// Topic passed to RhinoHelp.Show. An empty string makes both F1 and the help button do
    /// nothing.
    /// </summary>
    public virtual string Help => "";

    /// <summary>
    /// Default is an empty array. A non-empty result is appended to the gear menu after a
    /// separator, one menu entry per command.
    /// </summary>
    internal virtual ObjectManagerNodeCommand[] ProvideGearButonCommandsForMenu
    {
      get
      {
        var cmds = new List<ObjectManagerNodeCommand>();
        return cmds.ToArray();
      }
    }

    /// <summary>
    /// These controls are placed to the left of the gear and help buttons. The property is read
    /// once, during construction.
    /// </summary>
    internal virtual Control[] ProvideToolbarControls
    {
      get
      {
        var controls = new List<Control>();
        return controls.ToArray();
      }
    }

    /// <summary>
    /// Re-reads persistent settings on every access, so the preview size reflects a size the user
    /// saved from a PreviewForm context menu.
    /// </summary>
    internal ObjectManagerPersistentSettings AdvancedSettings
    {
      get
      {
        m_advancedSettings.ReadFromSettings();
        return m_advancedSettings;
      }
    }

    /// <summary>
    /// Only the first call does work; later calls go straight to the base class. Timers have their
    /// Elapsed handlers removed before they are stopped and disposed. The view model is disposed
    /// even when disposing is false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if ( !disposed )
      {
        if ( disposing )
        {
          if ( null != m_displayConduit )
          {
            m_displayConduit.Enabled = false;
            m_displayConduit = null;
          }

          m_holder?.Dispose();
          m_holder = null;

          if ( null != m_tooltip_timer )
          {
            m_tooltip_timer.Elapsed -= OnToolTipTimer;
            m_tooltip_timer.Stop();
            m_tooltip_timer.Dispose();
            m_tooltip_timer = null;
          }

          if ( null != m_paintTimer )
          {
            m_paintTimer.Elapsed -= OnPaintTimer;
            m_paintTimer.Stop();
            m_paintTimer.Dispose();
            m_paintTimer = null;
          }

          DisposeContextMenuCommands(this.ContextMenu);
          this.ContextMenu = null;

          // This second call also finds m_menu_commands empty, because the first call cleared it;
          // here it disposes only the gear menu's MenuCommands.
          DisposeContextMenuCommands(m_menuButton.Menu);
          m_menuButton.Menu = null;

          ClosePreview();
        }

        if ( null != this.ViewModel )
        {
          this.ViewModel.Dispose();
          m_view_model = null;
        }

        disposed = true;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Disposes the commands before the menu itself. Setting the parameter to null changes only the
    /// local copy, so callers clear their own references.
    /// </summary>
    private void DisposeContextMenu(ContextMenu menu)
    {
      if ( null != menu )
      {
        DisposeContextMenuCommands(menu);
        menu.Dispose();
        menu = null;
      }
    }

    /// <summary>
    /// Walks the menu's items when a menu is given. It then disposes every collected node command
    /// and empties the list, even when the menu is null.
    /// </summary>
    private void DisposeContextMenuCommands(ContextMenu menu)
    {
      if ( null != menu )
      {
        DisposeContextMenuCommands(menu.Items);
      }

      foreach ( ObjectManagerNodeCommand cmd in m_menu_commands )
      {
        cmd.Dispose();
      }
      m_menu_commands.Clear();
    }

    /// <summary>
    /// Recurses into submenus first, then disposes each item's MenuCommand and detaches it.
    /// Commands of any other type are only detached.
    /// </summary>
    private void DisposeContextMenuCommands(MenuItemCollection menuItems)
    {
      if ( null != menuItems )
      {
        foreach ( var item in menuItems )
        {
          if ( item is ButtonMenuItem buttonItem )
          {
            DisposeContextMenuCommands(buttonItem.Items);
          }

          var c = item.Command as MenuCommand;
          c?.Dispose();
          item.Command = null;
        }
      }
    }

    /// <summary>
    /// Shows or hides the top button row and the search box together; the tree grid stays visible.
    /// </summary>
    public bool ShowToolbar
    {
      get { return m_layoutToolbar.Visible; }
      set { m_layoutToolbar.Visible = value; }
    }


    internal ObjectManagerViewModel ViewModel => m_view_model;

    /// <summary>
    /// Sets the split between the tree and the section holder as a fraction from 0 to 1. The
    /// initial value is 0.5.
    /// </summary>
    internal void ExpandTree(double d)
    {
      m_splitter_tree_ui.RelativePosition = d;
    }

    private void InitializeComponents()
    {
      var pixel = RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 1.0f;
      int width = (int)(100 * pixel);
      int height = (int)(18 * pixel);

      // The display conduit is keyed by this panel's concrete type GUID. The PanelShown,
      // PanelHidden and PanelClosing callbacks turn it on and off.
      m_displayConduit = new ObjectManagerDisplayConduit(this.GetType().GUID);
      m_menu_commands = new List<ObjectManagerNodeCommand>();
      m_current_preview_node = null;

      m_holder = new ObjectManagerHolder();

      m_tree_grid_view = new TreeGridView
      {
        Border = BorderType.None,
        AllowMultipleSelection = true,
        ShowHeader = true,
        AllowDrop = false,
        GridLines = GridLines.None,
        Style = "forward-keypress-events"
      };

      // The "name" ID is what the cell-click, double-click, preview and drag handlers test, so
      // those actions only apply in this column.
      GridColumn nameColumn = new GridColumn();
      nameColumn.HeaderText = Rhino.UI.Localization.LocalizeString("Name", 1957);
      // Each row's icon comes from the node's Normal image at size 16.
      nameColumn.DataCell = new ImageTextCell
      {
        TextBinding = Binding.Property((ObjectManagerTreeGridItem r) => r.DisplayName),
        ImageBinding = Binding.Property<ObjectManagerTreeGridItem, Eto.Drawing.Image>(r => RdkUtilities.ObjectManagerIcon((sz) => r.Node.Image(sz, Rhino.ObjectManager.ObjectManagerImageUsage.Normal), 16))
      }; nameColumn.Editable = true;
      nameColumn.CellToolTipBinding = Binding.Property((ObjectManagerTreeGridItem r) => r.Tooltip);
      nameColumn.Sortable = true;
      // On macOS the name column stretches to fill the width. Elsewhere it sizes itself to its
      // content.
      nameColumn.AutoSize = !HostUtils.RunningOnOSX;
      nameColumn.Expand = HostUtils.RunningOnOSX;
      nameColumn.MinWidth = 80;
      nameColumn.ID = "name";

      m_tree_grid_view.Columns.Add(nameColumn);

      m_drag_offset = DragOffset;

      // Panel1 holds the toolbar and tree, and Panel2 holds the status bar and sections. Panel2 is
      // never smaller than one splitter width.
      m_splitter_tree_ui = new Splitter
      {
        Orientation = Orientation.Vertical,
        SplitterWidth = RhinoLayout.SplitterWidth,
        FixedPanel = SplitterFixedPanel.None,
        Panel2MinimumSize = RhinoLayout.SplitterWidth,
        RelativePosition = 0.5
      };

      m_searchBox = CreateSearchBox();

      m_menuButton = new HamburgerCtrlWithMenu(Rhino.Resources.ResourceIds.Svg_PanelsHamburgerSvg, Rhino.UI.Localization.LocalizeString("Tools", 1823));
      m_helpButton = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemHelpSvg, Rhino.UI.Localization.LocalizeString("Help", 2068));

      m_statusBar = new Label
      {
        Visible = SupportsStatusBar
      };

      // AllowDrop was set to false above, so this call takes the attach branch and hooks the drag
      // handlers. These run in addition to the MouseDown and MouseMove handlers that
      // RegisterEvents adds.
      EnableDisableDragDrop(m_tree_grid_view, true);

      // UITimer intervals are in seconds.
      m_tooltip_timer = new UITimer { Interval = 1.5 };
      m_tooltip_timer.Elapsed += OnToolTipTimer;

      m_paintTimer = new UITimer { Interval = 0.2 };
      m_paintTimer.Elapsed += OnPaintTimer;

    }

    private void InitializeLayout()
    {
      // The toolbar layout holds the button row and the search row, which lets ShowToolbar hide
      // both at once.
      m_layoutToolbar = new TableLayout
      {
        Padding = new Padding(0),
        Spacing = Rhino.UI.Controls.RhinoLayout.Spacing(RhinoLayout.SpacingType.xs)
      };

      var topRowButtonLayout = new TopRowButtonLayout { ItemPadding = 0 };

      foreach(var control in ProvideToolbarControls) topRowButtonLayout.Items.Add(control);

      topRowButtonLayout.Items.Add(m_menuButton);
      topRowButtonLayout.Items.Add(m_helpButton);

      m_layoutToolbar.Rows.Add(topRowButtonLayout);
      m_layoutToolbar.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell(m_searchBox, true)));

      var searchbar_layout = new TableLayout
      {
        Spacing = Rhino.UI.Controls.RhinoLayout.Spacing(RhinoLayout.SpacingType.xs)
      };
      searchbar_layout.Rows.Add(m_layoutToolbar);
      // ScaleHeight lets the tree grid take all the vertical space left in Panel1.
      searchbar_layout.Rows.Add(new Eto.Forms.TableRow(m_tree_grid_view) { ScaleHeight = true });

      var statusbar_layout = new TableLayout();
      statusbar_layout.Rows.Add(m_statusBar);
      // The section holder likewise fills the space below the status bar in Panel2.
      statusbar_layout.Rows.Add(new TableRow(m_holder) { ScaleHeight = true });

      m_splitter_tree_ui.Panel1 = searchbar_layout;
      m_splitter_tree_ui.Panel2 = statusbar_layout;

      this.Content = new RhinoPanelTableLayout
      {
        Rows = { m_splitter_tree_ui }
      };
    }

    /// <summary>
    /// Removes every column after the name column, remembering each one's width by the property
    /// Guid parsed from its ID. It then adds one column per QuickAccessPropertyInfo. For example,
    /// if property P's column was 120 wide and P is still listed, its new column gets width 120
    /// with AutoSize off; properties seen for the first time auto-size.
    /// </summary>
    private void UpdatePropertyColums()
    {
      var vm = this.ViewModel;
      if (vm == null)
        return;

      var settings = new Dictionary<Guid,int>();

      // Remove the existing columns.
      var count = m_tree_grid_view.Columns.Count();
      if (count > 1)
      {
        // Goes from the last index down to 1, so RemoveAt never shifts a column not yet visited
        // and column 0 is kept.
        for(int i = count - 1; i > 0; i--)
        {
          var id = Guid.Parse(m_tree_grid_view.Columns[i].ID);
          var width = m_tree_grid_view.Columns[i].Width;
          settings.Add(id,width);

          m_tree_grid_view.Columns.RemoveAt(i);
        }
      }

      // The index is the property's position in the list. VariantCell uses it to look up the same
      // position in each node's QuickAccessProperties.
      int index = 0;
      foreach(var pi in vm.QuickAccessPropertyInfo)
      {
        GridColumn col = new GridColumn
        {
          HeaderText = pi.Name,
          DataCell = new VariantCell(index, vm.DocumentId),
          AutoSize = true,
          // Only allow sorts to happen on enums or strings.
          Sortable = (( Variant.Types.Enumeration == pi.Type ) || ( Variant.Types.String == pi.Type )),
          Editable = false,
          ID = pi.Id.ToString()
        };

        // Check the saved widths and set back to the previous value.
        int width = 0;
        if (settings.TryGetValue(pi.Id, out width))
        {
          col.AutoSize = false;
          col.Width = width;
        }

        index++;
        m_tree_grid_view.Columns.Add(col);
      }
    }

    /// <summary>
    /// Returns null when there is no view model. RegisterEvents and OnSearchBoxTextChanged check
    /// the type, so a null box attaches and sends nothing.
    /// </summary>
    private Control CreateSearchBox()
    {
      var vm = this.ViewModel;
      if ( null == vm )
      {
        return null;
      }

      var searchBox = new SearchBox
      {
        PlaceholderText = vm.SearchPlaceholder
      };
      return searchBox;
    }

    #region IRhinoDocObserver
    public void ActiveRhinoDocChanged(RhinoDocObserverArgs e)
    {
    }

    /// <summary>
    /// Gets called when a panel is about to close. You should release references to objects that you will no longer need when the panel closed.
    /// </summary>
    /// <param name="documentSerialNumber">The document serial number, this reference is being removed for.</param>
    /// <param name="onCloseDocument">If True, the panel is being closed because its document is closing.</param>
    /// <remarks>Warning: When a document closes, the Rhino.RhinoDoc instance will no longer be valid and should be
    /// treated as a nullptr, you should only remove references to document data and not document object instances.
    /// If a strong reference to the document and its data is necessary until a later stage of the closing process,
    /// this can be implemented by storing the runtime serial number of the document and retrieving the document with
    /// it once the Rhino.RhinoDoc instance is no longer valid.</remarks>
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      // The conduit is turned off whatever the document, but the view model is disabled only when
      // it belongs to the closing document. Handlers are detached until PanelShown attaches them
      // again.
      if ( null != m_displayConduit )
      {
        m_displayConduit.Enabled = false;
      }

      if (null != this.ViewModel && this.ViewModel.DocumentId == documentSerialNumber)
      {
        this.ViewModel.Enable = false;
      }

      UnregisterEvents();
    }

    /// <summary>
    /// Unlike PanelClosing, this leaves the handlers attached, so the Idle handler and the grid
    /// events keep running while the panel is hidden.
    /// </summary>
    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      if ( null != m_displayConduit )
      {
        m_displayConduit.Enabled = false;
      }

      if (null != this.ViewModel && this.ViewModel.DocumentId == documentSerialNumber)
      {
        this.ViewModel.Enable = false;
      }
    }


    /// <summary>
    /// Turns the conduit back on and re-attaches handlers; attaching does nothing if they are
    /// already attached. For the matching document, it enables the view model and asks it to query
    /// its data again.
    /// </summary>
    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      if ( null != m_displayConduit )
      {
        m_displayConduit.Enabled = true;
      }

      var vm = this.ViewModel;
      if ( null != vm )
      {
        RegisterEvents();

        if ( vm.DocumentId == documentSerialNumber )
        {
          vm.Enable = true;
          vm.QueryData(false);
        }
      }
    }

    public void RhinoDocClosed(RhinoDocObserverArgs e)
    {
      if ( null != m_displayConduit )
      {
        m_displayConduit.Enabled = false;
      }

      // Only the view model bound to the closed document's serial number is disabled.
      if (null != this.ViewModel && this.ViewModel.DocumentId == e.RuntimeSerialNumber)
      {
        ViewModel.Enable = false;
      }
    }
    #endregion

    /// <summary>
    /// Follows document data, then the "panels" node, then the "_" + type GUID element, and returns
    /// quietly at the first level that is missing. The underscore keeps the element name valid as
    /// XML when the GUID text begins with a digit.
    /// </summary>
    private void ReadPanelData()
    {
      var vm = this.ViewModel;
      if (vm == null)
        return;

      var doc = vm.Document;
      if (null == doc) 
        return;

      var doc_data = ObjectManagerDocumentData.GetDocumentData(doc, false);
      if (doc_data == null) 
        return;

      var panels = ObjectManagerDocumentData.FindNode(doc_data.XmlDocument, "panels");
      if (panels == null) 
        return;

      var panel = ObjectManagerDocumentData.FindNode(panels, "_" + this.GetType().GUID.ToString());
      if (panel == null) 
        return;
      ViewModel.Read(doc_data.XmlDocument, panel);
    }

    private void WritePanelData()
    {
      var vm = this.ViewModel;
      if (vm == null)
        return;

      var doc = vm.Document;
      if (null == doc) 
        return;

      // Unlike ReadPanelData, this passes true when fetching the document data.
      var doc_data = ObjectManagerDocumentData.GetDocumentData(doc, true);
      if (doc_data == null) 
        return;

      var panels = ObjectManagerDocumentData.FindNode(doc_data.XmlDocument, "panels");
      if (panels == null)
        return;

      Write(doc_data.XmlDocument, panels);
    }

    /// <summary>
    /// Same lookup as ReadPanelData, for callers that already hold the panels node. It returns
    /// false when any input is missing or the element is not found.
    /// </summary>
    internal bool Read(XmlDocument xmlDoc, XmlNode xmlPanelsNode)
    {
      if (xmlDoc == null || xmlPanelsNode == null || ViewModel == null)
        return false;

      var panel = ObjectManagerDocumentData.FindNode(xmlPanelsNode, "_" + this.GetType().GUID.ToString());
      if (panel == null) return false;
      return ViewModel.Read(xmlDoc, panel);
    }

    /// <summary>
    /// Every call appends a new "_" + type GUID element that wraps the view model's XML; an
    /// existing element is not replaced. It returns false when the view model produces nothing.
    /// </summary>
    internal bool Write(XmlDocument xmlDoc, XmlNode xmlPanelsNode)
    {
      if (xmlDoc == null || xmlPanelsNode == null || ViewModel == null) 
        return false;

      var panelNode = ViewModel.Write(xmlDoc);
      if (panelNode == null) 
        return false;

      var filePanelNode = xmlPanelsNode.AppendChild(xmlDoc.CreateElement("_" + this.GetType().GUID.ToString()));
      filePanelNode.AppendChild(panelNode);
      return true;
    }

    #region private
    /// <summary>
    /// Attaches handlers for the view model, the grid, the toolbar, the search box and
    /// RhinoApp.Idle. UnregisterEvents must remove exactly the same set.
    /// </summary>
    private void RegisterEvents()
    {
      if ( m_events_enabled )
        return;

      ViewModel.PropertyChanged += this.OnViewModelChanged;
      ViewModel.ProvideChildren += this.OnProvideChildren;
      ViewModel.BeginViewModelChanged += this.OnBeginViewModelChanged;
      ViewModel.EndViewModelChanged += this.OnEndViewModelChanged;

      m_tree_grid_view.Expanded += OnItemExpandedCollapsedStateChanged;
      m_tree_grid_view.Collapsed += OnItemExpandedCollapsedStateChanged;

      m_tree_grid_view.MouseDown += OnMouseDown;
      m_tree_grid_view.MouseUp += OnMouseUp;
      m_tree_grid_view.MouseMove += OnMouseMove;
      m_tree_grid_view.MouseLeave += OnMouseLeave;
      m_tree_grid_view.MouseDoubleClick += OnMouseDoubleClick;

      m_tree_grid_view.SelectedRowsChanged += OnSelectedRowsChanged;
      m_tree_grid_view.CellEditing += OnCellEditing;
      m_tree_grid_view.CellEdited += OnCellEdited;
      m_tree_grid_view.KeyDown += this.OnTreeGridKeyDown;
      m_tree_grid_view.LostFocus += OnTreeGridLostFocus;
      m_tree_grid_view.CellClick += OnCellClicked;

      m_tree_grid_view.RowFormatting += OnRowFormatting;

      m_tree_grid_view.ColumnHeaderClick += OnHeaderClicked;

      if(m_searchBox is SearchBox searchBox) searchBox.TextChanged += this.OnSearchBoxTextChanged;
      m_menuButton.MouseUp += OnMenuButtonClicked;
      m_helpButton.Click += OnHelpButtonClicked;

      // Idle is a static application event, so the subscription keeps the panel reachable until
      // UnregisterEvents removes it.
      RhinoApp.Idle += OnRhinoAppIdle;

      m_events_enabled = true;
    }

    private void UnregisterEvents()
    {
      if ( !m_events_enabled )
        return;

      ViewModel.PropertyChanged -= this.OnViewModelChanged;
      ViewModel.ProvideChildren -= this.OnProvideChildren;
      ViewModel.BeginViewModelChanged -= this.OnBeginViewModelChanged;
      ViewModel.EndViewModelChanged -= this.OnEndViewModelChanged;

      m_tree_grid_view.Expanded -= OnItemExpandedCollapsedStateChanged;
      m_tree_grid_view.Collapsed -= OnItemExpandedCollapsedStateChanged;

      m_tree_grid_view.MouseDown -= OnMouseDown;
      m_tree_grid_view.MouseUp -= OnMouseUp;
      m_tree_grid_view.MouseMove -= OnMouseMove;
      m_tree_grid_view.MouseLeave -= OnMouseLeave;
      m_tree_grid_view.MouseDoubleClick -= OnMouseDoubleClick;

      m_tree_grid_view.SelectedRowsChanged -= OnSelectedRowsChanged;
      m_tree_grid_view.CellEditing -= OnCellEditing;
      m_tree_grid_view.CellEdited -= OnCellEdited;
      m_tree_grid_view.KeyDown -= this.OnTreeGridKeyDown;
      m_tree_grid_view.LostFocus -= OnTreeGridLostFocus;
      m_tree_grid_view.CellClick -= OnCellClicked;
      m_tree_grid_view.RowFormatting -= OnRowFormatting;

      m_tree_grid_view.ColumnHeaderClick -= OnHeaderClicked;

      if(m_searchBox is SearchBox searchBox) searchBox.TextChanged -= this.OnSearchBoxTextChanged;
      m_menuButton.MouseUp -= OnMenuButtonClicked;
      m_helpButton.Click -= OnHelpButtonClicked;

      RhinoApp.Idle -= OnRhinoAppIdle;

      m_events_enabled = false;
    }

    /// <summary>
    /// On "DisplayData", handlers are detached while the columns, data store and selection are
    /// rebuilt, so setting SelectedRows does not come back through OnSelectedRowsChanged into the
    /// view model. Selected row numbers are worked out from the grid's current data store, before
    /// the new store is assigned, and then applied to the new store.
    /// </summary>
    private void OnViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      var focus = this.HasFocus;

      if ( System.String.Compare(e.PropertyName, "DisplayData") == 0 )
      {
        UnregisterEvents();

        UpdatePropertyColums();

        // Make sure to select the same nodes after changing the display data.
        var selected_rows = new List<int>();
        foreach ( var node in m_view_model.SelectedNodes )
        {
          var row_index = RowIndex(node);
          if ( row_index >= 0 )
          {
            selected_rows.Add(row_index);
          }
        }


        m_tree_grid_view.DataStore = ViewModel.TreeGridItems;

        if ( selected_rows.Count > 0 )
        {
          m_tree_grid_view.SelectedRows = selected_rows;
        }

        // Finds the renamed node by fully qualified id among ViewModel.TreeGridItems. If it is
        // found and visible, the grid scrolls to it. The id is cleared first, so the scroll is
        // attempted once.
        if ( null != m_renamed_node_id )
        {
          var renamed_id = m_renamed_node_id;
          m_renamed_node_id = null;

          var item = ViewModel.TreeGridItems.OfType<ObjectManagerTreeGridItem>().FirstOrDefault(i => { return i.Node?.FullyQualifiedId == renamed_id; });
          var row = null != item ? RowIndex(item.Node) : -1;
          if ( row >= 0 )
          {
            m_tree_grid_view.ScrollToRow(row);
          }
        }

        // Handlers are attached again only after the holder is refreshed, so the grid changes
        // above raise nothing to the view model.
        UpdateHolderAndSections();

        RegisterEvents();
        ViewModel?.Document?.Views.Redraw();
      }
      else if ( System.String.Compare(e.PropertyName, "SelectionChanged") == 0 )
      {
        InvalidateTreeGridView();
      }
      else if ( String.Compare(e.PropertyName, "QuickAccessPropertyChanged") == 0 )
      {
        InvalidateTreeGridView();
      }
    }

    /// <summary>
    /// Reloading is skipped while a cell editor is open, so an edit in progress is not reset. The
    /// next change after the edit reloads the rows.
    /// </summary>
    private void InvalidateTreeGridView()
    {
      if ( false == m_tree_grid_view.IsEditing )
      {
        m_tree_grid_view.ReloadData();
      }
    }

    /// <summary>
    /// Sends the text unchanged to the view model's SearchPattern; matching is left to the view
    /// model.
    /// </summary>
    private void OnSearchBoxTextChanged(object sender, System.EventArgs e)
    {
      var text = "";
      if ( m_searchBox is SearchBox searchBox )
      {
        text = searchBox.Text;
      }
      else
      {
        return;
      }

      if ( null != ViewModel )
      {
        ViewModel.SearchPattern = text;
      }
    }

    private ObjectManagerNode[] OnProvideChildren(ObjectManagerNode parentNode)
    {
      return ProvideChildren(parentNode);
    }

    private void OnBeginViewModelChanged(uint idDoc)
    {
      BeginViewModelChanged(idDoc);
    }

    private void OnEndViewModelChanged(uint idDoc)
    {
      EndViewModelChanged(idDoc);
    }

    /// <summary>
    /// Counts visible rows depth-first in display order and only goes into expanded items. For
    /// example, with top-level A expanded over A1 and A2, followed by B, the rows are A=0, A1=1,
    /// A2=2 and B=3. It returns -1 when the node is not found or sits under a collapsed item.
    /// </summary>
    internal int RowIndex(ObjectManagerNode find_this)
    {
      var i_items = m_tree_grid_view.DataStore as TreeGridItemCollection;
      var row_count = -1;
      foreach ( var item in i_items )
      {
        var t_item = item as ObjectManagerTreeGridItem;

        row_count++;

        if ( find_this.IsEqual(t_item.Node) )
        {
          // Found the item
          return row_count;
        }

        if ( RowIndexHelper(find_this, t_item, ref row_count) )
        {
          return row_count;
        }
      }
      return -1;
    }

    /// <summary>
    /// Adds one to row_count for every visible descendant it visits. When the node is not found,
    /// the count includes the whole expanded subtree, so the caller's numbering for the next
    /// sibling stays correct.
    /// </summary>
    private bool RowIndexHelper(ObjectManagerNode find_this, ObjectManagerTreeGridItem item, ref int row_count)
    {
      if ( null == item || item.Count == 0 || item.Expanded == false )
      {
        return false;
      }

      foreach ( var t_item in item.Children )
      {
        row_count++;

        var i = t_item as ObjectManagerTreeGridItem;
        if ( find_this.IsEqual(i.Node) )
        {
          // Found the item
          return true;
        }

        if ( RowIndexHelper(find_this, i, ref row_count) )
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// True when the panel has focus, or, on macOS, when the tree grid itself has focus. On other
    /// platforms the second test repeats the first.
    /// </summary>
    internal bool FocusAnyone
    {
      get
      {
        if ( this.HasFocus )
        {
          return true;
        }

        bool IGetKeyStuff = HostUtils.RunningOnOSX ? m_tree_grid_view.HasFocus : this.HasFocus;
        if ( IGetKeyStuff )
        {
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Sends the new selection to the view model at once. The heavier section rebuild and redraw
    /// wait for the Idle handler through m_RowSelectionChanged.
    /// </summary>
    private void OnSelectedRowsChanged(object sender, System.EventArgs e)
    {
      var t_items = new List<ObjectManagerTreeGridItem>();

      var o_items = m_tree_grid_view.SelectedItems;
      foreach ( var o_item in o_items )
      {
        if ( o_item is ObjectManagerTreeGridItem item )
        {
          t_items.Add(item);
        }
      }

      ViewModel?.SetSelection(t_items.ToArray());
      m_RowSelectionChanged = true;
    }

    /// <summary>
    /// Each selected node adds its UI sections to the holder, and ObjectManagerHolder skips any
    /// section whose Id is already present. Sections without node access are then given the view
    /// model, and the holder's views are refreshed. Nothing here removes sections.
    /// </summary>
    private void UpdateHolderAndSections()
    {
      var nodes = m_view_model.SelectedNodes;

      foreach ( var node in nodes )
      { 
        node.AddUiSections(m_holder);
      }

      foreach ( var sect in m_holder.Sections )
      {
        if ( sect is ObjectManagerSection section && section.NodeAccess == null )
        {
          section.NodeAccess = m_view_model;
        }
      }

      if ( m_holder is ICollapsibleSectionHolder holder )
      {
        holder.UpdateAllViews(1);
        holder.UpdateAllViews(2);
      }
    }

    /// <summary>
    /// Editing is allowed only when the row's node has an enabled rename command; otherwise the
    /// edit is cancelled. On Windows, when the item is not already editing and its Name is empty,
    /// the edit is restarted on the same cell, and the row is selected so that the edit can
    /// proceed.
    /// </summary>
    private void OnCellEditing(object sender, GridViewCellEventArgs e)
    {
      if ( e.Row < 0 || e.Column < 0 ) return;

      var rename_command_id = UnsafeNativeMethods.RhinoObjectManagerNode_GetCommandId(UnsafeNativeMethods.ObjectManager_Node_CommandIds.Rename);
      if ( e.Item is ObjectManagerTreeGridItem item && (item.Node.Commands.ToList()).Find(x => x.Id.Equals(rename_command_id)) is ObjectManagerNodeCommand rename_command && rename_command.IsEnabled )
      {
        // This code was moved from the MouseUp event. The MouseUp event will not
        // allow the edit to happen for events that are not on the row that is selected.
        if ( false == item.Editing && String.IsNullOrEmpty(item.Name) && HostUtils.RunningOnWindows )
        {
          item.Editing = true;
          m_tree_grid_view.CancelEdit();
          m_tree_grid_view.ReloadItem(item);
          m_tree_grid_view.BeginEdit(e.Row, e.Column);
          // Must select the row otherwise the edit will not work.
          m_tree_grid_view.SelectRow(e.Row);
        }
      } else
      {
        m_tree_grid_view.CancelEdit();
      }
    }
    /// <summary>
    /// Renames the node through a node change under one undo record, then asks the view model to
    /// query again so the new name shows. The rename flag starts as true, so QueryData also runs
    /// when the name is empty or unchanged. The static rename flag is cleared at the end.
    /// </summary>
    private void OnCellEdited(object sender, GridViewCellEventArgs e)
    {
      if ( nodeInRenameMode )
      {
        return;
      }

      nodeInRenameMode = true;

      var rename_node_command_succeeded = true;
      var doc = ViewModel?.Document;
      if ( null != doc )
      {
        if ( e.Item is ObjectManagerTreeGridItem item )
        {
          var name = item.Name;
          if ( !String.IsNullOrEmpty(name) )
          {
            // There are cases when we get a call for cell edited, but the names 
            // are the same - do not allow an undo record that does nothing.
            var old_name = item.Node.LocalizedName + item.Decoration;
            var new_name = name + item.Decoration;
            if ( 0 != String.CompareOrdinal(new_name, old_name) )
            {
              using ( new RhinoDocUndoRecord(doc.RuntimeSerialNumber, Rhino.UI.Localization.LocalizeString("Object Manager node name changed", 1958)) )
              {
                // Stored before the change so that the DisplayData update triggered by QueryData
                // can scroll back to this node.
                m_renamed_node_id = item.Node.FullyQualifiedId;

                var change = item.Node.BeginChange();
                if ( null != change )
                {
                  rename_node_command_succeeded = change.SetParameter("geometry-node-name", name);
                  change.EndChange();
                }
              }
            }
          }
        }
      }
      if ( rename_node_command_succeeded )
      {
        ViewModel?.QueryData(false);
      }

      nodeInRenameMode = false;
    }

    /// <summary>
    /// Redraws the viewports only for a click in the name column on an item that is already
    /// selected, and never while a cell is being edited.
    /// </summary>
    private void OnCellClicked(object sender, GridCellMouseEventArgs e)
    {
      if ( m_tree_grid_view.IsEditing )
      {
        return;
      }
      if ( !( e.Item is ObjectManagerTreeGridItem item ) )
      {
        return;
      }
      var column = e.GridColumn;
      if ( column == null || column.ID == null || !column.ID.Equals("name") )
      {
        return;
      }

      // When right clicking, the right-hand columns stop updating selection. This makes sense
      //  because those columns do not go into an edit mode for a right click.
      //  However, with the left column (name) we do want to go into edit mode. We kill that after
      //  the context menu is drawn if nothing is running.
      //
      if ( !m_tree_grid_view.SelectedItems.Contains(e.Item) )
      {
        return;
      }

      var doc = ViewModel?.Document;
      doc?.Views.Redraw();
    }

    /// <summary>
    /// Rows whose node reports IsSelected but is not selected in the grid get a background blended
    /// toward the selection colour: halfway on Windows, a quarter of the way on macOS. All other
    /// rows use the grid's own background.
    /// </summary>
    private void OnRowFormatting(object sender, GridRowFormatEventArgs e)
    {
      if ( e.Item is ObjectManagerTreeGridItem item )
      {
        var check = item.Node.IsSelected && !m_tree_grid_view.SelectedItems.Contains(item);

        // Set the row color
        if ( check )
        {
          var selected_color = RdkUtilities.SelectedBackgroundColor_MacWin();
          var percent = HostUtils.RunningOnOSX ? 0.25f : 0.5f;
          e.BackgroundColor = Color.Blend(m_tree_grid_view.BackgroundColor, selected_color, percent);
        } else
        {
          e.BackgroundColor = m_tree_grid_view.BackgroundColor;
        }
      }
    }

    /// <summary>
    /// Only sortable columns set the sort column, by display index. The name column is always
    /// sortable, and quick-access columns only for enumerations and strings.
    /// </summary>
    private void OnHeaderClicked(object sender, GridColumnEventArgs e)
    {
      var vm = this.ViewModel;
      if ( null != vm )
      {
        // Set the sorted header flag and the direction.
        if ( null != e.Column && e.Column.Sortable )
        {
          vm.SortColumnIndex = e.Column.DisplayIndex;
        }
      }
    }

    /// <summary>
    /// Ignored while editing or when the grid lacks focus. Delete, and Backspace on macOS, delete
    /// the selected nodes. Escape does nothing and F1 opens help. Letters with no modifier or Shift
    /// only are sent to Rhino's command line; other combinations fall through.
    /// </summary>
    private void OnTreeGridKeyDown(object sender, KeyEventArgs e)
    {
      if ( m_tree_grid_view.IsEditing )
      {
        return;
      }

      if ( m_tree_grid_view.HasFocus == false ) return;

      if ( e.Key == Keys.Delete )
      {
        OnDeleteKeyPressed(e);
      }
      else if ( e.Key == Keys.Backspace && Rhino.Runtime.HostUtils.RunningOnOSX )
      {
        OnDeleteKeyPressed(e);
      }
      else if ( e.Key == Keys.Escape )
      {
        OnEscapeKeyPressed(e);
      }
      else if ( e.Key == Keys.F1 )
      {
        DisplayHelp(sender, e);
      }
      else if ( e.Modifiers == Keys.None || e.Modifiers == Keys.Shift )
      {
        if ( (Keys.A <= e.Key) && (Keys.Z >= e.Key) )
        {
          // Let rhino handle the regular key stokes.
          e.Handled = true;

          // Regular keystrokes will case rhino to call a command, we need to make
          // the editor give up focus so that we don't have a dead lock trying to
          // draw and then run the command.
          var text = e.Key.ToString();
          if ( e.Modifiers == Keys.None )
          {
            text = text.ToLower();
          }
          RhinoApp.SetFocusToMainWindow();
          RhinoApp.SendKeystrokes(text, false);
        }
      }
    }

    /// <summary>
    /// The help button passes a null event, so Handled is set only for the F1 key.
    /// </summary>
    private void DisplayHelp(object sender, KeyEventArgs e)
    {
      var help_url = this.Help;
      if ( !String.IsNullOrEmpty(help_url) )
      {
        if ( null != e )
        {
          e.Handled = true;
        }
        RhinoHelp.Show(help_url);
      }
    }

    private void OnEscapeKeyPressed(KeyEventArgs e)
    {
    }

    /// <summary>
    /// Handlers are detached while deleting, and each selected node's own delete command is
    /// executed one at a time. Items that are not ObjectManagerTreeGridItem are skipped, and the
    /// key counts as handled only when something was selected.
    /// </summary>
    private void OnDeleteKeyPressed(KeyEventArgs e)
    {
      var o_items = m_tree_grid_view.SelectedItems;
      if ( o_items.Count() > 0 )
      {
        // Do not allow events so that we do not get Delete Keystrokes when Rhino decides to purge.
        UnregisterEvents();

        // Delete just one entry at a time.
        var delete_command_id = UnsafeNativeMethods.RhinoObjectManagerNode_GetCommandId(UnsafeNativeMethods.ObjectManager_Node_CommandIds.Delete);
        foreach ( var o_item in o_items )
        {
          if ( o_item is ObjectManagerTreeGridItem t_item )
          {
            var cmd = (t_item.Node.Commands.ToList()).Find(x => x.Id.Equals(delete_command_id));
            if ( null != cmd )
            {
              cmd.Execute();
            }
          }
        }
        RegisterEvents();
        e.Handled = true;
      }
    }
    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);

      if ( e.Key == Keys.Escape )
      {
        OnEscapeKeyPressed(e);
      }
    }

    protected override void OnGotFocus(System.EventArgs e)
    {
      base.OnGotFocus(e);
    }

    protected override void OnLostFocus(System.EventArgs e)
    {
      // Viewports are redrawn when the panel loses focus.
      base.OnLostFocus(e);
      ViewModel?.Document?.Views.Redraw();
    }

    /// <summary>
    /// When one of our Om panels is focused, and then the mouse 
    /// moves over the RhinoViewport, the Rhino Conduit does not properly 
    /// refresh. With a call to redraw, all is well.
    /// </summary>
    private void OnTreeGridLostFocus(object sender, System.EventArgs e)
    {
      if ( HostUtils.RunningOnOSX )
      {
        ViewModel?.Document?.Views.Redraw();
      }
    }

    private void OnItemExpandedCollapsedStateChanged(object sender, TreeGridViewItemEventArgs e)
    {
    }

    #region Tooltips

    /// <summary>
    /// The timer is one-shot: it stops first. It reads the cursor's current position in grid
    /// coordinates and opens a preview only if the same item is still under the cursor; otherwise
    /// any open preview closes.
    /// </summary>
    void OnToolTipTimer(object sender, System.EventArgs e)
    {
      // This is needed in the tooltip handler, 
      // because it is absolutely possible that the mouse is moved so fast 
      // that no mouse_move event is raised
      m_tooltip_timer.Stop();

      var local_point = Eto.Forms.Mouse.Position;
      local_point = m_tree_grid_view.PointFromScreen(local_point);

      var item = GetTreeGridItemAt(local_point);

      if ( null != item && item == m_tooltip_item )
      {
        DisplayPreview(local_point);
      } else
      {
        ClosePreview();
      }
    }

    private void OnPaintTimer(object sender, System.EventArgs e)
    {
      if ( null != m_paintTimer )
      {
        m_paintTimer.Stop();
      }
    }

    /// <summary>
    /// Closes the preview, then stops the timer and forgets the hovered item, so the next hover
    /// starts a fresh delay.
    /// </summary>
    private void StopTooltipTimer()
    {
      ClosePreview();

      m_tooltip_timer.Stop();
      m_tooltip_item = null;
    }

    // Hovering is not handled in the mouse move event,
    // it was causing huge delays.
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
    }

    /// <summary>
    /// Previews are suppressed while dragging or while the grid has a context menu. When the
    /// hovered item changes, the old preview closes and the 1.5-second timer restarts for the new
    /// item; empty space stops it.
    /// </summary>
    private void HandleMouseOverItemPreview(MouseEventArgs e)
    {
      if ( m_dragging || null != m_tree_grid_view.ContextMenu )
      {
        StopTooltipTimer();
        return;
      }

      var tree_item = GetTreeGridItemAt(e.Location);

      if ( m_tooltip_item != tree_item )
      {
        // Tooltip is about to leave tree_item
        m_tooltip_timer.Stop();
        m_tooltip_item = null;
        ClosePreview();

        if ( tree_item != null )
        {
          m_tooltip_item = tree_item;
          m_tooltip_timer.Start();
        }
      }
    }

    /// <summary>
    /// Closes the preview only when the reported location lies outside the grid's size measured
    /// from its origin.
    /// </summary>
    private void OnMouseLeave(object sender, MouseEventArgs e)
    {
      if ( !m_tree_grid_view.Size.Contains(new Point(e.Location)) )
      {
        ClosePreview();
      }
    }

    #endregion

    /// <summary>
    /// Records the press in screen coordinates and disposes any earlier context menu before a new
    /// one can be built. Only the secondary (Alternate) button builds a menu, for the cell under
    /// the cursor.
    /// </summary>
    private void OnMouseDown(object sender, MouseEventArgs e)
    {
      m_start_drag_location = m_tree_grid_view.PointToScreen(e.Location);

      DisposeContextMenu(this.ContextMenu);

      m_tree_grid_view.ContextMenu = null;
      this.ContextMenu = null;

      if ( MouseButtons.Alternate == e.Buttons )
      {
        CreateContextMenu(e.Location);
      }
    }

    /// <summary>
    /// On macOS, a primary click that moves less than 3 screen units on a quick-access cell toggles
    /// its icon through ClickImage. On other platforms the image view's own MouseUp handler does
    /// the toggle.
    /// </summary>
    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      if ( HostUtils.RunningOnOSX && MouseButtons.Primary == e.Buttons && PointF.Empty != m_start_drag_location )
      {
        var distance = m_tree_grid_view.PointToScreen(e.Location).Distance(m_start_drag_location);
        if ( distance < 3.0f )
        {
          var cell = m_tree_grid_view.GetCellAt(e.Location);
          if ( (cell?.Column?.DataCell as VariantCell) is VariantCell variant )
          {
            if ( cell?.Item is ObjectManagerTreeGridItem item )
            {
              variant.ClickImage(item);
            }
          }
        }
      }

      m_start_drag_location = PointF.Empty;
    }

    /// <summary>
    /// Runs the first default command of the node under the cursor, but only in the name column,
    /// only when some item is selected and never during an edit.
    /// </summary>
    private void OnMouseDoubleClick(object sender, MouseEventArgs e)
    {
      if ( m_tree_grid_view.IsEditing )
      {
        return;
      }

      if ( !( m_tree_grid_view.SelectedItem is ObjectManagerTreeGridItem item ) )
      {
        return;
      }

      var cell = m_tree_grid_view.GetCellAt(e.Location);

      if ( null == cell || null == cell.Column || null == cell.Column.ID )
      {
        return;
      }

      if ( false == cell.Column.ID.Equals("name") )
      {
        return;
      }

      if ( !( cell.Item is ObjectManagerTreeGridItem t_item ) )
      {
        return;
      }

      // Prepare for undo/redo
      var doc_id = ViewModel.DocumentId;

      // Go find a command that is the default command
      var commands = t_item.Node.Commands;
      foreach ( var command in commands )
      {
        if ( command.IsDefault )
        {
          e.Handled = true;
          command.Execute();
          break;
        }
      }
    }

    #region Toolbar Buttons

    /// <summary>
    /// The gear button's own mouse-up raises this event before it shows Menu, so the menu is
    /// rebuilt fresh just before it appears.
    /// </summary>
    private void OnMenuButtonClicked(object sender, System.EventArgs e)
    {
      PopulateGearButtonMenu();
    }

    private void OnHelpButtonClicked(object sender, System.EventArgs e)
    {
      DisplayHelp(sender, null);
    }

    #endregion

    /// <summary>
    /// Consumes the deferred selection flag once: it rebuilds sections, redraws the viewports, then
    /// calls the derived hook.
    /// </summary>
    private void OnRhinoAppIdle(object sender, System.EventArgs e)
    {
      if ( m_RowSelectionChanged )
      {
        m_RowSelectionChanged = false;

        UpdateHolderAndSections();

        ViewModel?.Document?.Views.Redraw();

        OnRowSelectionChanged();
      }
    }

    /// <summary>
    /// Walks from the given parent up to the root and visits each ancestor once, tracked by fully
    /// qualified id. Each ancestor's commands for the selection go after a separator. They are also
    /// kept in m_menu_commands so they are disposed with the menu.
    /// </summary>
    private void CreateMenuFromParentCommandsForNodeSelection(RhinoDoc doc, MenuItemCollection menu, ObjectManagerNode parent_node, List<ObjectManagerNode> selected_nodes, List<string> handled_parents)
    {
      if ( null == parent_node )
      {
        return;
      }

      if ( handled_parents.Contains(parent_node.FullyQualifiedId) )
      {
        return;
      }

      handled_parents.Add(parent_node.FullyQualifiedId);

      var commands = parent_node.CommandsForNodes(selected_nodes.ToArray());
      if ( null != commands && commands.Count() > 0 )
      {
        m_menu_commands.AddRange(commands);
        menu.AddSeparator();
        foreach ( var command in commands )
        {
          var items = new List<ObjectManagerNodeCommand>();
          items.Add(command);
          CreateMenu(doc, items, menu, null);
        }
      }

      CreateMenuFromParentCommandsForNodeSelection(doc, menu, parent_node.Parent, selected_nodes, handled_parents);
    }

    /// <summary>
    /// If the right-clicked item is part of the selection, the menu covers all selected nodes;
    /// otherwise it covers only the clicked node.
    /// </summary>
    private void CreateContextMenu(PointF mouse_location)
    {
      DisposeContextMenu(this.ContextMenu);
      m_tree_grid_view.ContextMenu = null;
      this.ContextMenu = null;

      var cell = m_tree_grid_view.GetCellAt(mouse_location);
      if ( null == cell )
      {
        return;
      }

      var cell_item = cell.Item;
      if ( null == cell_item )
      {
        return;
      }

      if ( !( cell_item is ObjectManagerTreeGridItem clicked_item ) )
      {
        return;
      }

      var clicked_node = clicked_item.Node;
      if ( null == clicked_node )
      {
        return;
      }

      var doc = ViewModel?.Document;
      if ( null == doc )
      {
        return;
      }

      var nodes = new List<ObjectManagerNode>();
      var selected_items = m_tree_grid_view.SelectedItems.ToList();
      if ( !selected_items.Contains(clicked_item) )
      {
        nodes.Add(clicked_node);
      } else
      {
        foreach ( var selected_item in selected_items )
        {
          if ( selected_item is ObjectManagerTreeGridItem t_item )
          {
            nodes.Add(t_item.Node);
          }
        }
      }

      if ( nodes.Count < 1 )
      {
        return;
      }

      BuildContextMenu(nodes);
    }

    /// <summary>
    /// Keeps only the (id, menu order) pairs and separator positions common to every node, sorted
    /// by menu order. For each id, the matching command objects from all nodes and their ancestors
    /// go into one menu entry. For example, if N1 offers Rename(10) and Delete(20) and N2 offers
    /// Delete(20) and Hide(30), only Delete is shown.
    /// </summary>
    internal void BuildContextMenu(IEnumerable<ObjectManagerNode> nodes)
    {
      if ( null == nodes )
      {
        return;
      }

      if ( nodes.Count() < 1 )
      {
        return;
      }

      var doc = ViewModel?.Document;
      if ( null == doc )
      {
        return;
      }

      var first_node = nodes.ElementAt(0);
      if ( null == first_node )
      {
        return;
      }

      var command_ids = new List<Tuple<Guid, int>>();
      var separator_indices = new List<int>();
      GetCommandIdsForNode(first_node, nodes, ref command_ids, ref separator_indices);
      if ( command_ids.Count < 1 )
      {
        return;
      }

      // Only keep the commands that all nodes have in common.
      foreach ( var node in nodes.Skip(1) )
      {
        var node_command_ids = new List<Tuple<Guid, int>>();
        var node_separator_indices = new List<int>();
        GetCommandIdsForNode(node, nodes, ref node_command_ids, ref node_separator_indices);
        // Tuples compare by value, so a command matches only when both its id and its menu order
        // are equal. The menu is abandoned as soon as nothing is common.
        command_ids = command_ids.Intersect(node_command_ids).ToList();
        separator_indices = separator_indices.Intersect(node_separator_indices).ToList();
        if ( command_ids.Count < 1 )
        {
          return;
        }
      }

      var sorted_command_ids = command_ids.OrderBy(o => o.Item2).ToList();

      var context_menu = new ContextMenu();
      foreach ( var command_id in sorted_command_ids )
      {
        var commands = new List<ObjectManagerNodeCommand>();
        var handled_nodes = new List<string>();
        foreach ( var node in nodes )
        {
          var node_commands = new List<ObjectManagerNodeCommand>();
          GetCommandsForNode(node, command_id.Item1, nodes, ref handled_nodes, ref node_commands);
          if ( node_commands.Count > 0 )
          {
            commands.AddRange(node_commands);
          }
        }

        // A separator goes in when the number of items already added equals a kept separator
        // position.
        if ( separator_indices.Contains(context_menu.Items.Count) )
        {
          context_menu.Items.AddSeparator();
        }

        if ( commands.Count > 0 )
        {
          var first_command = commands.ElementAt(0);
          if ( null != first_command )
          {
            // With more than one node, an entry is added only when its first command supports
            // multiple selection.
            var supported = nodes.Count() == 1 || first_command.SupportsMultipleSelection;
            if ( supported )
            {
              CreateMenu(doc, commands, context_menu.Items, null);
            }
          }
        }
      }

      if ( context_menu.Items.Count <= 0 )
      {
        context_menu?.Dispose();
        context_menu = null;
        return;
      }

      // The name column is read-only while the menu is open and editable again once it closes.
      context_menu.Opening += (s, e) =>
      {
        InContextMenu = true;
        m_tree_grid_view.Columns[0].Editable = false;
      };

      context_menu.Closed += (s, e) =>
      {
        InContextMenu = false;
        m_tree_grid_view.Columns[0].Editable = true;
      };

      this.ContextMenu = context_menu;
    }

    /// <summary>
    /// Replaces both ref lists. Ids come from the node's non-separator commands, and separator
    /// positions are their indexes among all of its commands. Each ancestor's ids for the node set
    /// are merged in, with its separator indexes moved past the node's own command count. For
    /// example, a node with 3 commands and a parent separator at index 0 records position 3.
    /// </summary>
    internal void GetCommandIdsForNode(ObjectManagerNode node, IEnumerable<ObjectManagerNode> nodes, ref List<Tuple<Guid, int>> cmdIds, ref List<int> seperatorIndex)
    {
      if ( null == node || null == cmdIds )
      {
        return;
      }

      var cmds = node.Commands;
      if ( null == cmds )
      {
        return;
      }

      cmdIds = cmds.Where(x => !x.IsSeparator).Select(x => new Tuple<Guid, int>(x.Id, x.MenuOrder)).ToList();
      seperatorIndex = cmds.Select((v, i) => new { v, i }).Where(x => x.v.IsSeparator).Select(x => x.i).ToList();

      for ( var parent = node.Parent; null != parent; parent = parent.Parent )
      {
        var parent_cmds = parent.CommandsForNodes(nodes.ToArray());
        if ( null != parent_cmds )
        {
          var parent_ids = parent_cmds.Where(x => !x.IsSeparator).Select(x => new Tuple<Guid, int>(x.Id, x.MenuOrder));
          var parent_separators = parent_cmds.Select((v, i) => new { v, i }).Where(x => x.v.IsSeparator).Select(x => x.i + cmds.Count()).ToList();

          cmdIds = cmdIds.Union(parent_ids).ToList();
          seperatorIndex = seperatorIndex.Union(parent_separators).ToList();
        }
      }
    }

    /// <summary>
    /// handledNodes is shared across all nodes for one command id, so a common ancestor adds its
    /// matching command only once. The node's own matching commands replace cmds, and each
    /// unhandled ancestor's matching commands are appended.
    /// </summary>
    internal void GetCommandsForNode(ObjectManagerNode node, Guid idCmd, IEnumerable<ObjectManagerNode> nodes, ref List<string> handledNodes, ref List<ObjectManagerNodeCommand> cmds)
    {
      if ( null == node || null == cmds )
      {
        return;
      }

      handledNodes.Add(node.Id);

      cmds = node.Commands?.Where(x => x.Id.Equals(idCmd)).ToList();

      for ( var parent = node.Parent; null != parent; parent = parent.Parent )
      {
        if ( handledNodes.Contains(parent.Id) )
        {
          continue;
        }

        var parent_cmds = parent.CommandsForNodes(nodes.ToArray())?.Where(x => x.Id.Equals(idCmd));
        if ( null != parent_cmds )
        {
          cmds = cmds.Concat(parent_cmds).ToList();
        }

        handledNodes.Add(parent.Id);
      }
    }

    /// <summary>
    /// Only the first command decides the item kind, its text and its state, but the whole list
    /// goes into one MenuCommand, so one click runs all of them. Separators are added only after a
    /// non-separator item, so none appear first or twice in a row. Subcommands become a submenu
    /// named after the command, built recursively one command at a time.
    /// </summary>
    internal void CreateMenu(RhinoDoc doc, List<ObjectManagerNodeCommand> commands, MenuItemCollection menu_items, RadioMenuItem radio_menu_controller)
    {
      if ( null == menu_items || null == commands )
      {
        return;
      }

      if ( commands.Count == 0 )
      {
        return;
      }

      var cmd = commands[0];
      RadioMenuItem radio_controller = null;
      MenuCommand menu_command = null;

      if ( cmd.IsSeparator )
      {
        if ( menu_items.Count() > 0 )
        {
          var last_item = menu_items.Last();
          if ( null != last_item && !( last_item is SeparatorMenuItem ) )
          {
            menu_items.AddSeparator();
          }
        }
      }
      else if ( cmd.IsCheckbox )
      {
        menu_command = new MenuCommand(this, doc, cmd.Id, commands);
        var check_item = new CheckMenuItem
        {
          Text = cmd.LocalizedName,
          Checked = cmd.State,
          Enabled = cmd.IsEnabled,
          Command = menu_command
        };
        menu_items.Add(check_item);
      }
      else if ( cmd.IsRadioButton )
      {
        menu_command = new MenuCommand(this, doc, cmd.Id, commands);
        if ( null != radio_menu_controller )
        {
          var radio_item = new RadioMenuItem(radio_menu_controller)
          {
            Text = cmd.LocalizedName,
            Checked = cmd.State,
            Enabled = cmd.IsEnabled,
            Command = menu_command
          };
          menu_items.Add(radio_item);
        }
        else
        {
          // The first radio command seen without a controller becomes the controller. Only this
          // command's own subcommands receive it, so they join its group.
          radio_controller = new RadioMenuItem
          {
            Text = cmd.LocalizedName,
            Checked = cmd.State,
            Enabled = cmd.IsEnabled,
            Command = menu_command
          };
          menu_items.Add(radio_controller);
        }
      }
      else
      {
        menu_command = new MenuCommand(this, doc, cmd.Id, commands);
        var enabled = cmd.IsEnabled;
        var usage = enabled ? Rhino.ObjectManager.ObjectManagerImageUsage.Normal : Rhino.ObjectManager.ObjectManagerImageUsage.Disabled;
        var icon = RdkUtilities.ObjectManagerIcon((sz) => cmd.Image(sz, usage), 16);
        var button_item = new ButtonMenuItem
        {
          Text = cmd.LocalizedName,
          Enabled = enabled,
          Image = icon,
          Command = menu_command
        };
        menu_items.Add(button_item);
      }

      // Every created MenuCommand reports back here, so a rename can start cell editing after it
      // runs.
      if ( null != menu_command )
      {
        menu_command.CommandExecuted += OnMenuCommandExecuted;
      }

      var sub_commands = cmd.SubCommands;
      if ( null != sub_commands && sub_commands.Count() > 0 )
      {
        var sub_menu = menu_items.GetSubmenu(cmd.LocalizedName, 0, true, true);
        foreach ( var sub_command in sub_commands )
        {
          var items = new List<ObjectManagerNodeCommand>();
          items.Add(sub_command);
          CreateMenu(doc, items, sub_menu.Items, radio_controller);
        }
      }
    }

    /// <summary>
    /// Rename does not change the node directly: it opens the name cell (column 0) of the first
    /// selected row for editing. When it was started from a context menu, the column is made
    /// editable first, because Opening made it read-only.
    /// </summary>
    private void OnMenuCommandExecuted(object sender, MenuCommand.MenuCommandEventArgs e)
    {
      var rename_command_id = UnsafeNativeMethods.RhinoObjectManagerNode_GetCommandId(UnsafeNativeMethods.ObjectManager_Node_CommandIds.Rename);
      if ( e.CommandId == rename_command_id )
      {
        var row = m_tree_grid_view.SelectedRow;
        if ( row >= 0 )
        {
          if ( InContextMenu )
          {
            m_tree_grid_view.Columns[0].Editable = true;
          }
          m_tree_grid_view.Focus();
          m_tree_grid_view.BeginEdit(row, 0);
        }
      }
    }

    /// <summary>
    /// Eto command that stands for one or more node commands sharing an id, taken from several
    /// nodes. It holds its own copy of the list and disposes those commands when disposed.
    /// </summary>
    internal class MenuCommand : Eto.Forms.Command, IDisposable
    {
      public class MenuCommandEventArgs : System.EventArgs
      {
        internal MenuCommandEventArgs(Guid cmd_id)
        {
          CommandId = cmd_id;
        }

        public Guid CommandId { get; }
      }

      // Raised after the command has been executed.
      public event System.EventHandler<MenuCommandEventArgs> CommandExecuted;
      protected virtual void OnCommandExecuted(MenuCommandEventArgs e)
      {
        CommandExecuted?.Invoke(this, e);
      }

      private ObjectManagerPanel m_panel;
      private Guid m_command_id = Guid.Empty;
      private List<ObjectManagerNodeCommand> m_commands;
      private uint m_docId;
      private bool m_disposed;

      internal MenuCommand(ObjectManagerPanel panel, Rhino.RhinoDoc doc, Guid command_id, List<ObjectManagerNodeCommand> cmds)
      {
        m_docId = doc.RuntimeSerialNumber;
        m_commands = new List<ObjectManagerNodeCommand>(cmds);
        m_command_id = command_id;
        m_panel = panel;
      }
      /// <summary>
      /// A finalizer-driven dispose only empties the list and does not dispose the node commands.
      /// </summary>
      ~MenuCommand()
      {
        Dispose(false);
      }
      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

      protected void Dispose(bool disposing)
      {
        if ( false == m_disposed )
        {
          m_disposed = true;

          if ( disposing )
          {
            foreach ( var c in m_commands )
            {
              c.Dispose();
            }
          }
          m_commands.Clear();
        }
      }

      /// <summary>
      /// Rename commands are not executed here; OnMenuCommandExecuted starts an edit instead. All
      /// other commands run in list order under one undo record, between the native
      /// selection-counter start and stop calls. The conduit is off during the UserText command.
      /// CommandExecuted is raised in every case.
      /// </summary>
      protected override void OnExecuted(System.EventArgs e)
      {
        base.OnExecuted(e);

        if ( 0 == m_commands.Count )
        {
          return;
        }

        var rename_command_id = UnsafeNativeMethods.RhinoObjectManagerNode_GetCommandId(UnsafeNativeMethods.ObjectManager_Node_CommandIds.Rename);
        if ( m_command_id != rename_command_id )
        {
          var notes_command_id = UnsafeNativeMethods.RhinoObjectManagerNode_GetCommandId(UnsafeNativeMethods.ObjectManager_Node_CommandIds.UserText);
          var is_notes = notes_command_id == m_command_id;

          if ( is_notes )
          {
            m_panel.m_displayConduit.Enabled = false;
          }
          UnsafeNativeMethods.RhinoObjectManager_StartObjectSelectionCounter();

          using ( new RhinoDocUndoRecord(m_docId, Rhino.UI.Localization.LocalizeString("Object Manager node changed", 2075)) )
          {
            var commands = m_commands.ToList();
            foreach ( var cmd in commands )
            {
              if ( null != cmd )
              {
                cmd.Execute();
              }
            }
          }
          UnsafeNativeMethods.RhinoObjectManager_StopObjectSelectionCounter();
          if ( is_notes )
          {
            m_panel.m_displayConduit.Enabled = true;
          }
        }

        OnCommandExecuted(new MenuCommandEventArgs(m_command_id));

        // Keeps this instance reachable until the method ends, so the finalizer cannot empty
        // m_commands while they are executing.
        GC.KeepAlive(this);
      }

      /// <summary>
      /// Enabled only when every wrapped command is present and enabled; an empty list reports
      /// true. The setter only stores the value in the base.
      /// </summary>
      public override bool Enabled
      {
        get
        {
          foreach ( var c in m_commands )
          {
            if ( null == c )
            {
              return false;
            }

            if ( !c.IsEnabled )
            {
              return false;
            }
          }
          return true;
        }
        set
        {
          // Default behavior. Leaving in this override just in case
          // we need to go deeper.
          base.Enabled = value;
        }
      }
    }

    /// <summary>
    /// Custom cell that shows one quick-access property, picked by its index, for each row. One
    /// instance serves many rows, so TreeGridItem holds whichever item it last created, configured
    /// or resolved from a click, and Value reads and writes that item.
    /// </summary>
    private class VariantCell : CustomCell
    {
      public VariantCell(int index, uint docId)
      {
        NodePropertyIndex = index;
        DocumentId = docId;
      }
      public int NodePropertyIndex { get; set; } = -1;

      private Variant m_value = new Variant();

      public ObjectManagerTreeGridItem TreeGridItem { get; set; }

      public uint DocumentId { get; private set; }

      /// <summary>
      /// The getter returns the node's parameter, or null when the index has no property. The
      /// setter writes only editable properties, through a node change under an undo record, and
      /// checks the index against the change's own property list.
      /// </summary>
      private object Value
      {
        get
        {
          var prop = Property(TreeGridItem);
          if ( null == prop ) return null;
          return TreeGridItem.Node.GetParameter(prop.ParameterName);
        }
        set
        {
          if ( false == Editable ) return;
          var item = TreeGridItem;
          if ( null == item ) return;
          var node = item.Node;
          if ( null == node ) return;

          using (new RhinoDocUndoRecord(DocumentId, Rhino.UI.Localization.LocalizeString("Object Manager node property changed", 1963)))
          {
            var change = node.BeginChange();
            var qPropsB = change.QuickAccessProperties;
            if ( null != qPropsB && NodePropertyIndex < qPropsB.Count() )
            {
              var prop = qPropsB[NodePropertyIndex];
              change.SetParameter(prop.ParameterName, value);
            }

            change.EndChange();
          }
        }
      }

      private bool Editable
      {
        get
        {
          var prop = Property(TreeGridItem);
          if ( null == prop )
          {
            return false;
          }

          return prop.Editable;
        }
      }

      /// <summary>
      /// Returns null for rows that are not Object Manager items, so those rows get no control.
      /// </summary>
      protected override Control OnCreateCell(CellEventArgs args)
      {
        if ( !( args.Item is ObjectManagerTreeGridItem item ) )
        {
          return null;
        }

        TreeGridItem = item;

        // Store this off for mouse events that may happen. 
        // We cannot change this on the fly because when the control is created,
        // it will capture this entry, but the tree item is dynamic.
        return Create(item);
      }

      /// <summary>
      /// Create builds a new control every time, so the panel's content is replaced on each
      /// configure for the row now bound.
      /// </summary>
      protected override void OnConfigureCell(Eto.Forms.CellEventArgs args, Control control)
      {
        base.OnConfigureCell(args, control);

        if ( !( args.Item is ObjectManagerTreeGridItem item ) )
        {
          return;
        }

        // Store this off for mouse events that may happen. 
        // We cannot change this on the fly because when the control is created,
        // it will capture this entry, but the tree item is dynamic.
        TreeGridItem = item;

        if ( control is Panel panel )
        {
          var c = Create(item);
          if ( panel.Content != c )
          {
            TreeGridItem = item;
            // Update the content. 
            panel.Content = c;
            panel.Invalidate();
          }
        }
      }

      /// <summary>
      /// Uses the property Guid as the cell identifier, so recycled cell controls are only shared
      /// between cells showing the same property.
      /// </summary>
      protected override string OnGetIdentifier(CellEventArgs args)
      {
        if ( args.Item is ObjectManagerTreeGridItem item )
        {
          var prop = Property(item);
          if ( null != prop )
          {
            return prop.Id.ToString();
          }
        }

        return base.OnGetIdentifier(args);
      }

      /// <summary>
      /// Chooses a control by the parameter's variant type. Booleans get an icon or a check box and
      /// enumerations a label. Strings get a label only when the property is read-only, and None
      /// gets a disabled empty image view. Values that are not IConvertible get an empty Panel, and
      /// other types get null. Text and boolean content is wrapped in a Panel so OnConfigureCell
      /// can swap it.
      /// </summary>
      Eto.Forms.Control Create(ObjectManagerTreeGridItem treeGridItem)
      {
        if ( null == treeGridItem ) return null;
        var prop = Property(treeGridItem);
        if ( null == prop ) return null;

        var obj = treeGridItem.Node.GetParameter(prop.ParameterName);
        if ( !( obj is System.IConvertible conv ) )
        {
          return new Panel();
        }

        var var = new Variant(conv);
        if ( null == var )
        {
          return null;
        }

        Control content = null;

        if ( Variant.Types.Bool == var.Type )
        {
          content = CreateCellBoolean(prop);
        } else if ( Variant.Types.Enumeration == var.Type )
        {
          content = CreateCellTextBox(prop);
        } else if ( Variant.Types.String == var.Type )
        {
          if ( !prop.Editable )
          {
            content = CreateCellTextBox(prop);
          } else
          {
            return null;
          }
        } else
        {
          // New colors were coming across as null which was causing issues with the color detail display.
          // We need to catch the empty case and force something valid.
          // the RDK primary UI relies on Variant detail display for the object manager advanced details.
          if ( Variant.Types.None == var.Type )
          {
            var panel = new ImageView();
            panel.Enabled = false;
            return panel;
          }

          return null;
        }

        if ( null != content )
        {
          return new Panel { Content = content };
        }

        return null;
      }

      /// <summary>
      /// When the property supplies an icon at m_imageSize, an image view is returned that toggles
      /// on click. Without one, a check box bound to the property's display name is used. Both are
      /// disabled for read-only properties.
      /// </summary>
      private Eto.Forms.Control CreateCellBoolean(ObjectManagerNodeQuickAccessProperty property)
      {
        if ( null == TreeGridItem ) return null;

        var obj = TreeGridItem.Node.GetParameter(property.ParameterName);
        if ( !( obj is System.IConvertible conv ) ) return null;

        var icon = RdkUtilities.ObjectManagerIcon((sz) => property.Image(sz, Rhino.ObjectManager.ObjectManagerImageUsage.Normal), m_imageSize);
        if ( null != icon )
        {
          var imageView = new ImageView();
          imageView.Image = icon;
          imageView.ToolTip = TreeGridItem.Node.ToolTip;
          if ( property.Editable && property.ParameterName == "block-def-linked-file-update" )
          {
            imageView.ToolTip = Rhino.UI.Localization.LocalizeString("The linked file has changed. Click to update the block definition.", 2264);
          }

          // On macOS this handler is not attached; the panel's OnMouseUp calls ClickImage instead.
          if ( !HostUtils.RunningOnOSX )
            imageView.MouseUp += OnMouseUp;

          imageView.Enabled = property.Editable;
          return imageView;
        } else
        {
          var is_on = conv.ToBoolean(System.Globalization.CultureInfo.InvariantCulture);

          var check = new CheckBox();
          check.BindDataContext(c => c.ToolTip, (ObjectManagerTreeGridItem i) => Tooltip(i), DualBindingMode.OneWay);
          check.Checked = is_on;
          check.CheckedChanged += OnCheckedChanged;
          check.Enabled = property.Editable;

          return check;
        }
      }

      /// <summary>
      /// Only read-only enumeration and string values get a label, centred and coloured with
      /// Rhino's enabled-text paint colour; everything else returns null.
      /// </summary>
      private Eto.Forms.Control CreateCellTextBox(ObjectManagerNodeQuickAccessProperty property)
      {
        if ( null == TreeGridItem ) return null;

        var obj = TreeGridItem.Node.GetParameter(property.ParameterName);
        if ( null == obj ) return null;

        var var = new Variant(obj);
        if ( null == var ) return null;

        if ( Variant.Types.Enumeration != var.Type && Variant.Types.String != var.Type )
        {
          return null;
        }

        if ( property.Editable )
        {
          return null;
        }

        var label = new Label
        {
          Text = var.ToString(null),  
          Wrap = WrapMode.None, 
          TextAlignment = TextAlignment.Center,
          TextColor = Rhino.UI.EtoExtensions.ToEto(ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.TextEnabled))
        };
        label.BindDataContext(c => c.ToolTip, (ObjectManagerTreeGridItem i) => Tooltip(i), DualBindingMode.OneWay);
        return label;
      }

      /// <summary>
      /// Resolves the row from the control's DataContext because this one cell serves every row. It
      /// then flips the stored parameter value rather than trusting the check box's new state.
      /// </summary>
      private void OnCheckedChanged(object sender, System.EventArgs e)
      {
        if ( sender is Control control && control.DataContext is ObjectManagerTreeGridItem clicked ) TreeGridItem = clicked;
        var obj = Value;
        if ( null != obj )
        {
          var is_on = System.Convert.ToBoolean(obj);
          Value = !is_on;
        }
      }

      private void OnMouseUp(object sender, MouseEventArgs e)
      {
        if ( sender is Control control && control.DataContext is ObjectManagerTreeGridItem clicked ) TreeGridItem = clicked;
        var obj = Value;
        if ( null != obj )
        {
          var is_on = System.Convert.ToBoolean(obj);
          Value = !is_on;
        }
      }

      /// <summary>
      /// Toggles only editable boolean properties that supply an icon. The icon is created just to
      /// check that it exists and is then disposed. OnMouseUp receives a null sender, so its
      /// DataContext test fails and the TreeGridItem set here is the one toggled.
      /// </summary>
      internal void ClickImage(ObjectManagerTreeGridItem item)
      {
        var prop = Property(item);
        if ( null == prop || !prop.Editable ) return;

        var obj = item.Node.GetParameter(prop.ParameterName);
        if ( !( obj is System.IConvertible conv ) ) return;

        var var = new Variant(conv);
        if ( Variant.Types.Bool != var.Type ) return;

        // If the icon won't be set due to overloaded icon size in OM when going between different Rh6 versions, 
        // then this may not do anything.
        using ( var icon = RdkUtilities.ObjectManagerIcon((sz) => prop.Image(sz, Rhino.ObjectManager.ObjectManagerImageUsage.Normal), m_imageSize) )
        {
          if ( null == icon )
          {
            return;
          }
        }
        TreeGridItem = item;
        OnMouseUp(this, null);
      }

      /// <summary>
      /// The tooltip is the property's display name, or empty when the index has no property.
      /// </summary>
      private string Tooltip(ObjectManagerTreeGridItem item)
      {
        var prop = Property(item);
        if ( null == prop ) return "";
        return prop.DisplayName;
      }

      /// <summary>
      /// Returns null when the node has no quick-access properties or too few of them for this
      /// column's index.
      /// </summary>
      private ObjectManagerNodeQuickAccessProperty Property(ObjectManagerTreeGridItem item)
      {
        var qProps = item.Node.QuickAccessProperties;
        if ( null != qProps && NodePropertyIndex < qProps.Count() )
        {
          return qProps[NodePropertyIndex];
        }
        return null;
      }
      /// <summary>
      /// Icons are 16 on Windows and 20 elsewhere.
      /// </summary>
      private int m_imageSize = Rhino.Runtime.HostUtils.RunningOnWindows ? 16 : 20;

    }
    /// <summary>
    /// Image button that shows its Menu directly below itself on mouse-up, after the base raises
    /// MouseUp so subscribers can rebuild the menu first.
    /// </summary>
    private class HamburgerCtrlWithMenu : ImageButton
    {
      public HamburgerCtrlWithMenu(string resource, string tooltip) : base(resource, tooltip)
      {
      }

      public ContextMenu Menu { get; set; }

      protected override void OnMouseUp(MouseEventArgs e)
      {
        base.OnMouseUp(e);

        Menu?.Show(this, new PointF(0, this.Height));
      }
    }

    /// <summary>
    /// Returns an item only for a location over the name column; anything else gives null.
    /// </summary>
    private ObjectManagerTreeGridItem GetTreeGridItemAt(PointF location)
    {
      var cell = m_tree_grid_view.GetCellAt(location);

      if ( null != cell && null != cell.Column && null != cell.Column.ID && cell.Column.ID.Equals("name") )
      {
        return cell.Item as ObjectManagerTreeGridItem;
      }
      return null;
    }

    /// <summary>
    /// Renders the hovered node's preview as a square of the saved size. If the node gives no
    /// bitmap, any open preview closes. If the same node is already shown, nothing changes;
    /// otherwise the old form closes and a new one opens at the cursor's screen position.
    /// </summary>
    private void DisplayPreview(PointF location)
    {
      bool preview_displayed = false;
      if ( ViewModel is object )
      {
        var item = GetTreeGridItemAt(location);
        if ( null != item )
        {
          var size = new System.Drawing.Size(AdvancedSettings.Size, AdvancedSettings.Size);
          var bitmap = item.Node.Preview(size);
          if ( bitmap is object )
          {
            var image = bitmap.ToEto();
            preview_displayed = true;
            if ( null == m_current_preview_node || false == m_current_preview_node.IsEqual(item.Node) )
            {
              // Never display a new preview while we are showing a current one. 
              ClosePreview();

              m_current_preview_node = item.Node;

              var pt = new PointF(location.X, location.Y);
              var screen_point = m_tree_grid_view.PointToScreen(pt);

              m_preview_form = new PreviewForm(item.Node, image);
              m_preview_form.Location = new Point(screen_point);
              m_preview_form.Show();
            }
          }
        }
      }

      if ( !preview_displayed )
      {
        ClosePreview();
      }
    }

    /// <summary>
    /// DelayedClose only sets a flag, and the form's own timer closes it within about 0.2 seconds.
    /// The panel forgets the form and the node at once.
    /// </summary>
    private void ClosePreview()
    {
      if ( null != m_preview_form )
      {
        var f = m_preview_form;
        f.DelayedClose();
      }

      m_preview_form = null;
      m_current_preview_node = null;
    }


    /// <summary>
    /// Disposes the previous gear menu and its commands, which also empties m_menu_commands. It
    /// rebuilds the fixed items with Collapse All before Expand All, then adds any commands from
    /// the derived panel.
    /// </summary>
    private void PopulateGearButtonMenu()
    {
      DisposeContextMenu(m_menuButton.Menu);
      m_menuButton.Menu = new ContextMenu();
      m_menuButton.Menu.Items.Clear();

      // Collapse/Expand all.
      var expand_items_menu = new ButtonMenuItem { Text = Rhino.UI.Localization.LocalizeString("Expand All", 1960) };
      expand_items_menu.Click += (sender, e) =>
      {
        CollapseExpandItems(true);
      };

      var collapse_items_menu = new ButtonMenuItem { Text = Rhino.UI.Localization.LocalizeString("Collapse All", 1961) };
      collapse_items_menu.Click += (sender, e) =>
      {
        CollapseExpandItems(false);
      };

      m_menuButton.Menu.Items.Add(collapse_items_menu);
      m_menuButton.Menu.Items.Add(expand_items_menu);
      m_menuButton.Menu.Items.AddSeparator();

      // Select from viewport.
      var select_from_viewport_item = new ButtonMenuItem { Text = Rhino.UI.Localization.LocalizeString("Get selection from viewport", 1962) };
      select_from_viewport_item.Click += (sender, e) =>
      {
        GetSelectionFromViewport();
      };
      m_menuButton.Menu.Items.Add(select_from_viewport_item);
      // Purge unused block definitions
      var purge_unused_block_defs_item = new ButtonMenuItem { Text = Rhino.UI.Localization.LocalizeString("Purge unused block definitions", 2038) };
      purge_unused_block_defs_item.Click += (sender, e) =>
      {
        PurgeUnusedBlockDefinitions();
      };
      m_menuButton.Menu.Items.Add(purge_unused_block_defs_item);

      var export_linked_block_defs = new ButtonMenuItem { Text = Rhino.UI.Localization.LocalizeString("Export linked block definitions", 2069) };
      export_linked_block_defs.Click += (sender, e) =>
      {
        ExportLinkedBlockDefinitions();
      };
      m_menuButton.Menu.Items.Add(export_linked_block_defs);

      // Panel Settings
      var doc = ViewModel.Document;
      if ( null != doc )
      {
        var comm = ProvideGearButonCommandsForMenu;
        if ( comm.Count() > 0 )
        {
          m_menuButton.Menu.Items.AddSeparator();
          var m_menu_commands = new List<ObjectManagerNodeCommand>(comm);
          foreach ( var cmd in m_menu_commands )
          {
            var items = new List<ObjectManagerNodeCommand>();
            items.Add(cmd);

            CreateMenu(doc, items, m_menuButton.Menu.Items, null);
          }
        }
      }
    }

    /// <summary>
    /// Sets Expanded on every item, recursively, with layout suspended, then reloads the rows.
    /// Afterwards it tells the view model to refresh its cache of expanded nodes.
    /// </summary>
    private void CollapseExpandItems(bool expand)
    {
      m_tree_grid_view.SuspendLayout();

      var i_items = m_tree_grid_view.DataStore as TreeGridItemCollection;
      foreach ( var item in i_items )
      {
        if ( item is ObjectManagerTreeGridItem t_item )
        {
          CollapseExpandItems(t_item, expand);
        }
      }
      m_tree_grid_view.ResumeLayout();
      m_tree_grid_view.ReloadData();

      ViewModel?.UpdateExapndedNodesCache();
    }

    private void CollapseExpandItems(ObjectManagerTreeGridItem treeItem, bool expand)
    {
      if ( treeItem == null )
      {
        return;
      }

      treeItem.Expanded = expand;

      var cObjects = treeItem.Children;
      if ( cObjects == null ) return;

      foreach ( var o_child in cObjects )
      {
        if ( o_child is ObjectManagerTreeGridItem t_child )
        {
          CollapseExpandItems(t_child, expand);
        }
      }
    }

    /// <summary>
    /// Collects the rows of nodes already selected in the document. If there are none, it asks the
    /// user to pick block instances and scans again. Setting SelectedRows raises the normal
    /// selection path to the view model, and the grid scrolls to the lowest selected row number.
    /// </summary>
    private void GetSelectionFromViewport()
    {
      var i_items = m_tree_grid_view.DataStore as TreeGridItemCollection;
      if ( i_items != null )
      {
        var selected_rows = new List<int>();
        GetSelectionFromViewport(i_items, selected_rows);

        if ( selected_rows.Count <= 0 )
        {
          var doc = ViewModel?.Document;
          if ( doc != null )
          {
            if ( SelectBlockInstancesFromViewport(doc) == Result.Success )
            {
              GetSelectionFromViewport(i_items, selected_rows);
            }
          }
        }

        m_tree_grid_view.SelectedRows = selected_rows;
        InvalidateTreeGridView();
        if ( 0 < selected_rows.Count )
        {
          selected_rows.Sort();
          m_tree_grid_view.ScrollToRow(selected_rows[0]);
        }
      }
    }

    /// <summary>
    /// Expands every ancestor of a selected node before calling RowIndex, because RowIndex only
    /// counts expanded rows. It goes into all children, collapsed or not.
    /// </summary>
    private void GetSelectionFromViewport(TreeGridItemCollection nodes, List<int> selectedRows)
    {
      foreach ( var t_node in nodes )
      {
        if ( t_node is ObjectManagerTreeGridItem tg_node )
        {
          if ( tg_node.Node.IsSelected )
          {
            for ( var parent = tg_node.Parent as ObjectManagerTreeGridItem; null != parent; parent = parent.Parent as ObjectManagerTreeGridItem )
            {
              //Expand the tree up to the selected node (and its parents)
              parent.Expanded = true;
            }

            var row_index = RowIndex(tg_node.Node);
            if ( row_index >= 0 )
            {
              selectedRows.Add(row_index);
            }
          }

          if ( tg_node.Count > 0 )
          {
            GetSelectionFromViewport(tg_node.Children, selectedRows);
          }
        }
      }
    }

    /// <summary>
    /// Asks for at least one block instance with no upper limit, allowing pre-selection and keeping
    /// objects selected on exit. It returns Cancel unless objects were picked. Picks that include a
    /// component index select that subobject instead of the whole object.
    /// </summary>
    private Result SelectBlockInstancesFromViewport(RhinoDoc doc)
    {
      if ( null == doc )
      {
        return Result.Failure;
      }

      var get_blockInstance = new Rhino.Input.Custom.GetObject();

      get_blockInstance.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Select block instances", 1824));
      get_blockInstance.GeometryFilter = ObjectType.InstanceReference;
      get_blockInstance.EnableUnselectObjectsOnExit(false);
      get_blockInstance.EnablePreSelect(true, false);
      get_blockInstance.AcceptNothing(false);

      if ( Rhino.Input.GetResult.Object != get_blockInstance.GetMultiple(1, 0) )
      {
        return Result.Cancel;
      }

      if ( get_blockInstance.ObjectCount <= 0 )
      {
        return Result.Failure;
      }

      foreach ( ObjRef objRef in get_blockInstance.Objects() )
      {
        if ( objRef.GeometryComponentIndex.IsUnset() )
        {
          objRef.Object().Select(true);
        } else
        {
          objRef.Object().SelectSubObject(objRef.GeometryComponentIndex, true, true);
        }
      }

      doc.Views.Redraw();
      return Result.Success;
    }

    /// <summary>
    /// Passes each definition not marked deleted to the native purge helper, all under one undo
    /// record. The helper's count output is not used.
    /// </summary>
    private void PurgeUnusedBlockDefinitions()
    {
      var doc = ViewModel?.Document;
      if ( null != doc )
      {
        using ( new RhinoDocUndoRecord(doc, Rhino.UI.Localization.LocalizeString("Block Definitions purged", 2039)) )
        {
          foreach ( var defintion in doc.InstanceDefinitions )
          {
            if ( !defintion.IsDeleted )
            {
              var num = 0;
              UnsafeNativeMethods.RHC_PurgeBlockDefinitionHelper(doc.RuntimeSerialNumber, defintion.ConstPointer(), ref num);
            }
          }
        }
      }
    }

    private void ExportLinkedBlockDefinitions()
    {
      var doc = ViewModel?.Document;
      if ( null != doc )
      {
        RhinoApp.RunScript(doc.RuntimeSerialNumber, "_ExportLinkedBlocks", false);
      }
    }

    private void OmImageButtonMouseDown(object sender, MouseEventArgs e)
    {
      var vm = ViewModel;
      if ( null == vm )
      {
        return;
      }
    }

    #region DragandDrop
    #region DragandDrop Overrides

    private void HandleMouseDown(object sender, MouseEventArgs e)
    {
      // Local position of the press, used for the DragOffset distance test in HandleMouseMove.
      m_startLocation = e.Location;
    }

    /// <summary>
    /// Starts a drag only with the primary button held, outside an edit and not already dragging.
    /// The pointer must be 3 or more screen units from the press, over the name column, on a
    /// draggable node. Only the node under the cursor is dragged, not the whole selection.
    /// </summary>
    private void HandleMouseMove(object sender, MouseEventArgs e)
    {
      var vm = ViewModel;
      if ( vm == null )
      {
        return;
      }

      // TECH-68411: Deselect all Layers prevents dragging
      if ( m_tree_grid_view.IsEditing )
      {
        return;
      }

      // Release mouse button during drag operation.
      if ( e.Buttons != MouseButtons.Primary )
      {
        // Any move without the primary button, such as the first move after a drop, ends the
        // dragging state.
        m_dragging = false;
      }
      if ( m_dragging )
      {
        return; // Don't allow reentering this method during dragging. This causes crashes.
      }

      bool may_drag = m_startLocation.Distance(e.Location) >= m_drag_offset;
      // This handler is attached only to the tree grid, so the sender test always passes and the
      // 3-unit screen-distance check below is the one that applies.
      if ( sender is Eto.Forms.TreeGridView )
      {
        may_drag = true; // We want to allow empty rows in the om to be dragable.
      }
      if ( e.Buttons == MouseButtons.Primary && may_drag )
      {
        if ( m_start_drag_location == PointF.Empty ) return;

        var cur_startLocation = ( (Control)sender ).PointToScreen(e.Location);
        var delta = System.Math.Abs(cur_startLocation.Distance(m_start_drag_location));
        if ( delta < 3.0 ) return;
        var cell = m_tree_grid_view.GetCellAt(e.Location);
        if ( null == cell || null == cell.Column || null == cell.Column.ID )
        {
          return;
        }
        if ( false == cell.Column.ID.Equals("name") )
        {
          return;
        }

        var t_node = cell.Item as ObjectManagerTreeGridItem;
        if ( null == t_node )
        {
          return;
        }

        if ( false == t_node.Node.IsDragable )
        {
          return;
        }

        DataObject data = new DataObject();

        var selected_node = new List<ObjectManagerNode>();
        selected_node.Add(t_node.Node);

        var drag_data = new ObjectManagerDragData(selected_node);
        var buffer_size = drag_data.BufferSize();
        // The serialized buffer is copied into the DataObject only when it is non-empty. The drag
        // data is disposed afterwards either way.
        if ( buffer_size > 0 )
        {
          var buffer = drag_data.Buffer();
          data.SetData(buffer, drag_data.DataId());
        }
        drag_data.Dispose();

        m_dragging = true;
        m_tree_grid_view.DoDragDrop(data, DragEffects.All);
        //Have to give focus back to the om so that irl will behave. Sometimes, it will give focus to 
        //somewhere else like it will adjust grips for a renderpicture.
        m_tree_grid_view.Focus();

        e.Handled = true;
      }
    }

    /// <summary>
    /// Every drag event reports no effect, so nothing can be dropped onto the grid.
    /// </summary>
    private void SetCopyLinkEffects(object sender, DragEventArgs e)
    {
      // No drop operation is supported.
      e.Effects = DragEffects.None;
    }

    private void HandleDragEnter(object sender, DragEventArgs e)
    {
      SetCopyLinkEffects(sender, e);
    }

    private void HandleDragLeave(object sender, DragEventArgs e)
    {
      SetCopyLinkEffects(sender, e);
    }

    private void HandleDragOver(object sender, DragEventArgs e)
    {
      SetCopyLinkEffects(sender, e);
    }

    private void HandleDragDrop(object sender, DragEventArgs e)
    {

    }

    #endregion

    /// <summary>
    /// AllowDrop also shows whether the handlers are attached, so a repeated call neither attaches
    /// them twice nor removes handlers that were never added. Removing with new delegate instances
    /// works because delegates compare equal by target and method.
    /// </summary>
    private void EnableDisableDragDrop(Control control, bool allow)
    {
      if ( allow )
      {
        if ( false == control.AllowDrop )
        {
          control.MouseDown += new EventHandler<MouseEventArgs>(HandleMouseDown);
          control.MouseMove += new EventHandler<MouseEventArgs>(HandleMouseMove);
          control.DragEnter += new EventHandler<DragEventArgs>(HandleDragEnter);
          control.DragLeave += new EventHandler<DragEventArgs>(HandleDragLeave);
          control.DragOver += new EventHandler<DragEventArgs>(HandleDragOver);
          control.DragDrop += new EventHandler<DragEventArgs>(HandleDragDrop);
        }
      } else
      {
        if ( control.AllowDrop )
        {
          control.MouseDown -= new EventHandler<MouseEventArgs>(HandleMouseDown);
          control.MouseMove -= new EventHandler<MouseEventArgs>(HandleMouseMove);
          control.DragEnter -= new EventHandler<DragEventArgs>(HandleDragEnter);
          control.DragLeave -= new EventHandler<DragEventArgs>(HandleDragLeave);
          control.DragOver -= new EventHandler<DragEventArgs>(HandleDragOver);
          control.DragDrop -= new EventHandler<DragEventArgs>(HandleDragDrop);
        }
      }

      control.AllowDrop = allow;
    }
    #endregion DragandDrop
    #endregion

    /// <summary>
    /// Skips any section whose Id is already present, so UpdateHolderAndSections can add sections
    /// for the same nodes again and again without duplicates.
    /// </summary>
    private class ObjectManagerHolder : EtoCollapsibleSectionHolder
    {
      protected override void AddSectionToContainer(ICollapsibleSection section)
      {
        foreach ( var s in base.Sections )
        {
          if ( s.Id == section.Id )
          {
            // Do not readd any existing panels.
            return;
          }
        }

        base.AddSectionToContainer(section);
      }
    }

    /// <summary>
    /// Borderless, non-activating hover window that shows a node's preview image, "Name: " plus the
    /// node's localized name, and the node's "block-def-link-info" text when it has one. Its
    /// context menu offers size choices that are saved to persistent settings.
    /// </summary>
    private class PreviewForm : Form
    {
      private ObjectManagerNode m_node;
      private UITimer _timer;
      private bool m_close = false;
      public PreviewForm(ObjectManagerNode node, Bitmap image)
      {
        m_node = node;

        this.ShowInTaskbar = false;
        this.WindowState = WindowState.Normal;
        this.WindowStyle = WindowStyle.None;
        this.ShowActivated = false;
        this.Maximizable = false;
        this.Minimizable = false;
        this.Padding = 0;
        this.Resizable = false;

        var local = "";
        // Find out what linked file we are connected to.
        {
          var info = node.GetParameter("block-def-link-info") as System.IConvertible;
          if ( null != info )
          {
            var var = new Variant(info);
            if ( null != var )
            {
              // The link-info parameter is used only when it is IConvertible, and it is turned to
              // text through a Variant.
              local = var.ToString(null);
            }
          }
        }
        var desc = Rhino.UI.Localization.LocalizeString("Name: ", 1964) + node.LocalizedName + Environment.NewLine + local;

        m_imageView.Image = image;
        var label = new Label
        {
          Text = desc,
          TextAlignment = TextAlignment.Left,
          VerticalAlignment = VerticalAlignment.Center,
          TextColor = SystemColors.DisabledText
        };

        var layout = new TableLayout
        {
          Padding = new Padding(5),
          Spacing = new Eto.Drawing.Size(0, 2),
          Rows =
          {
            new TableRow(m_imageView),
            new TableRow(label)
          }
        };        

        var border_panel = new PanelWithBorder
        {
          BorderColor = SystemColors.DisabledText,
          BorderThickness = 1,
          BackgroundColor = SystemColors.ControlBackground,
          Content = layout
        };


        this.Content = border_panel;


        var sett = new ObjectManagerPersistentSettings();
        sett.ReadFromSettings();

        // When the menu closes, a fresh menu replaces it so its check marks match the saved size,
        // and the node preview is rendered again into the image view.
        var cm = CreateContextMenu();
        if ( null != cm )
        {
          cm.Closed += (object sender, EventArgs e) =>
          {
            var context_menu = CreateContextMenu();
            if ( null != context_menu )
            {
              this.ContextMenu = context_menu;
            }

            var size = new System.Drawing.Size(sett.Size, sett.Size);
            var bitmap = m_node.Preview(size);
            if ( bitmap is object )
            {
              var preview_image = bitmap.ToEto();
              m_imageView.Image = preview_image;
            }
          };
        }
        this.ContextMenu = cm;
      }

      /// <summary>
      /// Starts from the menu that the persistent settings supply and returns null when they supply
      /// none. It adds Small, Medium and Large items for sizes 100, 200 and 300, with the item
      /// equal to the saved size checked. Clicking an item saves its size.
      /// </summary>
      private ContextMenu CreateContextMenu()
      {
        var sett = new ObjectManagerPersistentSettings();
        sett.ReadFromSettings();

        var cm = sett.ContextMenu();
        if ( null != cm )
        {
          cm.Items.AddSeparator();

          var size_items = new List<(int, string)>()
          {
            (100, Rhino.UI.Localization.LocalizeString("Small", 1965)),
            (200, Rhino.UI.Localization.LocalizeString("Medium", 1966)),
            (300, Rhino.UI.Localization.LocalizeString("Large", 1967))
          };

          foreach ( var s in size_items )
          {
            var menuItem = new CheckMenuItem
            {
              Text = s.Item2,
              Tag = s.Item1,
              Checked = ( s.Item1 == sett.Size )
            };

            menuItem.Click += (object sender, EventArgs e) =>
            {
              sett.Size = (int)menuItem.Tag;
              sett.SaveToSettings();
            };
            cm.Items.Add(menuItem);
          }
        }
        return cm;
      }

      public void DelayedClose()
      {
        m_close = true;
      }

      /// <summary>
      /// Polls the close flag every 0.2 seconds and closes the form once DelayedClose has set it.
      /// </summary>
      protected override void OnShown(EventArgs e)
      {
        base.OnShown(e);

        _timer = new UITimer { Interval = 0.2 };
        _timer.Elapsed += (s, e1) =>
        {
          if ( m_close )
          {
            _timer.Stop();
            this.Close();
          }
        };
        _timer.Start();
      }

      /// <summary>
      /// Field initializers run before the constructor body, so this image view already exists when
      /// the constructor assigns its image.
      /// </summary>
      private ImageView m_imageView = new ImageView();
    }
  }
}
