/*
 * Shows render contents as a list or grid of thumbnail items, or as a tree with child contents,
 * and forwards selection, double-click, drag-drop, rename and context-click activity to
 * subscribers through events. CreateUI builds the whole view again from m_collection each time the
 * mode, the data or a display option changes. It hands off to CreateGrid for grid rows and
 * CreateTreeView for the tree, and ResetUI detaches the previous layouts' handlers first.
 * SetUpThumbnailView must run before anything that rebuilds, because it creates the collection and
 * the expanded-state list that CreateUI and CreateTreeView read. m_collection_items is rebuilt
 * with one Item per m_collection entry in the same order, so methods that take a collection index
 * can use it on the items list. Drag state is shared through m_startLocation: mouse-down handlers
 * record it, and the MouseMove handler compares it with the drag offset before starting a drag.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using System.Collections.Generic;

using Eto;
using Eto.Drawing;
using Eto.Forms;

using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;

using RDK.FloatingPreview;

using RDK.Controls;

using RDK.DataSources;
using RDK.DragDrop;

using RDK.Controls.ThumbnailUI;
using RDK.Controls.Definitions;

using AssignBys = Rhino.Render.DataSources.AssignBys;
using Modes = Rhino.Render.DataSources.Modes;
using Sizes = Rhino.Render.DataSources.Sizes;

namespace RDK.Controls.Thumbnaillist
{
    using RenderContent = Rhino.Render.RenderContent;
    /// <summary>
    /// A Panel whose Content is swapped for a freshly built TableLayout on each rebuild, so child
    /// controls from an earlier build must not be held across calls that rebuild.
    /// </summary>
    internal class ThumbnailViewOld : Panel
    {
        /// <summary>
        /// The source entries the view is built from. The Collection setter replaces it and
        /// rebuilds. CollectionRefresh replaces it without rebuilding, so existing Items keep
        /// pointing at the old entries until the next CreateUI.
        /// </summary>
        private ObservableCollection<InternalThumbData> m_collection;
        private IRhRdkThumbnailList_Modes m_mode;
        private GridLayout m_grid_layout;
        private TableLayout m_table_layout;
        /// <summary>
        /// Holds one Item per m_collection entry, in the same order, including hidden and
        /// non-top-level entries that get no visible row. SelectItem(int), UpdateInUseMarkers,
        /// UpdateThumbnail and UpdatePreview depend on this to use a collection index here. The
        /// drop-down add and assign-by items are put into the grid layout but never into this list.
        /// </summary>
        private ArrayList m_collection_items;
        private bool m_show_labels;
        private bool m_show_units;
        /// <summary>
        /// Preview size in pixels. CreateGrid and OnSizeChanged use its width plus 6 as the
        /// horizontal space one grid item takes. CalculatedHeigth uses its height plus 5 per row.
        /// </summary>
        private Size m_thumbnailsize;
        /// <summary>
        /// Grid metrics saved by CreateGrid and read by OnSizeChanged to decide whether a width
        /// change lets more or fewer items fit per row, which triggers a rebuild.
        /// </summary>
        private bool m_last_row_full;
        private int m_current_items_in_full_row;
        private int m_current_items_in_last_row;
        private int m_current_item_rows;
        private TreeGridView m_tree;
        /// <summary>
        /// Tracks whether the tree handlers are currently attached, so HookTreeListeners and
        /// UnHookTreeListeners can be called repeatedly without attaching a handler twice or
        /// detaching one that is not there.
        /// </summary>
        private bool m_tree_listeners_hook;
        private PixelLayout m_pixel_layout;
        /// <summary>
        /// When true, the Mode setter forces Tree whatever value is passed. SetUpThumbnailView
        /// clears it, so it has to be set after that call.
        /// </summary>
        private bool m_tree_mode_only;
        private Label m_no_item_selected_lb;
        private RenderContentKind m_kind;
        private AddButtonLayout m_add_button;
        /// <summary>
        /// Sizes.None with a non-empty collection makes CreateUI return before building anything,
        /// so the view keeps its previous content.
        /// </summary>
        private Sizes m_size_mode;
        /// <summary>
        /// Holds only the top-level tree items. Child items hang off their parents' Children, so
        /// searches by id have to recurse through Find.
        /// </summary>
        private TreeGridItemCollection m_tree_collection;
        private NameEditForm m_name_edit_form;
        /// <summary>
        /// GUIDs of tree items the user has expanded. It is created once in SetUpThumbnailView and
        /// survives rebuilds, so CreateTreeView can expand the same items again through
        /// SetExpandedState.
        /// </summary>
        private List<RDK.Panels.ExpandedItem> m_expanded_state;
        private bool m_drop_down_ui;
        /// <summary>
        /// Only has an effect together with DropDownUI. It adds the layer and parent assign-by
        /// items under the add item, and CalculatedHeigth adds two rows for them.
        /// </summary>
        private bool m_include_assignbys;
        private Font m_font;
        /// <summary>
        /// Supplies the drag payload through DragDropDataCollection. While it is null,
        /// createDataObject returns null and no drag is ever started from this view.
        /// </summary>
        private ThumbnailList m_thumb_list;
        /// <summary>
        /// Set by the layout mouse-down handlers when the press was a context click (right button,
        /// or Control-click on Mac). The matching mouse-up handler then raises ControlClick(false)
        /// and clears it.
        /// </summary>
        private bool m_alternate_layout_button;
        private bool m_hide_add_button;
        private AssignBys m_assignBy;
        /// <summary>
        /// The assign-by items exist only after a rebuild in drop-down mode with assign-bys
        /// included. Otherwise they stay null or keep the instances from an earlier build, and
        /// SelectAssignByItems skips null ones.
        /// </summary>
        private Item m_parent_item;
        private Item m_layer_item;
        private bool m_tags_enabled;
        /// <summary>
        /// On Windows, the drag-start code checks this and does not begin a drag while a context
        /// menu is open.
        /// </summary>
        private bool m_context_menu_shown;

        public delegate void ItemDragDropHandler(object sender, DragDropEventArgs e);
        
        /// <summary>
        /// Raised both from item-level drops, through NotifyItemDragDrop, and from drops on the
        /// panel or the tree handled in InitializeDragDrop. Subscribers get BeforeContent set to
        /// the content the dropped data should be inserted in front of, or null to append.
        /// </summary>
        public event ItemDragDropHandler OnItemDragDrop;

        public delegate void ItemSelectionHandler(object sender, SelectionEventArgs e);

        /// <summary>
        /// Raised for grid and list clicks through ItemSelection, and for tree selection changes
        /// from TreeViewSelectionChanged, with the contents now selected.
        /// </summary>
        public event ItemSelectionHandler OnItemSelection;

        public delegate void ItemDoubleClickHandler(object sender, SelectionEventArgs e);
        
        public event ItemDoubleClickHandler OnItemDoubleClick;
        
        public delegate void ControlClickHandler(object sender, ControlClickEventArgs e);

        public event ControlClickHandler OnControlClick;

        public delegate void AddButtonClickHandler(object sender, EventArgs e);

        public event AddButtonClickHandler OnAddButtonClick;

        public delegate void AssignByClickHandler(object sender, AssignByEventArgs e);
        
        public event AssignByClickHandler OnAssignByClick;

        public delegate void ItemImageDragHandler(object sender, ItemDragEventArgs e);

        public event ItemImageDragHandler OnItemImageDrag;

        public delegate void MouseHoverHandler(object sender, MouseHoverEventArgs e);

        /// <summary>
        /// Raised with the tree item and location while the mouse moves over a tree cell, and with
        /// empty arguments when the mouse leaves the tree so that subscribers can clear the hover
        /// state.
        /// </summary>
        public event MouseHoverHandler OnMouseHoverHandler;

        public delegate void AddItemClickHandler(object sender, EventArgs e);
        
        public event AddItemClickHandler OnAddItemClick;

        public delegate void TagsItemClickHandler(object sender, EventArgs e);
        
        public event TagsItemClickHandler OnTagsItemClick;

        public delegate void UpdatePreviewsHandler(object sender, EventArgs e);

        /// <summary>
        /// Forwarded from each Item's UpdateInitialPreview notification, with that Item as sender,
        /// once the item has loaded its first preview.
        /// </summary>
        public event UpdatePreviewsHandler OnUpdatePreview;

        public delegate void DeleteKeyPressedHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised from the Delete key in the tree and from the "OnDeleteKeyPressed" notification of
        /// grid and list items.
        /// </summary>
        public event DeleteKeyPressedHandler OnDeleteKeyPressed;
        
        /// <summary>
        /// Set by the owner around showing a context menu. The drag code reads it only when running
        /// on Windows.
        /// </summary>
        public bool ContextMenuShown
        {
            get { return m_context_menu_shown; }
            set { m_context_menu_shown = value; }
        }

        public bool TagsEnabled
        {
            get { return m_tags_enabled; }
            set { m_tags_enabled = value; }
        }

        public TreeGridView Tree
        {
            get { return m_tree; }
        }

        /// <summary>
        /// Returns the live list, which CreateUI replaces on each rebuild, so a reference kept by a
        /// caller stops matching the view after the next rebuild.
        /// </summary>
        public ArrayList Items
        {
            get { return m_collection_items; }
        }
        
        public AssignBys AssignBy
        {
            get { return m_assignBy; }
            // Marks the matching assign-by item as selected for AssignByLayer and AssignByParent.
            // It never clears the selection on the other assign-by item, and other values only
            // store the field.
            set 
            { 
                m_assignBy = value;
                if (m_assignBy == AssignBys.AssignByLayer || 
                    m_assignBy == AssignBys.AssignByParent)
                {
                    SelectAssignByItems();
                }
            }
        }

        /// <summary>
        /// Read only during CreateUI, so changing it takes effect at the next rebuild.
        /// </summary>
        public bool DropDownUI
        {
            get { return m_drop_down_ui; }
            set { m_drop_down_ui = value; }
        }

        public bool IncludeAssignBys
        {
            get { return m_include_assignbys; }
            set { m_include_assignbys = value; }
        }

        public bool HideAddButton
        {
            get { return m_hide_add_button; }
            set { m_hide_add_button = value; }
        }

        /// <summary>
        /// Stored without rebuilding. CreateUI reads it both for the Sizes.None early return and to
        /// pass on to each Item.
        /// </summary>
        public Sizes SizeMode
        {
            get { return m_size_mode; }
            set { m_size_mode = value; }
        }

        public IRhRdkThumbnailList_Modes Mode
        {
            get { return m_mode; }
            // Rebuilds only when the value differs from the current mode. With TreeModeOnly set,
            // any different value rebuilds the tree. For example, setting Grid while in Tree mode
            // and tree-only still calls CreateUI but keeps Tree.
            set 
            {
                if (value != m_mode)
                {
                    if (m_tree_mode_only)
                    {
                        m_mode = IRhRdkThumbnailList_Modes.Tree;
                    }
                    else
                    {
                        m_mode = value;
                    }
                    CreateUI();
                }
            }
        }

        public RenderContentKind Kind
        {
            get { return m_kind; }
            set
            {
                m_kind = value;
            }
        }

        public bool TreeModeOnly
        {
            // Changes m_mode directly without rebuilding, so the tree appears at the next
            // CreateUI. Setting it to false leaves the current mode as it is.
            set 
            { 
                m_tree_mode_only = value;
                if (m_tree_mode_only)
                {
                    m_mode = IRhRdkThumbnailList_Modes.Tree;
                }
            }
        }

        public bool ShowUnit
        {
            get 
            { 
                return m_show_units; 
            }
            // Unlike ThumbnailSize and SizeMode, this setter rebuilds at once so every Item picks
            // up the new flag.
            set 
            { 
                m_show_units = value;
                CreateUI();
            }
        }

        public Size ThumbnailSize
        {
            get 
            { 
                return m_thumbnailsize; 
            }
            // Only stores the size. Items and grid columns use it when CreateUI runs next, for
            // example through SetPreviewSettings.
            set 
            {
                if (value != m_thumbnailsize)
                {
                    m_thumbnailsize = value;
                }
            }
        }
        
        public ObservableCollection<InternalThumbData> Collection
        {
            get { return m_collection; }
            // Assigning rebuilds the whole view from the new collection. The view does not
            // subscribe to the collection's change events here, so later adds and removes need
            // another assignment or rebuild.
            set
            {
                m_collection = value;
                CreateUI();
            }
        }

        public ObservableCollection<InternalThumbData> CollectionRefresh
        {
            get 
            { 
                return m_collection; 
            }
            // Swaps the data and only repaints. Use it when the entries are the same objects with
            // changed fields, because item rows are not recreated.
            set
            {
                m_collection = value;
                Invalidate();
            }
        }
        
        /// <summary>
        /// This member is used to identify the point where the dragging starts.
        /// </summary>
        private PointF m_startLocation = PointF.Empty;

        /// <summary>
        /// Clears the recorded press point so the MouseMove handler will not start a drag until the
        /// next mouse-down.
        /// </summary>
        public void ResetDragging()
        {
            m_startLocation = PointF.Empty;
        }

        /// <summary>
        /// Clears Selected, ChildSelected and ThumbViewFocus on every item, then sets them again
        /// from the given contents. The first content in the collection that matches an item
        /// decides the outcome: a matching Id selects the item, and a content whose top-level
        /// parent has the item's Id marks it ChildSelected instead.
        /// </summary>
        public void SetSelection(RenderContentCollection collection)
        {
            // For Grid and List only...
            if (m_mode == IRhRdkThumbnailList_Modes.Grid || Mode == IRhRdkThumbnailList_Modes.List)
            {
                foreach (Item item in m_collection_items)
                {
                    item.Selected = false;
                    item.ChildSelected = false;
                    item.ThumbViewFocus = false;
                }

                // Every item gets focus only when at least one content is selected. An empty
                // collection leaves all items unfocused.
                bool b = collection.Count() > 0 ? true : false;

                foreach (Item item in m_collection_items)
                {
                    item.ThumbViewFocus = b;
                    // Only items backed by collection data are matched. The drop-down add and
                    // assign-by items carry no InternalThumbData.
                    if (item.InternalThumbData != null)
                    {
                        foreach (RenderContent content in collection)
                        {
                            if (item.InternalThumbData.Id == content.Id)
                            {
                                item.Selected = true;
                                break;
                            }
                            else if (content.TopLevelParent != null && content.TopLevelParent.Id == item.InternalThumbData.Id)
                            {
                                item.ChildSelected = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Has an effect only in Tree mode. It selects the rows of the given contents, expanding
        /// collapsed ancestors so those rows are visible. Ids not found in the tree are skipped.
        /// </summary>
        public void SetTreeViewSelection(RenderContentCollection collection)
        {
            if (m_mode == IRhRdkThumbnailList_Modes.Tree)
            {
                // The tree's selection handlers are detached first so that the programmatic
                // selection does not come back as an OnItemSelection event to the caller who set
                // it.
                UnHookTreeListeners();
                m_tree.UnselectAll();

                var rows = new List<int>();
                foreach (var c in collection)
                {
                    var tree_item = GetCustomTreeGridItem(c.Id);
                    if (tree_item != null)
                    {
                        // Gives the visible row number that SelectedRows expects, which counts the
                        // rows of expanded ancestors and siblings above it.
                        var index = GetCustomTreeGridItemIndexAndExpandIfNeeded(c.Id);
                        rows.Add(index);
                    }
                }

                // Data is reloaded after the expansion changes made while computing indexes, so
                // the row numbers match what the tree shows when SelectedRows is assigned.
                m_tree.ReloadData();
                m_tree.SelectedRows = rows.ToArray();

                HookTreeListeners();
            }
        }

        /// <param name="sender">The object, that raised the event.</param>
        /// <param name="e">The arguments for the event.</param>
        private void AddButtonClicked(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards the add button's click, from the AddButtonLayout or from the drop-down add
            // item, as a plain EventArgs to OnAddButtonClick.
            if (OnAddButtonClick != null)
            {
                OnAddButtonClick(this, new EventArgs());
            }
        }

        /// <summary>
        /// Alternative Right Click On Thumbnail
        /// </summary>
        private void ControlClick(bool bOnItem)
        {
            // bOnItem tells subscribers whether the context click landed on an item (true) or on
            // empty space in the layout (false).
            if (OnControlClick == null)
            {
                return;
            }
            ControlClickEventArgs args = new ControlClickEventArgs(bOnItem);
            OnControlClick(this, args);
        }

        /// <summary>
        /// Wraps the selected contents and the mouse button that caused the selection.
        /// CloseDropDown is always requested for this path.
        /// </summary>
        private void ItemSelection(RenderContentCollection collection, MouseButtons button)
        {
            if (OnItemSelection == null)
            {
                return;
            }

            SelectionEventArgs args = new SelectionEventArgs();
            args.Collection = collection;
            args.MouseButton = button;
            args.CloseDropDown = true;
            OnItemSelection(this, args);
        }

        /// <summary>
        /// Passes the originating Item through as sender so subscribers know which preview became
        /// ready.
        /// </summary>
        private void OnItemLoadComplete(object sender, EventArgs e)
        {
            if (OnUpdatePreview != null)
            {
                OnUpdatePreview(sender, new EventArgs());
            }
        }

        /// <summary>
        /// Shared by the tree's key handler and the item notification path so both raise the same
        /// event.
        /// </summary>
        private void HandleOnDeleteKeyPressed(object sender, EventArgs e)
        {
            if (OnDeleteKeyPressed != null)
            {
                OnDeleteKeyPressed(sender, new EventArgs());
            }
        }

        /// <summary>
        /// Fills in BeforeContent from the item drop position before forwarding. Before uses the
        /// target item's own content, and After uses the content of the next item in
        /// m_collection_items.
        /// </summary>
        private void NotifyItemDragDrop(object sender, DragDropEventArgs args)
        {
            if (OnItemDragDrop == null)
            {
                return;
            }

            if (args.Pos == DragDropEventArgs.Position.Before)
            {
                args.BeforeContent = args.Item.InternalThumbData.Content;
            }
            else if (args.Pos == DragDropEventArgs.Position.After)
            {
                // Determine BeforeContent which is after it...
                int index = m_collection_items.IndexOf(args.Item);

                // Example: a drop after the item at index 2 of 5 takes BeforeContent from index 3.
                // A drop after the last item finds no next item and leaves BeforeContent unset,
                // which subscribers can treat as appending.
                index += 1;

                if (m_collection_items.Count > index)
                {
                    Item item = (Item)m_collection_items[index];

                    args.BeforeContent = item.InternalThumbData.Content;
                }
            }

            OnItemDragDrop(sender, args);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ThumbnailViewOld()
        {
            // Defaults: assign by material, labels and units shown, no drop-down layout, no
            // assign-by items.
            m_assignBy = AssignBys.AssignByMaterial;
            m_show_labels = true;
            m_show_units = true;
            m_drop_down_ui = false;
            m_include_assignbys = false;
            // The tree is created here, before any CreateUI, so m_tree.ID exists when the drag
            // handlers compare the sender's ID with it.
            CreateTreeGridControl();
            BackgroundColor = SystemColors.ControlBackground;
            // Attaches drag handlers to the panel itself. CreateTreeView attaches a second set to
            // each new tree.
            InitializeDragDrop(this);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ThumbnailViewOld(RenderContentKind kind, ThumbnailList list = null) : this()
        {
            // Kind picks the empty-list message in CreateUI and the single-column environment
            // layout in CreateGrid.
            m_thumb_list = list; // Can be null
            m_kind = kind;
        }

        /// <summary>
        /// Must run before any property that calls CreateUI. It creates m_collection, whose Count
        /// CreateUI reads, and m_expanded_state, which CreateTreeView uses, then builds the initial
        /// List view.
        /// </summary>
        public void SetUpThumbnailView()
        {
            #region Readonly_Attributes
            if (HostUtils.RunningOnWindows)
            {
                m_font = Rhino.Resources.EtoFonts.NormalFont;
            }
            else
            {
                m_font = Rhino.Resources.EtoFonts.SmallFont;
            }
            #endregion

            #region Readwrite_Attributes
            // Resets mode state, so TreeModeOnly or Mode set earlier is lost. Set them after this
            // call.
            m_tree_mode_only = false;
            m_mode = IRhRdkThumbnailList_Modes.List;
            m_collection = new ObservableCollection<InternalThumbData>();
            m_expanded_state = new List<RDK.Panels.ExpandedItem>();
            #endregion

            CreateUI();
        }
       
        /// <summary>
        /// Wires drag start and drop handling onto con. The MouseDown handler below is attached to
        /// the panel whichever control is passed, while the tree records its own press point in
        /// CreateTreeGridControl.
        /// </summary>
        private void InitializeDragDrop(Control con)
        {
            con.AllowDrop = true;

            MouseDown += (sender, e) =>
            {
                m_startLocation = e.Location;
            };

            // Builds the drag payload from the thumbnail list's current drag data. Each
            // container's buffer is stored under its own DataId format, and null is returned when
            // there is no list or no data.
            Func<DataObject> createDataObject = () =>
            {
                if (m_thumb_list == null)
                {
                    return null;
                }

                DataObject data = new DataObject();
                var ccol = m_thumb_list.DragDropDataCollection; // the container or container wrapper (ContainerId, NodeId) - Attention: We can have multiple from the same object if the same content is selected for duplication!!!
                if (ccol == null) return null;

                for (int i = 0; i < ccol.Count(); i++)
                {
                    DragDropData container = ccol.At(i);
                    data.SetData(container.Buffer(), container.DataId());
                }

                return data;
            };

            // A drag begins only after a press has been recorded, an earlier handler has not
            // consumed the move, and the movement is large enough.
            con.MouseMove += (sender, e) =>
            {
                if (e.Handled)
                {
                    return;
                }

                // An empty point means no press was recorded, or ResetDragging cleared it.
                if (m_startLocation.Equals(PointF.Empty))
                {
                    return;
                }

                // Example: with a press at (10,10) and the pointer at (13,14) the distance is 5,
                // so a drag starts only if Drag.DragOffset is 5 or less.
                bool bShouldDoDrag = m_startLocation.Distance(e.Location) >= Drag.DragOffset;
                Eto.Forms.TreeGridView tree = sender as Eto.Forms.TreeGridView;

                // For moves raised by the tree the threshold is bypassed, so any primary-button
                // move over the tree starts a drag.
                if (tree != null)
                {
                    bShouldDoDrag = true;
                }

                if (e.Buttons == MouseButtons.Primary && bShouldDoDrag == true)
                {
                    if (m_thumb_list == null)
                    {
                        return;
                    }

                    // On Windows, a context menu being open suppresses the drag even with the
                    // primary button down.
                    if (Rhino.Runtime.HostUtils.RunningOnWindows == true && this.ContextMenuShown == true)
                    {
                        return;
                    }

                    var data = createDataObject();
                    if (data == null)
                    {
                        return;
                    }

                    // Grid and List drag from the panel, and Tree drags from the tree control, so
                    // that the drag source matches the control under the pointer.
                    if (Mode == IRhRdkThumbnailList_Modes.Grid || Mode == IRhRdkThumbnailList_Modes.List)
                    {
                        DoDragDrop(data, DragEffects.All);
                    }
                    else if (Mode == IRhRdkThumbnailList_Modes.Tree && m_tree != null)
                    {
                        m_tree.DoDragDrop(data, DragEffects.All);
                    }

                    e.Handled = true;
                }

                // A Control-modified right-button drag also starts a drag from the panel, in any
                // mode.
                if (e.Buttons == MouseButtons.Alternate && e.Modifiers.HasFlag(Keys.Control) && bShouldDoDrag == true)
                {
                    if (m_thumb_list == null)
                    {
                        return;
                    }

                    var data = createDataObject();
                    if (data == null)
                    {
                        return;
                    }

                    DoDragDrop(data, DragEffects.All);

                    e.Handled = true;
                }
            };

            // The same effect rules are applied on enter, leave, over and drop. On Windows Control
            // gives Copy and Alt gives Link. On Mac Alt gives Copy and Control gives Link. With no
            // modifier, data from a thumbnail list, a thumbnail view, a floating preview or this
            // view's own tree gives Move, and anything else gives Copy.
            con.DragEnter += (sender, e) =>
            {
                if (Rhino.Runtime.HostUtils.RunningOnWindows == true)
                {
                    // On Windows CTRL is copy
                    if (e.Modifiers == Keys.Control)
                    {
                        e.Effects = DragEffects.Copy;
                    }
                    if (e.Modifiers == Keys.Alt) // Linked
                    {
                        e.Effects = DragEffects.Link;
                    }
                }

                if (Rhino.Runtime.HostUtils.RunningOnOSX == true)
                {
                    if (e.Modifiers == Keys.Alt)
                    {
                        e.Effects = DragEffects.Copy;
                    }
                    if (e.Modifiers == Keys.Control) // Linked
                    {
                        e.Effects = DragEffects.Link;
                    }
                }

                // Sources inside the content UI default to Move so that a plain drag reorders
                // instead of duplicating.
                if (e.Source is ThumbnailList || e.Source is ThumbnailViewOld || e.Source is FloatingPreviewThumb)
                {
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Move;
                    }
                }
                else if (sender is Control && ((Control)sender).ID != null && ((Control)sender).ID.Equals(m_tree.ID))
                {
                    // A drag inside this view's tree is recognised by comparing the control ID
                    // with the GUID string given to the tree when it was created.
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Move;
                    }
                }
                else
                {
                    // A plain drag from any other source, such as another application or control,
                    // defaults to Copy.
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Copy;
                    }

                }
            };

            // Applies the same modifier-to-effect mapping as DragEnter.
            con.DragLeave += (sender, e) =>
            {
                if (Rhino.Runtime.HostUtils.RunningOnWindows == true)
                {
                    // On Windows CTRL is copy
                    if (e.Modifiers == Keys.Control)
                    {
                        e.Effects = DragEffects.Copy;
                    }
                    if (e.Modifiers == Keys.Alt) // Linked
                    {
                        e.Effects = DragEffects.Link;
                    }
                }

                if (Rhino.Runtime.HostUtils.RunningOnOSX == true)
                {
                    if (e.Modifiers == Keys.Alt)
                    {
                        e.Effects = DragEffects.Copy;
                    }
                    if (e.Modifiers == Keys.Control) // Linked
                    {
                        e.Effects = DragEffects.Link;
                    }
                }

                if (e.Source is ThumbnailList || e.Source is ThumbnailViewOld || e.Source is FloatingPreviewThumb)
                {
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Move;
                    }
                }
                else if (sender is Control && ((Control)sender).ID != null && ((Control)sender).ID.Equals(m_tree.ID))
                {
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Move;
                    }
                }
                else
                {
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Copy;
                    }

                }
            };

            // Repeats the mapping on every move so that the effect follows modifier keys pressed
            // or released during the drag.
            con.DragOver += (sender, e) =>
            {
                if (Rhino.Runtime.HostUtils.RunningOnWindows == true)
                {
                    // On Windows CTRL is copy
                    if (e.Modifiers == Keys.Control)
                    {
                        e.Effects = DragEffects.Copy;
                    }
                    if (e.Modifiers == Keys.Alt) // Linked
                    {
                        e.Effects = DragEffects.Link;
                    }
                }

                if (Rhino.Runtime.HostUtils.RunningOnOSX == true)
                {
                    if (e.Modifiers == Keys.Alt)
                    {
                        e.Effects = DragEffects.Copy;
                    }
                    if (e.Modifiers == Keys.Control) // Linked
                    {
                        e.Effects = DragEffects.Link;
                    }
                }

                if (e.Source is ThumbnailList || e.Source is ThumbnailViewOld || e.Source is FloatingPreviewThumb)
                {
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Move;
                    }
                }
                else if (sender is Control && ((Control)sender).ID != null && ((Control)sender).ID.Equals(m_tree.ID))
                {
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Move;
                    }
                }
                else
                {
                    if (e.Modifiers == Keys.None)
                    {
                        e.Effects = DragEffects.Copy;
                    }

                }
            };

            // Drops without data are ignored. Otherwise the effect is settled by the same rules,
            // and then an OnItemDragDrop is raised with the insertion point.
            con.DragDrop += (sender, e) =>
            {
                if (e.Data != null)
                {
                    if (Rhino.Runtime.HostUtils.RunningOnWindows == true)
                    {
                        // On Windows CTRL is copy
                        if (e.Modifiers == Keys.Control)
                        {
                            e.Effects = DragEffects.Copy;
                        }
                        if (e.Modifiers == Keys.Alt) // Linked
                        {
                            e.Effects = DragEffects.Link;
                        }
                    }

                    if (Rhino.Runtime.HostUtils.RunningOnOSX == true)
                    {
                        if (e.Modifiers == Keys.Alt)
                        {
                            e.Effects = DragEffects.Copy;
                        }
                        if (e.Modifiers == Keys.Control) // Linked
                        {
                            e.Effects = DragEffects.Link;
                        }
                    }

                    if (e.Source is ThumbnailList || e.Source is ThumbnailViewOld || e.Source is FloatingPreviewThumb)
                    {
                        if (e.Modifiers == Keys.None)
                        {
                            e.Effects = DragEffects.Move;
                        }
                    }
                    else if (sender is Control && ((Control)sender).ID != null && ((Control)sender).ID.Equals(m_tree.ID))
                    {
                        if (e.Modifiers == Keys.None)
                        {
                            e.Effects = DragEffects.Move;
                        }
                    }
                    else
                    {
                        if (e.Modifiers == Keys.None)
                        {
                            e.Effects = DragEffects.Copy;
                        }

                    }

                    // In Tree mode the insertion point comes from the tree's drag info. In Grid
                    // and List the panel-level drop has no target item, and item-level drops
                    // arrive through NotifyItemDragDrop instead.
                    if (this.Mode == IRhRdkThumbnailList_Modes.Tree && m_tree != null)
                    {
                        // Returns without raising an event when the tree cannot resolve the drop
                        // location.
                        var info = m_tree.GetDragInfo(e);
                        if (info == null)
                        {
                            return;
                        }

                        var drag_drop_event = new DragDropEventArgs();

                        drag_drop_event.Data = e.Data;
                        drag_drop_event.Control = m_tree;
                        drag_drop_event.Modifiers = e.Modifiers;

                        var item = (CustomTreeGridItem)info.Item;

                        if (item != null)
                        {
                            // An insert index equal to the number of top-level items means the
                            // drop is past the last row, so BeforeContent stays null and the data
                            // is appended.
                            if (info.InsertIndex == m_tree_collection.Count)
                            {
                                drag_drop_event.BeforeContent = null;
                            }
                            else if (info.Position == GridDragPosition.Before ||
                                     info.Position == GridDragPosition.Over)
                            {
                                // Dropping before or onto an item inserts in front of that item's
                                // content.
                                drag_drop_event.BeforeContent = item.Content;
                            }
                            else if (info.Position == GridDragPosition.After &&
                                     info.InsertIndex < m_tree_collection.Count)
                            {
                                // For an After drop, the top-level item at the insert index is the
                                // one to insert in front of. An entry that is not a
                                // CustomTreeGridItem leaves BeforeContent unset.
                                var item_after = m_tree_collection[info.InsertIndex] as CustomTreeGridItem;
                                if (item_after != null)
                                {
                                    drag_drop_event.BeforeContent = item_after.Content;
                                }
                            }
                        }

                        // Raised with this view as sender and the tree as Control, whether or not
                        // a target item was found.
                        OnItemDragDrop(this, drag_drop_event);
                    }
                    else
                    {
                        // A drop on the panel's empty area carries no target, so the data is
                        // appended at the end.
                        var drag_drop_event = new DragDropEventArgs();

                        drag_drop_event.Data = e.Data;

                        // The drag source is passed as Control, so subscribers can tell internal
                        // moves from external drops.
                        drag_drop_event.Control = e.Source;
                        drag_drop_event.Modifiers = e.Modifiers;
                        drag_drop_event.BeforeContent = null;

                        OnItemDragDrop(this, drag_drop_event);
                    }
                }
            };
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreateUI();
        }

        /// <summary>
        /// Applies size, mode, label and unit settings from a ContentSettings together. Passing
        /// false for bcreateUI lets a caller change more state before one rebuild.
        /// </summary>
        public void SetPreviewSettings(ContentSettings cs, bool bcreateUI = true)
        {
            Sizes size = cs.Size;
            Modes mode = cs.Mode;
            bool b_showlabels = cs.ShowLabels;
            bool b_showunits = cs.ShowUnits;

            m_size_mode = size;
            // Goes through the property, which only stores the size. The rebuild below uses it.
            ThumbnailSize = cs.ThumbSize;

            // Modes values other than Grid, Tree and List leave the current mode unchanged.
            if (mode == Modes.Grid)
            {
                m_mode = IRhRdkThumbnailList_Modes.Grid;
            }

            if (mode == Modes.Tree)
            {
                m_mode = IRhRdkThumbnailList_Modes.Tree;
            }

            if (mode == Modes.List)
            {
                m_mode = IRhRdkThumbnailList_Modes.List;
            }

            m_show_labels = b_showlabels;
            m_show_units = b_showunits;

            if (bcreateUI)
            {
                CreateUI();
            }
        }

        /// <summary>
        /// Flips the unit display and rebuilds. A call with no prior setting turns units off,
        /// because the constructor starts them on.
        /// </summary>
        public void ShowUnits()
        {
            m_show_units = m_show_units == true ? false : true;
            CreateUI();
        }

        public void ShowLabels()
        {
            m_show_labels = m_show_labels == true ? false : true;
            CreateUI();
        }

        /// <summary>
        /// Reads the selection from the data entries' Selected flags, which OnItemMouseDown and
        /// SelectItem keep in step with the items. Visual-only changes such as SetSelection do not
        /// touch those flags.
        /// </summary>
        public InstanceIdArray GetSelected()
        {
            InstanceIdArray ida = new InstanceIdArray();
            foreach (InternalThumbData d in m_collection)
            {
                if (d.Selected == true)
                {
                    ida.Append(d.Id);
                }
            }

            return ida;
        }

        /// <summary>
        /// Only marks the matching item selected. It does nothing when the assign-by items have not
        /// been built.
        /// </summary>
        private void SelectAssignByItems()
        {
            if (m_assignBy == AssignBys.AssignByLayer && m_layer_item != null)
            {
                m_layer_item.Selected = true;
            }
            if (m_assignBy == AssignBys.AssignByParent && m_parent_item != null)
            {
                m_parent_item.Selected = true;
            }
        }

        /// <summary>
        /// Need to reset all attributes.
        /// </summary>
        private void ResetUI()
        {
            // Closes any name editor open on an item that is about to be replaced.
            if (m_name_edit_form != null)
            {
                m_name_edit_form.Terminate();
            }

            if (m_add_button != null)
            {
                // Detaching here keeps a stale add button from raising OnAddButtonClick if it is
                // later reused or rebuilt.
                m_add_button.AddButtonClicked -= new System.ComponentModel.PropertyChangedEventHandler(AddButtonClicked);
            }

            if (m_grid_layout != null)
            {
                // The old layouts' mouse handlers are removed before new ones are made, so clicks
                // on discarded layouts no longer reach this view.
                m_grid_layout.MouseUp -= OnGridOrListLayoutMouseUp;
                m_grid_layout.MouseDown -= OnGridOrListLayoutMouseDown;
            }

            if (m_table_layout != null)
            {
                m_table_layout.MouseUp -= OnBottomLayoutMouseUp;
                m_table_layout.MouseDown -= OnBottomLayoutMouseDown;
            }
        }

        /// <summary>
        /// Rebuilds the whole content. It detaches old handlers, creates fresh item and table
        /// layouts, fills them for List, Grid or Tree, attaches item and layout handlers, and
        /// finally swaps Content. Each call recreates every Item, so any per-Item state not stored
        /// in InternalThumbData is lost.
        /// </summary>
        private void CreateUI()
        {
            ResetUI();

            // With Sizes.None and an empty collection the rebuild still runs, so the empty-list
            // message can still appear.
            if (m_size_mode == Sizes.None && m_collection.Count > 0)
            {
                return; // If not set to none then we have large preview sizes and this is not what we want...
            }

            // Recreated before the mode branches. List, Grid (in CreateGrid) and Tree (in
            // CreateTreeView) each fill it in collection order.
            m_collection_items = new ArrayList();
            m_table_layout = new TableLayout { Spacing = new Size(0, 10) };

            #region Colors
            // The previous grid layout is detached and recoloured, but it stays in m_grid_layout
            // in Tree mode, where a new one is not created.
            if (m_grid_layout != null)
            {
                m_grid_layout.MouseUp -= OnGridOrListLayoutMouseUp;
                m_grid_layout.MouseDown -= OnGridOrListLayoutMouseDown;
                m_grid_layout.BackgroundColor = SystemColors.ControlBackground;
            }

            if (m_table_layout != null)
            {
                m_table_layout.MouseUp -= OnBottomLayoutMouseUp;
                m_table_layout.MouseDown -= OnBottomLayoutMouseDown;
                m_table_layout.BackgroundColor = SystemColors.ControlBackground;
            }
            #endregion

            #region No_Item_Selected_Label
            // Kinds other than material, environment and texture get an empty message.
            var text = "";
            if (m_kind == RenderContentKind.Material)
            {
                text = Localization.LocalizeString("There are currently no materials in this model. Click the [+] button to add some.", 1184);
            }
            if (m_kind == RenderContentKind.Environment)
            {
                text = Localization.LocalizeString("There are currently no environments in this model. Click the [+] button to add some.", 1185);
            }
            if (m_kind == RenderContentKind.Texture)
            {
                text = Localization.LocalizeString("There are currently no textures in this model. Click the [+] button to add some.", 1186);
            }

            // The label is built on each rebuild but added only when the collection is empty and
            // the view is not a drop-down.
            m_no_item_selected_lb = new Label { Text = text, TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Height = 50 };
            #endregion

            // In drop-down mode or with the button hidden, no new AddButtonLayout is created and
            // m_add_button keeps any earlier instance.
            if (!m_drop_down_ui && !m_hide_add_button)
            {
                m_add_button = new AddButtonLayout();
                m_add_button.AddButtonClicked += new System.ComponentModel.PropertyChangedEventHandler(AddButtonClicked);
            }

            if (m_mode == IRhRdkThumbnailList_Modes.List || m_mode == IRhRdkThumbnailList_Modes.Grid)
            {
                // The grid layout receives the collection and the fresh items list. Rows are added
                // to it below, either here for List or in CreateGrid for Grid.
                m_grid_layout = new GridLayout(m_collection, m_mode, m_thumbnailsize, m_collection_items);

                // In drop-down mode an add item comes first, then, if requested, the layer and
                // parent assign-by items. These have no data, are not in m_collection_items, and
                // get their own click and mouse handlers here.
                if (DropDownUI == true)
                {
                    Item item = new Item
                                    {
                                        IsHot = true, 
                                        TagsEnabled = m_tags_enabled,
                                        Mode = m_mode, 
                                        PreviewSize = m_thumbnailsize,
                                        SizeMode = m_size_mode,
                                        InternalThumbData = null, 
                                        Text = "", 
                                        ShowLabel = false, 
                                        ShowUnit = false, 
                                        InUse = false, 
                                        Selected = false, 
                                        Previewimage = null, 
                                        ItemType = ItemType.AddButtonItem
                                    };
                    item.InitializeLayout();

                    item.OnAddButtonClicked += new System.ComponentModel.PropertyChangedEventHandler(AddButtonClicked);
                    item.ItemClicked += new System.ComponentModel.PropertyChangedEventHandler(OnItemClick);

                    // The add item gets ItemClicked but no mouse-down handler, so pressing it
                    // produces no selection event.
                    m_grid_layout.Rows.Add(item);

                    if (m_include_assignbys)
                    {
                        m_layer_item = new Item
                                        {
                                            IsHot = true, 
                                            TagsEnabled = m_tags_enabled,
                                            Mode = m_mode, 
                                            PreviewSize = m_thumbnailsize,
                                            SizeMode = m_size_mode,
                                            InternalThumbData = null,
                                            Text = "",
                                            ShowLabel = false,
                                            ShowUnit = false,
                                            InUse = false,
                                            Selected = false,
                                            Previewimage = null,
                                            ItemType = ItemType.AssignByLayer
                                        };
                        m_layer_item.InitializeLayout();

                        m_layer_item.ItemClicked += new System.ComponentModel.PropertyChangedEventHandler(OnItemClick);
                        m_layer_item.MouseDown += OnItemMouseDown;
                        m_layer_item.MouseUp += OnItemMouseUp;
                        m_layer_item.MouseDoubleClick += OnMouseDoubleClick;

                        m_grid_layout.Rows.Add(m_layer_item);

                        m_parent_item = new Item
                                        {
                                            IsHot = true,
                                            TagsEnabled = m_tags_enabled,
                                            Mode = m_mode,
                                            PreviewSize = m_thumbnailsize,
                                            SizeMode = m_size_mode,
                                            InternalThumbData = null,
                                            Text = "",
                                            ShowLabel = false,
                                            ShowUnit = false,
                                            InUse = false,
                                            Selected = false,
                                            Previewimage = null,
                                            ItemType = ItemType.AssignByParent
                                        };
                        m_parent_item.InitializeLayout();

                        m_parent_item.ItemClicked += new System.ComponentModel.PropertyChangedEventHandler(OnItemClick);
                        m_parent_item.MouseDown += OnItemMouseDown;
                        m_parent_item.MouseUp += OnItemMouseUp;
                        m_parent_item.MouseDoubleClick += OnMouseDoubleClick;

                        m_grid_layout.Rows.Add(m_parent_item);
                    }
                }

                // Hook preview and set size.
                if (m_mode == IRhRdkThumbnailList_Modes.List)
                {
                    // Each collection entry gets an Item so the indexes match, but only top-level,
                    // non-hidden entries get a visible row. Children are reached through the tree
                    // view or through ChildSelected.
                    for (int i = 0; i < m_collection.Count; i++)
                    {
                        Item item = new Item {                                               
                                                TagsEnabled = m_tags_enabled,
                                                Mode = m_mode, 
                                                PreviewSize = m_thumbnailsize, 
                                                SizeMode = m_size_mode,
                                                InternalThumbData = m_collection[i], 
                                                Text = m_collection[i].Name, 
                                                ShowLabel = m_show_labels, 
                                                ShowUnit = m_show_units,                                                 
                                                InUse = m_collection[i].InUse, 
                                                Selected = m_collection[i].Selected, 
                                                ChildSelected = m_collection[i].ChildSelected,
                                                Previewimage = null,
                                                ItemType = DropDownUI == false ? ItemType.SimpleItem : ItemType.DropDownItem,
                                                TinyIcons = m_collection[i].TinyIcons
                                             };
                        item.InitializeLayout();

                        m_collection_items.Add(item);

                        if (m_collection[i].Content.TopLevel == true && m_collection[i].Hidden == false)
                        {
                            m_grid_layout.Rows.Add(new TableRow(item));
                        }
                    }
                    // The add button goes last in List mode, below every content row.
                    if (!m_drop_down_ui && !m_hide_add_button)
                    {
                        m_grid_layout.Rows.Add(new TableRow(this.m_add_button));
                    }
                }

                if (m_mode == IRhRdkThumbnailList_Modes.Grid)
                {
                    // CreateGrid lays out the items by the current panel width, creates their
                    // Items and fills m_collection_items.
                    CreateGrid(m_grid_layout); // Here we scale or Y 
                }

                m_table_layout.Rows.Add(m_grid_layout);

                // The empty message is shown only outside drop-down mode, because a drop-down
                // still shows its add and assign-by rows.
                if (m_collection.Count == 0 && !m_drop_down_ui)
                {                    
                    m_table_layout.Rows.Add(m_no_item_selected_lb);
                }
                else
                {
                    // A null row in an Eto TableLayout is a stretching spacer, so the grid rows
                    // stay at the top instead of spreading over the height.
                    m_table_layout.Rows.Add(null);
                }

                // Handlers are attached after the layout is built, so in both List and Grid every
                // Item, including the ones without a visible row, gets them.
                for (int i = 0; i < m_collection_items.Count; i++)
                {
                    Item item = (Item)m_collection_items[i];

                    item.MouseDown += OnItemMouseDown;
                    item.MouseUp += OnItemMouseUp;
                    item.MouseDoubleClick += OnMouseDoubleClick;
                }

                for (int i = 0; i < m_collection_items.Count; i++)
                {
                    Item item = (Item)m_collection_items[i];
                    
                    item.ItemClicked += new System.ComponentModel.PropertyChangedEventHandler(OnItemClick); // Handel Button Clicks
                    // Item-level drops go through NotifyItemDragDrop, which works out
                    // BeforeContent from the item's position in m_collection_items.
                    item.ItemDragDrop += NotifyItemDragDrop; // Drag Drop stuff
                }
            }

            // CreateTreeView adds its own rows to m_table_layout and fills m_collection_items for
            // the tree.
            if (m_mode == IRhRdkThumbnailList_Modes.Tree)
            {
                CreateTreeView();
            }

            if (m_mode == IRhRdkThumbnailList_Modes.List || m_mode == IRhRdkThumbnailList_Modes.Grid)
            {
                for (int i = 0; i < m_collection_items.Count; i++)
                {
                    Item item = (Item)m_collection_items[i];

                    // Preview-ready notifications are only wired for Grid and List items, because
                    // tree rows use 16x16 icons built while the tree is created.
                    item.UpdateInitialPreview += new System.ComponentModel.PropertyChangedEventHandler(OnItemLoadComplete);
                }
            }

            if (m_grid_layout != null)
            {
                m_grid_layout.MouseUp += OnGridOrListLayoutMouseUp;
                m_grid_layout.MouseDown += OnGridOrListLayoutMouseDown;
            }

            if (m_table_layout != null)
            {
                m_table_layout.MouseUp += OnBottomLayoutMouseUp;
                m_table_layout.MouseDown += OnBottomLayoutMouseDown;
            }

            // Setting Content last replaces the displayed control tree in one step, after every
            // handler is attached.
            Content = m_table_layout;
        }
        
        public bool HitTest(PointF point)
        {   
            return true;
        }

        /// <summary>
        /// Marks both the item and its data entry, so GetSelected reflects it. Items without data,
        /// such as drop-down add and assign-by items, are ignored.
        /// </summary>
        public void SelectItem(Item item)
        {
            if (item != null && item.InternalThumbData != null)
            {
                item.Selected = true;
                item.InternalThumbData.Selected = true;
            }
        }

        /// <summary>
        /// Allow user to select a specific item.
        /// </summary>
        public void SelectItem(int index)
        {
            // The index is checked against the collection, and the item is taken at the same index
            // because of the one-to-one order of m_collection_items.
            if (index > -1 && index < m_collection.Count)
            {                
                Item item = (Item)m_collection_items[index];
                InternalThumbData data = m_collection[index];

                item.Selected = true;
                data.Selected = true;
            }
        }

        /// <summary>
        /// Finds the entry's index in the collection and refreshes the in-use markers of the Item
        /// at that index. Entries not in the collection are ignored.
        /// </summary>
        public void UpdateInUseMarkers(InternalThumbData data)
        {
            int index = m_collection.IndexOf(data);
            if (index > -1 && index < m_collection_items.Count)
            {
                Item item = (Item)m_collection_items[index];
                item.InternalThumbData = data;
                item.UpdateMarkers();
            }
        }

        public void UpdateThumbnail(InternalThumbData data)
        {
            int indxT = m_collection.IndexOf(data);
            if (indxT > -1)
            {
                // Uses the same index as the collection. In Tree mode the grid Items also exist,
                // so they are refreshed as well as the tree row.
                Item item = (Item)m_collection_items[indxT];
                if (item != null)
                {
                    item.InternalThumbData = data;
                    item.Invalidate();
                }

                // In the tree, the 16x16 icon and the decorated name are built again, because the
                // content's role (for example a background environment or child slot) may have
                // changed.
                if (m_mode == IRhRdkThumbnailList_Modes.Tree)
                {
                    CustomTreeGridItem tree_item = GetCustomTreeGridItem(data.Id);
                    if (tree_item != null)
                    {
                        System.Drawing.Bitmap bitmap;
                        // Asks the content for a 16x16 icon meant for tree controls and converts
                        // it to an Eto image below.
                        data.Content.DynamicIcon(new System.Drawing.Size(16, 16), out bitmap, DynamicIconUsage.TreeControl);

                        string decorat = data.Content.Name;
                        decorat += GetNameDecoration(data.Content);
                        tree_item.Image = bitmap.ToEto();
                        tree_item.NameDecoration = decorat;
                        tree_item.NameDisplay = decorat;
                        tree_item.Name = data.Content.Name;
                        tree_item.Key = data.Id.ToString();
                        tree_item.Content = data.Content;
                        tree_item.ThumbData = data;
                        m_tree.ReloadItem(tree_item);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes units and pushes the entry's current Image into the item's icon. Entries not
        /// in the collection are ignored.
        /// </summary>
        public void UpdatePreview(InternalThumbData data)
        {
            int indxT = m_collection.IndexOf(data);
            if (indxT > -1)
            {
                Item item = (Item)m_collection_items[indxT];
                item.UpdateUnits();
                item.IconImage.Image = data.Image;
                item.IconImage.Invalidate();
            }
        }

        /// <summary>
        /// Replaces the tree control. The old tree's handlers are detached first so that the hook
        /// flag resets and HookTreeListeners will attach to the new tree.
        /// </summary>
        private void CreateTreeGridControl()
        {
            if (m_tree != null)
            {
                UnHookTreeListeners();
            }
            m_tree = new TreeGridView();
         
            // Matches the panel width at creation. OnSizeChanged keeps it in step afterwards while
            // in Tree mode.
            m_tree.Width = this.Width;
            
            m_tree.AllowMultipleSelection = true;
            m_tree.ShowHeader = false;
            m_tree.RowHeight = 20;
            m_tree.AllowDrop = true;
            
            // Records the press point on the tree for drags. The MouseMove handler added by
            // InitializeDragDrop ignores the distance threshold for the tree.
            m_tree.MouseDown += (sender, e) =>
           {
               m_startLocation = e.Location;
           };

            // A new GUID string per tree lets the drag handlers recognise drags over this
            // particular tree by control ID.
            m_tree.ID = System.Guid.NewGuid().ToString();
            // A single image-and-text column bound to NameDisplay and Image. It is editable so
            // names can be renamed in place through the cell editing handlers.
            var col = new GridColumn
                        {
                            DataCell = new ImageTextCell
                                        {
                                            TextBinding = Binding.Property<CustomTreeGridItem, string>(r => r.NameDisplay),
                                            ImageBinding = Binding.Property<CustomTreeGridItem, Eto.Drawing.Image>(r => r.Image)
                                        },
                            Editable = true,
                            Sortable = true,
                            AutoSize = true
                        };
            m_tree.Columns.Add(col);
        }

        /// <summary>
        /// The flag makes repeated calls harmless. CreateTreeView and SetTreeViewSelection call
        /// this after setting the selection in code.
        /// </summary>
        private void HookTreeListeners()
        {
            if (m_tree_listeners_hook == false && m_tree != null)
            {
                m_tree.Collapsed += ItemCollapsed;
                m_tree.Expanded += ItemExpanded;
                m_tree.MouseMove += OnMouseMoveTree;
                m_tree.MouseLeave += OnMouseLeaveTree;                
                m_tree.SelectedRowsChanged += TreeViewSelectionChanged;
                m_tree.CellDoubleClick += TreeDoubleClick;
                m_tree.MouseUp += OnMouseUpTree;
                m_tree.CellEditing += OnCellEditingTree;
                m_tree.CellEdited += OnCellEditedTree;
                m_tree.KeyUp += OnKeyUpTree;

                m_tree_listeners_hook = true;
            }
        }

        /// <summary>
        /// Detaching lets selection and expansion be changed in code without those changes being
        /// reported back as user events.
        /// </summary>
        private void UnHookTreeListeners()
        {
            if (m_tree_listeners_hook == true && m_tree != null)
            {
                m_tree.Collapsed -= ItemCollapsed;
                m_tree.Expanded -= ItemExpanded;
                m_tree.MouseMove -= OnMouseMoveTree;
                m_tree.MouseLeave -= OnMouseLeaveTree;
                m_tree.SelectedRowsChanged -= TreeViewSelectionChanged;
                m_tree.CellDoubleClick -= TreeDoubleClick;
                m_tree.MouseUp -= OnMouseUpTree;
                m_tree.CellEditing -= OnCellEditingTree;
                m_tree.CellEdited -= OnCellEditedTree;
                m_tree.KeyUp -= OnKeyUpTree;

                m_tree_listeners_hook = false;
            }
        }

        /// <summary>
        /// Builds the tree from the collection. Only top-level, non-hidden entries become roots,
        /// AddChild adds their descendants, and expansion and selection are restored before the
        /// tree is shown. A new tree control is created on each call, with its own drag handlers.
        /// </summary>
        private void CreateTreeView()
        {
            m_pixel_layout = new PixelLayout();
            m_pixel_layout.Width = this.Width;
            
            CreateTreeGridControl();
            // Each rebuild creates a new tree, so the drag handlers are attached again to that new
            // instance.
            InitializeDragDrop(m_tree);

            m_tree_collection = new TreeGridItemCollection();

            m_tree.Border = BorderType.None;

            // Grid Items are built here as well, so that m_collection_items keeps its one-to-one
            // order with the collection for index-based methods.
            for (int i = 0; i < m_collection.Count; i++)
            {
                var item = new Item
                            {
                                TagsEnabled = m_tags_enabled,
                                Mode = m_mode,
                                PreviewSize = m_thumbnailsize,
                                SizeMode = m_size_mode,
                                InternalThumbData = m_collection[i],
                                Text = m_collection[i].Name,
                                ShowLabel = m_show_labels,
                                ShowUnit = m_show_units,
                                InUse = m_collection[i].InUse,
                                Selected = m_collection[i].Selected,
                                ChildSelected = m_collection[i].ChildSelected,
                                ItemType = DropDownUI == false ? ItemType.SimpleItem : ItemType.DropDownItem,
                                TinyIcons = m_collection[i].TinyIcons
                            };
                item.InitializeLayout();

                m_collection_items.Add(item);

                System.Drawing.Bitmap bitmap;
                m_collection[i].Content.DynamicIcon(new System.Drawing.Size(16, 16), out bitmap, DynamicIconUsage.TreeControl);

                string decorat = m_collection[i].Name;
                decorat += GetNameDecoration(m_collection[i].Content);

                var new_tree_item = new CustomTreeGridItem
                                    {
                                        Image = bitmap.ToEto(),
                                        NameDecoration = decorat,
                                        NameDisplay = decorat,
                                        Name = m_collection[i].Name,
                                        Key = m_collection[i].Id.ToString(),
                                        Content = m_collection[i].Content,
                                        ThumbData = m_collection[i],
                                    };

                // Non-top-level entries are not added here. They appear only as children of their
                // top-level parent, through AddChild.
                if (m_collection[i].Content.TopLevel == true && m_collection[i].Hidden == false)
                {
                    m_tree_collection.Add(new_tree_item);
                    AddChild(new_tree_item, m_collection[i]);
                }
            }

            // Expansion is restored before the data store is assigned, so the tree opens with the
            // user's earlier expansions.
            SetExpandedState();
            m_tree.DataStore = m_tree_collection;

            // The tree row scales to take the spare height. An empty collection shows only the add
            // button and the message.
            if (m_collection.Count > 0)
            {
                var row = new TableRow(m_tree) { ScaleHeight = true };
                m_table_layout.Rows.Add(row);
            }
            
            // Added on every tree build. With the add button hidden or in drop-down mode this is
            // whatever m_add_button holds.
            m_table_layout.Rows.Add(m_add_button);
           
            if (m_collection.Count == 0)
            {
                m_table_layout.Rows.Add(m_no_item_selected_lb);
            }

            // Selection is restored from the entries' Selected flags with handlers detached, so
            // rebuilding does not raise OnItemSelection.
            UnHookTreeListeners();
            var indexes = new List<int>();
            foreach (var o in m_collection)
            {
                if (o.Selected)
                {
                    var item = GetCustomTreeGridItem(o.Id);
                    if (item != null)
                    {
                        var index = GetCustomTreeGridItemIndexAndExpandIfNeeded(o.Id);
                        indexes.Add(index);
                    }
                }
            }

            // Reloaded after the expansions made while computing indexes, so the selected row
            // numbers match the visible rows.
            m_tree.ReloadData();
            m_tree.SelectedRows = indexes.ToArray();

            HookTreeListeners();
        }

        /// <summary>
        /// Event Item Expanded On Mouse Click
        /// </summary>        
        private void ItemExpanded(object sender, TreeGridViewItemEventArgs e)
        {
            // Records the expanded item's GUID, parsed from its Key, once. A second expansion of
            // the same item adds no duplicate.
            var item = e.Item as CustomTreeGridItem;
            if (!ContainsExpandedItem(new System.Guid(item.Key.ToString())))
            {
                m_expanded_state.Add(new RDK.Panels.ExpandedItem(new System.Guid(item.Key.ToString()), true));
            }
        }

        /// <summary>
        /// When editing starts the cell shows the plain name, without the ": ..." decoration, or an
        /// empty field when the name varies.
        /// </summary>
        private void OnCellEditingTree(object sender, GridViewCellEventArgs e)
        {
            var column = e.GridColumn;
            var item = e.Item as CustomTreeGridItem;

            if (item.NameVaries == true)
            {
                item.NameDisplay = "";
            }
            else
            {
                item.NameDisplay = item.Name;
            }

            // On Windows the item is reloaded so the editor picks up the undecorated text, then
            // editing and selection are restarted on the same cell.
            if (HostUtils.RunningOnWindows == true)
            {
                // Ugly hack needed for Windows only, we simply update the object, and recreate it and perform the edit
                m_tree.ReloadItem(item);
                m_tree.BeginEdit(e.Row, e.Column);
                m_tree.SelectRow(e.Row);
            }
        }

        /// <summary>
        /// Only the Delete key is forwarded. Other keys are left to the tree.
        /// </summary>
        private void OnKeyUpTree(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Delete)
            {
                HandleOnDeleteKeyPressed(this, new EventArgs());
            }
        }
      
        
        /// <summary>
        /// Writes the edited text back to the data entry's Name. Example: for a varying name whose
        /// edit was left empty, the decorated text is put back and nothing is renamed.
        /// </summary>
        private void OnCellEditedTree(object sender, GridViewCellEventArgs e)
        {
            var item = e.Item as CustomTreeGridItem;
            if (item != null)
            {
                if (item.NameVaries != true || item.NameDisplay.Equals(string.Empty) != true)
                {
                    item.ThumbData.Name = item.NameDisplay;
                }
                else
                {
                    item.NameDisplay = item.NameDecoration;
                }
            }
        }

        /// <summary>
        /// Right-clicking a cell turns off editing on that column, so the click does not start a
        /// rename, and raises a context click on an item. Any other button turns editing back on.
        /// </summary>
        private void OnMouseUpTree(object sender, MouseEventArgs e)
        {
            PointF point = e.Location;
            var cell = m_tree.GetCellAt(point);
            if (cell == null)
            {
                return;
            }

            if (cell.Column == null)
            {
                return;
            }

            cell.Column.Editable = true;

            if (e.Buttons == MouseButtons.Alternate)
            {
                cell.Column.Editable = false;
                e.Handled = true;
                ControlClick(true);
            }
        }

        /// <summary>
        /// Linear search of the saved expansions by GUID.
        /// </summary>
        private bool ContainsExpandedItem(Guid uuid)
        {
            foreach (var item in m_expanded_state)
            {
                if (item.Id == uuid)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Event Item Collapsed
        /// </summary>        
        private void ItemCollapsed(object sender, Eto.Forms.TreeGridViewItemEventArgs e)
        {
            // Removes the first saved entry for the collapsed item. The collapsed item's
            // descendants keep their own saved entries.
            var item = e.Item as CustomTreeGridItem;

            for (int i = 0; i < m_expanded_state.Count; i++)
            {
                if (m_expanded_state[i].Id == new System.Guid(item.Key.ToString()))
                {
                    m_expanded_state.Remove(m_expanded_state[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Expands every saved item that still exists in the tree and drops entries whose GUID is
        /// no longer found.
        /// </summary>
        public void SetExpandedState()
        {
            List<int> remove_list = new List<int>();

            for (int i = 0; i < m_expanded_state.Count; i++)
            {
                RDK.Panels.ExpandedItem state = m_expanded_state[i];
                CustomTreeGridItem item = GetCustomTreeGridItem(state.Id);
                if (item != null)
                {
                    item.Expanded = true;
                }
                else
                {
                    remove_list.Add(i); // No longer exists! ( Incorrect setting. )
                }
            }

            // Update
            for (int i = remove_list.Count - 1; i >= 0; i--)
            {
                // Removal runs from the last recorded index down so that earlier indexes stay
                // valid. Example: stale entries at 1 and 3 are removed as 3 and then 1.
                m_expanded_state.RemoveAt(remove_list[i]);
            }

            // Repaints the tree so the new expanded flags show.
            m_tree.Invalidate();
        }

        /// <summary>
        /// Returns the visible row number of the item with the given id and expands the collapsed
        /// ancestors on its path. Example: with top-level A expanded over a1 and a2, followed by B,
        /// B gives 3 (rows A, a1, a2, B) and a2 gives 2.
        /// </summary>
        private int GetCustomTreeGridItemIndexAndExpandIfNeeded(System.Guid uuid)
        {
            var count = 0;
            foreach (var item in m_tree_collection)
            {
                var custom_item = (CustomTreeGridItem)item;
                if (new System.Guid(custom_item.Key.ToString()) == uuid)
                {
                    return count;
                }
                // Counts, through the ref index, the rows under this top-level item that are
                // visible because they are expanded. The count is used for the match or added to
                // the running total.
                var index = 0;
                var found = FindIndexAndExpandIfNeeded(custom_item, uuid, ref index);
                if (found != -1)
                {
                    if (!custom_item.Expanded)
                    {
                        custom_item.Expanded = true;
                    }
                    return count + index;
                }

                // Rows of a collapsed top-level item are not visible, so only an expanded item
                // adds its counted descendants.
                if (custom_item.Expanded)
                {
                    count += index;
                }

                count++;
            }
            // Returns 0 when the id is not in the tree. Callers first check with
            // GetCustomTreeGridItem, so this is not reached in the shown paths.
            return 0;
        }

        /// <summary>
        /// Searches roots and all descendants, including those under collapsed items. Returns null
        /// before the tree has been built.
        /// </summary>
        private CustomTreeGridItem GetCustomTreeGridItem(System.Guid uuid)
        {
            if (m_tree_collection != null)
            {
                foreach (CustomTreeGridItem t in m_tree_collection)
                {
                    if (new System.Guid(t.Key.ToString()) == uuid)
                    {
                        return t;
                    }

                    var item = Find(t, uuid);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search by the GUID parsed from each item's Key.
        /// </summary>
        private CustomTreeGridItem Find(CustomTreeGridItem node, System.Guid uuid)
        {
            if (new System.Guid(node.Key.ToString()) == uuid)
            {
                return node;
            }
            if (node.Children != null)
            {
                foreach (var item in node.Children)
                {
                    var custom_item = (CustomTreeGridItem)item;
                    var new_item = Find(custom_item, uuid);
                    if (new_item != null)
                    {
                        return new_item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the running index at the match, or -1. Each child of an expanded node adds 1
        /// before it is searched, and on the way out of a successful search each collapsed ancestor
        /// is expanded.
        /// </summary>
        private int FindIndexAndExpandIfNeeded(CustomTreeGridItem node, System.Guid uuid, ref int index)
        {
            if (new System.Guid(node.Key.ToString()) == uuid)
            {
                return index;
            }
            if (node.Children != null)
            {
                foreach (var child in node.Children)
                {
                    var custom_item = (CustomTreeGridItem)child;
                    if (node.Expanded)
                    {                        
                        index += 1;
                    }
                    var new_index = FindIndexAndExpandIfNeeded(custom_item, uuid, ref index);
                    if (new_index != -1)
                    {
                        if (!node.Expanded)
                        {
                            node.Expanded = true;
                        }
                        return new_index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Checks top-level items only. Children are not found here.
        /// </summary>
        private CustomTreeGridItem GetTreeItemById(System.Guid uuid)
        {         
            if (m_tree_collection == null)
            {
                return null;
            }

            foreach (var tree_item in m_tree_collection)
            {
                var custom_tree_item = (CustomTreeGridItem)tree_item;
                var tree_item_id = new System.Guid(custom_tree_item.Key.ToString());
                if (tree_item_id == uuid)
                {
                    return custom_tree_item;
                }
            }

            return null;
        }

        /// <summary>
        /// Event Item On Double Click
        /// </summary>        
        private void TreeDoubleClick(object sender, EventArgs e)
        {

            // Reports every selected row's content, not only the one double-clicked, as a
            // primary-button double-click.
            var selected_items = m_tree.SelectedItems;
            RenderContentCollection collection = new RenderContentCollection();
            foreach (CustomTreeGridItem treeitem in selected_items)
            {
                collection.Append(treeitem.Content);
            }

            // Notify external listener to take action
            SelectionEventArgs args = new SelectionEventArgs();
            args.Collection = collection;
            args.MouseButton = Eto.Forms.MouseButtons.Primary;
            args.CloseDropDown = true;
            OnItemDoubleClick(this, args);
        }

        /// <summary>
        /// Event Item Selection Changed
        /// </summary>        
        private void TreeViewSelectionChanged(object sender, EventArgs e)
        {
            // On Windows a selection change from a tree with zero bounds, for example one not yet
            // laid out, is ignored.
            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {

                Eto.Forms.TreeGridView tree = sender as Eto.Forms.TreeGridView;
                if (tree.Bounds.IsZero)
                {
                    return;
                }
            }

            var selected_items = m_tree.SelectedItems;
            RenderContentCollection collection = new RenderContentCollection();
            foreach (CustomTreeGridItem treeitem in selected_items)
            {
                collection.Append(treeitem.Content);
            }            
            // Handlers are detached while subscribers run, so selection changes they make in the
            // tree are not fed back here.
            UnHookTreeListeners();

            // Notify external listener to take action
            SelectionEventArgs args = new SelectionEventArgs();
            args.Collection = collection;
            OnItemSelection(this, args);        
            
            HookTreeListeners();
        }

        /// <summary>
        /// Adds a tree item for each child entry and recurses, so the tree mirrors the Children
        /// hierarchy of the data to any depth.
        /// </summary>
        private void AddChild(Eto.Forms.TreeGridItem parent, InternalThumbData data)
        {
            if (data.Children != null)
            {
                foreach (InternalThumbData child_data in data.Children)
                {
                    System.Drawing.Bitmap bitmap;
                    child_data.Content.DynamicIcon(new System.Drawing.Size(16, 16), out bitmap, DynamicIconUsage.TreeControl);

                    string decorat = child_data.Name;
                    decorat += GetNameDecoration(child_data.Content);

                    var new_tree_item = new CustomTreeGridItem
                    {
                        Image = bitmap.ToEto(),
                        NameDecoration = decorat,
                        NameDisplay = decorat,
                        Name = child_data.Name,
                        Key = child_data.Id.ToString(),
                        Content = child_data.Content,
                        ThumbData = child_data,
                    };

                    parent.Children.Add(new_tree_item);
                    AddChild(new_tree_item, child_data);
                }
            }
        }

        /// <summary>
        /// Builds the suffix shown after a name. Environments get their roles in the current
        /// document. Other contents get their child-slot display name and an "Instanced" mark when
        /// they belong to a content group. Example: a texture in slot "Bump" that belongs to a
        /// group gives ": Bump (Instanced)".
        /// </summary>
        private string GetNameDecoration(RenderContent content)
        {
            if (content == null)
            {
                return "";
            }

            string str_decorator = "";
            // Environment decoration comes only from the current environment roles. Child slot and
            // group checks are not applied to environments.
            var content_env = content as RenderEnvironment;
            if (content_env != null)
            {
                // Check for ForBackground, ForLighting & ForReflections
                string env_decorator = GetEnvironmentDecoration(content_env);
                if (!env_decorator.Equals(string.Empty))
                {
                    str_decorator = ": " + env_decorator;
                }
            }
            else
            {
                // Check for Child Slot used, or special case of Group Id (Content Instances)
                string val = content.ChildSlotDisplayName;
                // A null or empty slot name adds nothing, although the instance mark can still be
                // appended.
                if (val != null && !val.Equals(string.Empty))
                {
                    str_decorator = ": " + val;
                }

                // A non-empty content group id marks the content as an instance.
                if (UnsafeNativeMethods.RdkContentGroupId(content.ConstPointer()) != System.Guid.Empty)
                {
                    str_decorator += " (";
                    str_decorator += Localization.LocalizeString("Instanced", 1388);
                    str_decorator += ")";
                }
            }

            return str_decorator;
        }

        /// <summary>
        /// Lists, comma-separated, the roles of the document's current environment that point at
        /// this environment. Example: used for background and reflection gives "Background,
        /// Reflection". No role gives an empty string, which adds no decoration.
        /// </summary>
        private string GetEnvironmentDecoration(RenderEnvironment env)
        {
            string str_decorator = "";
            var id = env.Id;
            var doc = env.Document;

            if (doc.CurrentEnvironment.ForBackground != null && doc.CurrentEnvironment.ForBackground.Id == id)
            {
                str_decorator = Localization.LocalizeString("Background", 1396);
            }

            if (doc.CurrentEnvironment.ForLighting != null && doc.CurrentEnvironment.ForLighting.Id == id)
            {
                if (str_decorator.Equals(string.Empty) == false)
                {
                    str_decorator += ", ";
                }

                str_decorator += Localization.LocalizeString("Skylighting", 1397);
            }

            if (doc.CurrentEnvironment.ForReflectionAndRefraction != null && doc.CurrentEnvironment.ForReflectionAndRefraction.Id == id)
            {
                if (str_decorator.Equals(string.Empty) == false)
                {
                    str_decorator += ", ";
                }

                str_decorator += Localization.LocalizeString("Reflection", 1398);
            }

            return str_decorator;
        }

        /// <param name="sender">The object, that raised the event.</param>
        /// <param name="e">The arguments for the event.</param>        
        private void OnItemClick(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Item notifications arrive as property-name strings, and each name below maps to one
            // action or event. Names not listed are ignored.
            if (e.PropertyName.CompareTo("NameLabelClick") == 0)
            {
                PointF mouseloc = Mouse.Position;
                PointF local = m_grid_layout.PointFromScreen(mouseloc);

                Item item = (Item)sender;

                if (this.DropDownUI == true)
                {
                    return;
                }

                if (item == null)
                {
                    return;
                }

                // The inline rename form is not opened in drop-down mode, and the item is selected
                // after it opens.
                m_name_edit_form = new NameEditForm(item);

                // Slightly adjust the form to compilsate the width.
                int height = m_name_edit_form.Height;

                // The form is placed at the item's name label, 2 pixels higher, and sized to the
                // label's width, so it covers the label.
                local = item.NameLabelPoint;
                local.Y = local.Y - 2;

                m_name_edit_form.Width = (int)item.NameRectWidth;
                m_name_edit_form.Location = new Point(local);
                m_name_edit_form.Show();
                
                // Update item indicator.
                SelectItem(item);
            }

            // Raised without a null check, so tags need a subscriber whenever items can show the
            // tags image.
            if (e.PropertyName.CompareTo("NoteImageClick") == 0)
            {
                OnTagsItemClick(this, new EventArgs());
            }

            // The image notifications for right-button down, drag and up become ItemDragEventArgs
            // carrying the item and the pointer position in that item's own coordinates.
            if (e.PropertyName.CompareTo("OnImageAlternateButtonDown") == 0)
            {
                Item thumb = (Item)sender;
                if (thumb == null)
                {
                    return;
                }

                if (this.OnItemImageDrag == null)
                {
                    return;
                }

                PointF mouseloc = Mouse.Position;
                PointF local = thumb.PointFromScreen(mouseloc);

                ItemDragEventArgs args = new ItemDragEventArgs(thumb, ItemDragType.Down, local);
                this.OnItemImageDrag(this, args);
            }

            if (e.PropertyName.CompareTo("OnImageAlternateButtonDrag") == 0)
            {
                Item thumb = (Item)sender;
                if (thumb == null)
                {
                    return;
                }

                if (this.OnItemImageDrag == null)
                {
                    return;
                }

                PointF mouseloc = Mouse.Position;
                PointF local = thumb.PointFromScreen(mouseloc);

                ItemDragEventArgs args = new ItemDragEventArgs(thumb, ItemDragType.Drag, local);
                this.OnItemImageDrag(this, args);
            }

            if (e.PropertyName.CompareTo("OnDeleteKeyPressed") == 0)
            {
                HandleOnDeleteKeyPressed(this, new EventArgs());
            }

            // Losing image focus clears the focus flag on every item in the list.
            if (e.PropertyName.CompareTo("OnImageLostFocus") == 0)
            {
                // Reset the ThumbViewFocus in all of the Items.
                foreach (Item item in m_collection_items)
                {
                    item.ThumbViewFocus = false;
                }
            }

            if (e.PropertyName.CompareTo("OnImageAlternateButtonUp") == 0)
            {
                Item thumb = (Item)sender;
                if (thumb == null)
                {
                    return;
                }

                if (this.OnItemImageDrag == null)
                {
                    return;
                }

                PointF mouseloc = Mouse.Position;
                PointF local = thumb.PointFromScreen(mouseloc);

                ItemDragEventArgs args = new ItemDragEventArgs(thumb, ItemDragType.Up, local);
                this.OnItemImageDrag(this, args);
            }

            // A right-button release on an item becomes a context click on an item.
            if (e.PropertyName.CompareTo("OnItemAlternateButtonUp") == 0)
            {
                ControlClick(true);
            }

            if (e.PropertyName.CompareTo("OnAddItemClicked") == 0)
            {
                OnAddItemClick(this, new EventArgs());
            }

            // The assign-by item's type tells subscribers whether layer or parent assignment was
            // chosen.
            if (e.PropertyName.CompareTo("OnAssignByClicked") == 0)
            {
                var item = (Item)sender;

                if (item == null)
                {
                    return;
                }

                AssignByEventArgs args = new AssignByEventArgs();
                args.ItemType = item.ItemType;

                if (OnAssignByClick != null)
                {
                    this.OnAssignByClick(this, args);
                }
            }
        }

        /// <summary>
        /// Linear search of the collection by Id. Returns null when not found.
        /// </summary>
        private InternalThumbData GetInternalThumbDataById(System.Guid uuid)
        {
            foreach (InternalThumbData itd in m_collection)
            {
                if (itd.Id == uuid)
                {
                    return itd;
                }
            }

            return null;
        }

        /// <summary>
        /// Helper Method
        /// </summary>
        /// <returns>An Integer Value of a Number</returns>
        private int GetNumberOfTopLevelContents()
        {
            // Counts the entries that get a visible grid cell. CreateGrid uses this count, not the
            // collection size, to work out rows.
            int count = 0;
            foreach (InternalThumbData data in m_collection)
            {
                if (data.Content.TopLevel && !data.Hidden)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Lays out visible entries into rows of as many thumbnails as fit the current width,
        /// places the add button, and records the row metrics OnSizeChanged uses. Example: width
        /// 300 and thumbnail width 64 give 70 per item and 4 per row. Ten visible entries then give
        /// 2 full rows plus a row of 2, and the add button joins that row when 300 exceeds 140 plus
        /// the add-button width.
        /// </summary>
        private void CreateGrid(GridLayout gl) // Here we scale or Y 
        {
            //////////                                          
            int current_width = this.Width;
            // Each cell takes the thumbnail width plus 6 pixels of padding and border.
            int total_width = m_thumbnailsize.Width + 4 + 2;
            int add_button_width = (AddButtonLayout.AddButtonSize) + 2;
            //////////

            // Check how many we can fit in a row depending our space
            int items = this.Width / total_width;
            // A panel narrower than one item still gets one item per row.
            if (items == 0)
            {
                items = 1;
            }

            // Special case for Environments
            if (this.Kind == RenderContentKind.Environment)
            {
                // Environments are always laid out one per row, using scalable items that stretch
                // to the width.
                items = 1;
            }
            ////////

            // Count how many items of the specific type exist
            int type_count = GetNumberOfTopLevelContents();

            ////////
            // As many as items on rows
            int rows = type_count / items;

            // Widths under one row give rows 0, so every visible entry goes into the remainder row
            // below.
            TableRow row = null;
            TableLayout layout = null;
            int last_row_count = 0;
            int count = 0;

            // count walks the collection while j counts placed cells. Hidden or non-top-level
            // entries still get an Item in m_collection_items, keeping the index match, but take
            // no cell.
            for (int i = 0; i < rows; i++) // Here we check current width of our layout
            {
                row = new TableRow();
                layout = new TableLayout();

                for (int j = 0; j < items;)
                {
                    Item item = new Item
                                {
                                    TagsEnabled = m_tags_enabled,
                                    Mode = m_mode,
                                    PreviewSize = m_thumbnailsize,
                                    SizeMode = m_size_mode,
                                    InternalThumbData = m_collection[count],
                                    Text = m_collection[count].Name,
                                    ShowLabel = m_show_labels,
                                    ShowUnit = m_show_units,
                                    InUse = m_collection[count].InUse,
                                    Selected = m_collection[count].Selected,
                                    ChildSelected = m_collection[count].ChildSelected,
                                    Previewimage = null,
                                    ItemType = DropDownUI == false ? ItemType.SimpleItem : ItemType.DropDownItem,
                                    TinyIcons = m_collection[count].TinyIcons
                                };

                    if (this.Kind == RenderContentKind.Environment)
                    {
                        item.ScalableGridItem = true;
                    }
                    item.InitializeLayout();

                    m_collection_items.Add(item);

                    if (m_collection[count].Content.TopLevel == true && m_collection[count].Hidden == false)
                    {
                        row.Cells.Add(new TableCell(item, item.ScalableGridItem));
                        j += 1;
                    }

                    count++;
                }

                // Note the 'null'. This is the special function of a spacer to offset ourselves close to the real grid width x
                if (this.Kind != RenderContentKind.Environment)
                {
                    row.Cells.Add(null);
                }

                layout.Rows.Add(row);
                gl.Rows.Add(layout);
            }

            // Align if we find the exact amount - here we also cover the case where there isn't a 'remaining' value so below isn't called.
            if (rows * items == type_count)
            {
                // With an exact fit, the add button goes on its own row for environments.
                // Otherwise it is appended to the last row when the width has room past a full
                // row, or put on a new row. Example: 8 entries at 4 per row in width 300 join the
                // last row only if 300 exceeds 280 plus the add-button width.
                if (!this.HideAddButton)
                {
                    // Special case for evironments
                    if (this.Kind == RenderContentKind.Environment)
                    {
                        row = new TableRow();
                        layout = new TableLayout();

                        row.Cells.Add(m_add_button);

                        layout.Rows.Add(row);
                        gl.Rows.Add(layout);
                    }
                    else if (this.Width > (items * total_width) + add_button_width && type_count != 0)
                    {
                        // Add to last row - we know it exists since perfect division
                        gl.Rows[rows - 1].Cells.Add(m_add_button);
                    }
                    else
                    {
                        row = new TableRow();
                        layout = new TableLayout();

                        row.Cells.Add(m_add_button);

                        layout.Rows.Add(row);
                        gl.Rows.Add(layout);
                    }
                }

                // After an exact fit the last row counts as full.
                last_row_count = items;
            }

            // It doesn't go exact
            if (items * rows < type_count)
            {
                row = new TableRow();
                layout = new TableLayout();

                // Entries placed so far equal items times rows, and the loop continues until every
                // remaining visible entry is placed.
                int index = items * rows;

                last_row_count = 0;

                // do the remainings
                while (index < type_count)
                {
                    // As in the full rows, every entry passed over gets an Item, but only visible
                    // top-level ones take a cell and advance the placed count.
                    Item item = new Item
                                {
                                    TagsEnabled = m_tags_enabled,
                                    Mode = m_mode,
                                    PreviewSize = m_thumbnailsize,
                                    SizeMode = m_size_mode,
                                    InternalThumbData = m_collection[count],
                                    Text = m_collection[count].Name,
                                    ShowLabel = m_show_labels,
                                    ShowUnit = m_show_units,
                                    InUse = m_collection[count].InUse,
                                    Selected = m_collection[count].Selected,
                                    ChildSelected = m_collection[count].ChildSelected,
                                    Previewimage = null,
                                    ItemType = DropDownUI == false ? ItemType.SimpleItem : ItemType.DropDownItem,
                                    TinyIcons = m_collection[count].TinyIcons
                                };
                    item.InitializeLayout();

                    m_collection_items.Add(item);

                    // Do not add if inelligible.
                    if (m_collection[count].Content.TopLevel == true && m_collection[count].Hidden == false)
                    {
                        row.Cells.Add(item);

                        last_row_count++;
                        index += 1;
                    }

                    count++;
                }

                // The remainder row keeps the add button if the placed items plus the button fit
                // the width. Otherwise the button moves to its own row.
                if (!m_hide_add_button)
                {
                    if (this.Width > (last_row_count * total_width) + add_button_width)
                    {
                        row.Cells.Add(m_add_button);

                        layout.Rows.Add(row);
                        gl.Rows.Add(layout);
                    }
                    else
                    {
                        gl.Rows.Add(row);

                        row = new TableRow();
                        row.Cells.Add(m_add_button);
                        gl.Rows.Add(row);
                    }
                }
                else
                {
                    // With the add button hidden, a null cell pads the remainder row so its items
                    // stay at the left.
                    row.Cells.Add(null);

                    layout.Rows.Add(row);
                    gl.Rows.Add(layout);
                }
            }

            // A final stretching spacer row takes the leftover height.
            gl.Rows.Add(null); // [x;y] Note the '; null' - huge issue - unaccepted. Find closest value to this.width() of control.
            ////////

            // Store for resize changed memoery retainment.
            if (last_row_count == items)
            {
                // The last row counts as full when it holds a full row's worth, or when a single
                // row holds exactly every collection entry.
                m_last_row_full = true;
            }
            else if (rows == 1 && items == m_collection.Count)
            {
                m_last_row_full = true;
            }
            else
            {
                m_last_row_full = false;
            }

            // Entries after the last placed one, such as trailing hidden or child entries, still
            // get Items so m_collection_items has one per collection entry.
            if (count < m_collection.Count)
            {
                for (int i = count; i < m_collection.Count; i++)
                {
                    Item item = new Item
                                {
                                    TagsEnabled = m_tags_enabled,
                                    Mode = m_mode,
                                    PreviewSize = m_thumbnailsize,
                                    SizeMode = m_size_mode,
                                    InternalThumbData = m_collection[i], 
                                    Text = m_collection[i].Name,
                                    ShowLabel = m_show_labels,
                                    ShowUnit = m_show_units,
                                    InUse = m_collection[i].InUse,
                                    Selected = m_collection[i].Selected,
                                    ChildSelected = m_collection[i].ChildSelected,
                                    Previewimage = null,
                                    ItemType = DropDownUI == false ? ItemType.SimpleItem : ItemType.DropDownItem,
                                    TinyIcons = m_collection[i].TinyIcons
                                };
                    item.InitializeLayout();

                    m_collection_items.Add(item);
                }
            }
            m_current_items_in_full_row = items;
            m_current_items_in_last_row = last_row_count;

            // Includes the spacer and any add-button rows, not only content rows.
            m_current_item_rows = gl.Rows.Count;
        }

        /// <summary>
        /// In Grid mode for non-environment kinds, rebuilds when the new width changes how many
        /// thumbnails fit. In Tree mode it only keeps the tree as wide as the panel.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // Environments are excluded because their grid is always one item per row.
            if (m_mode == IRhRdkThumbnailList_Modes.Grid && this.Kind != RenderContentKind.Environment)
            {
                if (m_grid_layout == null)
                {
                    return;
                }

                if (m_grid_layout.Rows.Count == 0)
                {
                    return;
                }

                ////////
                int total_width = m_thumbnailsize.Width + 4 + 2;

                // Go back to single
                int items = m_current_items_in_full_row;
                // The add button's width counts in the thresholds only when it is shown.
                int add_button_width = (AddButtonLayout.AddButtonSize) + 2;

                if (HideAddButton == true)
                {
                    add_button_width = 0;
                }

                // For a full last row the threshold is the row width plus the add-button width,
                // because the button has to fit at the end of that row.
                if (m_last_row_full == true)
                {
                    if (this.Width < (items * total_width) + add_button_width)
                    {
                        CreateUI();
                    }
                }
                else
                {
                    if (this.Width < (items * total_width))
                    {
                        CreateUI();
                    }
                }

                if (m_last_row_full == true)
                {
                    if (this.Width > (items * total_width) + add_button_width)
                    {
                        CreateUI();
                    }
                }
                else
                {
                    // Example, last row not full: 4 per row at 70 pixels rebuilds below 280, when
                    // a row no longer fits, or above 350, when a fifth item would fit.
                    if (this.Width > ((items + 1) * total_width))
                    {
                        CreateUI();
                    }
                }
            }

            // The tree is resized directly, because tree layout does not depend on a per-row
            // count.
            if (m_mode == IRhRdkThumbnailList_Modes.Tree && m_tree != null)
            {
                if (m_tree.Width != this.Width)
                {
                    m_tree.Width = this.Width;
                }
            }

            base.OnSizeChanged(e);
        }

        private void OnItemMouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Selects on press. Primary on an assign-by item raises OnAssignByClick only. Shift
        /// selects a range. The platform command key (Control on Windows, Application on Mac) adds
        /// to the selection. A plain click selects only the clicked item. The collected contents
        /// are then sent through ItemSelection.
        /// </summary>
        private void OnItemMouseDown(object sender, MouseEventArgs e)
        {
            PointF mouseloc = Mouse.Position;
            RenderContentCollection collection = new RenderContentCollection();

            // The press point is stored in panel coordinates so that the panel's MouseMove drag
            // check measures from the same origin.
            m_startLocation = this.PointFromScreen(mouseloc);

            Item item = (Item)sender;
            if (item == null)
            {
                return;
            }

            if (e.Buttons == Eto.Forms.MouseButtons.Primary)
            {
                if (item.ItemType == ItemType.AssignByParent || item.ItemType == ItemType.AssignByLayer)
                {
                    AssignByEventArgs args = new AssignByEventArgs();
                    args.ItemType = item.ItemType;

                    if (this.OnAssignByClick != null)
                    {
                        this.OnAssignByClick(this, args);
                    }

                    return;
                }
            }            
            
            // A right-click on an already selected item keeps the selection, so the context action
            // applies to everything selected.
            if (this.DropDownUI == false && item.Selected == true && e.Buttons == Eto.Forms.MouseButtons.Alternate)
            {
                // Do not serve alt button select to selected components
                return;
            }
           
            Eto.Forms.Keys modifier = Keyboard.Modifiers;
            if (modifier == Keys.Shift)
            {
                // Example: clicking index 5 while index 2 is selected selects 2 through 5 and
                // clears all others. With nothing else selected the other end is -1, so the range
                // becomes 0 through 5.
                int index_clicked = m_collection_items.IndexOf(item);
                int closest_selected_item = GetIndexOfNearestSelectedItem(index_clicked);

                int start_index = -1;
                int end_index = -1;

                if (closest_selected_item < index_clicked)
                {
                    start_index = closest_selected_item;
                    end_index = index_clicked;
                }
                else
                {
                    end_index = closest_selected_item;
                    start_index = index_clicked;
                }

                // Every item is visited, so items outside the range lose both Selected and
                // ChildSelected, on the Item and on its data entry.
                for (int i = 0; i < m_collection_items.Count; i++)
                {
                    Item t_item = (Item)m_collection_items[i];
                    InternalThumbData it = t_item.InternalThumbData;

                    if (i >= start_index && i <= end_index)
                    {
                        t_item.Selected = true;
                        it.Selected = true;

                        // Add To Collection
                        collection.Append(it.Content);
                    }
                    else
                    {
                        t_item.Selected = false;

                        t_item.ChildSelected = false;
                        it.Selected = false;
                        it.ChildSelected = false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_collection_items.Count; i++)
                {
                    Item t_item = (Item)m_collection_items[i];
                    InternalThumbData it = t_item.InternalThumbData;

                    InternalThumbData itd = item.InternalThumbData;

                    // Matching is done by data Id, so the clicked item is selected even if it is a
                    // different Item instance for the same entry.
                    if (t_item != null && itd != null && itd.Id == it.Id)
                    {
                        t_item.Selected = true;
                        it.Selected = true;

                        // Add To Collection
                        collection.Append(it.Content);
                    }
                    else
                    {

                        Eto.Forms.Keys ctrl_key = Keys.Control;

                        // Control denotes CTRL or CMD Key down.
                        if (Rhino.Runtime.HostUtils.RunningOnWindows)
                        {
                            ctrl_key = Keys.Control;
                        }
                        if (Rhino.Runtime.HostUtils.RunningOnOSX)
                        {
                            ctrl_key = Keys.Application;
                        }

                        // Without the command key every other item is cleared. With it, items
                        // already selected stay selected and are added to the reported collection,
                        // and a click on a selected item does not deselect it.
                        if (modifier != ctrl_key)
                        {
                            t_item.Selected = false;
                            t_item.ChildSelected = false;
                            it.Selected = false;
                            it.ChildSelected = false;
                        }
                        else
                        {
                            if (it.Selected == true)
                            {
                                // Add To Collection
                                collection.Append(it.Content);
                            }
                        }
                    }

                    // Each item repaints so its selection state shows at once.
                    t_item.Invalidate();
                }
            }

            ItemSelection(collection, e.Buttons);
        }

        /// <summary>
        /// Returns the index of a selected item other than the clicked one, or -1 when no other
        /// item is selected. The Shift range runs between that index and the click.
        /// </summary>
        private int GetIndexOfNearestSelectedItem(int click_index)
        {
            int calculated_index = -1;
            int calculated_clamp = -1;
            Item calculated_item = null;

            for (int i = 0; i < m_collection_items.Count; i++)
            {
                if (i != click_index)
                {
                    Item item = (Item)m_collection_items[i];
                    if (item.Selected == true)
                    {
                        if (calculated_item == null)
                        {
                            calculated_item = item;
                            calculated_clamp = System.Math.Abs(i - click_index);
                            calculated_index = i;
                        }
                        else
                        {
                            if (calculated_clamp < (System.Math.Abs(i - click_index)))
                            {
                                calculated_item = item;
                                calculated_clamp = System.Math.Abs(i - click_index);
                                calculated_index = i;
                            }
                        }
                    }
                }
            }
            return calculated_index;
        }

        /// <summary>
        /// Reports the double-clicked item's content together with the actual mouse button.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            Item item = (Item)sender;
            if (item == null)
            {
                return;
            }

            if (OnItemDoubleClick == null)
            {
                return;
            }

            RenderContentCollection collection = new RenderContentCollection();
            // Reads the item's data directly, so the double-click handler is wired only to items
            // that carry data and to the assign-by items.
            collection.Append(item.InternalThumbData.Content);

            // Notify external listener to take action
            SelectionEventArgs args = new SelectionEventArgs();
            args.Collection = collection;
            args.MouseButton = e.Buttons;
            args.CloseDropDown = true;
            this.OnItemDoubleClick(this, args);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Records the drag start for presses on the panel itself.
            m_startLocation = e.Location;

            // On Mac the press is marked handled before the base class runs.
            if (this.Platform.IsMac == true)
            {
                e.Handled = true;
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// A context click on empty layout space is reported as not on an item.
        /// </summary>
        private void OnGridOrListLayoutMouseUp(object sender, EventArgs e)
        {
            if (m_alternate_layout_button)
            {
                ControlClick(false);
            }
            m_alternate_layout_button = false;
        }

        /// <summary>
        /// Records the press for drags and decides whether it is a context click. On Mac a
        /// Control-click also counts, and on other platforms only the right button does.
        /// </summary>
        private void OnGridOrListLayoutMouseDown(object sender, MouseEventArgs e)
        {
            m_startLocation = e.Location;

            m_alternate_layout_button = false;
            if (Platform.IsMac == true)
            {
                // Control-click is the Mac context-click gesture.
                if ((Eto.Forms.Keyboard.Modifiers == Keys.Control))
                {
                    m_alternate_layout_button = true;
                }
                if (Eto.Forms.Mouse.IsAnyButtonPressed(MouseButtons.Alternate) == true)
                {
                    m_alternate_layout_button = true;
                    return;
                }
            }
            else
            {
                if (Eto.Forms.Mouse.IsAnyButtonPressed(MouseButtons.Alternate) == true)
                {
                    m_alternate_layout_button = true;
                }
            }
        }

        /// <summary>
        /// Same context-click handling as the grid layout, for the outer table layout around it.
        /// </summary>
        private void OnBottomLayoutMouseUp(object sender, EventArgs e)
        {
            if (m_alternate_layout_button)
            {
                ControlClick(false);
            }
            m_alternate_layout_button = false;
        }

        /// <summary>
        /// Same detection as the grid layout handler, so presses below the grid behave the same.
        /// </summary>
        private void OnBottomLayoutMouseDown(object sender, MouseEventArgs e)
        {
            m_startLocation = e.Location;

            m_alternate_layout_button = false;
            if (Platform.IsMac == true)
            {
               
                if (Eto.Forms.Keyboard.Modifiers == Keys.Control)
                {
                    m_alternate_layout_button = true;
                }
                if (Eto.Forms.Mouse.IsAnyButtonPressed(MouseButtons.Alternate) == true)
                {                    
                    m_alternate_layout_button = true;
                    return;
                }               
            }
            else
            {
                if (Eto.Forms.Mouse.IsAnyButtonPressed(MouseButtons.Alternate) == true)
                {
                    m_alternate_layout_button = true;
                }
            }
        }        

        /// <summary>
        /// Empty hover arguments tell subscribers the pointer has left the tree.
        /// </summary>
        private void OnMouseLeaveTree(object sender, MouseEventArgs e)
        {            
            MouseHoverEventArgs args = new MouseHoverEventArgs();
            OnMouseHoverHandler(this, args);
        }

        /// <summary>
        /// Reports hover only over cells whose item is a CustomTreeGridItem. Moves over empty tree
        /// space raise nothing.
        /// </summary>
        private void OnMouseMoveTree(object sender, MouseEventArgs e)
        {
            if (m_mode == IRhRdkThumbnailList_Modes.Tree)
            {
                var cell = m_tree.GetCellAt(e.Location);
                if (cell != null)
                {
                    CustomTreeGridItem treeitem = cell.Item as CustomTreeGridItem;
                    if (treeitem == null)
                    {
                        return;
                    }

                    MouseHoverEventArgs args = new MouseHoverEventArgs(treeitem, e.Location);
                    OnMouseHoverHandler(this, args);
                }
            }
        }

        /// <summary>
        /// Leaving the panel clears any hover notes the items are showing.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Remove mouse hovering from all items...
            RemoveMouseHoverItems();
        }

        /// <summary>
        /// Walks the expanded descendants of node in display order, adding 1 to count for each
        /// child visited, and returns the child at which count equals index. Collapsed children are
        /// counted, but their own children are not visited. depth goes up by one per call and is
        /// not reduced on return.
        /// </summary>
        public CustomTreeGridItem Find(CustomTreeGridItem node, ref int count, ref int index, ref int depth)
        {
            depth += 1;
            foreach (CustomTreeGridItem gchild in node.Children)
            {
                count += 1;

                if (count == index)
                {
                    return gchild;
                }

                if (gchild.Expanded == true)
                {
                    CustomTreeGridItem item = Find(gchild, ref count, ref index, ref depth);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Height for the list: each visible entry's row is the thumbnail height plus 5. A
        /// drop-down adds one row for the add item and two more for the assign-by items. Example:
        /// 50-pixel thumbnails, 3 visible entries, a drop-down with assign-bys gives 55 times 6,
        /// which is 330.
        /// </summary>
        public int CalculatedHeigth()
        {
            int thumb_height = m_thumbnailsize.Height + 5;

            if (m_collection_items == null)
            {
                return 0;
            }

            int visible = 0;

            foreach (Item item in m_collection_items)
            {
                // Only entries not marked Hidden are counted, including non-top-level entries that
                // have no row of their own.
                if (item.InternalThumbData.Hidden == false)
                {
                    visible++;
                }
            }

            // The drop-down's extra items are not in m_collection_items, so they are added here.
            if (m_drop_down_ui == true)
            {
                // Add
                visible = visible + 1;

                // Add 2 For Assign By Controls
                if (m_include_assignbys == true)
                {
                    visible = visible + 2;
                }
            }

            return thumb_height * visible;
        }

        /// <summary>
        /// Clears the tag note and hover background only on items currently showing a note, and
        /// repaints just those.
        /// </summary>
        private void RemoveMouseHoverItems()
        {
            if (m_collection_items == null)
            {
                return;
            }

            for (int i = 0; i < m_collection_items.Count; i++)
            {
                Item item = (Item)m_collection_items[i];

                if (item.ShowNote == true)
                {
                    item.ShowNote = false;
                    item.HoverBackground = false;
                    item.Invalidate();
                }
            }
        }
    }
}
