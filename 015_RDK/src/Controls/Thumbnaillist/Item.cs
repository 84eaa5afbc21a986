/*
 * A Panel that shows one thumbnail entry, drawn by an IconImageEx child. Property setters store
 * each value in a field and, once the child exists, copy it to the child. InitializeLayout creates
 * the child, copies the cached fields onto it, sizes it and places it, or an add button, in a
 * one-row TableLayout. Child events and mouse actions are re-raised as ItemClicked with a
 * PropertyChangedEventArgs whose name tells subscribers which action happened. Drag-and-drop
 * handlers pick an effect from the platform and modifier keys, then raise ItemDragDrop with a
 * Before or After drop position. UpdateInitialPreview is raised once, when the panel first gets
 * non-zero bounds.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rhino.UI;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Runtime = Rhino.Runtime;
using Rhino.UI.Controls;
using RDK.Utilities;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using Rhino.Resources;

namespace RDK.Controls.Thumbnaillist
{
    internal class Item : Panel
    {
        /// <summary>
        /// Child control that draws the thumbnail, label and markers. It stays null until
        /// InitializeLayout runs, which is why most setters check it before forwarding.
        /// </summary>
        private IconImageEx m_image;
        private IRhRdkThumbnailList_Modes m_mode;
        /// <summary>
        /// Preview size from the constructor or PreviewSize. SetImageSize and the layer/parent
        /// icons read it, and a width or height below 1 skips image creation.
        /// </summary>
        private Size m_size;
        private string m_name;
        private bool m_show_note_image;
        private bool m_selected;
        private bool m_child_selected;
        private bool m_show_label;
        private bool m_show_unit;
        private bool m_hover_background;
        private bool m_in_use;
        private string m_unit;
        private Bitmap m_bit_map;
        private InternalThumbData m_thumb_data;
        /// <summary>
        /// Stays true except between an alternate-button drag and the matching alternate-button up.
        /// While it is false, OnMouseUp(object, MouseEventArgs) reports nothing.
        /// </summary>
        private bool m_control_click ;
        private Sizes m_size_mode;

        private ItemType m_item_type;
        private RenderContentKind m_kind;
        /// <summary>
        /// Selection state captured in OnMouseDown before this click changes it. A name-label click
        /// is reported only if the item was already selected.
        /// </summary>
        private bool m_was_selected;
        private bool m_scalable_grid_item;
        private bool m_show_edit_button;
        private bool m_tags_enabled;
        TableLayout m_main_layout;
        /// <summary>
        /// Set once the initial preview request has been raised, so OnSizeChanged raises it at most
        /// once per item.
        /// </summary>
        bool m_initial_update_preview_send;
        List<TinyIcon> m_tiny_icons;
        public List<TinyIcon> TinyIcons
        {
            get { return m_tiny_icons; }
            // Stores the list reference itself and hands the same reference to the image, so both
            // see later changes to the list.
            set
            {
                m_tiny_icons = value;

                if (null != m_image)
                    m_image.TinyIcons = m_tiny_icons;
            }
        }
        public delegate void ItemDragDropHandler(object sender, DragDropEventArgs e);

        public event PropertyChangedEventHandler ItemClicked;
        public event PropertyChangedEventHandler UpdateInitialPreview;
        public event PropertyChangedEventHandler OnAddButtonClicked; 
        public event ItemDragDropHandler ItemDragDrop;

        private bool m_isHot;
        public bool IsHot { get { return m_isHot; }  set { if (m_image != null) m_image.IsHot = value; m_isHot = value; } }

        /// <summary>
        /// The name-rectangle getters read m_image directly, so they need InitializeLayout to have
        /// run first.
        /// </summary>
        public float NameRectWidth { get { return m_image.NameRectWidth; } }
        public float NameRectHeight { get { return m_image.NameRectHeight; } }
        public bool TagsEnabled { get { return m_tags_enabled; } set { m_tags_enabled = value; } }
        
        public override bool Enabled { 
            get { return base.Enabled; } 
            // Re-applies the colors so that enabling or disabling the item updates its look at
            // once.
            set { base.Enabled = value;  SetItemBackgroundColors(); } 
        }
        public bool ScalableGridItem
        {
            get { return m_scalable_grid_item; }
            set
            {
                if (value !=  m_scalable_grid_item)
                {
                    m_scalable_grid_item = value ;
                }
            }
        }
        public TableLayout MainLayout { get { return m_main_layout;  } }
        public int TopBorderHeigth { get { return 1; } }
        public int BottomBorderHeigth { get { return 1; } }
        public RenderContentKind Kind
        {
            get { return m_kind;}
            set
            {
                if (value != m_kind)
                {
                    m_kind = value ;
                    if (null != m_image)
                        m_image.Kind = value ;
                }
            }
        }
        public ItemType ItemType { 
            get { return m_item_type; } 
            set 
            {
                // Only an actual change is handled. Setting the current value again leaves
                // AllowDrop as it is.
                if ( value != m_item_type)
                {
                    m_item_type = value ;
                    if (null != m_image)
                        m_image.ItemType = value;

                    // Only Normal items accept drops when the type changes. Both constructors set
                    // AllowDrop back to true afterwards.
                    if (m_item_type == ItemType.Normal)
                        AllowDrop = true;
                    else
                        AllowDrop = false;
                }
            }
        }

        public bool ShowEditButton { 
            get { return m_show_edit_button; }
            set
            {
                if (value != m_show_edit_button)
                {
                    m_show_edit_button = value;
                    if (null != m_image)
                        m_image.ShowEditButton = value;
                }
            }
        }
        public IconImageEx IconImage { get { return m_image ; } }
        public InternalThumbData InternalThumbData
        {
            get { return m_thumb_data; }
            set
            {
                // Any new thumb data refreshes the name and tiny icons from it. A null value keeps
                // the current name and icons.
                m_thumb_data = value;

                UpdateName();
                UpdateTinyIcons();
            }
        }
        /// <summary>
        /// Returns the origin until the image exists.
        /// </summary>
        public PointF NameLabelPoint { get { if (null != m_image) return m_image.NameLabelPoint; return new PointF(); } }
        public string Text
        {
            get { return m_name; }
            set
            {
                if (value != m_name)
                {
                    m_name = value;
                    if (null != m_image)
                        m_image.Name = m_name;

                    // The tooltip is kept in step with the name only if one was already set; a
                    // null tooltip stays null.
                    if (ToolTip != null)
                        ToolTip = value;
                }
            }
        }

        public bool InUse
        {
            get { return m_in_use; }
            set
            {
                if (value != m_in_use)
                {
                    m_in_use = value;
                    if (null != m_image)
                        m_image.InUse = value;
                }
            }
        }
        public bool ShowUnit
        {
            get { return m_show_unit; }
            set
            {
                if (value != m_show_unit)
                {
                    m_show_unit = value;
                }
            }
        }
        public bool ShowLabel
        {
            get { return m_show_label; }
            set
            {
                if (value != m_show_label)
                {
                    m_show_label = value;

                    if (null != m_image)
                        m_image.ShowLabel = value;
                }

            }
        }
        public string Unit
        {
            get { return m_unit; }
            set
            {
                if (value != m_unit)
                {
                    m_unit = value;
                }
            }
        }
        public bool Selected
        {
            get { return m_selected; }
            set
            {
                if (value != m_selected)
                {
                    // SetSelected updates both the field and the image.
                    SetSelected(value);
                }
            }
        }
        public bool ChildSelected
        {
            get { return m_child_selected; }
            set
            {
                if (value != m_child_selected)
                {
                    m_child_selected = value;
                    if (null != m_image)
                        m_image.ChildSelected = m_child_selected;
                }
            }
        }
        public bool ShowNote
        {
            get { return m_show_note_image; }
            set
            {
                // While tags are disabled the request is ignored entirely, so hovering shows no
                // note.
                if (!TagsEnabled) return;
                if (value != m_show_note_image)
                {
                    if (null != m_image)
                        m_image.DrawNote = value;

                    m_show_note_image = value;
                }
            }
        }
        public bool HoverBackground
        {
            get { return m_hover_background; }
            set
            {
                if (value != m_hover_background)
                {
                    m_hover_background = value;
                    // Hover changes re-run the color selection, which also takes the enabled state
                    // into account.
                    SetItemBackgroundColors();
                }
            }
        }

        public IRhRdkThumbnailList_Modes Mode
        {
            set
            {
                m_mode = value;
            }
        }
        public Sizes SizeMode
        {
            set
            {
                m_size_mode = value;
                if (m_image != null)
                    m_image.SizeMode = value;
            }
        }
        public Bitmap Previewimage
        {
            get { return m_bit_map; }
            set
            {
                m_bit_map = value;
            }
        }
        public Size PreviewSize
        {
            set
            {
                m_size = value;
            }
        }
        /// <summary>
        /// Sizes the thumbnail to the value and makes the control 5 px larger in each direction:
        /// 64x64 gives 69x69. Unlike SetImageSize, no label height is added in grid mode.
        /// </summary>
        public Size ImageSize
        {
            set
            {
                if (null != m_image)
                {
                    m_image.ThumbSize = new Size(value.Width, value.Height);
                    m_image.Size = new Size(value.Width + 5, value.Height + 5);
                }
            }
        }
        public bool ThumbViewFocus
        {
            set
            {
                if (null != m_image)
                {
                    m_image.ThumbViewFocus = value;
                }
            }
        }

        /// <summary>
        /// Truncates the preview scale to an int and picks the plural text only above 1. A scale of
        /// 2.7 gives 2 and the plural string; 1.9 gives 1 and the singular; 0.5 gives 0 and also
        /// the singular. This writes to m_image, so it must run after the image exists.
        /// </summary>
        public void UpdateUnits ()
        {
            if (m_thumb_data != null)
            {
                if (m_thumb_data.PreviewAppearance != null)
                {
                    int unit_num = (int)m_thumb_data.PreviewAppearance.Scale;

                    if (unit_num > 1)
                        m_image.UnitText = String.Format(Localization.LocalizeString("{0} meters", 1650), unit_num);
                    else
                        m_image.UnitText = String.Format(Localization.LocalizeString("{0} meter", 1655), unit_num);
                }
            }
        }
        /// <summary>
        /// Builds no layout and no image. InitializeLayout must be called before members that read
        /// m_image without a null check, such as NameRectWidth.
        /// </summary>
        public Item ()
        {
            m_control_click = true ;
            m_tiny_icons = new List<TinyIcon>() ;

            ItemType = ItemType.Normal;
            AllowDrop = true;

            InitializeDragDrop();
        }
        public Item ( IRhRdkThumbnailList_Modes m,
                      Size s,
                      Sizes size_mode,
                      InternalThumbData thumb_data,
                      string name, 
                      bool showLabel, 
                      bool showUnit,  
                      bool inUse,                       
                      bool bSelected, 
                      List<TinyIcon> tonyIcons,
                      System.Drawing.Bitmap bitmap = null, 
                      ItemType item_type = ItemType.Normal,
                      bool bShowEditButton = false)
        {
            // Fields are filled before InitializeLayout, which copies them onto the new image.
            m_thumb_data = thumb_data;
            m_mode = m;
            m_size = s;
            m_size_mode = size_mode;
            m_name = name;
            m_in_use = inUse;
            m_show_label = showLabel;
            m_show_unit = showUnit;
            m_bit_map = bitmap.ToEto();
            m_control_click = true;
            m_selected = bSelected;
            m_show_edit_button = bShowEditButton;
            m_tiny_icons = tonyIcons;
            // Goes through the property so AllowDrop follows the type. m_image is still null here,
            // so the type reaches the image later, in InitializeLayout.
            ItemType = item_type;
            
            InitializeLayout();
            AllowDrop = true;

            InitializeDragDrop();
        }
        /// <summary>
        /// All four drag handlers use the same effect rules. DragDrop alone also builds and
        /// forwards the item-level event.
        /// </summary>
        void InitializeDragDrop ()
        {
            DragEnter += (sender , e ) =>
            {
                // On Windows, Control means Copy and Alt means Link. On macOS it is the other way
                // round. With no modifier, drags from a ThumbnailList or ThumbnailViewEx move and
                // others copy. Any other modifier combination leaves Effects unchanged.
                if ( Runtime.HostUtils.RunningOnWindows  )
                {
                    if (e.Modifiers == Keys.Control )
                        e.Effects = DragEffects.Copy;
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Link;
                }
                if ( Runtime.HostUtils.RunningOnOSX)
                {
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Copy;
                    if (e.Modifiers == Keys.Control )
                        e.Effects = DragEffects.Link;
                }
                if ( e.Source is ThumbnailList || e.Source is ThumbnailViewEx )
                {
                    if (e.Modifiers == Keys.None)
                        e.Effects = DragEffects.Move;
                }
                else 
                {
                    if (e.Modifiers == Keys.None)
                        e.Effects = DragEffects.Copy;
                }
                
            };
            DragLeave += (sender, e) =>
            {
                if (Runtime.HostUtils.RunningOnWindows)
                {
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Copy;
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Link;
                }
                if (Runtime.HostUtils.RunningOnOSX)
                {
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Copy;
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Link;
                }
                if (e.Source is ThumbnailList || e.Source is ThumbnailViewEx)
                {
                    if (e.Modifiers == Keys.None)
                        e.Effects = DragEffects.Move;
                }
                else
                {
                    if (e.Modifiers == Keys.None)
                        e.Effects = DragEffects.Copy;
                }

            };
            DragOver += (sender, e) =>
            {
                if (Runtime.HostUtils.RunningOnWindows)
                {
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Copy;
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Link;
                }
                if (Runtime.HostUtils.RunningOnOSX)
                {
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Copy;
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Link;
                }
                if (e.Source is ThumbnailList || e.Source is ThumbnailViewEx)
                {
                    if (e.Modifiers == Keys.None)
                        e.Effects = DragEffects.Move;
                }
                else
                {
                    if (e.Modifiers == Keys.None)
                        e.Effects = DragEffects.Copy;
                }
            };
            DragDrop += (sender, e) =>
            {
                if (Runtime.HostUtils.RunningOnWindows)
                {
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Copy;
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Link;
                }
                if (Runtime.HostUtils.RunningOnOSX)
                {
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Copy;
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Link;
                }

                if (e.Source is ThumbnailList || e.Source is ThumbnailViewEx)
                {
                    if (e.Modifiers == Keys.None)
                        e.Effects = DragEffects.Move;
                }
                else
                {
                    if (e.Modifiers == Keys.None)
                        e.Effects = DragEffects.Copy;
                }

                // Packs the dropped data, this item, the source control and the modifiers for
                // subscribers of ItemDragDrop.
                var dragDropEventArgs = new DragDropEventArgs();
                dragDropEventArgs.Data = e.Data;
                dragDropEventArgs.Item = this;
                dragDropEventArgs.Control = e.Source ;
                dragDropEventArgs.Modifiers  = e.Modifiers ;
                DragDropEventArgs.Position position = DragDropEventArgs.Position.None;
                // List mode, and environments in any mode, split the item into top and bottom
                // halves. With Height 41, Height / 2 is 20, so a drop at Y=20 counts as After.
                // Grid mode for other content kinds splits into left and right halves: Width 100
                // and X=30 gives Before. Any other mode keeps the position at None.
                if (m_mode == IRhRdkThumbnailList_Modes.List || m_kind == RenderContentKind.Environment)
                {
                    if (e.Location.Y < Height / 2)
                    {
                        position = DragDropEventArgs.Position.Before;
                    }
                    else
                    {

                        position = DragDropEventArgs.Position.After;
                    }
                }
                if (m_mode == IRhRdkThumbnailList_Modes.Grid && m_kind != RenderContentKind.Environment)
                {
                    if (e.Location.X < Width / 2)
                    {

                        position = DragDropEventArgs.Position.Before;
                    }
                    else
                    {
                        position = DragDropEventArgs.Position.After;
                    }
                }

                dragDropEventArgs.Pos = position;
                NotifyItemDragDrop(sender, dragDropEventArgs);

            };
        }
        public void InitializeLayout ()
        {
            // Each call creates a new IconImageEx and attaches handlers to it, then replaces
            // Content with a new layout.
            m_image = new IconImageEx(m_mode);

            // Must follow the creation of m_image, because UpdateUnits writes the unit text to it.
            UpdateUnits();
            m_image.Name = m_name;
            m_image.InUse = m_in_use;
            m_image.DrawUnits = m_show_unit;
            m_image.ShowLabel = m_show_label;
            m_image.Selected = m_selected;
            m_image.ChildSelected = m_child_selected;
            m_image.ItemType = m_item_type;
            m_image.ShowEditButton = m_show_edit_button;
            m_image.Kind = m_kind;
            m_image.TinyIcons = m_tiny_icons;
            m_image.SizeMode = m_size_mode;
            m_image.IsHot = m_isHot;

            SetImageSize();

            m_image.NoteImageClicked += ImageNoteItemClick;
            m_image.DeleteKeyPressed += ImageDeleteKeyPressed;
            m_image.ImageLostFocus += ImageLostFocus;

            // Mouse-up and double-click forwarding is attached only for these item types. Other
            // types, such as AddButtonItem, get neither handler.
            if (m_item_type == ItemType.Normal ||
                m_item_type == ItemType.SingleContent ||
                m_item_type == ItemType.DropDownItem ||
                m_item_type == ItemType.AssignByLayer ||
                m_item_type == ItemType.AssignByParent)
            {
                m_image.MouseUp += OnMouseUp;
                m_image.MouseDoubleClick += OnMouseDoubleClick;
            }
            // Layer and parent assignment items replace the name and the bitmap from SetImageSize
            // with a localized label and a stock icon at the preview size. This happens only when
            // both dimensions are positive.
            if (m_item_type == ItemType.AssignByLayer && m_size.Width > 0 && m_size.Height > 0)
            {
                m_image.Name = Localization.LocalizeString("Use Layer Material", 825);
                m_image.Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(ResourceIds.LayerSvg, new Size(m_size.Width, m_size.Height));
            }
            if (m_item_type == ItemType.AssignByParent && m_size.Width > 0 && m_size.Height > 0)
            {
                m_image.Name = Localization.LocalizeString("Use Object Parent", 1026);
                m_image.Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(ResourceIds.UsertextMatchSvg, new Size(m_size.Width, m_size.Height));
            }

            m_main_layout = new TableLayout();
            m_main_layout.Padding = new Padding(0,0,0,0);

            // In list mode an add-button item shows an AddButtonEx instead of the image. The image
            // is still built and its events attached, but it is not placed in the layout.
            if (m_mode == IRhRdkThumbnailList_Modes.List && m_item_type == ItemType.AddButtonItem)
            {
                var addButton = new AddButtonEx();

                addButton.Size = m_size;
                
                addButton.MouseUp += AddButtonClicked;

                m_main_layout.Rows.Add(new TableRow(addButton));
            }
            else
            {
                m_main_layout.Rows.Add(new TableRow(m_image));
            }
            Content = m_main_layout;
        }
        /// <summary>
        /// The icons below are created on first access and cached in static fields shared by all
        /// items.
        /// </summary>
        private static Icon s_content_tags;
        private static Icon ContentTagsIconMac =>
            s_content_tags ?? (s_content_tags = Icon.FromResource("RDK.Resources.material_tag_icon.png"));
        private static Icon ContentTagsIconWin =>
            s_content_tags ?? (s_content_tags = Icon.FromResource("RDK.Resources.content_tags.ico"));

        private static Icon s_pencilIconMac;
        private static Icon PencilIconMac => s_pencilIconMac ?? (s_pencilIconMac = Icon.FromResource("RDK.Resources.edit_gray.ico").WithSize(22,22));

        private static Icon s_pencilIconWin;
        private static Icon PencilIconWin => s_pencilIconWin ?? (s_pencilIconWin = Icon.FromResource("RDK.Resources.pencil.ico").WithSize(20,20));

        /// <summary>
        /// Extra heights in pixels that SetImageSize adds below the thumbnail in grid mode.
        /// </summary>
        int m_label_heigth = 20;
        int m_tiny_icon_label_two_heigth = 20;

        /// <summary>
        /// Copies the in-use flag from the thumb data, except for NoContentItem and VariesItem. It
        /// needs both m_image and m_thumb_data to be set.
        /// </summary>
        public void UpdateMarkers ()
        {
            if (m_item_type != ItemType.NoContentItem &&
                m_item_type != ItemType.VariesItem)
            {
                m_image.InUse = m_thumb_data.InUse;
            }
        }

        void UpdateName ()
        {
            if (InternalThumbData != null)
                Text = InternalThumbData.Name;
        }

        void UpdateTinyIcons ()
        {
            if (InternalThumbData != null)
                TinyIcons = InternalThumbData.TinyIcons;
        }

        void SetItemBackgroundColors()
        {
            if (m_image == null)
                return;

            // A disabled item ignores hover. An enabled, hovered item uses AliceBlue with black
            // text. Otherwise Windows uses the theme list background and RDK text color, and other
            // platforms use the system control colors.
            if (Enabled)
            {
                if (m_hover_background)
                {
                    m_image.BackgroundColor = Colors.AliceBlue;
                    m_image.TextColor = Colors.Black;
                }
                else
                {
                    m_image.BackgroundColor = Runtime.HostUtils.RunningOnWindows  ? ThemeSettings.Content.List.Enabled.Background : SystemColors.ControlBackground;

                    m_image.TextColor = Runtime.HostUtils.RunningOnWindows  ? RdkUtilities.TextColor() : SystemColors.ControlText ;
                }
            }
            else
            {
                m_image.BackgroundColor = SystemColors.DisabledText;

                m_image.TextColor = Runtime.HostUtils.RunningOnWindows ? RdkUtilities.TextColor() : SystemColors.ControlText;
            }
        }

        void AddButtonClicked(object sender, EventArgs e)
        {
            AddContentButtonClicked();
        }

        /// <summary>
        /// Called only from AddButtonClicked, so subscribers receive the name "AddButtonClicked".
        /// </summary>
        void AddContentButtonClicked([CallerMemberName] string memberName = null)
        {
            if (OnAddButtonClicked != null)
                OnAddButtonClicked(this, new PropertyChangedEventArgs(memberName));
        }

        void SetSelected(bool bSelected)
        {
            // Writes the field directly. The change check is done by the Selected setter.
            m_selected = bSelected;
            if (null != m_image)
                m_image.Selected = m_selected;
        }
        private void NotifyItemDragDrop(object sender , DragDropEventArgs args)
        {
            if (ItemDragDrop == null)
                return;
            // Passes on the sender of the Eto drag event rather than this item. The item is in
            // args.Item.
            ItemDragDrop( sender , args );
        }
        void LitTagItemClick(object sender , EventArgs e)
        {
            OnItemClicked("NoteImageClick");
        }
        void ImageDeleteKeyPressed(object sender, PropertyChangedEventArgs e)
        {
            OnItemClicked("OnDeleteKeyPressed");
        }
        void ImageLostFocus(object sender, PropertyChangedEventArgs e)
        {
            OnItemClicked("OnImageLostFocus");
        }

        void ImageNoteItemClick(object sender, PropertyChangedEventArgs e)
        {

            // Turns IconImageEx notifications into ItemClicked names. Most keep their name, but
            // EditClick becomes OnItemEditButtonup. Names with no match raise nothing.
            if (e.PropertyName.CompareTo("OnImageAlternateButtonDown") == 0)
            {
                OnItemClicked("OnImageAlternateButtonDown");
            }
            if (e.PropertyName.CompareTo("OnImageAlternateButtonDrag") == 0)
            {
                // After an alternate-button drag, the next alternate-button release must not be
                // reported as a click. The drag clears the flag, and OnImageAlternateButtonUp
                // restores it.
                m_control_click = false;
                OnItemClicked("OnImageAlternateButtonDrag");
            }
            if (e.PropertyName.CompareTo("OnImageAlternateButtonUp") == 0)
            {
                m_control_click = true ;
                OnItemClicked("OnImageAlternateButtonUp");
            }
            if (e.PropertyName.CompareTo("NoteImageClick") == 0)
            {
                OnItemClicked("NoteImageClick");
            }
            if (e.PropertyName.CompareTo("NameLabelClick") == 0)
            {
                // A click on the label of an item that was not selected at mouse down is only a
                // selection click and raises nothing here.
                if (m_was_selected)
                {
                    OnItemClicked("NameLabelClick");    
                }
            }
            if (e.PropertyName.CompareTo("EditClick") == 0)
            {
                OnItemClicked("OnItemEditButtonup");
            }
            
        }
        void NoteImageClick(object sender, MouseEventArgs e)
        {
            OnItemClicked("NoteImageClick");
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Raises UpdateInitialPreview the first time the panel has non-zero bounds. Later size
            // changes raise nothing.
            if (m_initial_update_preview_send == false)
            {

                if (Bounds.IsZero == false)
                {
                    m_initial_update_preview_send = true;
                    OnUpdateInitialPreview();
                }
            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Captured before base handling, so the name-label check in ImageNoteItemClick sees
            // the state from before this click.
            if (Selected)
                m_was_selected = true;
            else
                m_was_selected = false;

            if (Runtime.HostUtils.RunningOnOSX)
            {
                // On macOS the mouse-down is marked handled before the base call.
                e.Handled = true;                
            }
            base.OnMouseDown(e);
        }
        protected override void OnMouseEnter(MouseEventArgs e)
        {

            // Has an effect only when tags are enabled; see ShowNote.
            ShowNote = true;

            // Set Background Color
            HoverBackground = true;
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {

            ShowNote = false;

            // Reset Background Color
            HoverBackground = false;
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Add-button items report their clicks through the panel's own mouse up, as
            // "OnAddItemClicked".
            if ( ItemType == ItemType.AddButtonItem )
            {
                OnItemClicked("OnAddItemClicked");
            }

        }

        void OnEditButtonUp(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            OnItemClicked("OnItemEditButtonup");
        }
        void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Only alternate-button releases are reported, and not the release that ends an
            // alternate-button drag.
            if (m_control_click)
            {
                if (e.Buttons == MouseButtons.Alternate)
                {
                    e.Handled = true;
                    OnItemClicked("OnItemAlternateButtonUp");
                }
            }
        }

        void OnMouseDoubleClick(object sender , MouseEventArgs e)
        {
            // Re-raises the image's double-click as a double-click on this panel, then marks the
            // image event handled.
            OnMouseDoubleClick(e);
            e.Handled = true;

        }

        Size GetImageSize()
        {
            return m_size;
        }
        /// <summary>
        /// The thumbnail gets a blank 32-bit RGBA bitmap, or a copy of m_bit_map when one was
        /// given. The control is 5 px larger in each direction. In grid mode its height also grows
        /// by 20 for Medium or Small size modes and by 20 when labels are shown. For example,
        /// 100x100, Medium, labels shown and Grid gives 105x145; List mode stays 105x105.
        /// </summary>
        void SetImageSize()
        {
            int height = m_size.Height;
            int width = m_size.Width;

            if (width < 1 || height < 1)
                return ;

            if (null == m_bit_map)
                m_image.Image = new Bitmap(width, height, Eto.Drawing.PixelFormat.Format32bppRgba);
            else
                m_image.Image = new Bitmap(m_bit_map, null, null, ImageInterpolation.Default);

            m_image.ThumbSize = new Size( width, height);
            m_image.Size = new Size(width + 5, height + 5);

            int image_size_diff = 0;
            if (m_size_mode == Sizes.Medium ||
                m_size_mode == Sizes.Small)
                image_size_diff += m_tiny_icon_label_two_heigth;
            if (ShowLabel)
                image_size_diff += m_label_heigth;

            if (m_mode == IRhRdkThumbnailList_Modes.Grid)
                m_image.Size = new Size(width + 5, height + 5 + image_size_diff );
        }
        /// <summary>
        /// Callers usually pass an explicit action name. With no argument, the calling member's
        /// name is used.
        /// </summary>
        void OnItemClicked([CallerMemberName] string memberName = null)
        {
            if (ItemClicked != null)
                ItemClicked(this, new PropertyChangedEventArgs(memberName));
        }

        /// <summary>
        /// Called from OnSizeChanged, so subscribers receive the name "OnSizeChanged".
        /// </summary>
        void OnUpdateInitialPreview([CallerMemberName] string memberName = null)
        {
            if (UpdateInitialPreview != null)
                UpdateInitialPreview(this, new PropertyChangedEventArgs(memberName));
        }

    }
}
