/*
 * Holds the shared state of the control: layout settings, the drawn item list, drag-gap flags,
 * hover and tooltip state, timers and the preview queue. It also declares the public events
 * through which the control reports selection, drops, clicks and key presses, and the static icons
 * and labels used by the add and assign-by rows. The other partial files read and write these
 * fields directly.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls.NewContentControlUI;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using RDK.DragDrop;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using static System.Math;

namespace RDK.Controls.Thumbnaillist
{
  partial class ThumbnailViewEx : Drawable
  {
    /// <summary>
    /// Minimum name width in pixels. EvaluateNamesBelow moves names below the thumbnail when less
    /// space than this is left beside it; the minimum is larger off Windows.
    /// </summary>
    internal static int MinNameWidth = Rhino.Runtime.HostUtils.RunningOnWindows ? 60 : 100;
    /// <summary>
    /// Set by the host. On Windows, primary-button drags don't start while it is true.
    /// </summary>
    bool m_context_menu_shown = false; // right-click menu
    bool m_tags_enabled = false;
    /// <summary>
    /// Drawn items in layout order, including the special add and assign-by rows, rebuilt by
    /// CreateUI. Non-tree lookups in GetItemExFromUICollection expect data items to follow the
    /// m_extra_added_items leading rows.
    /// </summary>
    ArrayList m_collection_items = null;
    AssignBys m_assignBy;
    bool m_drop_down_ui = false;
    bool m_include_assignbys = false;
    bool m_hide_add_button = false;
    Sizes m_size_mode;
    int m_add_button_width = 32;
    int m_add_button_height = 18;
    ThumbnailUI.IRhRdkThumbnailList_Modes m_mode = ThumbnailUI.IRhRdkThumbnailList_Modes.Grid;
    bool m_tree_mode_only = false;
    RenderContentKind m_kind;
    bool m_show_units = false;
    Eto.Drawing.Size m_thumbnailsize;
    /// <summary>
    /// The current drop gap. Its Left and Right flags tell which side of the hovered grid item the
    /// gap is on.
    /// </summary>
    MyPadding m_padding = new MyPadding();
    PointF m_startLocation = PointF.Empty;
    ThumbnailUI.RdkThumbnaillistViewModel m_view_model = null;
    NewContentControlUI.INewContentControlViewModel m_ncc_view_model = null;
    Scrollable m_scrollable = null;
    string m_no_materials_selected_text = $"{Rhino.UI.Localization.LocalizeString("There are currently no materials in this model. Click the add button to add some.", 853)}";
    string m_no_environments_selected_text = $"{Rhino.UI.Localization.LocalizeString("There are currently no environments in this model. Click the add button to add some.", 854)}";
    string m_no_textures_selected_text = $"{Rhino.UI.Localization.LocalizeString("There are currently no textures in this model. Click the add button to add some.", 857)}";
    /// <summary>
    /// Pixel spacing between items, used in the rectangle arithmetic for every mode.
    /// </summary>
    int m_space_between_items = 1;
    AddButtonDrawLogic m_AddButton = null;
    int m_thumbview_addbutton_height = 24;
    bool m_loaded = false;
    /// <summary>
    /// m_allow_drag allows a secondary-button preview drag for the pressed item, and
    /// m_preview_dragging records that one started, which suppresses the context click on release.
    /// </summary>
    bool m_preview_dragging = false;
    bool m_allow_drag = false;
    bool m_allow_multiple_selection = true;
    NewItemEx m_preview_item = null;
    /// <summary>
    /// Set when a primary-button drag starts, to the hot item under the pointer; the DragOver gap
    /// logic does nothing while it is null.
    /// </summary>
    NewItemEx m_item_to_drag = null;
    NewItemEx m_current_item_under_cursor = null;
    bool bOnItemClick;
    int m_current_items_in_full_row = 0;
    int m_number_of_rows = 0;
    /// <summary>
    /// Set when the last collection item filled its row; OnSizeChanged then adds the add button's
    /// width to its reflow threshold.
    /// </summary>
    bool m_last_row_full = false;
    bool m_show_labels = false;
    bool m_names_below = false;
    /// <summary>
    /// Set by SetNamesBelowForWidth; when it has a value, it overrides the width test in
    /// EvaluateNamesBelow.
    /// </summary>
    private bool? m_names_below_override;
    int m_list_item_height = 0;
    bool m_bPaddingLeft = false;
    bool m_bAddButtonMoved = false;
    bool m_bPaddingRight = false;
    bool m_bPaddingTop = false;
    bool m_bPaddingBottom = false;
    /// <summary>
    /// Set when a drag leaves, so the next grid DragOver opens a gap again.
    /// </summary>
    bool m_bDragLeft = false;
    NewItemEx m_item_under_cursor_during_mouse_move = null;
    NewItemEx m_item_under_cursor_during_mouse_move_old = null;
    bool m_add_button_under_cursor = false;
    NewNameEditForm m_name_edit_form = null;
    bool m_bWasAlreadySelected = false;
    NewItemEx m_add_button_item = null;
    NewItemEx m_layer_item = null;
    NewItemEx m_parent_item = null;
    /// <summary>
    /// Number of special rows (add, layer, parent) placed before data rows in drop-down layouts;
    /// data row positions and indexes are offset by it.
    /// </summary>
    int m_extra_added_items = 0;
    int m_scrollable_height = 0; // macOS
    /// <summary>
    /// Static and therefore shared by all instances. It records that a tiny-icon tooltip is armed,
    /// so TinyIconCheck arms it only once per icon hover.
    /// </summary>
    public static bool m_tiny_icon_tooltip_added = false;
    CustomTipEx m_tool_tip = null;
    UITimer m_tool_tip_hide_timer = null;
    UITimer m_tool_tip_start_timer = null;
    UITimer m_preview_timer = null;
    bool bToolTipAlreadyShownForItem = false;
    bool m_visible_rectavailable = false;
    ToolTipUtil m_tool_tip_util = null;
    int _width = 0;
    public bool CreatePreviews { get; set; } = true;

    /// <summary>
    /// Items whose preview wasn't ready at paint time. OnPreviewTimer renders them one per tick,
    /// and CreateUI clears the list because it replaces the items.
    /// </summary>
    private List<NewItemEx> preview_list = new System.Collections.Generic.List<NewItemEx>();

    public delegate void ItemDragDropHandler(object sender, DragDropEventArgs e);
    public event ItemDragDropHandler OnItemDragDrop;

    public delegate void ItemSelectionHandler(object sender, SelectionEventArgs e);
    public event ItemSelectionHandler OnItemSelection;

    public delegate void ItemDoubleClickHandler(object sender, SelectionEventArgs e);
    public event ItemDoubleClickHandler OnItemDoubleClick;

    public delegate void ControlClickHandler(object sender, ControlClickEventArgs e);
    public event ControlClickHandler OnControlClick;

    public delegate void AddButtonClickHandler(object sender, EventArgs e);
    public event AddButtonClickHandler OnAddButtonClick;

    public delegate void AssignByClickHandler(object sender, AssignByEventArgs e);
    public event AssignByClickHandler OnAssignByClick;

    public delegate void ItemImageDragHandler(object sender, NewItemDragEventArgs e);
    public event ItemImageDragHandler OnNewItemImageDrag;

    public delegate void AddItemClickHandler(object sender, AddItemEventArgs e);
    public event AddItemClickHandler OnAddItemClick;

    public delegate void TagsItemClickHandler(object sender, EventArgs e);
    public event TagsItemClickHandler OnTagsItemClick;

    public delegate void DeleteKeyPressedHandler(object sender, EventArgs e);
    public event DeleteKeyPressedHandler OnDeleteKeyPressed;

    internal static float AddButtonIconPadding = 4.0f;
    /// <summary>
    /// A mutable static size shared by all instances; the ThumbnailSize setter rewrites it and
    /// reloads the four add icons below.
    /// </summary>
    internal static Eto.Drawing.Size AddIconSize = new Size(16, 16);
    internal static Icon m_add_mat_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Tabs_PropMaterialSvg, AddIconSize);
    internal static Icon m_add_tex_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Tabs_TabTexturesSvg, AddIconSize);
    internal static Icon m_add_env_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Tabs_TabEnvironmentsSvg, AddIconSize);
    internal static Icon m_add_overlay_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_PlusOverlayForPanelsSvg, AddIconSize);
    internal static string AssignByLayerName => Rhino.UI.Localization.LocalizeString("Use Layer Material", 1403);
    internal static string AssignByParentName => Rhino.UI.Localization.LocalizeString("Use Object Parent", 1410);
  }
}
