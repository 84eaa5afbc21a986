/*
 * Shows a list of render contents (materials, environments or textures) as a multi-select tree
 * grid, or shows a message panel with a drop target when the list is empty. The caller sets
 * Collection and then calls CreateTreeView. That call builds the nodes from top-level, non-hidden
 * entries and their children, restores the shared expanded-state list, selects the rows the view
 * model reports, and attaches drag and drop once. User actions such as selection, double-click,
 * right-click, the Delete key and drops are raised to the owner as events that carry
 * RenderContentCollections or drop info. Programmatic selection changes are wrapped in
 * UnHookTreeListeners/HookTreeListeners so that they do not come back as user selection events.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using Rhino;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Controls.Thumbnaillist
{
  using ApplicationSettings = Rhino.ApplicationSettings;
  using RenderContent = Rhino.Render.RenderContent;
  class TreeView : Panel, IDisposable
  {
    /// <summary>
    /// Point where the primary button went down over a real row. PointF.Empty means no drag may
    /// start, and the MouseMove handler checks for it.
    /// </summary>
    private PointF m_startLocation = PointF.Empty;
    /// <summary>
    /// Starts at 20 pixels and is recomputed by SetPreviewSettings as 60% of the thumbnail height.
    /// </summary>
    int m_tree_row_height = 20;

    private CustomGridView m_tree;
    /// <summary>
    /// Tracks whether the grid handlers are attached, so hooking twice does not subscribe them
    /// twice and unhooking does nothing when they are already detached.
    /// </summary>
    private bool m_tree_listeners_hook = false;
    /// <summary>
    /// CreateTreeView can run again on the same grid, so this flag keeps the grid's drag-drop
    /// handlers from being attached more than once.
    /// </summary>
    private bool m_tree_drag_drop_initialized = false;
    /// <summary>
    /// Top-level nodes and the grid's DataStore. Row indexes and drop insert indexes are checked
    /// against this collection.
    /// </summary>
    private TreeGridItemCollection m_tree_collection;

    /// <summary>
    /// Source entries; they must be assigned before CreateTreeView reads them.
    /// </summary>
    private ObservableCollection<InternalThumbData> m_collection;

    RenderContentKind m_kind = RenderContentKind.Unset;

    /// <summary>
    /// Expanded-items list passed in by the owner. ItemExpanded adds to it, ItemCollapsed removes
    /// from it and SetExpandedState prunes it, so the expansion survives a rebuild when the owner
    /// passes the same list again.
    /// </summary>
    private List<ExpandedItem> m_expanded_state;

    RdkThumbnaillistViewModel m_view_model = null;

    RenderContentCollection m_selection;

    Label m_no_items_lb;
    TableLayout no_item_table;

    /// <summary>
    /// When true, the first full CreateTreeView that finds no selection from the data source raises
    /// a selection of the first root. It is cleared after that build.
    /// </summary>
    bool m_bInitalSelection;
    GridColumn m_image_column;

    NewNameEditFormTreeView m_name_edit_form = null;

    public event DeleteKeyPressedHandler OnDeleteKeyPressed;
    public event ControlClickHandler OnControlClick;
    public event ItemDoubleClickHandler OnItemDoubleClick;
    public event ItemSelectionHandler OnItemSelection;
    public event ItemDragDropHandler OnItemDragDrop;

    public CustomGridView TreeGrid { get { return m_tree; } }
    public RenderContentKind Kind { get { return m_kind; } set { m_kind = value; } }
    public ObservableCollection<InternalThumbData> Collection { get { return m_collection; } set { m_collection = value; } }
    public RdkThumbnaillistViewModel ViewModel {  get { return m_view_model; } }

    /// <summary>
    /// Only stores state; the grid is created by CreateTreeView, so members that use m_tree
    /// directly (SetPreviewSettings, UpdateTreeView, GetSelected) need that call first.
    /// </summary>
    public TreeView(RdkThumbnaillistViewModel view_model, RenderContentKind kind, List<ExpandedItem> expanded, bool bInitalSelection)
    {
      m_kind = kind;
      m_view_model = view_model;
      m_expanded_state = expanded;
      m_bInitalSelection = bInitalSelection;
    }

    ~TreeView()
    {
      Dispose(false);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    public void TreeViewSetFocus()
    {
      if (m_tree != null)
      {
        m_tree.Focus();
      }
    }

    /// <summary>
    /// Example: a thumbnail height of 100 gives a row height of 60. When the height changes,
    /// setting RowHeight is the whole update and the method returns; a reload only happens when the
    /// height is unchanged. Needs m_tree to exist.
    /// </summary>
    public void SetPreviewSettings(ContentSettings cs)
    {
      m_tree_row_height = (int)(cs.ThumbSize.Height * 0.6);

      if (m_tree.RowHeight != m_tree_row_height)
      {
        m_tree.RowHeight = m_tree_row_height;
        return;
      }

      UpdateTreeView();
    }

    /// <summary>
    /// Keeps the selected row index across ReloadData. Listeners are detached while the index is
    /// written back so that restoring it does not raise OnItemSelection; they are reattached
    /// afterwards even if they were detached on entry.
    /// </summary>
    public void UpdateTreeView()
    {
      int selected_row = m_tree.SelectedRow;

      m_tree.ReloadData();

      UnHookTreeListeners();
      m_tree.SelectedRow = selected_row;
      HookTreeListeners();
    }

    /// <summary>
    /// Walks the whole tree, top-level nodes and every level below, clearing the cached rendered
    /// image and setting the render hash to 0.
    /// </summary>
    public void ResetTreeViewPreviewImages()
    {
      foreach (CustomTreeGridItem item in m_tree_collection)
      {
        item.RenderedImage= null;
        item.RenderHash = 0;
        ResetTreeViewPreviewImagesChildren(item);
      }
    }

    /// <summary>
    /// Recursive half of ResetTreeViewPreviewImages; it handles every descendant of the given node.
    /// </summary>
    public void ResetTreeViewPreviewImagesChildren(CustomTreeGridItem item)
    {
      foreach (CustomTreeGridItem subitem in item.Children)
      {
        subitem.RenderedImage = null;
        subitem.RenderHash = 0;
        ResetTreeViewPreviewImagesChildren(subitem);
      }
    }

    /// <summary>
    /// Subscribes only on Windows; OnUnLoad unsubscribes under the same condition, so the two stay
    /// balanced.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);

      if (HostUtils.RunningOnWindows)
        RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);

      if (HostUtils.RunningOnWindows)
        RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;
    }

    void NoItemsLabelLoadComplete(object sender, EventArgs e)
    {
      // Gives the empty-list message the grid-line paint color once the label is loaded.
      m_no_items_lb.BackgroundColor = ApplicationSettings.AppearanceSettings.GetPaintColor(ApplicationSettings.PaintColor.GridLines).ToEto();
    }

    /// <summary>
    /// The label exists only after CreateTreeView, so this handler checks for null first. It writes
    /// the color only when it differs from the current one.
    /// </summary>
    void OnAppSettingsChanged(object sender, EventArgs e)
    {
      var paintColor = ApplicationSettings.AppearanceSettings.GetPaintColor(ApplicationSettings.PaintColor.GridLines).ToEto();

      if (m_no_items_lb != null)
      {
        if (this.m_no_items_lb.BackgroundColor != paintColor)
          this.m_no_items_lb.BackgroundColor = paintColor;
      }
    }

    /// <summary>
    /// Makes con both a drag source and a drop target; con is the grid or the empty-message table.
    /// The grid and this panel share one fresh GUID ID, replacing the ID given in
    /// CreateTreeGridControl. The drag handlers compare the sender's ID with m_tree.ID to tell
    /// drags that started in this tree.
    /// </summary>
    void InitializeDragDrop(Control con)
    {
      con.AllowDrop = true;

      var idstr = Guid.NewGuid().ToString();
      m_tree.ID = idstr;
      this.ID = idstr;

      // Builds the outgoing data object: each entry in the view model's DragDropDataCollection is
      // stored as its buffer under its data id. A null result, when there is no view model or no
      // collection, stops the drag before it starts.
      Func<DataObject> createDataObject = () =>
      {
        if (m_view_model == null)
          return null;

        var dataObject = new DataObject();
        var dataContainer = m_view_model.DragDropDataCollection;

        if (dataContainer== null)
          return null;

        for (int i = 0; i < dataContainer.Count(); i++)
        {
          var dragDropData = dataContainer.At(i);
          dataObject.SetData(dragDropData.Buffer(), dragDropData.DataId());
        }

        return dataObject;
      };

      // A press only arms a drag when it lands on a row. Presses on empty space or a cell with no
      // item reset the start point, so blank space never starts a drag.
      con.MouseDown += (sender, e) =>
      {
        // Let's see if we don't capture an empty space in the tree control
        var item = m_tree.GetCellAt(e.Location);
        if (item == null)
        {
          m_startLocation = PointF.Empty;
          return;
        }

        if (item.Item == null)
        {
          m_startLocation = PointF.Empty;
          return;
        }

        m_startLocation = e.Location;
      };
      con.MouseUp += (sender, e) =>
      {
        m_startLocation = PointF.Empty;
      };
      con.MouseMove+= (sender, e) =>
      {
        if (e.Handled)
          return;

        // Example: with a start at (10,10) and a move to (10,14), the distance is 4; a drag begins
        // only if that reaches DragOffset. On macOS the threshold is treated as met, but a start
        // point recorded on a row is still needed.
        bool dragThresholdMet = m_startLocation.Distance(e.Location) >= RDK.Controls.Definitions.Drag.DragOffset;

        if (HostUtils.RunningOnOSX)
          dragThresholdMet = true;

        if (e.Buttons == MouseButtons.Primary && dragThresholdMet)
        {
          // No drag starts while a cell is being edited.
          if (m_tree.IsEditing)
            return;

          if (m_view_model == null)
            return;

          // Empty start point: the press was not on a row, or the button was already released.
          if (m_startLocation.Equals(PointF.Empty))
            return;

          // Let's see if we don't capture an empty space in the tree control
          var item = m_tree.GetCellAt(e.Location);
          if (item == null)
            return;

          if (item.Item == null)
            return;

          // Null means the view model has no drag data, which cancels the drag.
          var dataObject = createDataObject();

          if (dataObject == null)
            return;

          if (m_view_model != null)
          {
            var tree_item = item.Item as CustomTreeGridItem;
            if (tree_item != null)
            {
              var content = tree_item.Content;
              if (content != null)
              {
                // Also puts the dragged content's id in as a string under this format name, next
                // to the view model's buffers.
                dataObject.SetString(content.Id.ToString(), "content_editor_content_id_drag_drop_data");
              }
            }
          }

          if (m_tree != null)
          {
            // Starts the drag with every effect allowed, then gives focus back to the grid.
            // Marking the event handled keeps other MouseMove handling from running for this move.
            m_tree.DoDragDrop(dataObject, DragEffects.All);
            m_tree.Focus();
          }
          e.Handled = true;
        }
      };

      // Sets the drop effect. On Windows, Ctrl means Copy and Alt means Link; on macOS, Alt means
      // Copy and Ctrl means Link. With no modifier, drags from thumbnail or tree views, or drags
      // over this tree's own ID with a source control, become Move, and anything else becomes
      // Copy. Example: a file dragged in from outside with no key has no source, so it gets Copy.
      // The view model is then told a drag entered.
      con.DragEnter += (sender, eventArgs) =>
      {
        if (HostUtils.RunningOnWindows)
        {
          if (eventArgs.Modifiers == Keys.Control)
            eventArgs.Effects = DragEffects.Copy;

          if (eventArgs.Modifiers == Keys.Alt)
            eventArgs.Effects = DragEffects.Link;
        }
        if (HostUtils.RunningOnOSX)
        {
          if (eventArgs.Modifiers == Keys.Alt)
            eventArgs.Effects = DragEffects.Copy;

          if (eventArgs.Modifiers == Keys.Control)
            eventArgs.Effects = DragEffects.Link;
        }

        if(eventArgs.Source is ThumbnailViewEx || eventArgs.Source is TreeView)
        {
          if(eventArgs.Modifiers == 0)
            eventArgs.Effects = DragEffects.Move;
        }
        else if( (sender as Control).ID != null && (sender as Control).ID.Equals(m_tree.ID) && eventArgs.Source != null)
        {
          if (eventArgs.Modifiers == 0)
            eventArgs.Effects = DragEffects.Move;
        }
        else if( eventArgs.Modifiers == 0)
        {
          eventArgs.Effects = DragEffects.Copy;
        }

        m_view_model.DragDropRead.DragEntered();
      };
      // Applies the same effect rules as DragEnter. DragExited is reported only while the primary
      // button is still held, which separates leaving the control from ending the drag.
      con.DragLeave += (sender, eventArgs) =>
      {
       if (HostUtils.RunningOnWindows)
        {
          if (eventArgs.Modifiers == Keys.Control)
            eventArgs.Effects = DragEffects.Copy;

          if (eventArgs.Modifiers == Keys.Alt)
            eventArgs.Effects = DragEffects.Link;
        }
        if (HostUtils.RunningOnOSX)
        {
          if (eventArgs.Modifiers == Keys.Alt)
            eventArgs.Effects = DragEffects.Copy;

          if (eventArgs.Modifiers == Keys.Control)
            eventArgs.Effects = DragEffects.Link;
        }

        if (eventArgs.Source is ThumbnailViewEx || eventArgs.Source is TreeView)
        {
          if (eventArgs.Modifiers == 0)
            eventArgs.Effects = DragEffects.Move;
        }
        else if ((sender as Control).ID != null && (sender as Control).ID.Equals(m_tree.ID) && eventArgs.Source != null)
        {
          if (eventArgs.Modifiers == 0)
            eventArgs.Effects = DragEffects.Move;
        }
        else if (eventArgs.Modifiers == 0)
        {
          eventArgs.Effects = DragEffects.Copy;
        }

        if (eventArgs.Buttons == MouseButtons.Primary)
        {
          m_view_model.DragDropRead.DragExited();
        }
      };
      // Repeats the effect rules on every move, so pressing or releasing a modifier key mid-drag
      // changes the effect right away.
      con.DragOver += (sender, eventArgs) =>
      {
        if (HostUtils.RunningOnWindows)
        {
          if (eventArgs.Modifiers == Keys.Control)
            eventArgs.Effects = DragEffects.Copy;

          if (eventArgs.Modifiers == Keys.Alt)
            eventArgs.Effects = DragEffects.Link;
        }
        if (HostUtils.RunningOnOSX)
        {
          if (eventArgs.Modifiers == Keys.Alt)
            eventArgs.Effects = DragEffects.Copy;

          if (eventArgs.Modifiers == Keys.Control)
            eventArgs.Effects = DragEffects.Link;
        }

        if (eventArgs.Source is ThumbnailViewEx || eventArgs.Source is TreeView)
        {
          if (eventArgs.Modifiers == 0)
          {
            eventArgs.Effects = DragEffects.Move;
            return;
          }
        }
        else if ((sender as Control).ID != null && (sender as Control).ID.Equals(m_tree.ID) && eventArgs.Source != null)
        {
          if (eventArgs.Modifiers == 0)
          {
            eventArgs.Effects = DragEffects.Move;
            return;
          }
        }
        else if (eventArgs.Modifiers == 0)
        {
          eventArgs.Effects = DragEffects.Copy;
        }
      };
      // Drops without data are ignored. After the same effect rules, the grid drop position
      // becomes BeforeContent, the content the drop should go in front of, with null meaning the
      // end.
      con.DragDrop += (sender,eventArgs) =>
      {
        if (eventArgs.Data == null)
          return;

        if (HostUtils.RunningOnWindows)
        {
          if (eventArgs.Modifiers == Keys.Control)
            eventArgs.Effects = DragEffects.Copy;

          if (eventArgs.Modifiers == Keys.Alt)
            eventArgs.Effects = DragEffects.Link;
        }
        if (HostUtils.RunningOnOSX)
        {
          if (eventArgs.Modifiers == Keys.Alt)
            eventArgs.Effects = DragEffects.Copy;

          if (eventArgs.Modifiers == Keys.Control)
            eventArgs.Effects = DragEffects.Link;
        }

        if (eventArgs.Source is ThumbnailViewEx || eventArgs.Source is TreeView)
        {
          if (eventArgs.Modifiers == 0)
            eventArgs.Effects = DragEffects.Move;
        }
        else if ((sender as Control).ID != null && (sender as Control).ID.Equals(m_tree.ID) && eventArgs.Source != null)
        {
          if (eventArgs.Modifiers == 0)
            eventArgs.Effects = DragEffects.Move;
        }
        else if (eventArgs.Modifiers == 0)
        {
          eventArgs.Effects = DragEffects.Copy;
        }

        // Gives the target row, its Before/Over/After position and an insert index.
        var item = m_tree.GetDragInfo(eventArgs);
        var info = new DragDropEventArgs();

        info.Data = eventArgs.Data;

        // Control is only set when the drag came from a control; drops from outside leave it
        // unset.
        if (eventArgs.Source != null)
        {
          info.Control = m_tree;
        }

        info.Modifiers = eventArgs.Modifiers;

        if (item != null)
        {
          var node = item.Item as CustomTreeGridItem;
          if (node != null)
          {
            // InsertIndex is measured against the top-level count. If they are equal, the drop
            // goes to the end. Over or Before uses the target node itself. After uses the
            // top-level node at InsertIndex; for example, with three roots and InsertIndex 1,
            // BeforeContent is the content of m_tree_collection[1].
            if (item.InsertIndex == m_tree_collection.Count)
            {
              info.BeforeContent = null;
            }
            else if ((item.Position == GridDragPosition.Over) || (item.Position == GridDragPosition.Before))
            {
              info.BeforeContent = node.Content;
            }
            else if ((item.Position == GridDragPosition.After) && (item.InsertIndex < m_tree_collection.Count))
            {
              node = m_tree_collection[item.InsertIndex] as CustomTreeGridItem;
              if (node != null)
              {
                info.BeforeContent = node.Content;
              }
            }
          }
        }

        // Raised even when no target row was found, in which case BeforeContent stays unset.
        OnItemDragDrop(this, info);
      };
    }

    /// <summary>
    /// Collects the content Id of each row currently selected in the grid.
    /// </summary>
    public InstanceIdArray GetSelected()
    {
      InstanceIdArray ids = new InstanceIdArray();

      foreach (CustomTreeGridItem cell in m_tree.SelectedItems)
      {
        ids.Append(cell.Content.Id);
      }

      return ids;
    }

    /// <summary>
    /// Fills up to three marker slots, each with an icon scaled to 16 by 16 and its tooltip. k
    /// counts every TinyIcon, including those whose bitmap is null, so a missing bitmap leaves its
    /// slot empty rather than shifting later icons forward. A fourth or later icon is ignored.
    /// TinyIconImageList is rebuilt to hold only the icons that were placed.
    /// </summary>
    public static void UpdateTinyIconForTreeItem(CustomTreeGridItem tree_item)
    {
      tree_item.TinyIcon1 = null;
      tree_item.TinyIcon2 = null;
      tree_item.TinyIcon3 = null;

      if (tree_item.TinyIcons != null && tree_item.TinyIcons.Count > 0)
      {
        int k = 0;
        int s = 16;

        if (tree_item.ThumbData.TinyIconImageList == null)
        {
          tree_item.ThumbData.TinyIconImageList = new List<Eto.Drawing.Icon>();
        }
        else
        {
          tree_item.ThumbData.TinyIconImageList.Clear();
        }

        foreach (TinyIcon mm in tree_item.TinyIcons)
        {
          k++;

          System.Drawing.Bitmap bitmap = mm.Dib();
          if (bitmap != null)
          {
            var rd_image = bitmap.ToEto().WithSize(s, s);

            if (k == 1)
            {
              tree_item.TinyIcon1 = rd_image;
              tree_item.ToolTip1 = mm.ToolTip();
              tree_item.ThumbData.TinyIconImageList.Add(rd_image);
            }

            if (k == 2)
            {
              tree_item.TinyIcon2 = rd_image;
              tree_item.ToolTip2 = mm.ToolTip();
              tree_item.ThumbData.TinyIconImageList.Add(rd_image);
            }

            if (k == 3)
            {
              tree_item.TinyIcon3 = rd_image;
              tree_item.ToolTip3 = mm.ToolTip();
              tree_item.ThumbData.TinyIconImageList.Add(rd_image);
            }
          }
        }
      }
    }

    /// <summary>
    /// A full reload makes every cell draw its markers again.
    /// </summary>
    public void UpdateAllInUseMarkers()
    {
      m_tree.ReloadData();
    }

    /// <summary>
    /// Asks the view model for this content's markers and places them in the node's slots;
    /// m_view_model must be set.
    /// </summary>
    public void GetTinyMarkersForTreeItem(CustomTreeGridItem item)
    {
      item.TinyIcons = m_view_model.GetTinyIcons(item.ThumbData.Content);
      UpdateTinyIconForTreeItem(item);
    }

    /// <summary>
    /// Clears rendered images on top-level nodes only, unlike ResetTreeViewPreviewImages, and keeps
    /// render hashes; the reload then redraws the rows.
    /// </summary>
    public void LazyUpdateAllPreviews()
    {
      foreach (CustomTreeGridItem item in m_tree_collection)
      {
        item.RenderedImage = null;
      }

      UpdateTreeView();
    }

    /// <summary>
    /// Turns each content into its visible row index, expanding parents as needed. Contents not in
    /// the tree are skipped. Listeners are detached so that setting SelectedRows does not raise
    /// OnItemSelection back to the caller.
    /// </summary>
    public void SetTreeViewSelection(RenderContentCollection collection, bool initial_selection = true)
    {
      UnHookTreeListeners();
      m_selection = collection;
      List<int> indexArray = new List<int>();
      foreach (RenderContent content in collection)
      {
        var cell = GetCustomTreeGridItem(content);
        if (cell != null)
        {
          var index = GetCustomTreeGridItemIndexAndExpandIfNeeded(content);
          indexArray.Add(index);
        }
      }
      m_tree.SelectedRows = indexArray.ToArray();
      m_tree.Focus();

      HookTreeListeners();
    }

    /// <summary>
    /// Refreshes a node's name, decoration, key, content, thumb data and markers without touching
    /// its rendered image. It does nothing when the content has no node in the tree.
    /// </summary>
    public void UpdateThumbnail(InternalThumbData data)
    {
      CustomTreeGridItem tree_item = GetCustomTreeGridItem(data.Content);
      if (tree_item != null)
      {
        var name_decoration = "";
        name_decoration += GetNameDecoration(data.Content);

        tree_item.NameDecoration = name_decoration;
        // DisplayName holds only the decoration, such as ": Background"; Name holds the content
        // name.
        tree_item.DisplayName = name_decoration;
        tree_item.Name = data.Content.Name;
        tree_item.Key = data.Id.ToString();
        tree_item.Content = data.Content;
        tree_item.ThumbData = data;

        if (tree_item.ThumbData != null)
        {
          tree_item.ThumbData.NameDecoration = name_decoration;
        }

        if (m_view_model != null)
          tree_item.TinyIcons = m_view_model.GetTinyIcons(data.Content);

        UpdateTinyIconForTreeItem(tree_item);
      }
    }

    /// <summary>
    /// Does the same refresh as UpdateThumbnail, and also stores the new rendered image and hash.
    /// Null data is ignored.
    /// </summary>
    public void UpdatePreview(InternalThumbData data)
    {
      if (data == null)
        return;

      CustomTreeGridItem tree_item = GetCustomTreeGridItem(data.Content);
      if (tree_item != null)
      {
        var name_decoration = "";
        name_decoration += GetNameDecoration(data.Content);

        tree_item.NameDecoration = name_decoration;
        tree_item.DisplayName = name_decoration;
        tree_item.Name = data.Content.Name;
        tree_item.Key = data.Id.ToString();
        tree_item.Content = data.Content;
        tree_item.ThumbData = data;

        if (tree_item.ThumbData != null)
        {
          tree_item.ThumbData.NameDecoration = name_decoration;
        }

        if (m_view_model!= null)
          tree_item.TinyIcons = m_view_model.GetTinyIcons(data.Content);

        UpdateTinyIconForTreeItem(tree_item);

          // The image is replaced even when data.Image is null. The previous hash is kept when
          // data carries no hash.
          tree_item.RenderedImage = data.Image;

          if (data.Hash != null)
            tree_item.RenderHash = data.Hash.Hash;
      }
    }

    /// <summary>
    /// OnItem tells the owner whether the click landed on a row. Nothing happens when no one
    /// subscribes.
    /// </summary>
    private void ControlClick(bool bOnItem, MouseButtons mousebuttons)
    {
      if (OnControlClick == null)
      {
        return;
      }

      var objCC = new ControlClickEventArgs();
      objCC.MouseButton = mousebuttons;
      objCC.OnItem = bOnItem;

      OnControlClick(this, objCC);
    }

    /// <summary>
    /// Builds the grid only once. Later calls just detach listeners, so CreateTreeView can refill
    /// and reattach them. The image/name column expands to fill the width. The marker columns are
    /// added in the order 3, 2, 1, which puts marker 1 at the far right.
    /// </summary>
    void CreateTreeGridControl()
    {
      if (m_tree != null)
      {
        UnHookTreeListeners();
        return;
      }

      m_tree = new CustomGridView();
      m_tree.AllowMultipleSelection = true;
      m_tree.ShowHeader = false;
      m_tree.RowHeight = m_tree_row_height;
      m_tree.AllowDrop = true;

      string id = Guid.NewGuid().ToString();
      m_tree.ID = id;

      m_image_column = new GridColumn
      {
        DataCell = new ImageCell(this),
        Editable = false,
        Sortable = false,
        AutoSize = true,
        Expand = true
      };

      var tiny_icon2 = new GridColumn
      {
        DataCell = new TinyIconCell2(),
        ID = "TinyIcon2",
        Editable = false,
        Sortable = true,
        AutoSize = false
      };

      var tiny_icon1 = new GridColumn
      {
        DataCell = new TinyIconCell1(),
        ID = "TinyIcon1",
        Editable = false,
        Sortable = true,
        AutoSize = false
      };

      var tiny_icon3 = new GridColumn
      {
        DataCell = new TinyIconCell3(),
        ID = "TinyIcon3",
        Editable = false,
        Sortable = true,
        AutoSize = false
      };

      if (HostUtils.RunningOnOSX)
      {
        // On macOS the marker columns get a fixed width of 18, room for the 16-pixel icons.
        tiny_icon1.Width = 18;
        tiny_icon2.Width = 18;
        tiny_icon3.Width = 18;
      }

      m_tree.Columns.Add(m_image_column);
      m_tree.Columns.Add(tiny_icon3);
      m_tree.Columns.Add(tiny_icon2);
      m_tree.Columns.Add(tiny_icon1);
    }

    /// <summary>
    /// Attaches the grid handlers once; m_tree_listeners_hook blocks a second subscription.
    /// </summary>
    void HookTreeListeners()
    {
      if (m_tree_listeners_hook == false &&  m_tree!=null)
      {
        m_tree.Collapsed+= ItemCollapsed;
        m_tree.Expanded += ItemExpanded;
        m_tree.SelectedRowsChanged += TreeViewSelectionChanged;
        m_tree.CellDoubleClick += TreeDoubleClick;
        m_tree.MouseUp += OnMouseUpTree;

        m_tree.KeyDown += OnKeyDownTree;
        m_tree.SizeChanged += OnTreeSizeChanged;

        m_tree_listeners_hook = true;
      }
    }

    void UnHookTreeListeners()
    {
      if (m_tree_listeners_hook == true && m_tree != null)
      {
        m_tree.Collapsed -= ItemCollapsed;
        m_tree.Expanded -= ItemExpanded;
        m_tree.SelectedRowsChanged -= TreeViewSelectionChanged;
        m_tree.CellDoubleClick -= TreeDoubleClick;
        m_tree.MouseUp -= OnMouseUpTree;

        m_tree.KeyDown -= OnKeyDownTree;
        m_tree.SizeChanged -= OnTreeSizeChanged;
        m_tree_listeners_hook = false;
      }
    }

    void OnTreeSizeChanged(object sender,EventArgs e)
    {
    }

    void TreeViewSelectionChangedTest(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Builds or rebuilds everything from m_collection: it creates the grid, fills a new node
    /// collection, restores expansion, picks the content or empty-message layout, applies the
    /// initial selection and attaches drag and drop.
    /// </summary>
    public void CreateTreeView()
    {
      CreateTreeGridControl();

      // Each call replaces the node collection, so nodes from an earlier build are dropped.
      m_tree_collection = new TreeGridItemCollection();

      m_tree.Border = BorderType.None;

      // Only top-level, non-hidden entries become roots. Their descendants are added through
      // AddChild from the Children lists.
      for (var i = 0; i < m_collection.Count; i++)
      {
        var name_decoration = "";

        name_decoration += GetNameDecoration(m_collection[i].Content);

        var tree_item = new CustomTreeGridItem
        {
          Image = m_collection[i].DynamicIcon,
          NameDecoration = name_decoration,
          DisplayName = name_decoration,
          Name = m_collection[i].Name,
          Key = m_collection[i].Id.ToString(),
          Content = m_collection[i].Content,
          ThumbData = m_collection[i]
        };

        if (tree_item.ThumbData != null)
        {
          tree_item.ThumbData.NameDecoration = name_decoration;
        }

        if (m_collection[i].Content.TopLevel)
        {
          if (m_collection[i].Hidden==false)
          {
            m_tree_collection.Add(tree_item);
            tree_item.Children.Clear();

            AddChild(tree_item, m_collection[i]);
          }
        }
      }

      // Runs before DataStore is assigned, so remembered nodes are already expanded when the grid
      // first reads them. It also drops entries that are no longer in the tree.
      SetExpandedState();

      m_tree.DataStore = m_tree_collection;

      var tt = new TableLayout();

      // The check counts m_collection, not the roots, so a collection whose entries are all hidden
      // still shows an empty grid instead of the message.
      if (m_collection.Count > 0)
      {
        var tr = new TableRow { Cells = { m_tree } };
        tr.ScaleHeight = true;
        tt.Rows.Add(tr);
      }

      // Only the material, environment and texture kinds get a message; any other kind leaves the
      // label blank.
      string message = "";

      if (m_kind == RenderContentKind.Material)
      {
        message = Localization.LocalizeString("There are currently no materials in this model. Click the add button to add some.", 858);
      }
      
      if (m_kind == RenderContentKind.Environment)
      {
        message = Localization.LocalizeString("There are currently no environments in this model. Click the add button to add some.", 1184);
      }
      
      if (m_kind == RenderContentKind.Texture)
      {
        message = Localization.LocalizeString("There are currently no textures in this model. Click the add button to add some.", 1185);
      }

      // The label is built in every case so OnAppSettingsChanged always has it to recolor.
      m_no_items_lb = new Label
      {
        Text = message,
        TextAlignment = TextAlignment.Center,
        VerticalAlignment = VerticalAlignment.Top,
        Height = 50,
      };

      if (HostUtils.RunningOnWindows)
      {
        m_no_items_lb.LoadComplete += NoItemsLabelLoadComplete;
      }

      m_no_items_lb.MouseDown += NoItemSelectedLbMouseDown;

      no_item_table = new TableLayout
      {
        Padding = new Padding(25, 0, 25, 0),
        Rows =
        {
          new TableRow { Cells = {m_no_items_lb } }
        }
      };

      // Empty list: shows the message and makes its table a drop target, so contents can be
      // dropped in. It returns before selection, listener hooking and grid drag setup, and
      // m_bInitalSelection stays set for a later build.
      if (m_collection.Count == 0)
      {
        var tr = new TableRow { Cells = { no_item_table } };
        tr.ScaleHeight = true;
        tt.Rows.Add(tr);
        Content = tt;

        InitializeDragDrop(no_item_table);

        return;
      }

      Content = tt;

      {
        var foundAnyContent = false;

        // Selection comes from the view model's data source. Each content is mapped to a row
        // index, and its parents are expanded on the way.
        var row_list = m_view_model.GetSelectionDirectlyFromDataSource;

        if (row_list != null)
        {
          UnHookTreeListeners();

          List<int> indexArray = new List<int>();
          foreach (RenderContent content in row_list)
          {
            var cell = GetCustomTreeGridItem(content);
            if (cell != null)
            {
              foundAnyContent = true;
              var index = GetCustomTreeGridItemIndexAndExpandIfNeeded(content);
              indexArray.Add(index);
            }
          }
          // Parents expanded above show only once the data is reloaded, so the rows match.
          m_tree.ReloadData();
          m_tree.SelectedRows = indexArray.ToArray();

          HookTreeListeners();
        }

        // We need to force a dummy selection event, to update the UI
        if (m_bInitalSelection)
        {
          // Fires only when no data-source content matched a row and at least one root exists. The
          // first root is then reported as selected.
          if (!foundAnyContent && m_tree_collection.Count > 0)
          {
            RenderContentCollection collection = new RenderContentCollection();
            var cell = m_tree_collection[0] as CustomTreeGridItem;
            if (cell != null)
            {
              collection.Append(cell.Content);
              var ss = new SelectionEventArgs();
              ss.Collection = collection;
              OnItemSelection(this, ss);
            }
          }
        }
      }

      // Cleared so that later rebuilds do not raise the initial selection again.
      m_bInitalSelection = false;

      HookTreeListeners();

      // Row 0 is already at the top, so scrolling is only needed for later rows.
      if (m_tree.SelectedRow > 0)
      {
        m_tree.ScrollToRow(m_tree.SelectedRow);
      }

      // The grid persists across rebuilds, so its drag handlers are attached only on the first
      // full build.
      if (!m_tree_drag_drop_initialized)
      {
        InitializeDragDrop(m_tree);
        m_tree_drag_drop_initialized = true;
      }
    }
    
    public void GetImages(bool force = false)
    {
    }

    /// <summary>
    /// A right-click on the empty-list message reports a control click that is not on an item. On
    /// macOS it is also marked handled.
    /// </summary>
    void NoItemSelectedLbMouseDown(object sender, MouseEventArgs e)
    {
      if (e.Buttons == MouseButtons.Alternate)
      {
        if (HostUtils.RunningOnOSX)
          e.Handled = true;

        ControlClick(false, e.Buttons);
      }
    }

    /// <summary>
    /// Records the expanded node once, using HasId to find an existing entry.
    /// </summary>
    void ItemExpanded(object sender, TreeGridViewItemEventArgs e)
    {
      CustomTreeGridItem item = e.Item as CustomTreeGridItem;
      if (!ContainsExpandedItem(item.Content.Id))
      {
        m_expanded_state.Add(new ExpandedItem(item.Content, true));
      }
    }

    /// <summary>
    /// Delete, or Backspace on macOS, is reported only when no cell is being edited, so keys typed
    /// in the editor are not taken as a delete.
    /// </summary>
    void OnKeyDownTree(object sender, KeyEventArgs e)
    {
      // Delete Key
      if ((e.Key == Keys.Delete) && !m_tree.IsEditing)
      {
        HandleOnDeleteKeyPressed(this, new EventArgs());
      }
      else if((e.Key==Keys.Backspace) && HostUtils.RunningOnOSX && !m_tree.IsEditing)
      {
        HandleOnDeleteKeyPressed(this, new EventArgs());
      }
    }

    private void HandleOnDeleteKeyPressed(object sender, EventArgs e)
    {
      if (OnDeleteKeyPressed != null)
        OnDeleteKeyPressed(sender, new EventArgs());
    }

    /// <summary>
    /// The screen point is converted to grid coordinates to find the row. A click on the name of a
    /// row that is already selected opens the rename form. A click on an unselected row only
    /// selects it.
    /// </summary>
    public void OnNameRectClick(object sender, PointF screen_point, PointF _point, int width, MouseEventArgs e)
    {
      var point = m_tree.PointFromScreen(screen_point);
      var item = m_tree.GetCellAt(point);


      if (item.Item != null)
      {
        var s = m_tree.SelectedItems;
        var tree_item = item.Item as CustomTreeGridItem;

        var selected = false;

        foreach (CustomTreeGridItem selected_item in m_tree.SelectedItems)
        {
          if (tree_item.Content.Id == selected_item.Content.Id)
          {
            selected = true;
            break;
          }
        }

        if (selected)
        {
          e.Handled = true;
          NameEditClick(tree_item, _point, width);
        }
        else
        {
          m_tree.SelectedItem = tree_item;
        }
      }
    }
    /// <summary>
    /// Opens a floating rename form 2 pixels above the given point, with the same width as the name
    /// area. On macOS the form is owned by the parent window. Closing it repaints the panel so the
    /// new name shows.
    /// </summary>
    private void NameEditClick(CustomTreeGridItem item, PointF point, int width)
    {
      if(item == null)
      {
        return;
      }

      var _point = point;
      m_name_edit_form = new NewNameEditFormTreeView(item);

      var h = m_name_edit_form.Height;

      _point.Y = _point.Y - 2;
      m_name_edit_form.Width = width;

      if (HostUtils.RunningOnOSX)
        m_name_edit_form.Owner = this.ParentWindow;

      m_name_edit_form.Location = new Point(_point);
      m_name_edit_form.Closed += OnNameEditFormClosed;

      m_name_edit_form.Show();
    }

    void OnNameEditFormClosed(object sender, EventArgs e)
    {
      Invalidate();
    }

    /// <summary>
    /// For a right-click on a row that is not selected, the owner is first asked to select just
    /// that row, as a primary click that closes the drop-down. Then the control click is raised, so
    /// any follow-up action applies to the clicked row. The point is converted with the panel's
    /// PointFromScreen.
    /// </summary>
    public void OnItemClickFromCell(object sender, MouseEventArgs e, PointF point)
    {
      point = PointFromScreen(point);
      var item = m_tree.GetCellAt(point);

      if (e.Buttons == MouseButtons.Alternate)
      {
        if (item.Item != null)
        {
          var s = m_tree.SelectedItems;
          var tree_item = item.Item as CustomTreeGridItem;

          var selected = false;

          foreach (CustomTreeGridItem selected_item in m_tree.SelectedItems)
          {
            if (tree_item.Content.Id == selected_item.Content.Id)
            {
              selected = true;
              break;
            }
          }

          if (!selected)
          {
            RenderContentCollection collection = new RenderContentCollection();
            collection.Append(tree_item.Content);
            var ss = new SelectionEventArgs();
            ss.Collection = collection;
            ss.MouseButton = MouseButtons.Primary;
            ss.CloseDropDown = true;
            OnItemSelection(this, ss);
          }

          e.Handled = true;

          ControlClick(true, e.Buttons);
        }
      }
    }

    /// <summary>
    /// Right-click on empty space, whether no cell or a cell without an item, raises an empty
    /// selection and an off-item control click. On a row, only columns after 0 (the marker columns)
    /// are handled here: the row is selected if it was not already, then an on-item control click
    /// is raised. Column 0 is not handled here.
    /// </summary>
    private void OnMouseUpTree(object sender, MouseEventArgs e)
    {
      if (e.Buttons == MouseButtons.Alternate)
      {
        var point = e.Location;
      
        var item = m_tree.GetCellAt(point);

        if (item == null)
        {
          e.Handled = true;

          RenderContentCollection empty_collection = new RenderContentCollection();

          var ss = new SelectionEventArgs();
          ss.Collection = empty_collection;
          ss.MouseButton = MouseButtons.Primary;
          ss.CloseDropDown = true;
          OnItemSelection(this, ss);

          ControlClick(false, e.Buttons);

          return;
        }
        

        if (item.Item != null)
        {
          if (item.ColumnIndex > 0)
          {
            var s = m_tree.SelectedItems;
            var tree_item = item.Item as CustomTreeGridItem;

            var selected = false;

            foreach (CustomTreeGridItem selected_item in m_tree.SelectedItems)
            {
              if (tree_item.Content.Id == selected_item.Content.Id)
              {
                selected = true;
                break;
              }
            }

            if (!selected)
            {
              RenderContentCollection collection = new RenderContentCollection();
              collection.Append(tree_item.Content);
              var ss = new SelectionEventArgs();
              ss.Collection = collection;
              ss.MouseButton = MouseButtons.Primary;
              ss.CloseDropDown = true;
              OnItemSelection(this, ss);
            }

            e.Handled = true;

            ControlClick(true, e.Buttons);
          }
        }
        else
        {
          e.Handled = true;

          RenderContentCollection collection = new RenderContentCollection();

          var ss = new SelectionEventArgs();
          ss.Collection = collection;
          ss.MouseButton = MouseButtons.Primary;
          ss.CloseDropDown = true;
          OnItemSelection(this, ss);

          ControlClick(false, e.Buttons);
        }
      }
    }

    /// <summary>
    /// Linear scan of the remembered expanded items, matched with HasId.
    /// </summary>
    bool ContainsExpandedItem(Guid uuid)
    {
      foreach (var item in m_expanded_state)
      {
        if (item.Content.HasId(uuid))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Removes the first remembered entry whose content Id equals the collapsed node's Id. Entries
    /// for its descendants stay, so they reopen expanded when the parent is expanded again.
    /// </summary>
    void ItemCollapsed(object sender, TreeGridViewItemEventArgs e)
    {
      CustomTreeGridItem item = e.Item as CustomTreeGridItem;

      for(int i=0; i < m_expanded_state.Count; i++)
      {
        if (m_expanded_state[i].Content.Id == item.Content.Id)
        {
          m_expanded_state.RemoveAt(i);
          break;
        }
      }
    }

    /// <summary>
    /// Marks every remembered node that is still in the tree as expanded. Stale entries are
    /// collected first and removed from the highest index down, so earlier removals do not shift
    /// later ones; stale entries at 1 and 3 are removed as 3, then 1.
    /// </summary>
    public void SetExpandedState()
    {
      List<int> indexArray = new List<int>();

      for(int i=0; i < m_expanded_state.Count; i++)
      {
        ExpandedItem expanded = m_expanded_state[i];
        var cell = GetCustomTreeGridItem(expanded.Content);
        if (cell != null)
        {
          cell.Expanded = true;
        }
        else
        {
          indexArray.Add(i);
        }
      }

      for (int i = indexArray.Count -1; i >=0; i--)
      {
        m_expanded_state.RemoveAt(indexArray[i]);
      }

      m_tree.Invalidate();
    }

    /// <summary>
    /// Returns the visible row index of content. Each root counts as one row, plus its visible
    /// descendants when it is expanded. Example: root A is expanded with two leaf children,
    /// followed by root B. For B, A is row 0, its children add 2, and B is row 3. A match inside a
    /// root's subtree expands that root. Not found returns 0, the same as the first row.
    /// </summary>
    int GetCustomTreeGridItemIndexAndExpandIfNeeded(RenderContent content)
    {
      var index = 0;
      foreach (var item in m_tree_collection)
      {
        CustomTreeGridItem custom_item = item as CustomTreeGridItem;

        if(custom_item.Content.HasId(content.Id))
        {
          return index;
        }

        var index2 = 0;
        var i = FindIndexAndExpandIfNeeded(custom_item, content.Id, ref index2);

        if (i > 0)
        {
          if (custom_item.Expanded == false)
            custom_item.Expanded = true;
          
          return ((index) + (index2));
        }

        if (custom_item.Expanded == true)
        {
          index = index + index2;
        }
        index = index + 1;
      }

      return 0;
    }  

    /// <summary>
    /// Depth-first search through every root's subtree; returns the first matching node or null.
    /// </summary>
    CustomTreeGridItem GetCustomTreeGridItem(RenderContent content)
    {
      foreach (var item in m_tree_collection)
      {
        var c = item as CustomTreeGridItem;

        if (c!= null)
        {
          var cell = FindRecursive(c, content);

          if (cell != null)
            return cell;
        }
      }
      return null;
    }

    /// <summary>
    /// Matches on an exact Id unless content is a ContentAsType proxy; it then falls back to
    /// node.Content.HasId before searching the children.
    /// </summary>
    CustomTreeGridItem FindRecursive(CustomTreeGridItem node, RenderContent content)
    {
      if((content.ProxyType != ProxyTypes.ContentAsType) && (node.Content.Id == content.Id))
        return node;

      if (node.Content.HasId(content.Id))
        return node;

      else
      {
        if(node.Children != null)
        {
          foreach (var item in node.Children)
          {
            var n = item as CustomTreeGridItem;

            if (n != null)
            {
              var result = FindRecursive(n, content);

              if (result != null)
                return result;
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// index is a running row offset from the root and is increased for each child visited. When a
    /// node is collapsed, its direct children are subtracted again, so hidden rows are not counted.
    /// ContentAsType nodes match any of their underlying instance ids. A match expands and reloads
    /// each collapsed ancestor on the way back up, and -1 means not found.
    /// </summary>
    int FindIndexAndExpandIfNeeded(CustomTreeGridItem node, Guid uuid, ref int index)
    {
      if (node.Content.ProxyType == ProxyTypes.ContentAsType)
      {
        RenderContentCollection instances = new RenderContentCollection();
        if(node.Content.GetUnderlyingInstances(instances) == true)
        {
          foreach(var instance in instances)
          {
            if(instance.Id == uuid)
            {
              return index;
            }
          }
        }
      }
      else if (new Guid(node.Key.ToString()) == uuid)
      {
        return index;
      }

      if (node.Children == null)
      {
        return -1;
      }

      var counting = 0;
      foreach (CustomTreeGridItem item in node.Children)
      {
        counting++;

        index++;
        var i = FindIndexAndExpandIfNeeded(item, uuid, ref index);
        if (i != -1)
        {
          if (node.Expanded == false)
          {
            node.Expanded = true;
            m_tree.ReloadItem(node);
          }

          return i;
        }
      }

      if (node.Expanded == false)
        index = index - counting;

      return -1;
    }

    /// <summary>
    /// Looks only at top-level nodes, comparing each node's Key parsed as a Guid.
    /// </summary>
    CustomTreeGridItem GetTreeItemById(Guid uuid)
    {
      if (m_tree_collection == null)
        return null;

      foreach (CustomTreeGridItem item in m_tree_collection)
      {
        Guid uuid2 = new Guid(item.Key.ToString());
        if (uuid2 == uuid)
        {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Reports every selected row's content as a double-click, not just the row under the pointer.
    /// </summary>
    private void TreeDoubleClick(object sender, EventArgs e)
    {
      var s = m_tree.SelectedItems;
      var collection = new RenderContentCollection();

      foreach (CustomTreeGridItem o in s)
      {
        collection.Append(o.Content);
      }

      var ss = new SelectionEventArgs();
      ss.Collection = collection;
      ss.MouseButton = MouseButtons.Primary;
      ss.CloseDropDown = true;
      OnItemDoubleClick(this, ss);
    }

    /// <summary>
    /// On Windows, changes are ignored while the grid has zero bounds. Listeners are detached while
    /// OnItemSelection runs, so selection changes the owner makes in response do not re-enter this
    /// handler.
    /// </summary>
    private void TreeViewSelectionChanged(object sender, EventArgs e)
    {
      if (HostUtils.RunningOnWindows)
      {
        var d = sender as TreeGridView;
        if (d.Bounds.IsZero)
          return;
      }
      
      var s = m_tree.SelectedItems;

      var collection = new RenderContentCollection();

      foreach (CustomTreeGridItem o in s)
      {
        collection.Append(o.Content);
      }

      UnHookTreeListeners(); 

      var ss = new SelectionEventArgs();
      ss.Collection = collection;
      OnItemSelection(this, ss);

      HookTreeListeners();
    }

    /// <summary>
    /// Mirrors data.Children into parent.Children recursively, building each node the same way
    /// CreateTreeView builds its roots.
    /// </summary>
    void AddChild(TreeGridItem parent, InternalThumbData data)
    {
      if (data.Children != null)
      {
        foreach (InternalThumbData child_data in data.Children)
        {
          var name_decoration = "";
          name_decoration += GetNameDecoration(child_data.Content);

          var tree_item = new CustomTreeGridItem
          {
            Image = child_data.DynamicIcon,
            NameDecoration = name_decoration,
            DisplayName = name_decoration,
            Name = child_data.Name,
            Key = child_data.Id.ToString(),
            Content = child_data.Content,
            ThumbData = child_data
          };

          if (tree_item.ThumbData != null)
          {
            tree_item.ThumbData.NameDecoration = name_decoration;
          }

          parent.Children.Add(tree_item);
          tree_item.Children.Clear();

          AddChild(tree_item, child_data);
        }
      }
    }

    /// <summary>
    /// For environments, lists the roles they fill in the current document, such as ": Background,
    /// Skylighting". For other contents, adds ": " plus the child-slot display name when there is
    /// one, then " (Instanced)" when the native call reports the content as instanced. Null content
    /// gives "".
    /// </summary>
    private string GetNameDecoration(RenderContent content)
    {
      if (content == null)
        return "";

      var nameDecoration = "";

      RenderEnvironment as_env = content as RenderEnvironment;

      if (as_env != null)
      {
        var localcontrol = GetEnvironmentDecoration(as_env);
        if (localcontrol != null)
          if (!(localcontrol.Equals(string.Empty)))
              nameDecoration = ": " + localcontrol;
      }
      else
      {
        var childslotDisplayname = content.ChildSlotDisplayName;
        if (childslotDisplayname != null)
          if (!(childslotDisplayname.Equals(string.Empty)))
            nameDecoration = ": " + childslotDisplayname;

        if (UnsafeNativeMethods.RdkIsContentInstanced(content.ConstPointer()))
        {
          nameDecoration += " (";
          nameDecoration += Localization.LocalizeString("Instanced", 1424);
          nameDecoration += ")";
        }
      }

      return nameDecoration;
    }
    
    /// <summary>
    /// Joins with commas each of the document's current background, lighting and reflection
    /// environments that has this Id. Returns null when there is no owning document, which the
    /// caller treats like an empty result.
    /// </summary>
    private string GetEnvironmentDecoration(RenderEnvironment env)
    {
      string decoration = "";
      var id = env.Id;
      var doc = env.DocumentOwner;
      if (doc == null)
      {
        return null;
      }

      if ((doc.CurrentEnvironment.ForBackground != null) && (doc.CurrentEnvironment.ForBackground.Id == id))
      {
        decoration = Localization.LocalizeString("Background",1451);
      }
      if ((doc.CurrentEnvironment.ForLighting != null) && (doc.CurrentEnvironment.ForLighting.Id == id))
      {
        if (!decoration.Equals(string.Empty))
        {
          decoration += ", ";
        }
        decoration += Localization.LocalizeString("Skylighting",1471);
      }
      if ((doc.CurrentEnvironment.ForReflectionAndRefraction != null) && (doc.CurrentEnvironment.ForReflectionAndRefraction.Id== id))
      {
        if (!decoration.Equals(string.Empty))
        {
          decoration += ", ";
        }
        decoration += Localization.LocalizeString("Reflection",1472);
      }
      return decoration;
    }

    public delegate void ItemDragDropHandler(object sender, DragDropEventArgs e);
    public delegate void ItemSelectionHandler(object sender, SelectionEventArgs e);
    public delegate void ItemDoubleClickHandler(object sender, SelectionEventArgs e);
    public delegate void ControlClickHandler(object sender, ControlClickEventArgs e);
    public delegate void DeleteKeyPressedHandler(object sender, EventArgs e);
  }
}
