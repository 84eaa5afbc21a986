/*
 * Builds one entry of a thumbnail list as an Eto panel: a list row or a grid cell, depending on
 * the mode passed in. Some item types build a special row instead: an add button, an assign-by
 * choice, or a no-content or varies prompt. The full constructor stores its settings and then
 * calls InitializeLayout, which creates the preview image, name label, corner and tag drawables,
 * frames them with four Border controls and wires the mouse handlers. Properties set later push
 * their values into whichever of those child controls exist. Selection is drawn only by the
 * borders, and hover is drawn by SetItemBackgroundColors and ShowNote. Clicks reach the owner as
 * ItemClicked events whose PropertyName names the gesture; drag handlers pick an effect, open a
 * padding gap on the drop side and raise ItemDragDrop with a Before or After position.
 */
#pragma warning disable CS8632 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.

using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RDK.Controls.ThumbnailUI;
using RDK.FloatingPreview;

namespace RDK.Controls.Thumbnaillist
{
  class ItemOld : Panel
  {
    #region Events
    /// <summary>
    /// Raised by OnItemClicked. PropertyName holds a gesture name such as "NameLabelClick" or
    /// "OnItemAlternateButtonUp", not the name of a property.
    /// </summary>
    public event PropertyChangedEventHandler ItemClicked;
    /// <summary>
    /// Forwarded by AddButtonClicked with the add-button layout's own event args. That layout is
    /// created only for AddButtonItem in list mode.
    /// </summary>
    public event PropertyChangedEventHandler OnAddButtonClicked;
    #endregion

    #region Delegates
    /// <summary>
    /// Delegate for ItemDragDrop. The args carry the dragged data, the source control, the
    /// modifiers and a Before or After position relative to this item.
    /// </summary>
    public delegate void ItemDragDropHandler(object sender, DragDropEventArgs e);
    public event ItemDragDropHandler ItemDragDrop;
    #endregion

    #region Fields
    IconImage m_image;
    IRhRdkThumbnailList_Modes m_mode;
    Size m_size;
    string m_name;
    /// <summary>
    /// The four borders are created by InitializeLayout and stay null until then. The Selected and
    /// ChildSelected paths check each one for null, so those paths can run before layout.
    /// </summary>
    Border m_border_top = null;
    Border m_border_bottom = null;
    Border m_border_right = null;
    Border m_border_left = null;
    /// <summary>
    /// Becomes the panel's Content: a top border row, the sl row and a bottom border row. The drag
    /// handlers change its Padding to show where a drop will land.
    /// </summary>
    TableLayout main;
    /// <summary>
    /// The middle row of main: left border, the item's content, right border.
    /// </summary>
    TableLayout sl;
    /// <summary>
    /// Holds the image, name and right-hand table for image-bearing item types. It is also
    /// recolored on hover.
    /// </summary>
    TableLayout m_image_text_layout;
    Label m_unit_text;
    bool m_show_note_image;
    TableLayout m_name_layout;
    TableLayout m_table;
    TableLayout m_add_button_table;
    TableLayout m_assignby_table;
    TableLayout m_button_table;
    TableLayout m_button_table2;
    Label m_assignby_title;
    bool m_selected;
    bool m_child_selected;
    bool m_show_label;
    bool m_show_unit;
    bool m_hover_background;
    bool m_in_use;
    string m_unit;
    Bitmap m_bit_map;
    RDK.Controls.ThumbnailUI.InternalThumbData m_thumb_data;
    /// <summary>
    /// Cleared when an alternate-button drag starts on the image and set again on alternate-button
    /// up. While it is cleared, the private OnMouseUp reports no alternate-button clicks.
    /// </summary>
    bool m_control_click;
    Sizes m_size_mode;
    ItemType m_item_type;
    AddButtonLayout m_add_button;
    TableLayout m_no_content_layout;
    RenderContentKind m_kind;
    /// <summary>
    /// Captured in OnMouseDown, so that NameLabelClick fires only when the item was already
    /// selected before the current press.
    /// </summary>
    bool m_was_selected = false;
    Corner m_list_right_top_corner;
    Corner m_list_right_bottom_corner;
    /// <summary>
    /// Read only inside InitializeLayout. Changing it has no effect on a layout that has already
    /// been built.
    /// </summary>
    bool m_scalable_grid_item = false;
    static Icon s_content_tags;
    static Icon s_pencilIconMac;
    static Icon s_pencilIconWin;
    bool m_show_edit_button;
    TagDrawable m_list_tag_img;
    ImageView m_edit_btn;
    DropDownListArrowDrawable m_drop_down_list_arrow;
    NameLabel m_name_text;
    /// <summary>
    /// Gates the ShowNote setter. It is false by default, so hover note drawing stays off until
    /// TagsEnabled is set.
    /// </summary>
    bool m_tags_enabled;
    #endregion
    #region Properties
    public bool TagsEnabled
    {
      get { return m_tags_enabled; }
      set { m_tags_enabled = value; }
    }
    /// <summary>
    /// Background colors depend on Enabled; a disabled item uses DisabledText as its background.
    /// They are reapplied on every change.
    /// </summary>
    public override bool Enabled
    {
      get { return base.Enabled; }
      set
      {
        base.Enabled = value;
        SetItemBackgroundColors();
      }
    }
    public bool ScalableGridItem
    {
      get { return m_scalable_grid_item; }
      set
      {
        if (value != m_scalable_grid_item)
        {
          m_scalable_grid_item = value;
        }
      }
    }
    public TableLayout MainLayout
    {
      get { return main; }
    }
    /// <summary>
    /// Reads m_border_top, which exists only after InitializeLayout has run.
    /// </summary>
    public int TopBorderHeigth
    {
      get { return m_border_top.Height; }
    }
    public int BottomBorderHeigth
    {
      get { return m_border_bottom.Height; }
    }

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
    /// <summary>
    /// Only Normal items accept drops; every other type switches AllowDrop off when the type
    /// changes.
    /// </summary>
    public ItemType ItemType
    {
      get { return m_item_type; }
      set
      {
        if (value != m_item_type)
        {
          m_item_type = value;
          if (m_item_type == ItemType.Normal)
          {
            AllowDrop = true;
          }
          else
          {
            AllowDrop = false;
          }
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
    public IconImage IconImage
    {
      get { return m_image; }
    }

    /// <summary>
    /// Assigning new thumb data also replaces Text with the data's Name through UpdateName. A null
    /// value leaves Text unchanged.
    /// </summary>
    public InternalThumbData InternalThumbData
    {
      get { return m_thumb_data; }
      set
      {
        m_thumb_data = value;
        this.UpdateName();
      }
    }
    /// <summary>
    /// Updates the name label if it exists. The tooltip is replaced only when one is already set;
    /// InitializeLayout sets it for Normal, SingleContent and DropDownItem items.
    /// </summary>
    public string Text
    {
      get {return m_name; }
      set {
        if(value != m_name)
        {
          m_name = value;
          if (m_name_text != null)
          {
            m_name_text.Text = value;
          }
          if (this.ToolTip != null)
          {
            this.ToolTip = value;
          }
        }
      }
    }
    /// <summary>
    /// Also forwards the flag to the preview image so it can draw its in-use marker.
    /// </summary>
    public bool InUse
    {
      get { return m_in_use; }
      set
      {
        if (value != m_in_use)
        {
          m_in_use = value;
          if (m_image != null)
          {
            m_image.InUse = value;
          }
        }
      }
    }
    public NameLabel NameLabel
    {
      get { return m_name_text; }
    }
    /// <summary>
    /// In list mode only the unit label's visibility changes. In grid mode the image also starts or
    /// stops drawing the unit text over the preview.
    /// </summary>
    public bool ShowUnit
    {
      get { return m_show_unit; }
      set
      {
        if (value != m_show_unit)
        {
          m_show_unit = value;
          if (m_unit_text != null)
          {
            m_unit_text.Visible = value;
          }
          if (m_mode == IRhRdkThumbnailList_Modes.Grid && m_image != null)
          {
            m_image.DrawUnits = value;
          }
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

          if (m_name_text != null)
          {
            m_name_text.Visible = value;
          }
        }
      }
    }
    /// <summary>
    /// Pushes the new text into both the unit label and the image, whichever of them exist.
    /// </summary>
    public string Unit
    {
      get { return m_unit; }
      set
      {

        if (value != m_unit)
        {
          m_unit = value;
          if (m_unit_text != null)
          {
            m_unit_text.Text = value;
          }
          if (m_image != null)
          {
            m_image.UnitText = value;
          }
        }
      }
    }
    /// <summary>
    /// SetSelected stores the value and redraws the four borders. That is the only visual change
    /// selection makes.
    /// </summary>
    public bool Selected
    {
      get { return m_selected; }
      set
      {
        if (value != m_selected)
        {
          this.SetSelected(value);
        }
      }
    }
    /// <summary>
    /// Mirrors Selected for the child-selected state: each existing border gets the flag and is
    /// invalidated to redraw, and then the field is stored.
    /// </summary>
    public bool ChildSelected
    {
      get { return m_child_selected; }
      set
      {
        if (value != m_child_selected)
        {
          if (m_border_top != null)
          {
            m_border_top.ChildSelected = value;
            m_border_top.Invalidate();
          }
          if (m_border_bottom != null)
          {
            m_border_bottom.ChildSelected = value;
            m_border_bottom.Invalidate();
          }
          if (m_border_right != null)
          {
            m_border_right.ChildSelected = value;
            m_border_right.Invalidate();
          }
          if (m_border_left != null)
          {
            m_border_left.ChildSelected = value;
            m_border_left.Invalidate();
          }
          m_child_selected = value;
        }
      }
    }
    /// <summary>
    /// Has no effect unless TagsEnabled is true. It updates state only in List or Grid mode.
    /// </summary>
    public bool ShowNote
    {
      get { return m_show_note_image; }
      set
      {
        if (!TagsEnabled)
        {
          return;
        }
        if (value != m_show_note_image)
        {
          if (m_mode == IRhRdkThumbnailList_Modes.List)
          {
            if (m_list_tag_img != null)
            {
              m_list_tag_img.DrawNote = value;
            }
            m_show_note_image = value;
          }
          // In grid mode the note is drawn on the image only when the label is hidden, and
          // otherwise on the name label. Example: value true with ShowLabel true gives image
          // DrawNote false and label DrawNote true.
          if (m_mode == IRhRdkThumbnailList_Modes.Grid)
          {
            if (m_image != null)
            {
              if (value == true && this.ShowLabel == false)
              {
                m_image.DrawNote = true;
              }
              else
              {
                m_image.DrawNote = false;
              }
            }

            if (m_name_text != null)
            {
              m_name_text.DrawNote = value;
            }
            m_show_note_image = value;
          }
        }
      }
    }

    /// <summary>
    /// Toggled by OnMouseEnter and OnMouseLeave. Each change repaints through
    /// SetItemBackgroundColors.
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
    /// Mode, SizeMode, Previewimage and PreviewSize are write-only. InitializeLayout and
    /// SetImageSize read them, so they take effect only on the next layout or image build.
    /// </summary>
    public IRhRdkThumbnailList_Modes Mode
    {
      set { m_mode = value; }
    }

    public Sizes SizeMode
    {
      set { m_size_mode = value; }
    }
    public Bitmap Previewimage
    {
      set { m_bit_map = value; }
    }
    public Size PreviewSize
    {
      set { m_size = value; }
    }

    /// <summary>
    /// Each icon loads from embedded resources on first use and is then cached in a static field
    /// shared by all items.
    /// </summary>
    private static Icon ContentTagsIconMac { get { return (s_content_tags ?? (s_content_tags = Icon.FromResource("RDK.Resources.material_tag_icon.png"))); } }
    private static Icon ContentTagsIconWin { get { return (s_content_tags ?? (s_content_tags = Icon.FromResource("RDK.Resources.content_tags.ico"))); } }
    private static Icon PencilIconMac { get { return (s_pencilIconMac ?? (s_pencilIconMac = Icon.FromResource("RDK.Resources.edit_gray.ico").WithSize(22, 22))); } }
    private static Icon PencilIconWin { get { return (s_pencilIconWin ?? (s_pencilIconWin = Icon.FromResource("RDK.Resources.pencil.ico").WithSize(20, 20))); } }
    #endregion
    #region Constructor
    /// <summary>
    /// Only used for the add new button
    /// </summary>
    public ItemOld()
    {
      // This constructor builds no layout. Content, the borders, the image and the label stay
      // unset until InitializeLayout is called.
      m_control_click = true;
      ItemType = ItemType.Normal;
      AllowDrop = true;
      this.InitializeDragDrop();
    }


    /// <summary>
    /// Stores every setting before calling InitializeLayout, because the layout reads these fields.
    /// ItemType goes through its property so that AllowDrop follows the type.
    /// </summary>
    public ItemOld(IRhRdkThumbnailList_Modes m, Size s, Sizes size_mode, InternalThumbData thumb_data, string name, bool showLabel, bool showUnit, bool inUse, bool bSelected, System.Drawing.Bitmap bitmap = null, ItemType item_type = ItemType.Normal, bool bShowEditButton = false)
    {
      m_thumb_data = thumb_data;
      m_mode = m;
      m_size = s;
      m_size_mode = size_mode;
      m_name = name;
      m_in_use = inUse;
      m_show_label = showLabel;
      m_show_unit = showUnit;
      // The System.Drawing bitmap is converted to an Eto bitmap. SetImageSize later copies it into
      // the preview image.
      m_bit_map = bitmap.ToEto();
      m_control_click = true;
      m_selected = bSelected;
      m_show_edit_button = bShowEditButton;
      this.ItemType = item_type;
      InitializeLayout();
      AllowDrop = true;
      this.InitializeDragDrop();
    }
    #endregion

    /// <summary>
    /// Initializes the drag and drop functionality for the current instance.
    /// </summary>
    /// <remarks>This method sets up event handlers for drag-and-drop interactions, including managing drag
    /// effects based on the application's operating system, source control type, and drag modifiers. It also adjusts
    /// the visual layout of the control during drag operations to indicate drop positions.</remarks>
    private void InitializeDragDrop() {
      // The DragEnter, DragLeave, DragOver and DragDrop handlers all start with the same effect
      // choice. Two raw modifier values map to Copy and Link, with the mapping swapped between
      // Windows and macOS. With no modifier, a drag from a ThumbnailList, ThumbnailViewEx or
      // FloatingPreviewThumb becomes Move, and any other source becomes Copy.
      this.DragEnter += delegate (object sender, DragEventArgs e) {
        if (Rhino.Runtime.HostUtils.RunningOnWindows) {
          if (((int)e.Modifiers) == 16384) {
            e.Effects = DragEffects.Copy;
          }
          if (((int)e.Modifiers) == 8192) {
            e.Effects = DragEffects.Link;
          }
        }
        if (Rhino.Runtime.HostUtils.RunningOnOSX) {
          if (((int)e.Modifiers) == 8192) {
            e.Effects = DragEffects.Copy;
          }
          if (((int)e.Modifiers) == 16384) {
            e.Effects = DragEffects.Link;
          }
        }
          
        if ((e.Source is ThumbnailList) || (e.Source is ThumbnailViewEx) || (e.Source is FloatingPreviewThumb)) {
          if (e.Modifiers == Keys.None) {
            e.Effects = DragEffects.Move;
          }
        }
        else {
          if (e.Modifiers == Keys.None) {
            e.Effects = DragEffects.Copy;
          }
        }


        // List items and environment items split vertically. Example: height 60 and Y 25 (less
        // than 30) gives 20 pixels of top padding, which opens a gap above the content.
        if (m_mode == IRhRdkThumbnailList_Modes.List || m_kind == RenderContentKind.Environment) {
          if (e.Location.Y < this.Height / 2) {
            MainLayout.Padding = new Eto.Drawing.Padding(0, 20, 0, 0);
          }
          else {
            MainLayout.Padding = new Eto.Drawing.Padding(0, 0, 0, 20);
          }
        }
        // Grid items that are not environments split horizontally, opening the gap on the left or
        // right half under the pointer.
        if ((m_mode == IRhRdkThumbnailList_Modes.Grid) && (m_kind != RenderContentKind.Environment)) {
          if (e.Location.X < this.Width / 2) {
            MainLayout.Padding = new Eto.Drawing.Padding(20, 0, 0, 0);
          }
          else {
            MainLayout.Padding = new Eto.Drawing.Padding(0, 0, 20, 0);
          }
        }
      };

      // Applies the same effect choice but always clears the padding, so the drop gap closes when
      // the pointer leaves.
      this.DragLeave += delegate (object sender, DragEventArgs e) {

        if (Rhino.Runtime.HostUtils.RunningOnWindows) {
          if (((int)e.Modifiers) == 16384) {
            e.Effects = DragEffects.Copy;
          }
          if (((int)e.Modifiers) == 8192) {
            e.Effects = DragEffects.Link;
          }
        }
        if (Rhino.Runtime.HostUtils.RunningOnOSX) {
          if (((int)e.Modifiers) == 8192) {
            e.Effects = DragEffects.Copy;
          }
          if (((int)e.Modifiers) == 16384) {
            e.Effects = DragEffects.Link;
          }
        }

        if ((e.Source is ThumbnailList) || (e.Source is ThumbnailViewEx) || (e.Source is FloatingPreviewThumb)) {
          if (e.Modifiers == Keys.None) {
            e.Effects = DragEffects.Move;
          }
        }
        else {
          if (e.Modifiers == Keys.None) {
            e.Effects = DragEffects.Copy;
          }
        }


        this.MainLayout.Padding = new Eto.Drawing.Padding(0, 0, 0, 0);
      };

      // Repeats the DragEnter logic on every move, so the gap follows the pointer between halves.
      this.DragOver += delegate (object sender, DragEventArgs e) {
        if (Rhino.Runtime.HostUtils.RunningOnWindows) {
          if (((int)e.Modifiers) == 16384) {
            e.Effects = DragEffects.Copy;
          }
          if (((int)e.Modifiers) == 8192) {
            e.Effects = DragEffects.Link;
          }
        }
        if (Rhino.Runtime.HostUtils.RunningOnOSX) {
          if (((int)e.Modifiers) == 8192) {
            e.Effects = DragEffects.Copy;
          }
          if (((int)e.Modifiers) == 16384) {
            e.Effects = DragEffects.Link;
          }
        }

        if ((e.Source is ThumbnailList) || (e.Source is ThumbnailViewEx) || (e.Source is FloatingPreviewThumb)) {
          if (e.Modifiers == Keys.None) {
            e.Effects = DragEffects.Move;
          }
        }
        else {
          if (e.Modifiers == Keys.None) {
            e.Effects = DragEffects.Copy;
          }
        }

        if (m_mode == IRhRdkThumbnailList_Modes.List || m_kind == RenderContentKind.Environment) {
          if (e.Location.Y < this.Height / 2) {
            MainLayout.Padding = new Eto.Drawing.Padding(0, 20, 0, 0);
          }
          else {
            MainLayout.Padding = new Eto.Drawing.Padding(0, 0, 0, 20);
          }
        }
        if ((m_mode == IRhRdkThumbnailList_Modes.Grid) && (m_kind != RenderContentKind.Environment)) {
          if (e.Location.X < this.Width / 2) {
            MainLayout.Padding = new Eto.Drawing.Padding(20, 0, 0, 0);
          }
          else {
            MainLayout.Padding = new Eto.Drawing.Padding(0, 0, 20, 0);
          }
        }
      };

      // Chooses the effect the same way as the other handlers, then converts the drop into an
      // ItemDragDrop notification for the owner.
      this.DragDrop += delegate (object sender, DragEventArgs e) {
        if (Rhino.Runtime.HostUtils.RunningOnWindows) {
          if (((int)e.Modifiers) == 16384) {
            e.Effects = DragEffects.Copy;
          }
          if (((int)e.Modifiers) == 8192) {
            e.Effects = DragEffects.Link;
          }
        }
        if (Rhino.Runtime.HostUtils.RunningOnOSX) {
          if (((int)e.Modifiers) == 8192) {
            e.Effects = DragEffects.Copy;
          }
          if (((int)e.Modifiers) == 16384) {
            e.Effects = DragEffects.Link;
          }
        }

        if ((e.Source is ThumbnailList) || (e.Source is ThumbnailViewEx) || (e.Source is FloatingPreviewThumb)) {
          if (e.Modifiers == Keys.None) {
            e.Effects = DragEffects.Move;
          }
        }
        else {
          if (e.Modifiers == Keys.None) {
            e.Effects = DragEffects.Copy;
          }
        }




        // Copies the data, source control and modifiers into the item's own event args type.
        DragDropEventArgs args = new DragDropEventArgs {
          Data = e.Data,
          Control = e.Source,
          Modifiers = e.Modifiers
        };


        // Stays None only when neither split rule below matches the current mode and kind.
        var pos = DragDropEventArgs.Position.None;

        
        //Need to set the drop position
        if (m_mode == IRhRdkThumbnailList_Modes.List || m_kind == RenderContentKind.Environment) {
          if (e.Location.Y < this.Height / 2) {
            pos = DragDropEventArgs.Position.Before;
          }
          else {
            pos = DragDropEventArgs.Position.After;
          }
        }
        // Example: grid width 80 and X 50 (not less than 40) gives After.
        if ((m_mode == IRhRdkThumbnailList_Modes.Grid) && (m_kind != RenderContentKind.Environment)) {
          if (e.Location.X < this.Width / 2) {
            pos = DragDropEventArgs.Position.Before;
          }
          else {
            pos = DragDropEventArgs.Position.After;
          }
        }


        args.Pos = pos;

        // The gap is removed before the owner is notified, so the item is back to its normal
        // layout when the owner handles the drop.
        MainLayout.Padding = new Eto.Drawing.Padding(0, 0, 0, 0);

        NotifyItemDragDrop(sender, args);
      };
    }

    #region Layout
    /// <summary>
    /// Each call creates new child controls, subscribes handlers again and replaces Content. The
    /// branches depend on m_mode, m_item_type, m_kind, m_size_mode and ScalableGridItem as they
    /// stand at the time of the call.
    /// </summary>
    public void InitializeLayout()
    {
      //Defaults
      main = new TableLayout();
      main.Padding = new Eto.Drawing.Padding(0);
      main.Spacing = new Size(0, 0);
      sl = new TableLayout();


      m_image_text_layout = new TableLayout();

      // Only these three types get an image, name label and unit label. For the other types
      // m_image and m_name_text stay null, which is why later members check them for null.
      if (m_item_type == ItemType.Normal || m_item_type == ItemType.SingleContent || m_item_type == ItemType.DropDownItem)
      {
        m_image = new IconImage(m_mode);
        // Creates the image's bitmap and sets its size from m_size before the other image
        // properties are set.
        this.SetImageSize();
        m_image.InUseColor = m_thumb_data.InUseColor;
        // The unit text starts as "1 meter" on both the image and the unit label; the Unit setter
        // replaces it.
        m_image.UnitText = "1 meter";
        m_image.InUse = m_in_use;
        if (m_mode == IRhRdkThumbnailList_Modes.Grid)
        {
          m_image.DrawUnits = m_show_unit;
        }

        m_name_text = new NameLabel() {Text = m_name, Wrap = WrapMode.None, TextAlignment = TextAlignment.Left , TextColor = Eto.Drawing.SystemColors.ControlText };
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          m_name_text.Font = Rhino.Resources.EtoFonts.NormalFont;
        }

        m_unit_text = new Label();
        m_unit_text.Text = "1 meter";
        m_unit_text.TextAlignment = TextAlignment.Right;
        m_unit_text.VerticalAlignment = VerticalAlignment.Center;
        
        ImageView test = new ImageView();
        test.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
        
      }

      // List mode: builds the right-hand table of corners, tag, arrow and edit button, plus the
      // name column.
      if (m_mode == IRhRdkThumbnailList_Modes.List)
      {
        
        

        if (m_item_type == ItemType.Normal || m_item_type == ItemType.SingleContent || m_item_type == ItemType.DropDownItem)
        {
          m_table = new TableLayout();

          m_list_tag_img = new TagDrawable();
          // Small items use a 10 pixel tag; every other size mode uses 19 pixels.
          if (m_size_mode == Sizes.Small)
          {
            m_list_tag_img.Size = new Eto.Drawing.Size(10, 10);
            m_list_tag_img.ImageSize = 10;
          }
          else
          {
            m_list_tag_img.Size = new Eto.Drawing.Size(19, 19);
            m_list_tag_img.ImageSize = 19;
          }
          m_list_tag_img.DrawNote = false;
          
          // In list mode the tag drawable shows the note, so the name label's own tag drawing is
          // turned off.
          m_name_text.EnableTags = false;

          // The corners receive the unit text, in-use flag and in-use color at this point.
          // UpdateMarkers refreshes the in-use state later.
          m_list_right_top_corner = new Corner(CornerType.TopRight, m_size_mode, m_size,m_show_unit, m_unit_text.Text, m_in_use, m_thumb_data.InUseColor);

          var top_tr = new TableRow() { ScaleHeight = false, Cells = { new TableCell(m_list_right_top_corner, false) } };

          // Remains null unless the item is SingleContent. In the rows below, a null cell leaves
          // an empty slot.
          TableCell drop_down_tablecell = null;
          if (this.ItemType == ItemType.SingleContent) {
            m_drop_down_list_arrow = new DropDownListArrowDrawable();
            drop_down_tablecell = new TableCell(m_drop_down_list_arrow, false);
            m_list_tag_img.DrawNote = false;
          }
          if (this.ItemType == ItemType.DropDownItem) {
            m_list_tag_img.DrawNote = false;
          }
          if (m_show_edit_button) {
            m_edit_btn = new ImageView();
            if (Rhino.Runtime.HostUtils.RunningOnOSX) {
              m_edit_btn.Image = PencilIconMac;
            }
            if (Rhino.Runtime.HostUtils.RunningOnWindows) {
              m_edit_btn.Image = PencilIconWin;
            }

          }
          else {
            m_edit_btn = null;
          }


          // With an edit button the row is pencil, arrow cell, scaling blank. SingleContent and
          // DropDownItem get only the arrow cell, which is null for DropDownItem. Normal gets the
          // arrow cell and the tag.
          var middle_tr = new TableRow();
          if (m_show_edit_button) {
            middle_tr = new TableRow(new TableCell(m_edit_btn, false), drop_down_tablecell, new TableCell(null, true));
          }
          else {
            if (this.ItemType == ItemType.SingleContent || this.ItemType == ItemType.DropDownItem) {
              middle_tr = new TableRow(null, drop_down_tablecell, null);
            }
            else {
              middle_tr = new TableRow(drop_down_tablecell, new TableCell(m_list_tag_img, false));
            }
          }
          


          var main_right_tr = new TableRow()
          {
            ScaleHeight = true,
            Cells = {
              new TableLayout { 
                  // A 10 pixel right inset is added only when there is no edit button.
                  Padding =  m_show_edit_button ? new Eto.Drawing.Padding(0) : new Eto.Drawing.Padding(0, 0, 10, 0),
                  Spacing = new Size(5,0),
                  Rows = {
                    null,
                    middle_tr,
                    null
                  } 
                }
            }
          };
          m_list_right_bottom_corner = new Corner(CornerType.BottomRight, m_size_mode, m_size, m_show_unit, m_unit_text.Text, m_in_use, m_thumb_data.InUseColor);

          var bottom_tr = new TableRow() { ScaleHeight = false, Cells = { new TableCell(m_list_right_bottom_corner, false) } };
          m_button_table = new TableLayout()
          {
            Rows = {
              main_right_tr                
            }
          };
          // Frames the middle row between the top and bottom corner drawables and is used for
          // Normal items. SingleContent uses m_button_table without corners, and DropDownItem gets
          // only an empty padded table.
          m_button_table2 = new TableLayout()
          {
            Rows = {
              top_tr,
              new TableRow { Cells = { main_right_tr }, ScaleHeight = true},
              bottom_tr
            }
          };

          var padded_table = new TableLayout {
            Padding = new Eto.Drawing.Padding(5,0,0,0)
          };


          if (this.ItemType == ItemType.SingleContent) {
            m_table.Rows.Add(m_button_table);
          }
          else if (this.ItemType == ItemType.DropDownItem) {
            m_table.Rows.Add(padded_table);
          }
          else {
            m_table.Rows.Add(m_button_table2);
          }


          // Indents the name 15 pixels from the image. The null rows above and below the label in
          // name_table let it sit vertically centered.
          m_name_layout = new TableLayout();
          m_name_layout.Padding = new Eto.Drawing.Padding(15,0,0,0);

          



          TableLayout name_table = new TableLayout();
          name_table.Rows.Add(null);
          
          var name_row = new TableRow(new TableCell(m_name_text,true));
          name_table.Rows.Add(name_row);
          name_table.Rows.Add(null);

          var name_table_row = new TableRow(new TableCell(name_table,true));
          m_name_layout.Rows.Add(name_table_row);




          // One row: image, then the name column (the only cell that scales horizontally), then
          // the right-hand table.
          m_image_text_layout.Rows.Add(new TableRow(new TableCell(m_image),
                                                    new TableCell(m_name_layout, true),
                                                              new TableCell(m_table)));
          // The name column is fixed to the preview height so the row keeps the image's height.
          m_name_layout.Height = GetImageSize().Height;

        }
      }

      // Grid mode: the image goes in one row and the name label may go in a row below it.
      if (m_mode == IRhRdkThumbnailList_Modes.Grid)
      {

        var tr = new TableRow();
        tr.Cells.Add(m_image);
        // Lets the image row grow only for scalable grid items.
        if (ScalableGridItem)
        {
          tr.ScaleHeight = true;
        }

        m_name_text.TopBorder = true;

        

        m_image_text_layout.Rows.Add(tr);
        // Small grid items show only the image. Otherwise a text row is added, but it holds the
        // label only if ShowLabel was true at build time; ShowLabel later toggles visibility, not
        // this row.
        if (!(m_size_mode == Sizes.Small))
        {
          var image_size = GetImageSize();
          // For fixed-size grid items the label width is pinned to the image width, so the label
          // cannot widen the cell.
          if (!ScalableGridItem)
          {
            m_name_text.Width = image_size.Width;
          }
          m_name_text.Wrap = WrapMode.None;

          var text_layout = new TableLayout();
          text_layout.Spacing = new Size(0, 0);
          var tr_nametext = new TableRow() { ScaleHeight = false, Cells = { new TableCell(m_name_text, true) } };
          if (ShowLabel == true)
          {
            text_layout.Rows.Add(tr_nametext);
          }

          

          m_image_text_layout.Rows.Add(text_layout);

          if (!ScalableGridItem)
          {
            text_layout.Width = GetImageSize().Width;
          }
        }
        m_name_text.TextAlignment = TextAlignment.Center;
        m_name_text.VerticalAlignment = VerticalAlignment.Top;
      }

      // On Windows the add button fills a single row. On macOS it gets a 2 pixel pad and sits
      // between two null rows, which center it vertically.
      if (m_mode == IRhRdkThumbnailList_Modes.List && m_item_type == ItemType.AddButtonItem)
      {
        m_add_button = new AddButtonLayout();
        m_add_button.AddButtonClicked += AddButtonClicked;
        m_add_button_table = new TableLayout();
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          m_add_button_table.Rows.Add(new TableRow(new TableCell(m_add_button)));
        }
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          m_add_button_table.Padding = new Eto.Drawing.Padding(2);
          m_add_button_table.Rows.Add(null);
          m_add_button_table.Rows.Add(new TableRow(new TableCell(m_add_button)));
          m_add_button_table.Rows.Add(null);
        }
      }

      if (m_mode == IRhRdkThumbnailList_Modes.List)
      {
        // Assign-by items show an icon scaled to the preview size next to a localized title.
        if (m_item_type == ItemType.AssignByLayer || m_item_type == ItemType.AssignByParent)
        {
          m_assignby_title = new Label();
          m_assignby_title.TextAlignment = TextAlignment.Left;

          ImageView image = new ImageView();
          m_assignby_table = new TableLayout();
          m_assignby_table.Spacing = new Size(13, 0);

          // The second argument of LocalizeString is the string's localization id, passed with the
          // English text.
          if (m_item_type == ItemType.AssignByLayer)
          {
            m_assignby_title.Text = Rhino.UI.Localization.LocalizeString("Use Layer Material", 825);
            image.Image = Icon.FromResource("RDK.Resources.choose_layers.ico").WithSize(m_size.Width, m_size.Height);
          }
          if (m_item_type == ItemType.AssignByParent)
          {
            m_assignby_title.Text = Rhino.UI.Localization.LocalizeString("Use Object Parent", 1026);
            image.Image = Icon.FromResource("RDK.Resources.material_by_parent.ico").WithSize(m_size.Width, m_size.Height);
          }

          m_assignby_table.Rows.Add(new TableRow(new TableCell(image), new TableCell(m_assignby_title)));

        }
      }

      if (m_mode == IRhRdkThumbnailList_Modes.List)
      {
        // The prompt text depends on the item type and, for no-content items, on the content kind,
        // with a generic "content" text for any other kind.
        if (m_item_type == ItemType.NoContentItem || m_item_type == ItemType.VariesItem)
        {
          string text = "";
          if (m_item_type == ItemType.NoContentItem)
          {
            if (m_kind == RenderContentKind.Material)
            {
              text = Rhino.UI.Localization.LocalizeString("(click to assign material)", 1033);
            }
            else if (m_kind == RenderContentKind.Texture)
            {
              text = Rhino.UI.Localization.LocalizeString("(click to assign texture)", 1034);
            }
            else if (m_kind == RenderContentKind.Environment)
            {
              text = Rhino.UI.Localization.LocalizeString("(click to assign environment)", 1035);
            }
            else
            {
              text = Rhino.UI.Localization.LocalizeString("(click to assign content)", 1036);
            }
          }
          if (m_item_type == ItemType.VariesItem)
          {
            text = Rhino.UI.Localization.LocalizeString("(Varies)", 1028);
          }

          Label label = new Label { Text = text, VerticalAlignment = VerticalAlignment.Top, TextAlignment =  TextAlignment.Center };

          m_no_content_layout = new TableLayout { Spacing = new Size(10, 0) };

          // The prompt row is: empty cell, the centered label (which scales), the drop-down arrow,
          // empty cell. The null rows above and below center it vertically.
          m_drop_down_list_arrow = new DropDownListArrowDrawable();
          

          m_no_content_layout.Rows.Add(null);
          m_no_content_layout.Rows.Add(new TableRow(new TableCell(null,false), new TableCell(label, true), new TableCell(m_drop_down_list_arrow,false), new TableCell(null, false)));
          m_no_content_layout.Rows.Add(null);

          m_no_content_layout.Height = GetImageSize().Height;
        }
      }

      // Borders are built for every item type from the preview size. ChildSelected is copied in
      // because its setter may have run while the borders were still null.
      m_border_top = new Border(BorderType.Top, m_size);
      m_border_bottom = new Border(BorderType.Bottom, m_size);
      m_border_left = new Border(BorderType.Left, m_size);
      m_border_right = new Border(BorderType.Right, m_size);

      m_border_top.ChildSelected = m_child_selected;
      m_border_bottom.ChildSelected = m_child_selected;
      m_border_right.ChildSelected = m_child_selected;
      m_border_left.ChildSelected = m_child_selected;

      //Combine the layouts
      if (m_mode == IRhRdkThumbnailList_Modes.List)
      {
        // Every list item type gets the same three-row frame: top border, then left border,
        // content and right border, then bottom border. Only the middle content differs.
        if (m_item_type == ItemType.Normal || m_item_type == ItemType.SingleContent || m_item_type == ItemType.DropDownItem)
        {
          sl.Rows.Add(new TableRow(new TableCell(m_border_left, false),
                       new TableCell(m_image_text_layout, true),
                       new TableCell(m_border_right, false)
                       ));

          main.Rows.Add(new TableRow(new TableCell(m_border_top)));
          main.Rows.Add(new TableRow(new TableCell(sl)));
          main.Rows.Add(new TableRow(new TableCell(m_border_bottom)));
        }
      }

      if (m_mode == IRhRdkThumbnailList_Modes.List)
      {
        if (m_item_type == ItemType.AssignByLayer || m_item_type == ItemType.AssignByParent)
        {

          sl.Rows.Add(new TableRow(new TableCell(m_border_left, false),
                       new TableCell(m_assignby_table, true),
                       new TableCell(m_border_right, false)
                       ));

          main.Rows.Add(new TableRow(new TableCell(m_border_top)));
          main.Rows.Add(new TableRow(new TableCell(sl)));
          main.Rows.Add(new TableRow(new TableCell(m_border_bottom)));
        }
      }

      if (m_mode == IRhRdkThumbnailList_Modes.List && m_item_type == ItemType.AddButtonItem)
      {
        sl.Rows.Add(new TableRow(new TableCell(m_border_left, false),
                       new TableCell(m_add_button_table, true),
                       new TableCell(m_border_right, false)
                       ));

        main.Rows.Add(new TableRow(new TableCell(m_border_top)));
        main.Rows.Add(new TableRow(new TableCell(sl)));
        main.Rows.Add(new TableRow(new TableCell(m_border_bottom)));
      }

      if (m_mode == IRhRdkThumbnailList_Modes.List)
      {
        if (m_item_type == ItemType.NoContentItem || m_item_type == ItemType.VariesItem)
        {

          sl.Rows.Add(new TableRow(new TableCell(m_border_left, false),
                       new TableCell(m_no_content_layout, true),
                       new TableCell(m_border_right, false)
                       ));

          main.Rows.Add(new TableRow(new TableCell(m_border_top)));
          main.Rows.Add(new TableRow(new TableCell(sl)));
          main.Rows.Add(new TableRow(new TableCell(m_border_bottom)));
        }
      }

      // Fixed grid items add cells without scale flags and put an extra null cell beside each
      // horizontal border. Scalable items let the content column and the middle row scale.
      if (m_mode == IRhRdkThumbnailList_Modes.Grid)
      {
        if (!ScalableGridItem)
        {
          sl.Rows.Add(new TableRow(m_border_left, m_image_text_layout, m_border_right));

          main.Rows.Add(new TableRow(new TableCell(m_border_top, false), null));
          main.Rows.Add(new TableRow(new TableCell(sl)));
          main.Rows.Add(new TableRow(new TableCell(m_border_bottom, false), null));
        }
        else
        {
          sl.Rows.Add(new TableRow(new TableCell(m_border_left, false),
                       new TableCell(m_image_text_layout, true),
                       new TableCell(m_border_right, false)
                       ));

          main.Rows.Add(new TableRow(new TableCell(m_border_top)));
          var sl_tr = new TableRow();
          sl_tr.ScaleHeight = true;
          sl_tr.Cells.Add(sl);
          main.Rows.Add(sl_tr);
          main.Rows.Add(new TableRow(new TableCell(m_border_bottom)));
        }
      }

      // The content layouts that were built start with the system background.
      // SetItemBackgroundColors later switches them on hover or when disabled.
      if (m_no_content_layout != null)
      {
        m_no_content_layout.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
      }

      if(m_add_button_table != null)
      {
        m_add_button_table.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
      }

      if(m_image_text_layout != null)
      {
        m_image_text_layout.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
      }

      // Content is assigned only after all rows are in place.
      Content = main;

      if (m_item_type == ItemType.Normal || m_item_type == ItemType.SingleContent || m_item_type == ItemType.DropDownItem)
      {
        // Setting the tooltip here is what lets the Text setter keep it in step with later
        // renames.
        this.ToolTip = m_name;

        //Setup image events
        m_image.NoteImageClicked += this.ImageNoteItemClick;

        //Setup name label events
        if (this.ItemType == ItemType.Normal)
        {
          // Name-label and tag clicks are wired only for Normal items. The tag drawable exists
          // only in list mode, hence the extra check.
          m_name_text.MouseUp += this.NameLabelClick;
          m_name_text.NoteImageClicked += this.ImageNoteItemClick;
          if (m_mode == IRhRdkThumbnailList_Modes.List)
          {
            m_list_tag_img.MouseUp += this.LitTagItemClick;
          }
        }
        

        // Reapplies the selection passed to the constructor, now that the borders exist to show
        // it.
        this.SetSelected(m_selected);
      }

      if (m_item_type == ItemType.Normal || m_item_type == ItemType.SingleContent || m_item_type == ItemType.DropDownItem)
      {
        // The image, the name column and the right-hand table all route clicks to the private
        // OnMouseUp and double clicks to the panel's own double-click handling.
        m_image.MouseUp += OnMouseUp;
        m_image.MouseDoubleClick += this.OnMouseDoubleClick;
        if (m_name_layout != null)
        {
          m_name_layout.MouseUp += this.OnMouseUp;
          m_name_layout.MouseDoubleClick += this.OnMouseDoubleClick;
        }
        if (m_table != null)
        {
          m_table.MouseUp += this.OnMouseUp;
          m_table.MouseDoubleClick += this.OnMouseDoubleClick;
        }

        if (m_edit_btn != null)
            m_edit_btn.MouseUp += this.OnEditButtonUp;
      }
      // Assign-by rows also route child mouse-ups to the private OnMouseUp, which reacts only to
      // the alternate button.
      if(m_item_type == ItemType.AssignByLayer || m_item_type == ItemType.AssignByParent)
      {
        m_assignby_table.MouseUp += this.OnMouseUp;
      }
    }
    #endregion

    #region Update

    /// <summary>
    /// Copies the in-use flag and color from the thumb data into the image and, in list mode, into
    /// both corners, then invalidates them to redraw. No-content and varies items are skipped.
    /// </summary>
    public void UpdateMarkers()
    {
      if (!(m_item_type == ItemType.NoContentItem || m_item_type == ItemType.VariesItem))
      {

        this.IconImage.InUse = m_thumb_data.InUse;
        this.IconImage.InUseColor = m_thumb_data.InUseColor;
        if (m_mode == IRhRdkThumbnailList_Modes.Grid)
        {
          this.IconImage.Invalidate();
        }

        if (m_mode == IRhRdkThumbnailList_Modes.List)
        {

          m_list_right_top_corner.InUse = m_thumb_data.InUse;
          m_list_right_top_corner.InUseColors = m_thumb_data.InUseColor;

          m_list_right_bottom_corner.InUse = m_thumb_data.InUse;
          m_list_right_bottom_corner.InUseColors = m_thumb_data.InUseColor;

          m_list_right_top_corner.Invalidate();
          m_list_right_bottom_corner.Invalidate();


          this.IconImage.Invalidate();

        }
      }
    }


    /// <summary>
    /// Goes through the Text setter, so the name label and the tooltip update as well.
    /// </summary>
    void UpdateName()
    {
      if (InternalThumbData != null)
      {
        Text = InternalThumbData.Name;
      }
    }

    /// <summary>
    /// In list mode, AddButtonItem is never recolored. Assign-by rows color their table and title.
    /// Other types color the name column, the right-hand table, the image-text layout and the
    /// label, and return early if the name column or table has not been built. In grid mode only
    /// the name label changes. Hover uses AliceBlue with black text, and disabled uses DisabledText
    /// as the background.
    /// </summary>
    void SetItemBackgroundColors()
    {
      if(m_mode == IRhRdkThumbnailList_Modes.List)
      {
        if (Enabled)
        {
          if (m_hover_background)
          {
            if (this.ItemType != ItemType.AddButtonItem)
            {
              if (this.ItemType == ItemType.AssignByLayer || this.ItemType == ItemType.AssignByParent)
              {
                m_assignby_table.BackgroundColor = Eto.Drawing.Colors.AliceBlue;
                m_assignby_title.TextColor = Eto.Drawing.Colors.Black;
              }
              else
              {
                if (m_name_layout == null)
                {
                  return;
                }
                if (m_table == null)
                {
                  return;
                }
                m_name_layout.BackgroundColor = Eto.Drawing.Colors.AliceBlue;
                m_table.BackgroundColor = Eto.Drawing.Colors.AliceBlue;
                m_image_text_layout.BackgroundColor = Eto.Drawing.Colors.AliceBlue;


                m_name_text.TextColor = Eto.Drawing.Colors.Black;
                m_name_text.BackgroundColor = Eto.Drawing.Colors.AliceBlue;
              }
            }
          }
          else
          {
            if (this.ItemType != ItemType.AddButtonItem)
            {

              if (this.ItemType == ItemType.AssignByLayer || this.ItemType == ItemType.AssignByParent)
              {
                m_assignby_table.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
                m_assignby_title.TextColor = Eto.Drawing.SystemColors.ControlText;
              }
              else
              {

                if (m_name_layout == null)
                {
                  return;
                }
                if (m_table == null)
                {
                  return;
                }

                m_name_layout.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
                m_table.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
                m_image_text_layout.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
                m_name_text.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
                m_name_text.TextColor = Eto.Drawing.SystemColors.ControlText;
              }
            }
          }
        }
        else
        {
          if(this.ItemType != ItemType.AddButtonItem)
          {
            if (this.ItemType == ItemType.AssignByLayer || this.ItemType == ItemType.AssignByParent)
            {
              m_assignby_table.BackgroundColor = Eto.Drawing.SystemColors.DisabledText;
              m_assignby_title.TextColor = Eto.Drawing.SystemColors.ControlText;
            }
            else
            {
              if (m_name_layout == null)
              {
                return;
              }
              if (m_table == null)
              {
                return;
              }
              m_name_layout.BackgroundColor = Eto.Drawing.SystemColors.DisabledText;
              m_table.BackgroundColor = Eto.Drawing.SystemColors.DisabledText;
              m_image_text_layout.BackgroundColor = Eto.Drawing.SystemColors.DisabledText;
              m_name_text.BackgroundColor = Eto.Drawing.Colors.Transparent;
              m_name_text.TextColor = Eto.Drawing.SystemColors.ControlText;
            }
          }
        }
      }

      if(m_mode == IRhRdkThumbnailList_Modes.Grid)
      {
        if(m_name_text == null)
        {
          return;
        }
        if (Enabled)
        {
          if (m_hover_background)
          {
            m_name_text.BackgroundColor = Eto.Drawing.Colors.AliceBlue;
            m_name_text.TextColor = Eto.Drawing.Colors.Black;
          }
          else
          {
            m_name_text.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
            m_name_text.TextColor = Eto.Drawing.SystemColors.ControlText;
          }
        }
        else
        {
          m_name_text.BackgroundColor = Eto.Drawing.SystemColors.DisabledText;
          m_name_text.TextColor = Eto.Drawing.SystemColors.ControlText;
        }
      }
    }
    #endregion

    #region Events
    /// <summary>
    /// Re-raises the add button's click through this item's OnAddButtonClicked event, passing this
    /// item as sender.
    /// </summary>
    void AddButtonClicked(object sender, PropertyChangedEventArgs e)
    {
      OnAddButtonClicked(this, e);
    }
    #endregion


    #region Functions

    /// <summary>
    /// Stores the flag and pushes it to each existing border, invalidating each so the selection
    /// frame repaints.
    /// </summary>
    void SetSelected(bool bSelected)
    {
      m_selected = bSelected;

      if (m_border_top != null)
      {
        m_border_top.Selected = bSelected;
        m_border_top.Invalidate();
      }
      if (m_border_bottom != null)
      {
        m_border_bottom.Selected = bSelected;
        m_border_bottom.Invalidate();
      }
      if (m_border_right != null)
      {
        m_border_right.Selected = bSelected;
        m_border_right.Invalidate();
      }
      if (m_border_left != null)
      {
        m_border_left.Selected = bSelected;
        m_border_left.Invalidate();
      }
    }


    #endregion Functions

    #region Mouse events

    /// <summary>
    /// Does nothing when no handler is attached.
    /// </summary>
    void NotifyItemDragDrop(object sender, DragDropEventArgs args)
    {
      if (ItemDragDrop == null)
        return;

      ItemDragDrop(sender, args);
    }

    /// <summary>
    /// Clicking the list tag drawable is reported under the same name as a note-image click.
    /// </summary>
    void LitTagItemClick(object sender, EventArgs e)
    {
      OnItemClicked("NoteImageClick");
    }

    /// <summary>
    /// Translates the image's and label's PropertyName notifications into ItemClicked names. A drag
    /// clears m_control_click and the matching button-up restores it, so the drag does not also
    /// count as an alternate-button click.
    /// </summary>
    void ImageNoteItemClick(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("OnImageAlternateButtonDown") == 0)
      {
        OnItemClicked("OnImageAlternateButtonDown");
      }
      if (e.PropertyName.CompareTo("OnImageAlternateButtonDrag") == 0)
      {
        m_control_click = false;
        OnItemClicked("OnImageAlternateButtonDrag");
      }
      if (e.PropertyName.CompareTo("OnImageAlternateButtonUp") == 0)
      {
        m_control_click = true;
        OnItemClicked("OnImageAlternateButtonUp");
      }
      if (e.PropertyName.CompareTo("NoteImageClick") == 0)
      {
        OnItemClicked("NoteImageClick");
      }

    }

    void NoteImageClick(object sender, MouseEventArgs e)
    {
      OnItemClicked("NoteImageClick");
    }

    /// <summary>
    /// Fires only for the primary button, and only if the item was already selected at mouse down.
    /// The press that first selects the item does not report a name click.
    /// </summary>
    void NameLabelClick(object sender, MouseEventArgs e)
    {
      if (e.Buttons == MouseButtons.Primary)
      {
        if (m_was_selected == true)
        {
          OnItemClicked("NameLabelClick");
        }
      }
    }

    /// <summary>
    /// Overridden with an empty body, so the base size-change handling does not run for this item.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
    }




    /// <summary>
    /// Records the selection state at mouse down for NameLabelClick to read at mouse up. On macOS
    /// the event is marked handled before the base handler runs.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (Selected)
      {
        m_was_selected = true;
      }
      else
      {
        m_was_selected = false;
      }


      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        e.Handled = true;
      }
      base.OnMouseDown(e);
    }

    /// <summary>
    /// Entering turns on the note, which has no effect unless TagsEnabled is true, and the hover
    /// background. Leaving turns both off.
    /// </summary>
    protected override void OnMouseEnter(MouseEventArgs e)
    {
      ShowNote = true;
      HoverBackground = true;
    }
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      ShowNote = false;
      HoverBackground = false;
    }
    /// <summary>
    /// Only add-button and assign-by items report a click from the panel's own mouse-up. Other
    /// types report clicks through the child-control handlers wired in InitializeLayout.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);


      if (m_item_type == ItemType.AddButtonItem)
      {
        OnItemClicked("OnAddItemClicked");
      }
      else if (m_item_type == ItemType.AssignByLayer || m_item_type == ItemType.AssignByParent)
      {
        OnItemClicked("OnAssignByClicked");
      }
    }

    /// <summary>
    /// Marks the event handled, so the edit button's click is reported only as an edit click.
    /// </summary>
    void OnEditButtonUp(object sender, MouseEventArgs e) {
        e.Handled = true;
        OnItemClicked("OnItemEditButtonup");
    }

    /// <summary>
    /// Handles mouse-ups coming from child controls. It reports only alternate-button releases, and
    /// only while no alternate-button drag is in progress on the image.
    /// </summary>
    void OnMouseUp(object sender, MouseEventArgs e)
    {
      if (m_control_click == true)
      { 
        if (e.Buttons == MouseButtons.Alternate)
        {
          e.Handled = true;
          OnItemClicked("OnItemAlternateButtonUp");
        }
      }
    }
    /// <summary>
    /// Forwards a child's double click to the panel's own OnMouseDoubleClick, so the owner sees it
    /// as a double click on this item.
    /// </summary>
    void OnMouseDoubleClick(object sender, MouseEventArgs e)
    {

      this.OnMouseDoubleClick(e);
      //if it is not handled it cause some focus issues with the editor panel and it fussing
      e.Handled = true;
    }

    /// <summary>
    /// Returns the preview size unchanged. It is used for the image, the name column height and the
    /// grid text width.
    /// </summary>
    Eto.Drawing.Size GetImageSize()
    {
      return m_size;
    }

    /// <summary>
    /// Returns without setting an image when either dimension is below 1; for example, a 0 by 64
    /// preview size leaves the image unset.
    /// </summary>
    void SetImageSize()
    {

      int height = m_size.Height;
      int width = m_size.Width;

      if (width < 1 || height < 1)
      {
        return;
      }

      // With no preview bitmap, the image gets a blank 32-bit RGBA bitmap of the preview size.
      // Otherwise it gets a new bitmap built from the preview bitmap. Either way the image control
      // is then sized to the preview size.
      if (m_bit_map == null)
      {
        m_image.Image = new Bitmap(width, height, PixelFormat.Format32bppRgba);
      }
      else
      {
        m_image.Image = new Bitmap(m_bit_map, null, null, ImageInterpolation.Default);
      }

      m_image.Size = new Size(width, height);
    }
    #endregion

    #region OnItemClicked
    /// <summary>
    /// CallerMemberName would supply the calling member's name, but every call here passes an
    /// explicit gesture string, so that string becomes the PropertyName seen by ItemClicked
    /// handlers.
    /// </summary>
    void OnItemClicked([CallerMemberName] string memberName = null)
    {
      if (ItemClicked != null)
      {
        ItemClicked(this, new PropertyChangedEventArgs(memberName));
      }
    }
    #endregion
  }
}
