/*
 * Holds the state of one entry in a thumbnail list and paints it in List, Tree or Bitmaps mode.
 * The owning view sets bounds, size, kind, item type, selection and hover flags through the
 * properties, then calls DrawControl with a graphics context. Each paint rebuilds the hit-test
 * rectangles (name, tag, edit pencil, image, add-button halves, tiny icons and their tooltips),
 * which the view reads back afterwards for clicks and tooltips. A few setters act at once: Enabled
 * and HoverBackground recompute colors, InternalThumbData pulls in the name and tiny icons, and
 * ItemType fills in add-button labels from the current Kind. The static helpers supply localized
 * labels for add-button, empty and mixed-value items.
 */
using Eto.Drawing;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using RDK.Utilities;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;

namespace RDK.Controls.Thumbnaillist
{
    using ImageFormat = System.Drawing.Imaging.ImageFormat;
    /// <summary>
    /// One list entry that owns its display state and the rectangles laid out during its latest
    /// paint. It is not a control, so all painting goes through DrawControl.
    /// </summary>
    internal class NewItemEx
    {
        /// <summary>
        /// Windows starts from the theme's list background and other platforms from the system
        /// control background. On macOS, InitializeControls then overrides this from the dark-mode
        /// setting, so the start value matches what NormalBackgroundColor later returns on each
        /// platform.
        /// </summary>
        Color m_back_color = Rhino.Runtime.HostUtils.RunningOnWindows ?
            Rhino.UI.ThemeSettings.Content.List.Enabled.Background :
                Eto.Drawing.SystemColors.ControlBackground;
        /// <summary>
        /// Starting text color, chosen the same way SetItemBackgroundColors picks it for an enabled
        /// item that is not hovered.
        /// </summary>
        Color m_text_color = Rhino.Runtime.HostUtils.RunningOnWindows ?
            RdkUtilities.TextColor() : Eto.Drawing.SystemColors.ControlText;
        Color m_dropdown_arrow_color = Colors.Gray;
        /// <summary>
        /// Stays empty until a Tree-mode paint places it. The Tree expander chevron is only drawn
        /// when this is not empty.
        /// </summary>
        RectangleF m_expander_rect = RectangleF.Empty;
        /// <summary>
        /// Read through Enabled. Because the field is set directly here, the start state never goes
        /// through SetItemBackgroundColors.
        /// </summary>
        bool m_bEnabled = true;
        /// <summary>
        /// A fresh identifier for each instance, exposed read-only as ID. Two items built for the
        /// same content still get different IDs.
        /// </summary>
        Guid m_item_id = Guid.NewGuid();

        /// <summary>
        /// Height in pixels kept at the bottom of a Bitmaps-mode cell for the name strip when
        /// ShowLabel is on. Both the image height and the label rectangle are measured from it.
        /// </summary>
        public static readonly int LabelHeight = 20;
        public static readonly int TinyIconLabelHeight = 20;

        #region object

        /// <summary>
        /// Builds an item with no bitmap. The image can be supplied later through Image unless
        /// NoImage is set first.
        /// </summary>
        public NewItemEx(IRhRdkThumbnailList_Modes mode)
        {
            // The mode is fixed here and has no setter, so an item is never repainted in a
            // different layout.
            m_mode = mode;
            // Starts with an empty list so that painting without InternalThumbData finds no tiny
            // icons instead of null.
            m_tiny_icons= new List<TinyIcon>();
            InitializeControls();
        }

        /// <summary>
        /// Same as the other constructor, but stores the bitmap directly, bypassing the null and
        /// NoImage checks in the Image setter.
        /// </summary>
        public NewItemEx(Eto.Drawing.Bitmap image, IRhRdkThumbnailList_Modes mode)
        {
            this.m_image = image;
            m_mode = mode;
            m_tiny_icons = new List<TinyIcon>();
            InitializeControls();
        }

        static Eto.Drawing.Icon s_contentTagsIcon;
        /// <summary>
        /// Loads the embedded tag icon once at 14 by 14 pixels. This and the Windows property below
        /// cache into the same field, so whichever property is read first decides the icon both
        /// return for the rest of the process.
        /// </summary>
        static Eto.Drawing.Icon ContentTagsIconMac => s_contentTagsIcon ?? (s_contentTagsIcon = Eto.Drawing.Icon.FromResource("RDK.Resources.material_tag_icon.png").WithSize(14, 14));
        static Eto.Drawing.Icon ContentTagsIconWin => s_contentTagsIcon ?? (s_contentTagsIcon = Eto.Drawing.Icon.FromResource("RDK.Resources.content_tags.ico").WithSize(14,14));

        /// <summary>
        /// Cached pencil icon used for the edit button of SingleContent items. DrawControl reads
        /// the field directly only after the property has filled it.
        /// </summary>
        static Eto.Drawing.Icon s_pencilIconWin;

        /// <summary>
        /// Fetched from the Rhino icon set at 20 by 20 pixels on first use.
        /// </summary>
        static Eto.Drawing.Icon PencilIconWin => s_pencilIconWin ?? (s_pencilIconWin =
            Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesEditSvg, new Eto.Drawing.Size(20, 20)));

        /// <summary>
        /// Applies platform-specific start values. It runs from both constructors after the fields
        /// are set.
        /// </summary>
        private void InitializeControls()
        {
            // Picks the tag image for the host platform. On any other platform m_note_image stays
            // null.
            if (Rhino.Runtime.HostUtils.RunningOnOSX)
            {
                m_note_image = ContentTagsIconMac;
            }

            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {
                m_note_image = ContentTagsIconWin;
            }

            // on MAC a permanent color is needed first- don't use Rhino.UI theme colors for this
            if ((Rhino.Runtime.HostUtils.RunningOnOSX) &&
                Rhino.Runtime.HostUtils.RunningInDarkMode == false)
            {
                // Light mode on macOS uses the system control background. Dark mode uses the
                // system disabled-text color below. This mirrors NormalBackgroundColor.
                this.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
            }
            else if (Rhino.Runtime.HostUtils.RunningOnOSX &&
                Rhino.Runtime.HostUtils.RunningInDarkMode)
            {
                this.BackgroundColor = Eto.Drawing.SystemColors.DisabledText;
            }
        }

        /// <summary>
        /// Encodes a System.Drawing image into a new in-memory stream in the given format. The
        /// caller owns the returned stream and must dispose it.
        /// </summary>
        public static System.IO.Stream ToStream(System.Drawing.Image image, ImageFormat format)
        {
            MemoryStream ms = new MemoryStream();
            image.Save(ms, format);
            // Rewinds to the start so a reader sees the whole encoded image. Without this, reads
            // would begin at the end and return nothing.
            ms.Position = 0;
            return ms;
        }
        #endregion

        #region field definitions
        Size m_thumb_size;
        Eto.Drawing.Bitmap m_image;
        bool m_selected;
        bool m_child_selected;
        bool m_draw_units;
        bool m_draw_note;
        string m_unit_text;
        Eto.Drawing.Image m_note_image;
        bool m_in_use;
        IRhRdkThumbnailList_Modes m_mode;
        string m_name;
        string m_name2;
        bool m_show_label;
        /// <summary>
        /// The tag, name and edit rectangles are reset to empty at the start of every visible paint
        /// and refilled only when that element is drawn. An empty rectangle therefore means the
        /// element is not on screen.
        /// </summary>
        RectangleF m_tag_rect;
        RectangleF m_name_rect;
        RectangleF m_edit_rect;
        /// <summary>
        /// Rectangles and tooltips of the tiny icons drawn in the latest paint, kept in the same
        /// order. Index i of one list belongs to index i of the other.
        /// </summary>
        List<RectangleF> m_tiny_icons_rects;
        List<string> m_tiny_icons_tooltips;
        ItemType m_item_type;
        bool m_show_edit_button;
        RenderContentKind m_kind;
        /// <summary>
        /// Left and right halves of an add-button item, or the whole cell in the first rectangle
        /// when only one content kind can be added.
        /// </summary>
        RectangleF m_add_button_rect1;
        RectangleF m_add_button_rect2;
        List<TinyIcon> m_tiny_icons;
        /// <summary>
        /// Stored for the view to read. No code here uses it for layout.
        /// </summary>
        Sizes m_size_mode;
        bool m_thumbViewFocus;
        bool m_IsHot;
        Rectangle m_rect;
        RectangleF m_image_rect;
        InternalThumbData m_internal_thumb_data;
        int m_index_in_row;
        bool m_hover_background;
        bool m_hover_add_button1;
        bool m_hover_add_button2;
        bool m_hidden;
        /// <summary>
        /// x position of the left edge of the SingleContent drop-down indicator and edit pencil. It
        /// also serves as the right edge of the name rectangle for such items.
        /// </summary>
        float m_offset_from_right;
        int m_intersect_ofset;
        int m_row;
        int m_column;
        /// <summary>
        /// While true, ThumbSize reads as empty and both Image and ThumbSize ignore new values.
        /// </summary>
        bool m_no_image;

        #endregion

        #region Methods and Properties
        /// <summary>
        /// Both lists are replaced with new instances at the start of every visible paint, so a
        /// reference kept across paints goes stale. Read them after DrawControl returns.
        /// </summary>
        public List<RectangleF> TinyIconRects => m_tiny_icons_rects;
        public List<string> TinyIconTooltips => m_tiny_icons_tooltips;
        public bool NoImage { get { return m_no_image; }
            set
            {
                m_no_image = value;
                if (value)
                {
                    // Only takes effect through the getter. While NoImage is true, ThumbSize
                    // reports Size.Empty whatever size is stored.
                    ThumbSize = new Size(0,0);
                }
            }
        }
        public int Row { get { return m_row; } set { m_row = value; } }
        public int Column { get { return m_column; } set { m_column = value; } }
        public int IntersectOfset { get { return m_intersect_ofset; } set { m_intersect_ofset = value; } }
        /// <summary>
        /// Chooses the chevron direction in Tree mode: pointing down when true and right when
        /// false.
        /// </summary>
        public bool Expanded { get;set;}

        /// <summary>
        /// When true, DrawControl returns before resetting anything, so the hit rectangles from the
        /// last visible paint remain readable.
        /// </summary>
        public bool Hidden { get { return m_hidden; } set { m_hidden = value; } }

        /// <summary>
        /// Assigning the data also copies its name into Name and its tiny icon list into TinyIcons.
        /// Assigning null leaves both unchanged.
        /// </summary>
        public InternalThumbData InternalThumbData { get { return m_internal_thumb_data; } set { m_internal_thumb_data = value; UpdateName(); UpdateTinyIcons(); } }

        public Guid ID => m_item_id;

        /// <summary>
        /// The list is shared with InternalThumbData after UpdateTinyIcons, not copied.
        /// </summary>
        public List<TinyIcon> TinyIcons { get { return m_tiny_icons; } set { m_tiny_icons = value; } }

        public int IndexInRow { get { return m_index_in_row; } set { m_index_in_row = value; } }

        public Sizes SizeMode { get { return m_size_mode; } set { m_size_mode = value; } }


        public bool IsHot { get { return m_IsHot; } set { m_IsHot = value; } }

        /// <summary>
        /// When the view has focus, a selected item gets a 2-pixel border instead of 1. Bitmaps
        /// mode also shifts the unit box, label line and tiny icons by a pixel so they clear that
        /// thicker border.
        /// </summary>
        public bool ThumbViewFocus
        {
            get { return m_thumbViewFocus; }
            set
            {
                if (m_thumbViewFocus != value)
                {
                    m_thumbViewFocus = value;
                }
            }
        }

        public RectangleF AddButtonRect1 => m_add_button_rect1;

        public RectangleF AddButtonRect2 => m_add_button_rect2;

        public RectangleF TagRect => m_tag_rect;

        public RectangleF NameRect => m_name_rect;

        public RectangleF EditRect => m_edit_rect;

        public float NameRectWidth => m_name_rect.Width;

        /// <summary>
        /// Name width adjusted by the tag icon. It starts from -1 and adds the icon width when
        /// DrawNote is set. For example, a 100-pixel name rectangle gives 99 without a note and 113
        /// with the 14-pixel tag icon.
        /// </summary>
        public float NameRectWidthWithTagsOffset
        {
            get
            {
                float offset = -1;

                if (DrawNote)
                {
                    if (Rhino.Runtime.HostUtils.RunningOnOSX)
                    {
                        offset += ContentTagsIconMac.Width;
                    }

                    if (Rhino.Runtime.HostUtils.RunningOnWindows)
                    {
                        offset += ContentTagsIconWin.Width;
                    }
                }

                return m_name_rect.Width + offset;
            }
        }

        public float NameRectHeight => m_name_rect.Height;

        /// <summary>
        /// Drives the add-button layout, the add-button icons, the placeholder names and the
        /// doubled image width for environments. Set it before ItemType, because the ItemType
        /// setter reads it.
        /// </summary>
        public RenderContentKind Kind
        {
            get { return m_kind; }
            set
            {
                if (value != m_kind)
                {
                    m_kind = value;
                }
            }
        }

        public bool ShowEditButton
        {
            get { return m_show_edit_button; }
            set
            {
                if (value != m_show_edit_button)
                {
                    m_show_edit_button = value;
                }
            }
        }

        /// <summary>
        /// For AddButtonItem, this fills Name and the second name from the current Kind. With
        /// Material and Texture both set, Name becomes "Add material..." and the second name "Add
        /// texture...". With Material alone only Name changes. Empty labels leave the previous
        /// names untouched.
        /// </summary>
        public ItemType ItemType
        {
            get { return m_item_type; }
            set
            {
                m_item_type = value;
                if (m_item_type == ItemType.AddButtonItem)
                {
                    string button_text = AddButtonName(m_kind);
                    if (RdkUtilities.IsNotEmpty(button_text))
                    {
                        m_name = button_text;
                    }

                    string button_text2 = AddButtonName2(m_kind);
                    if (RdkUtilities.IsNotEmpty(button_text2))
                    {
                        m_name2 = button_text2;
                    }
                }
            }
        }

        public int Indent { get; set; }

        public bool NameBelow { get; set; }

        /// <summary>
        /// While NoImage is set, the getter returns Size.Empty and the setter ignores new values.
        /// The stored size reappears once NoImage is cleared.
        /// </summary>
        public Size ThumbSize
        {
            get
            {
                if (!NoImage)
                { return m_thumb_size; }
                return Size.Empty;
            }
            set
            {
                if (!NoImage)
                {
                    m_thumb_size = value;
                }
            }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Painted behind the cell and behind the unit, label and tag boxes.
        /// SetItemBackgroundColors overwrites it whenever Enabled or HoverBackground changes.
        /// </summary>
        public Color BackgroundColor
        {
            get { return m_back_color; }
            set
            {
                m_back_color = value;
            }
        }

        public Color TextColor
        {
            get { return m_text_color; }
            set
            {
                m_text_color = value;
            }
        }

        /// <summary>
        /// In Bitmaps mode this reserves LabelHeight pixels at the bottom of the cell for the name
        /// strip. It has no effect on List or Tree layout.
        /// </summary>
        public bool ShowLabel
        {
            get { return m_show_label; }
            set
            {
                if (value != m_show_label)
                {
                    m_show_label = value;
                }
            }
        }

        /// <summary>
        /// Draws a dashed border around the item outside Tree mode, and selects the thicker
        /// selection pen just like Selected.
        /// </summary>
        public bool ChildSelected
        {
            get { return m_child_selected; }
            set
            {
                if (value != m_child_selected)
                {
                    m_child_selected = value;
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
                    m_selected = value;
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
                }
            }
        }

        /// <summary>
        /// The value must not be null, because CompareTo is called on it. A null stored value
        /// compares as smaller, so the first non-null assignment always sticks.
        /// </summary>
        public string UnitText
        {
            get { return m_unit_text; }
            set
            {
                if (value.CompareTo(m_unit_text) != 0)
                {
                    m_unit_text = value;
                }
            }
        }

        /// <summary>
        /// DrawControl forces this to false for drop-down, assign-by-layer, assign-by-parent,
        /// add-button and single-content items. The flag stays false after that paint.
        /// </summary>
        public bool DrawNote
        {
            get { return m_draw_note; }
            set
            {
                if (value != m_draw_note)
                {
                    m_draw_note = value;
                }
            }
        }

        public bool DrawUnits
        {
            get { return m_draw_units; }
            set
            {
                if (value != m_draw_units)
                {
                    m_draw_units = value;
                }
            }
        }

        /// <summary>
        /// Always recomputes the colors, even when the value does not change.
        /// </summary>
        public bool Enabled
        {
            get { return m_bEnabled; }
            set
            {
                m_bEnabled = value;
                SetItemBackgroundColors();
            }
        }

        /// <summary>
        /// Ignored while NoImage is set, and null is ignored too. Once a bitmap is set, this setter
        /// cannot clear it.
        /// </summary>
        public Eto.Drawing.Bitmap Image
        {
            get { return m_image; }
            set
            {
                if (!NoImage)
                {
                    if (value != m_image)
                    {
                        if (value != null)
                        {
                            m_image = value;
                        }
                    }
                }
            }
        }

        public bool HoverAddButton1
        {
            get { return m_hover_add_button1; }
            set
            {
                if (value != m_hover_add_button1)
                {
                    m_hover_add_button1 = value;
                }
            }
        }

        public bool HoverAddButton2
        {
            get { return m_hover_add_button2; }
            set
            {
                if (value != m_hover_add_button2)
                {
                    m_hover_add_button2 = value;
                }
            }
        }

        /// <summary>
        /// Recomputes colors only when the value changes, so repeated mouse-move updates do no
        /// extra work.
        /// </summary>
        public bool HoverBackground
        {
            get { return m_hover_background; }
            set
            {
                if (value != m_hover_background)
                {
                    m_hover_background = value;
                    SetItemBackgroundColors();
                }
            }
        }

        /// <summary>
        /// AliceBlue on macOS. Elsewhere, the theme's hover highlight. It is also used to fill the
        /// hovered half of an add-button item.
        /// </summary>
        private Color HighlightBackgroundColor()
        {
            if (Rhino.Runtime.HostUtils.RunningOnOSX)
            {
                return Eto.Drawing.Colors.AliceBlue;
            }

            return ThemeSettings.Content.HighlightHover;
        }

        /// <summary>
        /// Matches the start colors from the field initializer and InitializeControls. Platforms
        /// other than Windows and macOS fall back to the theme list background.
        /// </summary>
        private Color NormalBackgroundColor()
        {
            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {
                return ThemeSettings.Content.List.Enabled.Background;
            }

            if (Rhino.Runtime.HostUtils.RunningOnOSX && !Rhino.Runtime.HostUtils.RunningInDarkMode)
            {
                return Eto.Drawing.SystemColors.ControlBackground;
            }

            if (Rhino.Runtime.HostUtils.RunningOnOSX && Rhino.Runtime.HostUtils.RunningInDarkMode)
                return Eto.Drawing.SystemColors.DisabledText;

            return ThemeSettings.Content.List.Enabled.Background;
        }

        /// <summary>
        /// Sets background and text color from Enabled and m_hover_background. Hover uses the
        /// highlight with black text on macOS and theme text elsewhere. A disabled item gets the
        /// disabled-text background, turned light grey in macOS dark mode, and keeps its current
        /// text color.
        /// </summary>
        private void SetItemBackgroundColors()
        {
            if (Enabled)
            {
                if (m_hover_background)
                {
                    BackgroundColor = HighlightBackgroundColor();
                    if (Rhino.Runtime.HostUtils.RunningOnOSX)
                        TextColor = Eto.Drawing.Colors.Black;
                    else
                        TextColor = ThemeSettings.Content.Text.Enabled;
                }
                else
                {
                    BackgroundColor = NormalBackgroundColor();
                    TextColor = Rhino.Runtime.HostUtils.RunningOnWindows ? RdkUtilities.TextColor() : Eto.Drawing.SystemColors.ControlText;
                }
            }
            else
            {
                BackgroundColor = Eto.Drawing.SystemColors.DisabledText;
                TextColor = m_text_color;

                if (Rhino.Runtime.HostUtils.RunningOnOSX && Rhino.Runtime.HostUtils.RunningInDarkMode)
                {
                    BackgroundColor = Eto.Drawing.Colors.LightGrey;
                }
            }
        }

        /// <summary>
        /// Copies the name from the attached thumbnail data. DrawControl can still replace it with
        /// a placeholder for NoContent and Varies items.
        /// </summary>
        private void UpdateName()
        {
            if (InternalThumbData != null)
            {
                Name = InternalThumbData.Name;
            }
        }

        /// <summary>
        /// Marks the data dirty and shares its tiny icon list with this item. Nothing happens
        /// without data.
        /// </summary>
        public void UpdateTinyIcons()
        {
            if (InternalThumbData != null)
            {
                InternalThumbData.IsDirty = true;
                TinyIcons = InternalThumbData.TinyIcons;
            }
        }

        /// <summary>
        /// Builds the scale label from the preview appearance. The scale is truncated to an int
        /// before the plural check. For example, 2.7 becomes "2 meters", while 1.9 and 0.5 become
        /// "1 meter" and "0 meter".
        /// </summary>
        public void UpdateUnits()
        {
            if ((InternalThumbData != null) && (InternalThumbData.PreviewAppearance != null))
            {
                int scale = (int)InternalThumbData.PreviewAppearance.Scale;
                if (scale > 1)
                {
                    UnitText = string.Format(Localization.LocalizeString("{0} meters", 1758), scale);
                }
                else
                {
                    UnitText = string.Format(Localization.LocalizeString("{0} meter", 1761), scale);
                }
            }
        }

        /// <summary>
        /// Cell bounds in the coordinates of the graphics passed to DrawControl. Every drawn
        /// position is derived from it, so set it before painting.
        /// </summary>
        public Rectangle Rect { get { return m_rect; } set { m_rect = value; } }

        public RectangleF ImageRect { get { return m_image_rect; } set { m_image_rect = value; } }

        public RectangleF ExpanderRect { get { return m_expander_rect; } set { m_expander_rect = value; } }

        /// <summary>
        /// Paints the whole item in order: background, image, add-button icons, unit text, name and
        /// icons for List/Tree or label and icons for Bitmaps, Tree expander, then the border. Each
        /// later step draws over the earlier ones. The same pass lays out the hit rectangles, so
        /// the hit data only matches what is on screen after a call.
        /// </summary>
        public void DrawControl(Eto.Drawing.Graphics g)
        {
            if (m_hidden)
            {
                return;
            }

            // Gap in pixels between the image and the name when the name sits beside the image,
            // and before the second add-button label.
            int horizontal_name_offset = 15;

            m_tag_rect = RectangleF.Empty;
            m_name_rect = RectangleF.Empty;
            m_edit_rect = RectangleF.Empty;
            m_image_rect = RectangleF.Empty;
            // Fresh lists, so tiny icons from an earlier paint never stay in the hit-test data.
            m_tiny_icons_rects = new List<RectangleF>();
            m_tiny_icons_tooltips = new List<string>();

            RectangleF rect = new RectangleF(m_rect);
            // RectangleF is a value type, so this copy keeps the full cell bounds. The unit text
            // is aligned to it after rect is inset below.
            RectangleF text_rect = rect;
            Color border_color = m_text_color;
            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {
                border_color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.NormalBorder).ToEto();
            }
            Eto.Drawing.Pen border_pen = new Eto.Drawing.Pen(border_color, 1);

            int border_width = 1;
            // Selection or child selection switches to the selection color. The pen is 2 pixels
            // wide only while the view has focus.
            if (m_selected || m_child_selected)
            {
                int brush_width = m_thumbViewFocus ? 2 : 1;
                Color brush_color = RdkUtilities.SelectedBackgroundColor_MacWin();
                border_pen = new Eto.Drawing.Pen(brush_color, brush_width);
                border_width = brush_width;
            }

            #region Background Rectangle
            if (border_width == 1)
            {
                // A 1-pixel border needs a 1-pixel horizontal inset on each side. For example, a
                // cell from x 0 to 100 becomes x 1 to 99, width 98. A 2-pixel border keeps the
                // full width.
                rect.Inflate(-1, 0);
            }

            // Uses the add-button rectangles stored by the previous paint, since this paint resets
            // them further down. Only the hovered half gets the highlight. Without hover, the
            // whole cell gets the normal fill.
            if (ItemType == ItemType.AddButtonItem && (HoverAddButton1 || HoverAddButton2))
            {
                if (HoverAddButton1)
                {
                    g.FillRectangle(HighlightBackgroundColor(), AddButtonRect1);
                    g.FillRectangle(NormalBackgroundColor(), AddButtonRect2);
                }
                else if (HoverAddButton2)
                {
                    g.FillRectangle(NormalBackgroundColor(), AddButtonRect1);
                    g.FillRectangle(HighlightBackgroundColor(), AddButtonRect2);
                }
            }
            else
            {
                g.FillRectangle(m_back_color, rect);
            }

            // Tree mode marks the selected row by painting light blue over the normal fill.
            if ((m_mode == IRhRdkThumbnailList_Modes.Tree) && m_selected)
            {
                g.FillRectangle(Colors.LightBlue, rect);
            }
            #endregion // Background Rectangle

            #region Draw Image

            float image_height = rect.Height;
            float offset = 0;
            if (ShowLabel)
            {
                offset += LabelHeight;
            }

            if (m_mode == IRhRdkThumbnailList_Modes.Bitmaps)
            {
                // In Bitmaps mode the label strip is taken off the image height. For example, a
                // 120-pixel cell with ShowLabel gets a 100-pixel image.
                image_height = rect.Height - offset;
            }

            if ((m_mode == IRhRdkThumbnailList_Modes.List) || (m_mode == IRhRdkThumbnailList_Modes.Tree))
            {
                int graphics_constant_1 = 1;
                // Environment items with the default item type get an image twice as wide as the
                // thumbnail size.
                if ((Kind == RenderContentKind.Environment) && (m_item_type == default(ItemType)))
                {
                    graphics_constant_1 = 2;
                }

                // With a 1-pixel border the image loses a pixel in each direction. For example, a
                // 32x32 environment thumbnail becomes 62x31: (32-1)*2 by 32-1.
                float graphics_constant_2 = (border_width == 2) ? 0 : 1;
                m_image_rect = new RectangleF(rect.Left, rect.Top, (ThumbSize.Width - graphics_constant_2) * graphics_constant_1,
                    ThumbSize.Height - graphics_constant_2);

                if (m_mode == IRhRdkThumbnailList_Modes.Tree)
                {
                    // Each indent level moves the image 20 pixels right. The expander occupies the
                    // 20 pixels just left of the image. For example, at Indent 2 the image starts
                    // at Left+40 and the expander at Left+20.
                    m_image_rect.X += (Indent * 20);
                    
                    // With the name below the image, the expander is centred on the image.
                    // Otherwise it is centred on the whole row.
                    float height = NameBelow ? m_image_rect.Height : rect.Height;
                    m_expander_rect = new RectangleF(m_image_rect.Left - 20, rect.Top, 20, height);
                }

                if (!NoImage && m_image != null)
                {
                    g.DrawImage(m_image, m_image_rect);
                }
            }
            else
            {
                if (m_image != null)
                {
                    // Records the thumbnail size as the image's hit area, while the drawing below
                    // stretches the bitmap over the full cell width and the image height without
                    // the label. The recorded rectangle and the drawn area can therefore differ.
                    m_image_rect = new RectangleF(rect.Left, rect.Top, ThumbSize.Width, ThumbSize.Height);

                    if (!NoImage)
                    {
                        g.DrawImage(m_image, rect.Left, rect.Top, rect.Width, image_height);
                    }
                }
            }
            #endregion // Draw Image

            #region Draw Add Button Graphics

            // Cleared on every paint, so non-add-button items report empty add-button areas.
            m_add_button_rect1 = Rectangle.Empty;
            m_add_button_rect2 = Rectangle.Empty;
            if (m_item_type == ItemType.AddButtonItem)
            {
                // An item that can add both materials and textures splits into two halves. Each
                // half shows its own icon, and each icon is inset by half the icon padding.
                if (m_kind.HasFlag(RenderContentKind.Material) && m_kind.HasFlag(RenderContentKind.Texture))
                {
                    m_add_button_rect1 = new RectangleF(rect.Left, rect.Top, rect.Width / 2, rect.Height);
                    m_add_button_rect2 = new RectangleF(rect.Width / 2, rect.Top, rect.Width / 2, rect.Height);

                    RectangleF icon_rect_mat = new RectangleF(rect.Left + ThumbnailViewEx.AddButtonIconPadding / 2f,
                        rect.Top + ThumbnailViewEx.AddButtonIconPadding / 2f, ThumbnailViewEx.AddIconSize.Width, ThumbnailViewEx.AddIconSize.Height);

                    if (m_kind.HasFlag(RenderContentKind.Material))
                    {
                        g.DrawImage(ThumbnailViewEx.m_add_mat_icon, icon_rect_mat.Left, icon_rect_mat.Top, icon_rect_mat.Width, icon_rect_mat.Height);
                    }

                    // The overlay icon is drawn over each kind icon after it.
                    g.DrawImage(ThumbnailViewEx.m_add_overlay_icon, icon_rect_mat.Left, icon_rect_mat.Top, icon_rect_mat.Width, icon_rect_mat.Height);


                    RectangleF icon_rect_tex = new RectangleF(rect.Width / 2 + ThumbnailViewEx.AddButtonIconPadding / 2f,
                        rect.Top + ThumbnailViewEx.AddButtonIconPadding / 2f, ThumbnailViewEx.AddIconSize.Width, ThumbnailViewEx.AddIconSize.Height);

                    if (m_kind.HasFlag(RenderContentKind.Texture))
                    {
                        g.DrawImage(ThumbnailViewEx.m_add_tex_icon, icon_rect_tex.Left, icon_rect_tex.Top,
                            icon_rect_tex.Width, icon_rect_tex.Height);
                    }

                    g.DrawImage(ThumbnailViewEx.m_add_overlay_icon, icon_rect_tex.Left, icon_rect_tex.Top,
                        icon_rect_tex.Width, icon_rect_tex.Height);
                }
                else
                {
                    // Any other add-button item uses the whole cell. The kind icon is chosen by
                    // exact match, so a kind with other flags shows only the overlay.
                    m_add_button_rect1 = new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height);

                    RectangleF icon_rect_single = new RectangleF(rect.Left + ThumbnailViewEx.AddButtonIconPadding / 2f,
                        rect.Top + ThumbnailViewEx.AddButtonIconPadding / 2f, ThumbnailViewEx.AddIconSize.Width, ThumbnailViewEx.AddIconSize.Height);

                    if (m_kind == RenderContentKind.Material)
                    {
                        g.DrawImage(ThumbnailViewEx.m_add_mat_icon, icon_rect_single.Left, icon_rect_single.Top,
                            icon_rect_single.Width, icon_rect_single.Height);
                    }
                    else if (m_kind == RenderContentKind.Texture)
                    {
                        g.DrawImage(ThumbnailViewEx.m_add_tex_icon, icon_rect_single.Left, icon_rect_single.Top,
                            icon_rect_single.Width, icon_rect_single.Height);
                    }
                    else if (m_kind == RenderContentKind.Environment)
                    {
                        g.DrawImage(ThumbnailViewEx.m_add_env_icon, icon_rect_single.Left, icon_rect_single.Top,
                            icon_rect_single.Width, icon_rect_single.Height);
                    }

                    g.DrawImage(ThumbnailViewEx.m_add_overlay_icon, icon_rect_single.Left, icon_rect_single.Top,
                        icon_rect_single.Width, icon_rect_single.Height);
                }
            }
            #endregion // Draw Add Button Graphics

            #region Draw Name String

            // Placeholder names for NoContent and Varies items replace Name on every paint. This
            // overrides whatever the view or InternalThumbData set.
            string new_name = NameFromItemType(m_item_type, m_kind);
            if (RdkUtilities.IsNotEmpty(new_name))
            {
                m_name = new_name;
            }
            #endregion // Draw Name String

            #region Draw Measurement String

            if (DrawUnits)
            {
                Eto.Drawing.Font font = Eto.Drawing.SystemFonts.Default();
                var unit_text_size = g.MeasureString(font, UnitText);
                float unit_text_string_height = unit_text_size.Height;
                float unit_text_string_width = unit_text_size.Width;

                if ((m_mode == IRhRdkThumbnailList_Modes.List) || (m_mode == IRhRdkThumbnailList_Modes.Tree))
                {
                    // In List and Tree modes the units go in the bottom-right corner of the
                    // uninset cell, over a filled box so they stay readable over the image.
                    g.FillRectangle(m_back_color, text_rect.Right - unit_text_string_width - border_width,
                        text_rect.Bottom - border_width - unit_text_string_height,
                        unit_text_string_width, unit_text_string_height);

                    g.DrawText(font, m_text_color,
                        text_rect.Right - unit_text_string_width - border_width,
                        text_rect.Bottom - border_width - unit_text_string_height, UnitText);
                }
                if (m_mode == IRhRdkThumbnailList_Modes.Bitmaps)
                {
                    // In Bitmaps mode the unit box sits along the bottom of the thumbnail area, 1
                    // pixel higher when the thick focused border is present. For example, with Top
                    // 0, a 100-pixel thumbnail, 15-pixel text and offset 2, the box spans y 82 to
                    // 97.
                    int intersected_offset = 2;
                    if (m_thumbViewFocus && Selected)
                    {
                        intersected_offset = 1;
                    }

                    // A unit string wider than the cell is clipped to the cell width and trimmed
                    // with an ellipsis when drawn.
                    if (rect.Left + unit_text_string_width > rect.Right)
                    {
                        unit_text_string_width = rect.Right - rect.Left;
                    }

                    RectangleF box = new RectangleF(
                        new Eto.Drawing.PointF(rect.Left, rect.Top + ThumbSize.Height - unit_text_string_height - intersected_offset - 1),
                        new Eto.Drawing.PointF(rect.Left + unit_text_string_width, rect.Top + ThumbSize.Height - intersected_offset - 1));

                    g.FillRectangle(m_back_color, box);

                    Eto.Drawing.SolidBrush brush = new Eto.Drawing.SolidBrush(m_text_color);
                    g.DrawText(font, brush, box, UnitText, Eto.Drawing.FormattedTextWrapMode.None,
                        Eto.Drawing.FormattedTextAlignment.Left, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
                }
            }
            #endregion // Draw Measurement String

            #region List Mode String
            if ((m_mode == IRhRdkThumbnailList_Modes.List) || (m_mode == IRhRdkThumbnailList_Modes.Tree))
            {
                Eto.Drawing.Font font = Eto.Drawing.SystemFonts.Default();
                
                var string_size = g.MeasureString(font, Name);
                float string_height = string_size.Height;
                float string_width = string_size.Width;
                int content_height = m_rect.Height;
                // The space left above the text. Halving it when drawing centres the text
                // vertically. For example, a 40-pixel row with 16-pixel text gives y_pos 24 and an
                // offset of 12.
                int y_pos = content_height - (int)(string_height);
                if (m_item_type == ItemType.VariesItem || m_item_type == ItemType.NoContentItem)
                {
                    // Placeholder names are drawn centred in the row right away, and m_name_rect
                    // stays empty for them. A name wider than the cell falls back to 3, so it
                    // starts at x 1.5.
                    float horizontal_pos = rect.Width - string_width;
                    if (horizontal_pos < 0)
                    {
                        horizontal_pos = 3;
                    }

                    g.DrawText(font, m_text_color, horizontal_pos / 2, y_pos/2, Name);
                }
                else if (NameBelow)
                {
                    // A name below the image starts at the image's left edge, 1 pixel under it,
                    // and reaches to 2 pixels short of the cell width.
                    m_name_rect = new RectangleF(m_image_rect.Left, m_image_rect.Bottom + 1, rect.Width - m_image_rect.Left - 2, string_height);
                }
                else
                {
                    // A name beside the image starts 15 pixels past its right edge and takes the
                    // rest of the row. The overlay step later trims it for icons.
                    m_name_rect = new RectangleF(m_image_rect.Right + horizontal_name_offset, rect.Top + y_pos / 2,
                        rect.Width - (m_image_rect.Right + horizontal_name_offset), string_height);
                }

                #region Show Expanders

                m_offset_from_right = 0;
                // Single-content items draw a drop-down indicator at the right instead of the note
                // or in-use marks. Both flags are switched off and stay off.
                if (this.ItemType == ItemType.SingleContent)
                {
                    DrawNote = false;
                    InUse = false;

                    // Mimic expander triangle from item type drop down control
                    if (Rhino.Runtime.HostUtils.RunningOnWindows)
                    {
                        float trig_height = 5;
                        float trig_width = 5;
                        // A 5x5 downward chevron centred 12 pixels from the right. For example,
                        // with rect.Right 200 the centre is 188, the arms reach 185.5 and 190.5,
                        // and m_offset_from_right becomes 180.5.
                        float x_pos = rect.Right - 12;
                        float trig_x1 = x_pos - trig_width / 2;
                        float trig_x2 = x_pos + trig_width / 2;
                        // m_rect.Height / 2 is integer division before the float conversion, so an
                        // odd row height rounds down. A 41-pixel row centres on 20.
                        float trig_y1 = m_rect.Height / 2 - trig_height / 2;
                        float trig_y2 = m_rect.Height / 2 + trig_height / 2;
                        Color trig_color = RdkUtilities.TextColor();

                        Eto.Drawing.Pen pen = new Eto.Drawing.Pen(trig_color, 1);
                        g.DrawLine(pen, x_pos, trig_y2 - 2, trig_x1, trig_y1);
                        g.DrawLine(pen, x_pos, trig_y2-2, trig_x2, trig_y1);

                        m_offset_from_right = trig_x1 - 5;
                    }
                    else if (Rhino.Runtime.HostUtils.RunningOnOSX)
                    {
                        float drop_right_margin = 16;
                        float drop_tri_height = 16;
                        float thickness = 4;

                        bool dark_mode = Rhino.Runtime.HostUtils.RunningInDarkMode;
                        Color trig_color = (dark_mode) ? Eto.Drawing.Color.FromArgb(220, 220, 220, 255) : Eto.Drawing.Color.FromArgb(60, 60, 60, 255);
                        Eto.Drawing.Pen pen = new Eto.Drawing.Pen(trig_color, 1.5f);
                        float off = 2;
                        float inset = 2;
                        
                        if (!Enabled)
                        {
                            trig_color = Colors.DarkGray;
                        }
                        
                        // Rows under 40 pixels get a smaller double chevron with thinner strokes.
                        if (rect.Height < 40)
                        {
                            drop_right_margin = 10;
                            drop_tri_height = 12;
                            thickness = 2;
                            pen = new Eto.Drawing.Pen(trig_color, 1);
                            off = 1.5f;
                            inset = 1.5f;
                        }
                        
                        // For a 48-pixel row the margin is 16, so the chevrons centre at Right-18
                        // and m_offset_from_right becomes Right-31.
                        float x_pos = rect.Right - drop_right_margin / 2 - 10;
                        float trig_x1 = x_pos - thickness / 2 - 1;
                        float trig_x2 = x_pos + thickness / 2 + 1;

                        float center_y = m_rect.Height / 2;
                        m_offset_from_right = x_pos - drop_right_margin / 2 - 5;

                        float trig_y1 = center_y - drop_tri_height / 2 + off;
                        float trig_y2 = center_y - 2;
                        // The upper pair of lines forms an upward chevron above the centre, and
                        // the lower pair below forms a downward one, like a macOS pop-up button.
                        g.DrawLine(pen, x_pos, trig_y1, trig_x1, trig_y2 - 1);
                        g.DrawLine(pen, x_pos, trig_y1, trig_x2, trig_y2 - 1);

                        float trig_y3 = center_y + 1;
                        float trig_y4 = center_y + drop_tri_height / 2 - inset;
                        g.DrawLine(pen, x_pos, trig_y4 - 2, trig_x1, trig_y3);
                        g.DrawLine(pen, x_pos, trig_y4 - 2, trig_x2, trig_y3);
                    }

                    if (ShowEditButton)
                    {
                        // Mimic edit pencil from item type drop down control
                        m_offset_from_right -= 24;
                        // The pencil goes 24 pixels left of the indicator, centred vertically and
                        // nudged down 1 pixel. Its rectangle is kept as the edit hit area. For
                        // example, an offset of 180.5 places it at 156.5.
                        float pencil_yposition = (m_rect.Height - PencilIconWin.Height) / 2.0f;
                        g.DrawImage(s_pencilIconWin, m_offset_from_right, pencil_yposition + 1,
                             PencilIconWin.Width, PencilIconWin.Height);

                        m_edit_rect = new RectangleF(m_offset_from_right, pencil_yposition + 1,
                             PencilIconWin.Width, PencilIconWin.Height);
                    }
                }
                #endregion // Show Expanders

                #region Draw Note String
                if (ItemType == ItemType.DropDownItem || ItemType == ItemType.AssignByLayer ||
                    ItemType == ItemType.AssignByParent || ItemType == ItemType.AddButtonItem || ItemType == ItemType.SingleContent)
                {
                    DrawNote = false;
                }

                int total_offset = 0;
                // NOTE: TINY Icon
                if ((TinyIcons != null) && (TinyIcons.Count > 0))
                {
                    // Tiny icons are laid out right to left from the cell's right edge in 18-pixel
                    // steps: a 16-pixel icon plus a 2-pixel gap. With rect.Right 200, the first
                    // icon is at 182 and the second at 164.
                    int icount = 0;
                    int tiny_icon_side_length = 16;
                    foreach (TinyIcon tiny in TinyIcons)
                    {
                        // The counter advances even when an icon has no image, so that icon's slot
                        // stays blank.
                        icount++;
                        var tiny_dib = tiny.Dib();
                        if (tiny_dib != null)
                        {
                            Eto.Drawing.Icon tiny_icon = tiny_dib.ToEto().WithSize(tiny_icon_side_length, tiny_icon_side_length);

                            float icon_pos_x = rect.Right - ((tiny_icon_side_length + 2) * icount);
                            float icon_pos_y = rect.Top + y_pos / 2 + 1;
                            g.DrawImage(tiny_icon, icon_pos_x, icon_pos_y, tiny_icon_side_length, tiny_icon_side_length);

                            m_tiny_icons_rects.Add(new RectangleF(icon_pos_x, icon_pos_y, tiny_icon_side_length, tiny_icon_side_length));
                            m_tiny_icons_tooltips.Add(tiny.ToolTip());

                            // The scaled icon and the source image are both disposed right after
                            // drawing. Each paint creates them again from the TinyIcon.
                            tiny_icon.Dispose();
                            tiny_dib.Dispose();
                        }
                    }
                    // Total width of all tiny icon slots, including blank ones. The tag icon is
                    // placed just left of it.
                    total_offset = (tiny_icon_side_length + 2) * icount;
                }

                if (DrawNote)
                {
                    if (Rhino.Runtime.HostUtils.RunningOnOSX)
                    {
                        // On macOS the tag background matches the row fill, including the light
                        // blue of a selected Tree row, so the icon does not leave a visible box.
                        Color back_color = m_back_color;
                        if ((m_mode == IRhRdkThumbnailList_Modes.Tree) && m_selected)
                        {
                            back_color = Colors.LightBlue;
                        }
                        g.FillRectangle(back_color, rect.Right - total_offset - ContentTagsIconMac.Width,
                            rect.Top + y_pos / 2 + 1, ContentTagsIconMac.Width, ContentTagsIconMac.Height);
                        g.DrawImage(ContentTagsIconMac, rect.Right - total_offset - ContentTagsIconMac.Width,
                            rect.Top + y_pos / 2 + 1, ContentTagsIconMac.Width, ContentTagsIconMac.Width);
                        m_tag_rect = new RectangleF(rect.Right - total_offset - ContentTagsIconMac.Width,
                            rect.Top + y_pos / 2 + 1, ContentTagsIconMac.Width, ContentTagsIconMac.Height);
                    }

                    if (Rhino.Runtime.HostUtils.RunningOnWindows)
                    {
                        // On Windows the tag sits on the hover highlight color, or light blue when
                        // selected. Its rectangle becomes the tag hit area.
                        Color back_color = ThemeSettings.Content.HighlightHover;
                        if (Selected)
                        {
                            back_color = Colors.LightBlue;
                        }
                        g.FillRectangle(back_color, rect.Right - total_offset - ContentTagsIconWin.Width,
                            rect.Top + (y_pos / 2) + 1, ContentTagsIconWin.Width, ContentTagsIconWin.Height);
                        g.DrawImage(ContentTagsIconMac, rect.Right - total_offset - ContentTagsIconWin.Width,
                            rect.Top + (y_pos / 2) + 1, ContentTagsIconWin.Width,
                            ContentTagsIconWin.Height);
                        m_tag_rect = new RectangleF(rect.Right - total_offset - ContentTagsIconWin.Width,
                            rect.Top + (y_pos/2) + 1, ContentTagsIconWin.Width, ContentTagsIconWin.Height);
                    }
                }
                #endregion // Draw Note String
            }
            #endregion // List Mode String

            #region Bitmaps Mode Name String
            if ((m_mode == IRhRdkThumbnailList_Modes.Bitmaps) && ShowLabel)
            {
                // The label strip is the bottom LabelHeight pixels of the cell, across its full
                // inset width.
                RectangleF label_rect = new RectangleF(new Eto.Drawing.PointF(rect.BottomLeft.X, rect.BottomLeft.Y
                    - LabelHeight), new Eto.Drawing.SizeF(rect.Width, 20.0f));

                g.FillRectangle(m_back_color, label_rect);

                if (m_thumbViewFocus && Selected)
                {
                    // With the thick focused border, the strip grows 1 pixel up and down, so the
                    // separator line moves 1 pixel up, clear of the border.
                    label_rect.Inflate(0, 1);
                }

                g.DrawLine(m_text_color, label_rect.Left, label_rect.Top, label_rect.Right-1, label_rect.Top);

                var name_font = Eto.Drawing.SystemFonts.Default();
                int desired_size = 9;
                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                {
                    desired_size = 13;
                }
                // The system font family is kept but resized to 9, or 13 on macOS, for the label.
                name_font = new Eto.Drawing.Font(name_font.Family, desired_size, name_font.FontStyle, name_font.FontDecoration);
                int name_string_width = (int)RdkUtilities.MeasureString(Name, name_font).Width;
                int tag_offset = 1;
                if (DrawNote)
                {
                    if (Rhino.Runtime.HostUtils.RunningOnOSX)
                    {
                        tag_offset += ContentTagsIconMac.Width;
                    }

                    if (Rhino.Runtime.HostUtils.RunningOnWindows)
                    {
                        tag_offset += ContentTagsIconWin.Width;
                    }
                }

                // The name area starts 2 pixels into the strip and leaves room for the tag icon: 1
                // pixel, plus 14 when a note is drawn.
                m_name_rect = new RectangleF(label_rect.Left + 2, rect.Bottom - LabelHeight, label_rect.Width -
                    (tag_offset), LabelHeight);

                if (name_string_width > label_rect.Width)
                {
                    Eto.Drawing.SolidBrush brush = new Eto.Drawing.SolidBrush(m_text_color);
                    g.DrawText(name_font, brush, m_name_rect, Name, Eto.Drawing.FormattedTextWrapMode.None,
                        Eto.Drawing.FormattedTextAlignment.Left, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
                }
                else
                {
                    // A name that fits is centred in the strip. For example, a 60-pixel name in a
                    // 100-pixel strip starts 20 pixels in. A longer name is drawn in m_name_rect
                    // with an ellipsis.
                    int middle_pad = ((int)label_rect.Width - name_string_width) / 2;
                    g.DrawText(name_font, m_text_color, label_rect.Left + middle_pad, rect.Bottom - LabelHeight, Name);
                }

                if (DrawNote)
                {
                    if (Rhino.Runtime.HostUtils.RunningOnOSX)
                    {
                        // The tag icon sits 14 pixels from the strip's right edge, centred
                        // vertically in the strip.
                        float tag_y_pos = label_rect.Top + (label_rect.Height - ContentTagsIconMac.Height) / 2.0f;
                        g.FillRectangle(Colors.AliceBlue, label_rect.Right - 14, tag_y_pos,
                            ContentTagsIconMac.Width, ContentTagsIconMac.Height);
                        g.DrawImage(ContentTagsIconMac, label_rect.Right - 14, tag_y_pos);
                        m_tag_rect = new RectangleF(label_rect.Right - 14, tag_y_pos, ContentTagsIconMac.Width, ContentTagsIconMac.Height);
                    }

                    if (Rhino.Runtime.HostUtils.RunningOnWindows)
                    {
                        float tag_y_pos = label_rect.Top + (label_rect.Height - ContentTagsIconWin.Height) / 2.0f;

                        Color back_color = ThemeSettings.Content.HighlightHover;

                        g.FillRectangle(back_color, label_rect.Right - 14, tag_y_pos,
                            ContentTagsIconWin.Width, ContentTagsIconWin.Height);

                        g.DrawImage(ContentTagsIconWin, label_rect.Right - 14, tag_y_pos, ContentTagsIconWin.Width,
                            ContentTagsIconWin.Height);

                        m_tag_rect = new RectangleF(label_rect.Right - 14, tag_y_pos, ContentTagsIconWin.Width, ContentTagsIconWin.Height);
                    }
                }
            }
            #endregion // Bitmaps Mode Name String

            #region Bitmaps Mode Tiny Icon
            // NOTE: TINY Icon
            if ((m_mode == IRhRdkThumbnailList_Modes.Bitmaps) && (TinyIcons != null) && (TinyIcons.Count > 0))
            {
                int icount = 0;
                // Bitmaps-mode tiny icons are a third of the image height, capped at 16 pixels.
                // For example, a 30-pixel image gives 10-pixel icons and a 100-pixel image gives
                // 16.
                int icon_size = (int)(image_height / 3);
                float bottom_pos = image_height;
                if (icon_size > 16)
                {
                    icon_size = 16;
                }

                if (m_thumbViewFocus && Selected)
                {
                    // Raised 2 pixels when the thick focused border is drawn, so the icons stay
                    // inside it.
                    bottom_pos -= 2;
                }

                foreach (TinyIcon tiny in TinyIcons)
                {
                    icount++;
                    var tiny_dib = tiny.Dib();
                    if (tiny_dib != null)
                    {
                        Eto.Drawing.Bitmap tiny_icon = tiny_dib.ToEto();
                        float icon_pos_x = rect.Right - ((icon_size + 2) * icount);
                        // Icons line up along the bottom of the image area, right to left from the
                        // cell's right edge, in steps of the icon size plus 2.
                        float icon_pos_y = rect.Top + bottom_pos - icon_size;
                        g.DrawImage(tiny_icon, icon_pos_x, icon_pos_y, icon_size, icon_size);

                        m_tiny_icons_rects.Add(new RectangleF(icon_pos_x, icon_pos_y, icon_size, icon_size));
                        m_tiny_icons_tooltips.Add(tiny.ToolTip());

                        // The tiny icon keeps its dib for the next paint; the copy drawn here is
                        // this paint's own.
                        tiny_icon.Dispose();
                    }
                }
            }
            #endregion // Bitmaps Mode Tiny Icon

            #region Tree Mode Expander

            // The chevron is only drawn for Tree items that have a laid-out expander area and at
            // least one child. InternalThumbData must be set for this check.
            if ((m_mode == IRhRdkThumbnailList_Modes.Tree) && (m_expander_rect != RectangleF.Empty)
                && InternalThumbData.Children.Count > 0)
            {
                float height = 0.0f;
                float width = 0.0f;
                float pos_x = 0.0f;
                float pos_y = 0.0f;

                Eto.Drawing.PointF left_point = Eto.Drawing.PointF.Empty;
                Eto.Drawing.PointF mid_point = Eto.Drawing.PointF.Empty;
                Eto.Drawing.PointF right_point = Eto.Drawing.PointF.Empty;

                if (Expanded)
                {
                    // Expanded draws a downward chevron 10 pixels wide and 5 tall, centred in the
                    // expander area.
                    height = 5;
                    width = 10;

                    pos_x = m_expander_rect.Left + ((m_expander_rect.Width - width) / 2);
                    pos_y = m_expander_rect.Top + ((m_expander_rect.Height - height) / 2);

                    left_point = new Eto.Drawing.PointF(pos_x, pos_y);
                    mid_point = new Eto.Drawing.PointF(pos_x + width / 2, pos_y + height);
                    right_point = new Eto.Drawing.PointF(pos_x + width, pos_y);
                }
                else
                {
                    // Collapsed draws a right-pointing chevron 5 pixels wide and 10 tall, centred
                    // the same way.
                    height = 10;
                    width = 5;

                    pos_x = m_expander_rect.Left + ((m_expander_rect.Width - width) / 2);
                    pos_y = m_expander_rect.Top + ((m_expander_rect.Height - height) / 2);

                    left_point = new Eto.Drawing.PointF(pos_x, pos_y);
                    mid_point = new Eto.Drawing.PointF(pos_x + width, pos_y + height / 2);
                    right_point = new Eto.Drawing.PointF(pos_x, pos_y + height);
                }

                var pen = new Eto.Drawing.Pen(Eto.Drawing.Colors.DarkGray, 1.5f);

                g.DrawLine(pen, left_point, mid_point);
                g.DrawLine(pen, mid_point, right_point);
            }
            #endregion // Tree Mode Expander

            #region Draw Overlay
            float tiny_icon_rect_total_widths = 0.0f;
            if ((m_mode == IRhRdkThumbnailList_Modes.List) || (m_mode == IRhRdkThumbnailList_Modes.Tree))
            {
                // Adds up the widths of the tiny icons drawn this paint, so the name can stop
                // short of them.
                foreach (RectangleF tiny_icon_rect in m_tiny_icons_rects)
                {
                    tiny_icon_rect_total_widths += tiny_icon_rect.Width;
                }

                if (!NameBelow)
                {
                    // A name beside the image gives up the width of the tiny icons, tag and
                    // pencil. This is their widths only, without the gaps between them.
                    m_name_rect.Width -= tiny_icon_rect_total_widths + m_tag_rect.Width + m_edit_rect.Width;
                }

                if (this.ItemType == ItemType.SingleContent)
                {
                    // Setting Right keeps the left edge and changes the width. A single-content
                    // name therefore ends at the drop-down indicator, or at the pencil when one is
                    // shown.
                    m_name_rect.Right = m_offset_from_right;
                }

                Eto.Drawing.SolidBrush brush = new Eto.Drawing.SolidBrush(m_text_color);

                Eto.Drawing.Font font = Eto.Drawing.SystemFonts.Default();
               
                if (m_item_type != ItemType.AddButtonItem)
                {
                    int string_width = (int)RdkUtilities.MeasureString(Name, font).Width;;

                    // A name wider than its rectangle is drawn with an ellipsis, but only if the
                    // rectangle has not shrunk to a negative size. A name that fits is drawn at
                    // its top-left corner.
                    if (string_width > m_name_rect.Width)
                    {
                        if (m_name_rect.Width >= 0 && m_name_rect.Height >= 0)
                        {
                            g.DrawText(font, brush, m_name_rect, Name, Eto.Drawing.FormattedTextWrapMode.None,
                                Eto.Drawing.FormattedTextAlignment.Left, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
                        }
                    }
                    else
                    {
                        g.DrawText(font, m_text_color, m_name_rect.Left, m_name_rect.Top, Name);
                    }
                }
                else if (m_kind.HasFlag(RenderContentKind.Material) && m_kind.HasFlag(RenderContentKind.Texture))
                {
                    // For the two-part add button, the first label ends where the second half
                    // begins.
                    m_name_rect.Right = m_add_button_rect2.Left;

                    int string_width = (int)RdkUtilities.MeasureString(Name, font).Width;;

                    if (string_width > m_name_rect.Width)
                    {
                        if (m_name_rect.Width >= 0 && m_name_rect.Height >= 0)
                        {
                            g.DrawText(font, brush, m_name_rect, Name, Eto.Drawing.FormattedTextWrapMode.None,
                                Eto.Drawing.FormattedTextAlignment.Left, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
                        }
                    }
                    else
                    {
                        g.DrawText(font, m_text_color, m_name_rect.Left, m_name_rect.Top, Name);
                    }

                    // The second label starts at the second half, past its icon, the icon padding
                    // and the usual 15-pixel gap, unless names sit below. It reuses the first
                    // label's top, width and height.
                    var name2_offset = NameBelow ? m_add_button_rect2.Left : m_add_button_rect2.Left + ThumbnailViewEx.AddIconSize.Height + ThumbnailViewEx.AddButtonIconPadding + horizontal_name_offset;
                    var name2_rect = new RectangleF(name2_offset, m_name_rect.Top, m_name_rect.Width, m_name_rect.Height);
                    string_width = (int)RdkUtilities.MeasureString(m_name2, font).Width;;

                    if (string_width > name2_rect.Width)
                    {
                        if (name2_rect.Width >= 0 && name2_rect.Height >= 0)
                        {
                            g.DrawText(font, brush, name2_rect, m_name2, Eto.Drawing.FormattedTextWrapMode.None,
                                Eto.Drawing.FormattedTextAlignment.Left, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
                        }
                    }
                    else
                    {
                        g.DrawText(font, m_text_color, name2_rect.Left, name2_rect.Top, m_name2);
                    }
                }
                else
                {
                    int string_width = (int)RdkUtilities.MeasureString(Name, font).Width;;

                    if (string_width > m_name_rect.Width)
                    {
                        if (m_name_rect.Width >= 0 && m_name_rect.Height >= 0)
                        {
                            g.DrawText(font, brush, m_name_rect, Name, Eto.Drawing.FormattedTextWrapMode.None,
                                Eto.Drawing.FormattedTextAlignment.Left, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
                        }
                    }
                    else
                    {
                        g.DrawText(font, m_text_color, m_name_rect.Left, m_name_rect.Top, Name);
                    }
                }
            }

            // Tree rows get no border. Their selection shows only through the light-blue fill.
            if (m_mode != IRhRdkThumbnailList_Modes.Tree)
            {
                if (m_child_selected)
                {
                    // A child-selected item gets a dashed outline made of 5-unit dashes.
                    var dash_array = new float[] {5};
                    border_pen.DashStyle = new Eto.Drawing.DashStyle(10, dash_array);
                    // Width and height are reduced by 1 so the right and bottom strokes land
                    // inside the cell.
                    var rect_border = new RectangleF()
                    {
                        Width = rect.Width - 1,
                        Height = rect.Height - 1,
                        X = rect.Left,
                        Y = rect.Top
                    };
                    g.DrawRectangle(border_pen, rect_border);
                }
                else
                {
                    var rectb = new RectangleF()
                    {
                        Width = rect.Width - 1,
                        Height = rect.Height - 1,
                        X = rect.Left,
                        Y = rect.Top
                    };
                    g.DrawRectangle(border_pen, rectb);

                    if (ItemType == ItemType.AddButtonItem && m_kind.HasFlag(RenderContentKind.Material) && m_kind.HasFlag(RenderContentKind.Texture))
                    {
                        // The two-part add button gets a vertical divider at half the cell width.
                        g.DrawLine(border_pen, rectb.Width / 2, rectb.Top, rectb.Width / 2, rectb.Bottom);
                    }
                }
            }
            #endregion // Draw Overlay
        }
        #endregion

        #region static helper methods
        /// <summary>
        /// Builds a closed path with four quarter arcs, clockwise from the top-left corner. For
        /// bounds 0,0,100,50 and radius 10, the 20x20 arc box sits at (0,0), (80,0), (80,30), then
        /// (0,30). A radius of 0 yields a plain rectangle.
        /// </summary>
        static GraphicsPath RoundedRect(RectangleF bounds, int radius)
        {
            int diameter = radius * 2;
            Eto.Drawing.Size size = new Eto.Drawing.Size(diameter, diameter);
            RectangleF arc = new RectangleF(bounds.Location, size);
            GraphicsPath path = new GraphicsPath();

            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            path.AddArc(arc, 180, 90);

            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Moves each RGB channel toward white by the factor, with alpha fixed at 1. A factor of 0
        /// keeps the color and 1 gives white. For example, red 0.2 with factor 0.5 becomes
        /// 0.2+0.5*(1-0.2)=0.6. Factors outside 0 to 1 push the channels past those ends.
        /// </summary>
        static Eto.Drawing.Color ChangeColorStrength(Eto.Drawing.Color color, float factor)
        {
            Eto.Drawing.Color final_color = Eto.Drawing.Colors.White;

            float r = color.R + factor * (final_color.R - color.R);
            float g = color.G + factor * (final_color.G - color.G);
            float b = color.B + factor * (final_color.B - color.B);

            return new Eto.Drawing.Color(r, g, b, 1.0f);
        }
        #endregion

        #region Name String Helper Methods
        /// <summary>
        /// Label for an add-button item or its first half. The exact single-kind checks run first,
        /// so a kind holding both Material and Texture only matches the last check. Any other kind
        /// returns an empty string, and the ItemType setter then leaves Name unchanged.
        /// </summary>
        internal static string AddButtonName(RenderContentKind kind)
        {
            if (kind == RenderContentKind.Material)
            {
                return Localization.LocalizeString("Add material...", 2204);
            }

            if (kind == RenderContentKind.Texture)
            {
                return Localization.LocalizeString("Add texture...", 2205);
            }

            if (kind == RenderContentKind.Environment)
            {
                return Localization.LocalizeString("Add environment...", 2206);
            }
            //NOTE: For MatTexBrowser
            if (kind.HasFlag(RenderContentKind.Material) && kind.HasFlag(RenderContentKind.Texture))
            {
                return Localization.LocalizeString("Add material...", 2207);
            }

            return "";
        }

        /// <summary>
        /// Label for the second half, only for a kind holding both Material and Texture. Every
        /// other kind returns an empty string.
        /// </summary>
        internal static string AddButtonName2(RenderContentKind kind)
        {
            //NOTE: For MatTexBrowser
            if (kind.HasFlag(RenderContentKind.Material) && kind.HasFlag(RenderContentKind.Texture))
            {
                return Localization.LocalizeString("Add texture...", 2208);
            }

            return "";
        }

        /// <summary>
        /// Placeholder shown instead of the name for empty and mixed-value items. NoContent items
        /// switch on the exact kind, so combined or other kinds get an empty string and keep their
        /// current name. Every other item type also gets an empty string.
        /// </summary>
        internal static string NameFromItemType(ItemType type, RenderContentKind kind)
        {
            if (type == ItemType.NoContentItem)
            {
                switch (kind)
                {
                    case RenderContentKind.Material:
                        return Localization.LocalizeString("(click to assign material)", 1413);

                    case RenderContentKind.Environment:
                        return Localization.LocalizeString("(click to assign environment)", 1421);

                    case RenderContentKind.Texture:
                        return Localization.LocalizeString("(click to assign texture)", 1420);

                    case RenderContentKind.None:
                        return Localization.LocalizeString("(click to assign content)", 1422);
                }
            }
            else if (type == ItemType.VariesItem)
                return Localization.LocalizeString("(Varies)", 1423);

            return "";
        }

        #endregion
    }
}
