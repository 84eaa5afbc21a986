/*
 * Shows the post effects of one type, chosen by the subclass through Type(), in a three-column
 * grid, with the selected effect's UI sections in a collapsible holder below a splitter. The panel
 * works on its own RenderViewModel, which shares the native data sources of the model passed in.
 * Every edit goes through PostEffectsWriter and then Commit with the post-effects provider id. The
 * resulting PostEffectsChanged or PropertyChanged events call DisplayData, which rebuilds the
 * list, the section visibility, the command buttons and the add/delete states. Handlers are
 * detached around updates made in code, so those updates do not re-enter the refresh. Drag and
 * drop reorders effects through the controller, and the splitter position is saved in plug-in
 * settings under a key derived from the host and splitter ids.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rhino.ApplicationSettings;
using RDK.DragDrop;

namespace RDK.Panels.Render
{
  internal abstract class PostEffectsPanel : Panel
  {
    #region Subclasses
    /// <summary>
    /// Identifies the window hosting the panel. PanelHostId maps RenderWindow, DocumentProperties
    /// and ViewProperties to the fixed ids below; NotSpecified maps to Guid.Empty.
    /// </summary>
    public enum HostedIn
    {
      NotSpecified,
      RenderWindow,
      DocumentProperties,
      ViewProperties
    }

    /// <summary>
    /// These host ids are used only as inputs to CreateHostedSplitterId, so changing one changes
    /// the settings key and drops the saved splitter position for that host.
    /// </summary>
    private static readonly Guid hosted_render_window_id = new Guid("{BD297478-8892-4D7B-B168-6A1A937CA664}");
    private static readonly Guid hosted_doc_properties_id = new Guid("{4051E5CA-496B-46D5-8FD6-C3BB6F47A7D6}");
    private static readonly Guid hosted_view_properties_id = new Guid("{21A0CD6E-1D23-4FDB-9E1D-969FC76964D3}");
    #endregion

    /// <summary>
    /// Entry in the add menu built by ShowAddMenu for an effect that is not yet shown. Executing it
    /// marks the effect shown, makes it the selection for its type and commits, which raises
    /// PostEffectsChanged and refreshes the list.
    /// </summary>
    public class PepMenuCommand : Command
    {
      private readonly RenderViewModel m_view_model;

      private Guid m_pep_id;
      private readonly PostEffectType m_disp;
      public PepMenuCommand(RenderViewModel vm, Guid idPep, PostEffectType t)
      {
        m_view_model = vm;
        m_pep_id = idPep;
        m_disp = t;
      }
      protected override void OnExecuted(EventArgs e)
      {
        base.OnExecuted(e);
        var rp = m_view_model.PostEffectsWriter;

        // With no writer nothing is changed and no commit happens.
        if (null != rp)
        {
          rp.SetPepShown(m_pep_id, true);
          rp.SetSelection(m_pep_id, m_disp);
          m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }
    }

    /// <summary>
    /// Context-menu entry built in OnMouseUp that carries a native command id. Execution goes
    /// through ExecuteCommand, so the commit-or-discard handling is shared with the toolbar
    /// buttons.
    /// </summary>
    public class MenuItem : Command
    {
      readonly PostEffectsPanel m_page;
      readonly uint m_idCmd;
      public MenuItem(PostEffectsPanel page, uint idCmd)
      {
        m_idCmd = idCmd;
        m_page = page;
      }
      protected override void OnExecuted(EventArgs e)
      {
        base.OnExecuted(e);
        m_page.ExecuteCommand(m_idCmd);
      }
    }

    #region Drag and Drop
    /// <summary>
    /// Screen position of the last mouse down, set by OnMouseDown. OnMouseUp and a completed drop
    /// reset it to Empty, and while it is Empty HandleMouseMove starts no drag.
    /// </summary>
    private PointF m_start_drag_location = PointF.Empty;
    /// <summary>
    /// Control-relative position from HandleMouseDown, compared against the DragOffset threshold.
    /// </summary>
    private PointF m_startLocation = PointF.Empty;
    /// <summary>
    /// True once a drag has started from this grid. HandleDragDrop ignores drops while it is false,
    /// and a mouse move without the primary button clears it.
    /// </summary>
    private bool m_dragging = false;
    private Guid m_hosted_splitter_id = System.Guid.Empty;
    /// <summary>
    /// Native drag-and-drop data source created in the constructor, added to the controller and
    /// deleted in Dispose.
    /// </summary>
    private IntPtr m_dragdrop_datasource = IntPtr.Zero;

    /// <summary>
    /// Copies each buffer in the controller's DragDropDataCollection into a DataObject, keyed by
    /// its data id. Returns null when the controller or the collection is missing, and
    /// HandleMouseMove then starts no drag.
    /// </summary>
    private DataObject CreateDataObject()
    {
      if (null == Controller)
        return null;

      DataObject obj = new DataObject();
      // Gather data stored by controller and add to object.
      DragDropDataCollection dataCollection = Controller.DragDropDataCollection;
      if (null == dataCollection)
        return null;
      
      for (int i = 0; i < dataCollection.Count(); i++)
      {
        DragDropData data = dataCollection.At(i);
        string type_id = data.DataId();
        
        byte[] buffer = data.Buffer();

        obj.SetData(buffer, type_id);
      }
      // On macOS the object carries a text value as well as the binary entries.
      if (HostUtils.RunningOnOSX)
      {
        obj.Text = "moi";
      }

      return obj;
    }
    /// <summary>
    /// Called once, for m_peps, from InitializeComponents. These handlers are separate from
    /// RegisterControlEvents, so they stay attached while the other handlers are detached.
    /// </summary>
    void InitializeDragDrop(Control control)
    {
      control.AllowDrop = true;

      control.MouseDown += HandleMouseDown;
      control.MouseMove += HandleMouseMove;

      control.DragEnter += HandleDragEnter;
      control.DragLeave += HandleDragLeave;
      control.DragOver += HandleDragOver;
      control.DragDrop += HandleDragDrop;
    }
    /// <summary>
    /// A drag starts only if the primary button is held, no drag is running, and the pointer has
    /// moved at least DragOffset from the press in control coordinates. It must also be at least 3
    /// pixels from m_start_drag_location in screen coordinates and over a row's name cell. For
    /// example, a press at (10,10) and a move to (11,11) is about 1.4 pixels, so no drag starts.
    /// </summary>
    void HandleMouseMove(object sender, MouseEventArgs e)
    {
      // Releasing the primary button between moves clears the flag, so the next press can start a
      // new drag.
      if(e.Buttons != MouseButtons.Primary)
        m_dragging = false;
      if(m_dragging)
        return;
      if (e.Buttons == MouseButtons.Primary && (m_startLocation.Distance(e.Location) >= RDK.Controls.Definitions.Drag.DragOffset))
      {
        if (PointF.Empty == m_start_drag_location)
          return;

        PointF current_pos = ((Control)sender).PointToScreen(e.Location);
        float f = Math.Abs(current_pos.Distance(m_start_drag_location));
        if (f < 3.0f)
          return; // 3 pixel mouse move never should trigger a drag!

        if (Controller == null)
          return;

        // Make sure we are dragging a table row, not from the header.
        TreeGridCell cell = m_peps.GetCellAt(e.Location);
        if (null == cell)
          return;

        if (!(cell.Item is TreeGridItem))
          return;
        
        GridColumn col = cell.Column;
        if (null == col || null == col.ID)
          return;

        if (!col.ID.Equals("name"))
          return;

        // The row under the pointer becomes the selection before the data object is built, so the
        // controller's drag data describes that effect.
        HandleDragDropPreSelection(e.Location);
        var dataObject = CreateDataObject();
        if (null == dataObject)
          return;

        // Set before DoDragDrop because HandleDragDrop rejects drops unless the flag is set.
        m_dragging = true;
        m_peps.DoDragDrop(dataObject, DragEffects.All);
        e.Handled = true;
      }
    }
    /// <summary>
    /// Selects the row at the given point, both in the grid and in the model, unless it is already
    /// the selection for this type. Handlers are detached so that setting SelectedItem does not run
    /// OnPepRowSelectionChanged, and the commit does not trigger a full DisplayData while the
    /// selection is still changing.
    /// </summary>
    void HandleDragDropPreSelection(PointF ptMouseLocation)
    {
      TreeGridCell cell = m_peps.GetCellAt(ptMouseLocation);
      if (null == cell)
        return;

      TreeGridItem item = cell.Item as TreeGridItem;
      if (null == item)
        return;

      // PopulatePepList stores the effect's Guid in each row's Tag.
      Guid item_pep_id = (Guid)item.Tag;

      RenderingPostEffects rpep = Controller.PostEffectsReader;
      if (null == rpep)
        return;
      var sel = rpep.GetSelection(Type());

      bool bAlreadySelected = (sel == item_pep_id);

      if (!bAlreadySelected)
      {
        // Make selection.
        UnRegisterControlEvents();

        m_peps.UnselectAll();
        m_peps.SelectedItem = item;

        RenderingPostEffects rpep2 = Controller.PostEffectsWriter;
        if (null != rpep2)
        {
          rpep2.SetSelection(item_pep_id, Type()); // make user interface live
          Controller.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
        }
        RegisterControlEvents();
      }
    }
    void HandleMouseDown(object sender, MouseEventArgs e)
    {
      m_startLocation = e.Location;
    }
    /// <summary>
    /// Sets Move for every drag event; HandleDragDrop maps Move to the controller's Copy operation.
    /// </summary>
    void SetCopyLinkEffects(DragEventArgs e)
    {
      e.Effects = DragEffects.Move;
    }

    void HandleDragEnter(object sender, DragEventArgs e)
    {
      SetCopyLinkEffects(e);
    }

    void HandleDragLeave(object sender, EventArgs e)
    {
      SetCopyLinkEffects(e as DragEventArgs);
    }

    void HandleDragOver(object sender, DragEventArgs e)
    {
      SetCopyLinkEffects(e);
    }

    /// <summary>
    /// Accepts only drops made while m_dragging is set. It collects each format whose name contains
    /// "Rhino" and holds a byte array, finds the id of the target row, passes both to DropContents
    /// and then refreshes the panel.
    /// </summary>
    void HandleDragDrop(object sender, DragEventArgs e)
    {
      if (null == e.Data)
        return;

      if (Controller == null)
        return;

      if(!m_dragging)
        return;

      m_dragging = false;
      m_start_drag_location = PointF.Empty;

      // Gather types in object and add to controller.
      DragDropDataCollection dataCollection = new DragDropDataCollection();
      foreach (string sType in e.Data.Types)
      {
        if (sType.Contains("Rhino"))
        {
          byte[] oSrc = e.Data.GetData(sType) as byte[];
          if (null != oSrc)
          {
            DragDropData oDstData = new DragDropData(sType, oSrc, oSrc.Length);
            dataCollection.Append(oDstData);
          }
        }
      }
      // A drop with no matching formats leaves the model unchanged.
      if (dataCollection.Count() < 1)
        return;

      var info = m_peps.GetDragInfo(e);
      if (null == info)
        return;

      // InsertIndex is used for a drop between rows. A drop onto a row targets the row after it:
      // dropping over row 2 gives index 3, and sIndex becomes the id of row 3, or stays empty when
      // 3 is not below the row count.
      int index = info.InsertIndex;
      // Insert after
      if ((info.Position == GridDragPosition.Over) && (null != info.Item))
        index = info.ChildIndex + 1;

      string sIndex = "";
      TreeGridItemCollection peps = (TreeGridItemCollection)m_peps.DataStore;
      if (index >= 0 && index < peps.Count)
      {
        if (peps[index] is TreeGridItem item)
          sIndex = ((Guid)item.Tag).ToString();
      }

      UnRegisterControlEvents();

      using (var wrapper = new Rhino.Runtime.InteropWrappers.StringWrapper(sIndex))
      {
        // An empty target id is passed as a null pointer rather than as an empty native string.
        IntPtr zsIndex = (sIndex.Length > 0) ? wrapper.NonConstPointer : IntPtr.Zero;
        // Move maps to Copy and any other effect maps to Link.
        var drag_operation = (e.Effects & DragEffects.Move) != 0 ? RDK.DragDrop.DragDrop.DragOperation.Copy : RDK.DragDrop.DragDrop.DragOperation.Link;
        Controller.DropContents(dataCollection, zsIndex, drag_operation);
      }
      // The controller's events are detached at this point, so the panel is rebuilt explicitly.
      DisplayData();
      RegisterControlEvents();
    }

    #endregion
    #region Initialization

    /// <summary>
    /// Every reader and writer call in this panel is filtered by this type.
    /// </summary>
    public abstract PostEffectType Type();

    /// <summary>
    /// Per-subclass splitter id, combined with the host id in CreateHostedSplitterId.
    /// </summary>
    public abstract Guid SplitterId();
    
    /// <summary>
    /// Columns 0, 1 and 2 bind to the TreeGridItem values (on flag, name, delete image); each row's
    /// Tag is the effect id.
    /// </summary>
    private TreeGridView m_peps;

    private Splitter m_splitter_list_sections;

    private bool m_events_enabled;

    private Label m_holder_label;
    private Label m_pep_label;
    private TableLayout m_table_pep_list;
    private TableLayout m_table_peps_label;
    private AddAndDeleteButtonPanel m_button_row_pep_list;
    private AddAndDeleteButtonPanel m_button_row_peps_label;

    /// <summary>
    /// Ids of effects whose AddUISections added at least one section. BuildPepUI fills it, and
    /// UpdatePepUI shows the "no UI" label for any selected effect not in it.
    /// </summary>
    private Dictionary<Guid, bool> m_pep_has_ui;
    List<Button> m_cmd_buttons;
    /// <summary>
    /// While false, UpdatePepUI returns at once; OnTabVisibilityChanged sets it.
    /// </summary>
    private bool m_visible_to_user = true;

    EtoCollapsibleSectionHolder m_holder;

    private PostEffectGeneralButtons m_general_buttons_panel;

    private bool _isDisposed;

    private readonly PostEffectsPanel.HostedIn m_panel_host;

    /// <summary>
    /// Create a side panel for use in a document properties dialog.
    /// </summary>
    public PostEffectsPanel(HostedIn host, RenderViewModel vm)
    {
      // The order matters. The host must be set before CreateHostedSplitterId reads it, and the
      // controller must exist before the drag data source, InitializeComponents and
      // InitializeLayout use it.
      m_panel_host = host;
      m_hosted_splitter_id = CreateHostedSplitterId();

      // The panel owns this view model and disposes it in Dispose; the vm argument is only read.
      Controller = new RenderViewModel();
      UnsafeNativeMethods.ControllerCopyDataSources(vm.CppPointer, Controller.CppPointer);

      m_dragdrop_datasource = UnsafeNativeMethods.RhRdkRenderingPostEffectDragDropDataSource_Create((uint)Type(), Controller.CppPointer);
      if (IntPtr.Zero != m_dragdrop_datasource)
        UnsafeNativeMethods.RdkAddDataSourceToController(Controller.CppPointer, m_dragdrop_datasource);

      Controller.TempForceSupportsRenderingWorkAround = vm.TempForceSupportsRenderingWorkAround;

      InitializeComponents();
      InitializeLayout();

      // Handlers are attached only once loading completes, not during construction.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public RenderViewModel Controller { get; }

    /// <summary>
    /// Get which render window panel hosts this panel in.
    /// </summary>
    public PostEffectsPanel.HostedIn PanelHost()
    {
      return m_panel_host;
    }

    /// <summary>
    /// Returns Guid.Empty for NotSpecified and for any value not listed.
    /// </summary>
    public Guid PanelHostId()
    {
      PostEffectsPanel.HostedIn host = PanelHost();
      if (HostedIn.NotSpecified == host)
        return Guid.Empty;
      if (HostedIn.DocumentProperties == host)
        return hosted_doc_properties_id;
      else if (HostedIn.RenderWindow == host)
        return hosted_render_window_id;
      else if (HostedIn.ViewProperties == host)
        return hosted_view_properties_id;
      return Guid.Empty;
    }

    /// <summary>
    /// Get a guid that identifies the splitter specific to this instance
    /// of the post effect panel class.
    /// The current static guid identifies the splitter at the bottom of
    /// the Post Effect tab view field. The hosted splitter guid is generated
    /// from the tab view splitter guid and an id that identifies the
    /// the document window panel, render window panel or other window panel
    /// that hosts the post effect tab view.
    /// </summary>
    public Guid HostedSplitterId()
    {
      return m_hosted_splitter_id;
    }

    /// <summary>
    /// Combines the host id and SplitterId byte by byte with XOR. Each host therefore gets its own,
    /// repeatable settings key for the same splitter.
    /// </summary>
    private Guid CreateHostedSplitterId()
    {
      var host_guid = PanelHostId();
      byte[] host_bgytes = host_guid.ToByteArray();
      var splitter_guid = SplitterId();
      byte[] splitter_bytes = splitter_guid.ToByteArray();

      // Do not generate an id if the two ids cannot be combined cleanly.
      if (host_bgytes.Length != splitter_bytes.Length)
        return Guid.Empty;

      // XOR the guid bytes.
      byte[] splitter_bytes_result = new byte[host_bgytes.Length];
      for (int i = 0; i < host_bgytes.Length; i++)
        splitter_bytes_result[i] = (byte)(host_bgytes[i] ^ splitter_bytes[i]);

      return new Guid(splitter_bytes_result);
    }

    /// <summary>
    /// The _isDisposed flag makes repeat calls do nothing. Managed children and the owned
    /// controller are released only when disposing, but the native data source is deleted on both
    /// paths.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
        return;

      if (disposing)
      {
        m_holder?.Dispose();
        m_holder = null;

        m_general_buttons_panel?.Dispose();
        m_general_buttons_panel = null;

        Controller?.Dispose();
      }

      if (IntPtr.Zero != m_dragdrop_datasource)
      {
        UnsafeNativeMethods.IRhinoUiDataSource_DeleteThis(m_dragdrop_datasource);
        m_dragdrop_datasource = IntPtr.Zero;
      }

      _isDisposed = true;

      base.Dispose(disposing);
    }

    /// <summary>
    /// RemovePepImage is set here before any list population uses it. InitializeCmdButtons and
    /// BuildPepUI read the controller created in the constructor.
    /// </summary>
    void InitializeComponents()
    {
      m_pep_has_ui = new Dictionary<Guid, bool>();

      m_holder = new EtoCollapsibleSectionHolder();

      m_holder_label = new Label
      {
        Text = ""
        ,TextAlignment = TextAlignment.Center
        ,VerticalAlignment = Eto.Forms.VerticalAlignment.Center
        ,Wrap = WrapMode.Word
        ,BackgroundColor = Utilities.RdkUtilities.PanelBackgroundColor_MacWin()
      };

      // The dark-mode icon is chosen once, at construction.
      RemovePepImage = HostUtils.RunningInDarkMode ? 
        RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("Delete_post_effect_darkmode.ico", 16) :
        RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("Delete_post_effect_slim.ico", 16);

      m_peps = new TreeGridView()
      {
        Style = "no-keypress-editing",
        GridLines = GridLines.None,
        RowHeight = 20,
        AllowMultipleSelection = false,
        ShowHeader = false,
        AllowColumnReordering = false,
        Border = BorderType.None,
        Size = new Size(150, 100),
        Enabled = true,
      };
      // OnCellClicked and HandleMouseMove match on the column IDs "enable", "name" and "delete".
      m_peps.Columns.Add(new GridColumn
      {
        DataCell = new CheckBoxCell(0)
        ,Width = 20
        ,Editable = false
        ,AutoSize = true
        ,ID = "enable"
      });
      m_peps.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell(1),
        Width = 100,
        Editable = false,
        AutoSize = true,
        ID = "name"
      });
      m_peps.Columns.Add(new GridColumn
      {
        DataCell = new ImageViewCell(2)
        ,Width = 20
        ,Editable = false
        ,AutoSize = true
        ,ID = "delete"
      });
      InitializeDragDrop(m_peps);

      m_pep_label = new Label
      {
        Text = Localization.LocalizeString("There are currently no post effects enabled. Click the [+] button to add some.", 1499),
        TextAlignment = TextAlignment.Center
        ,VerticalAlignment = Eto.Forms.VerticalAlignment.Center
        ,Wrap = WrapMode.Word
      };
      if (HostUtils.RunningOnOSX) m_pep_label.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
      InitializeCmdButtons();
      // Sections for every effect of this type are built once here; later updates only change
      // their visibility and data.
      BuildPepUI();
    }

    /// <summary>
    /// Row containing both buttons for the left list.
    /// </summary>
    void InitializeLayout()
    {
      // The list table and the label table each need their own button row, because UpdatePepUI
      // puts only one of them in Panel1 at a time.
      m_button_row_pep_list = new AddAndDeleteButtonPanel(this);
      m_button_row_peps_label = new AddAndDeleteButtonPanel(this);

      var button_table_pep_list = new TableLayout
      {
        Rows =
        {
          new TableRow(m_button_row_pep_list, null),
          null
        }
      };

      var button_table_peps_label = new TableLayout
      {
        Rows =
        {
          new TableRow(m_button_row_peps_label, null),
          null
        }
      };
      
      if (HostUtils.RunningOnOSX) {
        m_button_row_pep_list.BackgroundColor = SystemColors.ControlBackground;
        m_button_row_peps_label.BackgroundColor = SystemColors.ControlBackground;
        button_table_pep_list.BackgroundColor = SystemColors.ControlBackground;
        button_table_peps_label.BackgroundColor = SystemColors.ControlBackground;
      }

      m_table_pep_list = new TableLayout
      {
        Rows =
        {
          new TableRow(m_peps){ ScaleHeight = true },
          button_table_pep_list
        }
      };

      m_table_peps_label = new TableLayout
      {
        Rows =
        {
          new TableRow(m_pep_label){ ScaleHeight = true },
          button_table_peps_label
        }
      };
      // If the plug-in is not found, the read returns false and pos stays at 0.5.
      double pos = 0.5;
      ReadSplitterPositionFromSettings(HostedSplitterId(), 0.5, ref pos);

      m_splitter_list_sections = new Splitter
      {
        Orientation = Orientation.Vertical
        , SplitterWidth = RhinoLayout.SplitterWidth
        , FixedPanel = SplitterFixedPanel.None
        , Panel2MinimumSize = RhinoLayout.SplitterWidth
        , RelativePosition = pos
        , Panel1 = m_table_pep_list
        , Panel2 = m_holder
      };


      // When rendering is not supported, the field stays null.
      if(Controller.SupportsRendering)
        m_general_buttons_panel = new PostEffectGeneralButtons(Controller); // General buttons to iterate renderings when active post effect changes.

      TableLayout layout = new TableLayout
      {
        Rows =
        {
          new TableRow(m_splitter_list_sections) { ScaleHeight = true },
          new TableRow(m_general_buttons_panel)
        }
      };

      Content = layout;
    }
    #endregion
    #region Commands
    /// <summary>
    /// Lists the effects of this type that are not yet shown. Each entry is inserted at index 0, so
    /// the menu runs in reverse order: unshown effects A, B, C appear as C, B, A.
    /// </summary>
    public void ShowAddMenu(AddAndDeleteButtonPanel panel)
    {
      var rp = Controller.PostEffectsReader;
      if (null == rp)
        return;

      var contextMenu = new ContextMenu();
      PostEffect[] peps = GetPepHelper(rp);
      foreach (PostEffect pep in peps)
      {
        if (!rp.IsPepShown(pep.Id))
        {
          var menuItem = new PepMenuCommand(Controller, pep.Id, Type()) { MenuText = pep.LocalName };
          contextMenu.Items.Add(menuItem, 0);
        }
      }
      
      panel.ContextMenu = contextMenu;
      panel.ContextMenu.Show(ParentWindow);
    }

    /// <summary>
    /// Hides each selected row's effect and makes it the selection, then commits once for all of
    /// them.
    /// </summary>
    public void RemoveSelectedPeps()
    {
      var rpep = Controller.PostEffectsWriter;
      if (null == rpep)
        return;

      IEnumerable<object> selection = m_peps.SelectedItems;

      foreach (TreeGridItem item in selection)
      {
        var item_pep_id = (Guid)item.Tag;
        rpep.SetPepShown(item_pep_id, false);
        // Because the hidden effect stays the selection, UpdatePepUI then shows "No selection."
        // while other rows remain, or switches to the empty-list label when none remain.
        rpep.SetSelection(item_pep_id, Type()); // make user interface live
      }
      Controller.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
    }

    /// <summary>
    /// This is the command interface, with buttons at the bottom.
    /// </summary>
    void InitializeCmdButtons()
    {
      m_cmd_buttons = new List<Button>();
      var rp = Controller.PostEffectsReader;
      if (null == rp)
        return;

      // Allocate buttons with tool tips.  We don't know yet how many will be enabled.
      System.Drawing.Size size = new System.Drawing.Size(16, 16);

      RenderingPostEffectsCommandArray cmds = rp.GetCommands(Type());
      int nArraySize = (int)cmds.Count();

      for (int i = 0; i < nArraySize; i++)
      {
        RenderingPostEffectCommand rpc = cmds.At(i);
        if (!string.IsNullOrEmpty(rpc.ToolTipString()))
        {
          Button button = new Button
          {
            ToolTip = rpc.ToolTipString(),
            Tag = rpc.Id,  // The ToolTip command id.
            Enabled = rpc.Enabled,
            Size = new Size(20, 20),
            Image = rpc.Image(size).ToEto()
          };

          button.Click += OnCmdButtonClicked;
          m_cmd_buttons.Add(button);
        }
      }
    }
    /// <summary>
    /// Finds the command with this id in the writer's command array and executes it. It commits the
    /// writer's changes if Execute returns true and discards them otherwise; an unknown id changes
    /// nothing.
    /// </summary>
    void ExecuteCommand(uint idCmd)
    {
      var rp_ = Controller.PostEffectsWriter;
      if (null != rp_)
      {
        var cmds = rp_.GetCommands(Type());
        int nArraySize = (int)cmds.Count();
        for (int i = 0; i < nArraySize; i++)
        {
          var cmd = cmds.At(i);
          if (cmd.Id == idCmd)
          {
            if (cmd.Execute())
              Controller.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
            else
              Controller.Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);

            break;
          }
        }
      }
    }
    void OnCmdButtonClicked(object sender, EventArgs e)
    {
      Button btn = (Button)sender;
      // The cast requires Tag to hold the uint command id set in InitializeCmdButtons.
      uint idCmd = (uint)btn.Tag;
      ExecuteCommand(idCmd);
    }

    /// <summary>
    /// Refreshes the enabled state and image of each button that matches a command id; commands
    /// without a button are skipped. Images are fetched here at 24x24, while InitializeCmdButtons
    /// used 16x16.
    /// </summary>
    void UpdateCmdButtons()
    {
      var rp = Controller.PostEffectsReader;
      if (null == rp)
        return;

      System.Drawing.Size size = new System.Drawing.Size(24, 24);
      RenderingPostEffectsCommandArray cmds = rp.GetCommands(Type());
      int nArraySize = (int)cmds.Count();
      for (int i = 0; i < nArraySize; i++)
      {
        RenderingPostEffectCommand cmd = cmds.At(i);
        Button btn = m_cmd_buttons.Find((x) => { return (uint)x.Tag == cmd.Id; });
        
        if(null != btn)
        {
          btn.Enabled = cmd.Enabled;
          btn.Image = cmd.Image(size).ToEto();
        }
      }
    }
    #endregion
    #region UI CODE
    /// <summary>
    /// Do any initialization that deals with UI after the constructor has been called.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      DisplayData();
      RegisterControlEvents();

      Controller?.RegisterControlEvents();
    }
    /// <summary>
    /// Mirrors OnLoadComplete, so no handlers remain attached while the panel is unloaded.
    /// </summary>
    void OnUnLoad(object sender, EventArgs e)
    {
      Controller?.UnRegisterControlEvents();
      UnRegisterControlEvents();
    }
    /// <summary>
    /// The m_events_enabled flag prevents subscribing twice. Callers bracket changes made in code
    /// with UnRegisterControlEvents and this method. DisplayData does the same internally, so
    /// handlers are attached after it returns.
    /// </summary>
    void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        if (null != Controller)
        {
          Controller.PostEffectsChanged += OnPostEffectsChanged;
          Controller.PropertyChanged += OnRenderingChanged;

          m_peps.SelectedRowsChanged += OnPepRowSelectionChanged;
          m_peps.CellClick += OnCellClicked;
          m_peps.MouseUp += OnMouseUp;
          m_peps.MouseDown += OnMouseDown;
          m_peps.CellFormatting += OnCellFormatting;

          // We need to save this when it closes!
          m_splitter_list_sections.PositionChangeCompleted += OnSplitterPositionChanged;
        }
        m_events_enabled = true;
      }
    }
    /// <summary>
    /// Does nothing when handlers are already detached, so nested brackets are harmless.
    /// </summary>
    void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        if (null != Controller)
        {
          Controller.PostEffectsChanged -= OnPostEffectsChanged;
          Controller.PropertyChanged -= OnRenderingChanged;

          m_peps.SelectedRowsChanged -= OnPepRowSelectionChanged;
          m_peps.CellClick -= OnCellClicked;
          m_peps.MouseUp -= OnMouseUp;
          m_peps.MouseDown -= OnMouseDown;
          m_peps.CellFormatting -= OnCellFormatting;

          // We need to save this when it closes!
          m_splitter_list_sections.PositionChangeCompleted -= OnSplitterPositionChanged;
        }
        m_events_enabled = false;
      }
    }

    /// <summary>
    /// Called when the a tab is opened.
    /// Not called for the first pane in the tab view.
    /// </summary>
    public void OnTabVisibilityChanged(bool bVisible)
    {
      m_visible_to_user = bVisible;

      if (bVisible)
        DisplayData();
    }

    public Image RemovePepImage { get; private set; }

    /// <summary>
    /// The list is filled first because UpdatePepUI and EnableDisableControls both read the row
    /// count from m_peps.DataStore.
    /// </summary>
    void DisplayData()
    {
      UnRegisterControlEvents();
      PopulatePepList();
      UpdatePepUI();
      UpdateCmdButtons();
      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// Add is enabled when any effect of this type is hidden, and Delete when the list has at least
    /// one row. Both button rows receive the same state.
    /// </summary>
    void EnableDisableControls()
    {
      // Buttons
      // Determine the states
      bool bAddEnabled = false;
      bool bDelEnabled = false;
      TreeGridItemCollection items = null;

      var rp = Controller.PostEffectsReader;
      if(null != rp)
      {
        PostEffect[] peps = GetPepHelper(rp);
        foreach(var pep in peps)
        {
          if (!rp.IsPepShown(pep.Id))
          {
            bAddEnabled = true;
            break;
          }
        }  
      }

      // Determine if the delete button should be enabled.
      items = m_peps.DataStore as TreeGridItemCollection;
      if (null != items)
        bDelEnabled = (items.Count > 0);

      m_button_row_peps_label.EnableDisableControls(bAddEnabled, bDelEnabled);
      m_button_row_pep_list.EnableDisableControls(bAddEnabled, bDelEnabled);
    }

    /// <summary>
    /// Builds a new row collection from the shown effects and reselects the model's current
    /// selection. The on flag is read only for PreRender and PostRender types; for other types it
    /// stays false.
    /// </summary>
    void PopulatePepList()
    {
      var rp = Controller.PostEffectsReader;
      if (null == rp)
        return;

      var sel = rp.GetSelection(Type());

      // Populate both.
      int nSel = -1;
      TreeGridItemCollection items = new TreeGridItemCollection();
      PostEffect[] pArray = GetPepHelper(rp);

      foreach (var pep in pArray)
      {
        if (rp.IsPepShown(pep.Id))
        {
          Image image = RemovePepImage;
          bool atmosphere = false;
          bool on = false;

          if (PostEffectType.PreRender == Type() || PostEffectType.PostRender == Type())
          {
            // Bitmask test; effects flagged as an atmosphere requirement get no delete image.
            atmosphere = (PostEffect.RenderStyle.IsAtmosphereRequirement == (pep.Styles & PostEffect.RenderStyle.IsAtmosphereRequirement));
            on = pep.On;
          }
          if (atmosphere)
            image = null;

          items.Add(new TreeGridItem(on, pep.LocalName, image)
          {
            Tag = pep.Id
          });

          // The index counts shown rows only. With A shown, B hidden and C shown and selected, the
          // rows are A and C and nSel is 1.
          if(pep.Id == sel)
            nSel = items.Count - 1; 
        }
      }
      m_peps.DataStore = items;
      FitListToItems(items.Count);

      // Note that if no PEP is selected, items.Count==0 and nSel == -1!
      if (nSel >= 0 && nSel < items.Count)
        m_peps.SelectedRow = nSel;
    }

    /// <summary>
    /// Height is one row per item (row height plus 2) plus 2, at least 100. With RowHeight 20: 3
    /// items give 68, raised to 100; 10 items give 222; 0 items count as 1 and give 24, raised to
    /// 100.
    /// </summary>
    void FitListToItems(int count)
    {
      int height = (Math.Max(1, count) * (m_peps.RowHeight + 2)) + 2;
      m_peps.Height = Math.Max(100, height);

      // While this is not an exact science we want to take into account
      // the added height of the button row of the Peps list only
      // when the Splitter resizes itself (every time we change UI content,
      // this happens).
      if(null != m_splitter_list_sections && null != m_table_pep_list)
        m_splitter_list_sections.Panel1MinimumSize = (int)Math.Ceiling(m_table_pep_list.GetPreferredSize().Height);
    }

    /// <summary>
    /// Wraps the holder and controller in a temporary native PostEffectUI, lets the effect add its
    /// sections to it, then deletes the native object.
    /// </summary>
    void PepAddSections(ICollapsibleSectionHolder holder, IntPtr controllerPointer, PostEffect pep)
    {
      PostEffectUI peui = new PostEffectUI(UnsafeNativeMethods.RhRdkRenderingPostEffect_CreatePostEffectUI(holder.CppPointer, Controller.CppPointer));
      pep.AddUISections(peui);
      UnsafeNativeMethods.RhRdkRenderingPostEffect_DeletePostEffectUI(peui.CppPointer);
    }

    /// <summary>
    /// Records whether an effect contributed UI by comparing the holder's section count before and
    /// after its sections are added. It then gives every section the controller: PostEffectSection
    /// through SetController, and any other section through the native call.
    /// </summary>
    private void BuildPepUI()
    {
      var rp = Controller.PostEffectsReader;
      if (null == rp)
        return;

      m_pep_has_ui.Clear();
      PostEffect[] pArray = GetPepHelper(rp);

      foreach (var pep in pArray)
      {
        var count = m_holder.Sections.Count();
        PepAddSections(m_holder, Controller.CppPointer, pep);
        var new_count = m_holder.Sections.Count();
        if (new_count > count)
          m_pep_has_ui.Add(pep.Id, true);
      }
      foreach (var section in m_holder.Sections)
      {
        if (section is PostEffectSection pep_section) 
        {
          pep_section.SetController(Controller);
        }
        else
        {
          UnsafeNativeMethods.IRhinoUiSection_SetControllerSharedPtr(section.CppPointer, Controller.CppPointer);
        }
      }
    }

    /// <summary>
    /// Returns early, leaving Panel2 unchanged, while hidden, when there is no reader, or when the
    /// render session is stopped. Otherwise it refreshes the visible sections and puts either the
    /// holder or a message label in Panel2.
    /// </summary>
    void UpdatePepUI()
    {
      if (!m_visible_to_user)
        return;

      m_holder_label.Text = "";

      var rPeps = Controller.PostEffectsReader;
      if (null == rPeps)
        return;

      // Channel checks run only when a render window exists for the session.
      Rhino.Render.RenderWindow rw = null;
      var r = Controller.RenderingReader;
      if (null != r)
      {
        rw = Rhino.Render.RenderWindow.FromSessionId(r.SessionId());

        var state = r.GetSessionState();
        if (Rhino.Render.Rendering.SessionState.Stopped == state)
          return;
      }
      var sel = rPeps.GetSelection(Type());
      var has_ui = m_pep_has_ui.ContainsKey(sel);
      var selection_shown = rPeps.IsPepShown(sel);
      bool missing_required = false;
      if (null != rw)
      {
        var required_channels = RequiredChannels(sel);
        foreach (var req in required_channels)
        {
          if (!rw.IsChannelAvailable(req))
          {
            missing_required = true;
            break;
          }
        }
      }

      // Each section decides its own visibility, and only visible ones reload their data.
      foreach (var section in m_holder.Sections)
      {
        if (section is PostEffectSection pep_section)
        {
          pep_section.UpdateVisibilityState();
          if (!pep_section.Hidden)
          {
            pep_section.DisplayData();
            pep_section.EnableDisableControls();
          }
        }
      }

      int count = 0;
      TreeGridItemCollection items = m_peps.DataStore as TreeGridItemCollection;
      if (null != items)
        count = items.Count;

      Control shown = null;
      // With rows present, the label reads "No selection." for an empty or hidden selection. It
      // reads "requires a channel" when a required channel is missing and "no UI" when the effect
      // added no sections. The holder is shown only when all of those checks pass.
      if (count > 0)
      {
        m_splitter_list_sections.Panel1 = m_table_pep_list;
        if (Guid.Empty == sel)
        {
          if (m_peps.DataStore.Count > 0)
          {
            m_holder_label.Text = Localization.LocalizeString("No selection.", 1500);
            shown = m_holder_label;
          }
          else
          {
            shown = m_holder;
          }
        }
        else if (!selection_shown)
        {
          m_holder_label.Text = Localization.LocalizeString("No selection.", 1501);
          shown = m_holder_label;
        }
        else if (missing_required)
        {
          m_holder_label.Text = Localization.LocalizeString("Post Effect requires a channel that is not available.", 2070);
          shown = m_holder_label;
        }
        else if (!has_ui)
        {
          m_holder_label.Text = Localization.LocalizeString("Post Effect has no UI.", 1503);
          shown = m_holder_label;
        }
        else
        {
          shown = m_holder;
        }
      }
      else
      {
        // With no rows, Panel1 switches to the hint label with its own button row and Panel2 gets
        // an empty label.
        m_splitter_list_sections.Panel1 = m_table_peps_label;
        m_holder_label.Text = "";
        shown = m_holder_label;
      }
      if (shown != m_splitter_list_sections.Panel2)
        m_splitter_list_sections.Panel2 = shown;
    }

    private PostEffect[] GetPepHelper(RenderingPostEffects pep)
    {
      return pep.GetPostEffects(Type());
    }

    /// <summary>
    /// Returns the matching effect's RequiredChannels array. It returns an empty array when there
    /// is no reader, no effect array, or no match, for example for a Guid.Empty selection.
    /// </summary>
    private Guid[] RequiredChannels(Guid idPep)
    {
      List<Guid> channels = new List<Guid>();

      var post_effects = Controller.PostEffectsReader;
      if (null == post_effects)
        return channels.ToArray();

      var post_effect_array = GetPepHelper(post_effects);
      if (null == post_effect_array)
        return channels.ToArray();

      foreach (var pep in post_effect_array)
      {
        if(pep.Id == idPep)
          return pep.RequiredChannels;
      }

      return channels.ToArray();
    }

    #endregion
    #region Events

    /// <summary>
    /// Any model change rebuilds the whole panel; the handler is detached during updates made in
    /// code.
    /// </summary>
    void OnPostEffectsChanged(object sender, PropertyChangedEventArgs e)
    {
      DisplayData();
    }
    void OnRenderingChanged(object sender, PropertyChangedEventArgs e)
    {
      DisplayData();
    }
    /// <summary>
    /// Pushes the user's selection to the model; with no selected row the selection becomes
    /// Guid.Empty. The commit raises PostEffectsChanged, which refreshes the panel.
    /// </summary>
    void OnPepRowSelectionChanged(object sender, EventArgs e)
    {
      var idPep = Guid.Empty;
      TreeGridItem item = m_peps.SelectedItem as TreeGridItem;
      if (null != item)
        idPep = (Guid)item.Tag;

      var rPeps = Controller.PostEffectsWriter;
      if (null != rPeps)
      {
        rPeps.SetSelection(idPep, Type()); // make user interface live
        Controller.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    /// <summary>
    /// Shows a row's text as disabled when the current render window lacks any of its effect's
    /// required channels. With no render session every row uses the enabled color.
    /// </summary>
    void OnCellFormatting(object sender, GridCellFormatEventArgs e)
    {
      TreeGridItem item = e.Item as TreeGridItem;
      if (null != item)
      {
        bool enabled = true;

        var r = Controller?.RenderingReader;
        if (null != r)
        {
          var rw = Rhino.Render.RenderWindow.FromSessionId(r.SessionId());
          if (null != rw)
          {
            var pep_id = (Guid)item.Tag;
            var required_channels = RequiredChannels(pep_id);

            // Set enabled to false if there are any channels from the
            // requires list that are not available.
            foreach (var channel in required_channels)
            {
              if (!rw.IsChannelAvailable(channel))
              {
                enabled = false;
                break;
              }
            }
          }
        }

          e.ForegroundColor = TextColor(enabled);
      }
    }

    /// <summary>
    /// macOS uses system colors; other platforms use the application's paint colors.
    /// </summary>
    private Eto.Drawing.Color TextColor(bool enabled)
    {
        if(HostUtils.RunningOnOSX) {
            if(!enabled)
                return Eto.Drawing.SystemColors.DisabledText;
            else
                return Eto.Drawing.SystemColors.ControlText;
        }
        else
            return AppearanceSettings.GetPaintColor(enabled ? PaintColor.TextEnabled : PaintColor.TextDisabled).ToEto();
    }

    /// <summary>
    /// Toggle the enabled state or delete.
    /// </summary>
    void OnCellClicked(object sender, GridCellMouseEventArgs e)
    {
      // Return if not primary click.
      if (e.Buttons != MouseButtons.Primary)
        return;

      // Handles primary clicks on the enable and delete cells; clicks on the name cell are left to
      // the grid's own selection handling.
      TreeGridItem item = e.Item as TreeGridItem;
      if (null == item)
        return;

      GridColumn col = e.GridColumn;
      if (null == col)
        return;

      bool isDelete = col.ID.Equals("delete");
      bool isEnable = col.ID.Equals("enable");
      if (!(isDelete || isEnable))
        return;

      e.Handled = true;

      var idPep = (Guid)item.Tag;
      var rpep = Controller.PostEffectsWriter;
      if (null != rpep)
      {
        if (col.ID.Equals("enable"))
        {
          // The new state is the opposite of the writer's current state, not of the checkbox
          // shown.
          var newstate = !rpep.IsPepOn(idPep);
          rpep.SetPepOn(idPep, newstate);
        }
        if (col.ID.Equals("delete"))
        {
          rpep.SetPepShown(idPep, false);
        }
        Controller.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }
    /// <summary>
    /// A right-click selects the row under the pointer, with handlers detached and an explicit
    /// refresh. It then builds a context menu of this type's commands, which is not shown when
    /// there are none.
    /// </summary>
    void OnMouseUp(object sender, MouseEventArgs e)
    {
      // Reset point following mouse up.
      m_start_drag_location = PointF.Empty;

      if (e.Buttons != MouseButtons.Alternate)
        return;

      TreeGridCell cell = m_peps.GetCellAt(e.Location);
      if (null == cell)
        return;

      TreeGridItem tree_grid_item = cell.Item as TreeGridItem;
      if (null == tree_grid_item)
        return;

      var idPep = (Guid)tree_grid_item.Tag;      
      var rpep = Controller.PostEffectsReader;
      if (null == rpep)
        return;

      // Just select...
      var sel = rpep.GetSelection(Type());
      if (sel != idPep)
      {
        var rpep2 = Controller.PostEffectsWriter;
        if (null == rpep2)
          return;

        UnRegisterControlEvents();

        rpep2.SetSelection(idPep, Type());
        Controller.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);

        DisplayData();

        RegisterControlEvents();
      }

      RenderingPostEffectsCommandArray cmds = rpep.GetCommands(Type());
      int cmd_array_length = (int)cmds.Count();
      if (cmd_array_length <= 0)
        return;

      // Show alternative menu only if there are valid commands.
      ContextMenu menu = new ContextMenu();
      for (int i = 0; i < cmd_array_length; i++)
      {
        RenderingPostEffectCommand pep_cmd = cmds.At(i);
        Eto.Drawing.Image check_image = null;
        // Checked commands get a check mark image.
        if (RenderingPostEffectCommand.States.StateChecked == pep_cmd.GetState)
          check_image = Eto.Drawing.Icon.FromResource("RDK.Resources.check.ico");

        MenuItem item = new MenuItem(this, pep_cmd.Id)
        {
          MenuText = pep_cmd.MenuString(),
          Enabled = pep_cmd.Enabled,
          Image = check_image
        };
        if(pep_cmd.ToolTipString() != "")
          item.ToolTip = pep_cmd.ToolTipString();
        menu.Items.Add(item, 0);

        // Add a separator if needed.
        if(pep_cmd.MenuSeparatorAfter)
          menu.Items.AddSeparator();
      }

      m_peps.ContextMenu = menu;
      // The Closed handler detaches the menu, so a new one is built on each right-click.
      m_peps.ContextMenu.Closed += OnPepItemContextMenuClosed;
      m_peps.ContextMenu.Show(this);
    }

    /// <summary>
    /// Records the screen position of every press for the drag threshold and marks right presses
    /// handled. HandleMouseDown, attached in InitializeDragDrop, also runs on each press.
    /// </summary>
    void OnMouseDown(object sender, MouseEventArgs e)
    {
      Control control = sender as Control;
      if (null == control)
        return;

      m_start_drag_location = control.PointToScreen(e.Location);

      if (e.Buttons != MouseButtons.Alternate)
        return;

      e.Handled = true;
    }

    void OnSplitterPositionChanged(object sender, EventArgs e)
    {
      SaveSplitterPosition();
    }

    /// <summary>
    /// Public so a host can store the position itself as well as on each splitter move.
    /// </summary>
    public void SaveSplitterPosition()
    {
      SaveSplitterPositionToSettings(HostedSplitterId(), m_splitter_list_sections.RelativePosition);
    }

    void OnPepItemContextMenuClosed(object sender, EventArgs e)
    {
      if (null != m_peps.ContextMenu)
      {
        m_peps.ContextMenu.Closed -= OnPepItemContextMenuClosed;
        m_peps.ContextMenu = null;
      }
    }

    /// <summary>
    /// Save the position of a splitter in the settings.
    /// If the splitter is in a hosted panel, pass an
    /// id that makes the splitter unique for each hosting
    /// panel.
    /// </summary>
    static public bool SaveSplitterPositionToSettings(Guid idSplitter, double pos)
    {
      // Returns false, saving nothing, when the plug-in cannot be found.
      PlugIn plugIn = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (null == plugIn)
        return false;

      // Both settings methods walk the same hidden path, "Post-Effects" then "Splitter-Positions",
      // with the splitter id string as key. A value written here is therefore the one
      // ReadSplitterPositionFromSettings finds.
      var settings_panel_host = PersistentSettings.FromPlugInId(plugIn.Id);
      settings_panel_host.HiddenFromUserInterface = true;
      var settings_post_effects = settings_panel_host.AddChild("Post-Effects");
      settings_post_effects.HiddenFromUserInterface = true;
      var settings_splitter_positions = settings_post_effects.AddChild("Splitter-Positions");
      settings_splitter_positions.HiddenFromUserInterface = true;
      var key = idSplitter.ToString();
      settings_splitter_positions.SetDouble(key, pos);
      settings_splitter_positions.HideSettingFromUserInterface(key);

      return true;
    }

    /// <summary>
    /// Read the position of a splitter in the settings.
    /// If the splitter is in a hosted panel, pass an
    /// id that makes the splitter unique for each hosting
    /// panel.
    /// </summary>
    static public bool ReadSplitterPositionFromSettings(Guid idSplitter, double def_value, ref double pos)
    {
      // When the plug-in cannot be found, this returns false and pos keeps the caller's value.
      PlugIn plugIn = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (null == plugIn)
        return false;

      var settings_panel_host = PersistentSettings.FromPlugInId(plugIn.Id);
      settings_panel_host.HiddenFromUserInterface = true;
      var settings_post_effects = settings_panel_host.AddChild("Post-Effects");
      settings_post_effects.HiddenFromUserInterface = true;
      var settings_splitter_positions = settings_post_effects.AddChild("Splitter-Positions");
      settings_splitter_positions.HiddenFromUserInterface = true;
      var key = idSplitter.ToString();
      // Gives def_value when no position has been stored for this key yet.
      pos = settings_splitter_positions.GetDouble(key, def_value);

      return true;
    }
    #endregion
  }
}
