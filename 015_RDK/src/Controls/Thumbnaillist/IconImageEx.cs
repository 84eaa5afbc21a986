/*
 * A focusable Eto Drawable that paints one thumbnail-list item in either List or Thumbnail layout
 * and turns mouse and key input into events. The item can show an image, a name, unit text, a tag
 * icon, tiny status icons, a drop-down arrow and an edit pencil. Painting happens only while IsHot
 * is true. DrawControl then rebuilds the tag, name, edit and tiny-icon hit rectangles that
 * OnMouseMove and OnMouseUp test, so hit testing always follows the last paint. Mouse actions are
 * reported through NoteImageClicked, with the PropertyName of the arguments naming the action.
 * m_allow_drag and m_dragging carry right-button drag state from OnMouseDown through OnMouseMove
 * to OnMouseUp.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.DataSources;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using RDK.Controls.ThumbnailUI;
using static Eto.Forms.Control;

namespace RDK.Controls.Thumbnaillist
{
  using ImageFormat = System.Drawing.Imaging.ImageFormat;
  class IconImageEx : Drawable
  {
    /// <summary>
    /// Raised for every click-like action on the item. Handlers tell the actions apart by
    /// PropertyName, such as "NameLabelClick", "EditClick" or "OnImageAlternateButtonDrag".
    /// </summary>
    public event PropertyChangedEventHandler NoteImageClicked;
    public event PropertyChangedEventHandler DeleteKeyPressed;
    public event PropertyChangedEventHandler ImageLostFocus;

    /// <summary>
    /// Image size used only in List mode, where the image is drawn at (3,3) at this size.
    /// </summary>
    Size m_thumb_size;
    Bitmap m_image;
    string m_unit_text;
    Eto.Drawing.Image m_note_image;
    /// <summary>
    /// List or Thumbnail layout, fixed at construction; it decides which branches of DrawControl
    /// run.
    /// </summary>
    IRhRdkThumbnailList_Modes m_mode;
    /// <summary>
    /// Set by a right-button press, or from the start by the image constructor, and cleared on
    /// right-button release. While it is set, moves with the right button held count as drag steps.
    /// </summary>
    bool m_allow_drag;
    /// <summary>
    /// True from a right-button drag move until the next mouse up, which it causes to be marked
    /// handled.
    /// </summary>
    bool m_dragging;
    string m_name;
    /// <summary>
    /// Hit-test rectangles rebuilt by every DrawControl pass; until the first paint they are
    /// default rectangles.
    /// </summary>
    RectangleF m_tag_rect;
    RectangleF m_name_rect;
    /// <summary>
    /// Parallel lists: tooltip i belongs to rectangle i, and OnMouseMove relies on that pairing.
    /// </summary>
    List<RectangleF> m_tiny_icons_rects;
    List<string> m_tiny_icons_tooltips;
    RectangleF m_edit_rect;

    List<TinyIcon> m_tiny_icons;
    public List<TinyIcon> TinyIcons 
    { 
      get
      {
        return m_tiny_icons;
      }
      set
      { 
        m_tiny_icons = value;
      } 
    }

    Sizes m_size_mode;
    public Sizes SizeMode 
    { 
      get
      {
        return m_size_mode;
      }
      set 
      { 
        m_size_mode = value; 
      } 
    }

    /// <summary>
    /// Pixel heights of the name label strip and of the extra tiny-icon strip used in Small and
    /// Medium sizes. In Thumbnail mode both are taken from the image height.
    /// </summary>
    int m_label_heigth = 20;
    int m_tiny_icon_label_two_heigth = 20;
    /// <summary>
    /// On Windows the colors come from the Rhino theme and the RDK utilities; on other platforms
    /// they come from Eto system colors.
    /// </summary>
    Eto.Drawing.Color m_back_color = HostUtils.RunningOnWindows ? Rhino.UI.ThemeSettings.Content.List.Enabled.Background : SystemColors.ControlBackground;
    Eto.Drawing.Color m_text_color = HostUtils.RunningOnWindows ? RDK.Utilities.RdkUtilities.TextColor() : SystemColors.ControlText;
    /// <summary>
    /// Starting values only; the arrow size is recomputed from the control height each time a
    /// SingleContent item is drawn in List mode.
    /// </summary>
    float m_dropdown_arrow_width = 20;
    float m_dropdown_arrow_height = 16;
    Eto.Drawing.Color m_dropdown_arrow_color = Colors.Gray;

    bool m_thumbViewFocus;
    /// <summary>
    /// When true, a selected item gets a 2 px highlight outline instead of 1 px and a slightly
    /// shifted label and unit text.
    /// </summary>
    public bool ThumbViewFocus
    {
      get
      {
        return m_thumbViewFocus;
      }
      set
      {
        if (m_thumbViewFocus != value)
        {
          m_thumbViewFocus = value;
          Invalidate();
        }
      }
    }

    bool m_IsHot;
    /// <summary>
    /// Gates all painting, because OnPaint draws only while this is true. Setting it to false
    /// requests no repaint.
    /// </summary>
    public bool IsHot
    {
      get
      {
        return m_IsHot;
      }
      set 
      {
        m_IsHot = value;
        if(m_IsHot == true)
          Invalidate();
      }
    }

    /// <summary>
    /// Size of the name rectangle from the last paint; it is zero before painting and in layouts
    /// that do not set it.
    /// </summary>
    public float NameRectWidth
    {
      get
      {
        return m_name_rect.Width;
      }
    }
    public float NameRectHeight
    {
      get
      {
        return m_name_rect.Height;
      }
    }

    RenderContentKind m_kind;
    public RenderContentKind Kind
    {
      get 
      {
        return m_kind;
      }
      set
      {
        if (value != m_kind)
        {
          m_kind = value;
        }
      }
    }
    
    bool m_show_edit_button;
    public bool ShowEditButton
    {
      get
      {
        return m_show_edit_button;
      }
      set
      {
        if (value != m_show_edit_button)
        {
          m_show_edit_button = value;
          Invalidate();
        }
      }
    }
    ItemType m_item_type;
    public ItemType ItemType
    {
      get 
      { 
        return m_item_type; 
      }
      set
      {
        m_item_type = value;
      }
    }
    /// <summary>
    /// Converts the top-left corner of the last painted name rectangle from control to screen
    /// coordinates.
    /// </summary>
    public PointF NameLabelPoint
    { 
      get
      {
        return PointToScreen(new PointF(m_name_rect.X, m_name_rect.Y));
      }
    }
    public Size ThumbSize
    {
      get
      {
        return m_thumb_size; 
      }
      set
      { 
        m_thumb_size = value; 
      }
    }

    /// <summary>
    /// Painting may overwrite this value when NewItemEx.NameFromItemType gives a non-empty name for
    /// the item type.
    /// </summary>
    public string Name
    {
      get 
      { 
        return m_name; 
      }
      set 
      {
        m_name = value;
        Invalidate();
      }
    }
    public Eto.Drawing.Color BackgroundColor
    {
      get
      {
        return m_back_color;
      }
      set
      {
        m_back_color = value;
        Invalidate();
      }
    }
    public Eto.Drawing.Color TextColor
    { 
      get
      {
        return m_text_color;
      }
      set
      {
        m_text_color = value;
        Invalidate();
      }
    }

    bool m_show_label;
    public bool ShowLabel
    {
      get 
      {
        return m_show_label;
      }
      set
      {
        if(value != m_show_label)
        {
          m_show_label = value;
          Invalidate();
        }
      }
    }

    bool m_child_selected;
    public bool ChildSelected
    {
      get
      {
        return m_child_selected;
      }
      set
      {
        if (value != m_child_selected)
        {
          m_child_selected = value;
          Invalidate();
        }
      }
    }

    bool m_selected;
    public bool Selected
    {
      get
      { 
        return m_selected; 
      }
      set
      {
        if (value != m_selected)
        {
          m_selected = value;
          Invalidate();
        }
      }
    }

    bool m_in_use;
    public bool InUse
    {
      get
      {
        return m_in_use;
      }
      set
      {
        if (value != m_in_use)
        {
          m_in_use = value;
          Invalidate();
        }
      }
    }
    /// <summary>
    /// Stored without a repaint. CompareTo is called on the new value, so it must not be null.
    /// </summary>
    public string UnitText
    {
      get 
      { 
        return m_unit_text; 
      }
      set 
      {
        if (value.CompareTo(m_unit_text) != 0)
        {
          m_unit_text = value;
        }
      }
    }

    bool m_draw_note;
    public bool DrawNote 
    { 
      get 
      { 
        return m_draw_note; 
      }
      set
      {
        if (value != m_draw_note)
        {
          m_draw_note = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Stored without a repaint; the change shows at the next paint.
    /// </summary>
    bool m_draw_units;
    public bool DrawUnits
    {
      get
      {
        return m_draw_units;
      }
      set
      {
        if (value != m_draw_units)
        {
          m_draw_units = value;
        }
      }
    }
    /// <summary>
    /// Null assignments are ignored, so once an image is set it cannot be cleared here. A new image
    /// shows at the next repaint.
    /// </summary>
    public Bitmap Image
    { 
      get
      {
        return m_image;
      }
      set
      {
        if (value != m_image && value != null)
        {
          m_image = value;
        }
      }
    }

    /// <summary>
    /// Without an image, dragging starts disallowed and DrawControl draws nothing until Image is
    /// set.
    /// </summary>
    public IconImageEx(IRhRdkThumbnailList_Modes mode) 
    {
      CanFocus = true;
      m_mode = mode;
      m_tiny_icons = new List<TinyIcon>();
      InitializeControls();
    }

    /// <summary>
    /// Items built with an image allow a right-button drag from the start.
    /// </summary>
    public IconImageEx(Bitmap image, IRhRdkThumbnailList_Modes mode )
    {
      CanFocus = true;
      m_image = image;
      m_mode = mode;
      m_tiny_icons = new List<TinyIcon>();
      m_allow_drag = true;
      InitializeControls();
    }

    /// <summary>
    /// One cache field backs both the Mac and the Windows tag icon, so whichever getter runs first
    /// fixes the icon both return afterwards, at 14x14.
    /// </summary>
    private static Icon s_contentTagsIcon;
    private static Icon ContentTagsIconMac => s_contentTagsIcon ?? (s_contentTagsIcon = Icon.FromResource("RDK.Resources.material_tag_icon.png") .WithSize(14, 14));
    private static Icon ContentTagsIconWin => s_contentTagsIcon ?? (s_contentTagsIcon = Icon.FromResource("RDK.Resources.content_tags.ico").WithSize(14, 14));

    /// <summary>
    /// Pencil icons load lazily on first use: 22 px on macOS, 20 px on Windows.
    /// </summary>
    private static Icon s_pencilIconMac;
    private static Icon PencilIconMac => s_pencilIconMac ?? (s_pencilIconMac = Icon.FromResource("RDK.Resources.edit_gray.ico").WithSize(22, 22));

    private static Icon s_pencilIconWin;
    private static Icon PencilIconWin => s_pencilIconWin ?? (s_pencilIconWin = Icon.FromResource("RDK.Resources.pencil.ico").WithSize(20, 20));

    /// <summary>
    /// Chooses the tag icon by platform; on a host that is neither macOS nor Windows, m_note_image
    /// stays null.
    /// </summary>
    void InitializeControls()
    {
      if (HostUtils.RunningOnOSX) 
      {
        m_note_image = ContentTagsIconMac;
      }

      if (HostUtils.RunningOnWindows)
      {
        m_note_image = ContentTagsIconWin;
      }

    }
    /// <summary>
    /// Encodes the image into a new memory stream and rewinds it to position 0 so it can be read at
    /// once; the caller owns the stream.
    /// </summary>
    public static Stream ToStream(System.Drawing.Image image, ImageFormat format)
    {
      var stream = new MemoryStream();
      image.Save(stream, format);
      stream.Position = 0;
      return stream;
    }
    Rectangle RectViewport()
    {
      return new Eto.Drawing.Rectangle(ClientSize);
    }
    /// <summary>
    /// Delete raises DeleteKeyPressed with "OnKeyUp" as the property name.
    /// </summary>
    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);

      if (e.Key == Keys.Delete)
      {
        OnDeleteKeyPressed("OnKeyUp");
      }
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (m_IsHot == true)
        DrawControl(e.Graphics);
    }
    /// <summary>
    /// Paints the item and records hit rectangles and tooltips as it goes. With no image it returns
    /// before resetting them, so the rectangles from the previous paint stay in force.
    /// </summary>
    private void DrawControl(Eto.Drawing.Graphics g)
    {
      if (m_image == null)
        return;

      // Hit data is cleared first so regions from an earlier layout can no longer be clicked.
      m_tag_rect = new RectangleF();
      m_name_rect = new RectangleF();
      m_edit_rect = new RectangleF();
      m_tiny_icons_rects = new List<RectangleF>();
      m_tiny_icons_tooltips = new List<string>();

      var area = new RectangleF(ClientSize);
      var inner_rect = area;
      var sizedpen = new Eto.Drawing.Pen(m_text_color, 1);
      int w = 1;
      // Selected or child-selected items use the highlight color, 2 px wide with view focus and 1
      // px without; other items get a 1 px pen in the text color.
      if (m_selected || m_child_selected)
      {
        int selecetedWidth = ThumbViewFocus ? 2 : 1;
        sizedpen = new Eto.Drawing.Pen(SystemColors.Highlight, selecetedWidth);
        w = selecetedWidth;
      }
      // The inset keeps the outline inside the client area: 2 px per side for a 1 px pen, 1 px for
      // a 2 px pen. A 100x80 client with w = 1 gives a 96x76 inner rectangle.
      if (w == 1)
        inner_rect.Inflate(-2, -2);
      if (w == 2)
        inner_rect.Inflate(-1, -1);

      g.FillRectangle(m_back_color, inner_rect);
      var h = inner_rect.Height;

      // n is the height kept below the image in Thumbnail mode. Medium with a label gives 20 + 20
      // = 40, so an inner height of 96 leaves h = 56 for the image.
      int n = 0;
      if (m_size_mode == Sizes.Medium || m_size_mode == Sizes.Small)
      {
        n += m_tiny_icon_label_two_heigth;
      }
      if (ShowLabel)
      {
        n += m_label_heigth;
      }
      
      if (m_mode == IRhRdkThumbnailList_Modes.Thumbnail)
        h = inner_rect.Height - n;

      if (m_mode == IRhRdkThumbnailList_Modes.Thumbnail)
      {
        if (m_size_mode == Sizes.Medium || m_size_mode == Sizes.Small)
        {
          // Without a label, the tiny-icon strip still needs a separator line along its top.
          if(ShowLabel == false)
            g.DrawLine(Colors.Black, inner_rect.Left, inner_rect.Bottom - n, inner_rect.Right, inner_rect.Bottom - n);
        }
      }

      // List mode draws the image at ThumbSize to the left of the name; Thumbnail mode stretches
      // it over the inner width and height h.
      if (m_mode == IRhRdkThumbnailList_Modes.List)
        g.DrawImage(m_image, 3, 3, ThumbSize.Width, ThumbSize.Height);
      else
        g.DrawImage(m_image, inner_rect.Top, inner_rect.Left, inner_rect.Width, h);

      // Overwriting m_name here means later tooltips and paints also see the substituted name.
      var namefromtype = NewItemEx.NameFromItemType(m_item_type, m_kind); // this is to make sure we show the correct name for Noitem, AddButton, SingleItem, VarriesItem, SignByLayer, AssignByParent
      
      if (RDK.Utilities.RdkUtilities.IsNotEmpty(namefromtype))
      {
        m_name = namefromtype;
      }

      if (m_mode == IRhRdkThumbnailList_Modes.List)
      {
        var font = SystemFonts.Default();
        var size = g.MeasureString(font, m_name);
        var text_height = size.Height;
        var text_width = size.Width;
        int totalheight = ClientSize.Height;
        // text_y is the height left over below the text, and halving it centers the text
        // vertically. For a 40 px control and 16 px text, text_y = 24 and the text top is at 12.
        int text_y = totalheight - (int)text_height;

        if (m_item_type == ItemType.VariesItem ||
            m_item_type == ItemType.NoContentItem)
        {
          // Draw centered name_rect
          float text_x = inner_rect.Width - text_width;
          // When the text is wider than the inner rectangle, x falls back to 3, which halves to
          // 1.5 when drawn.
          if (text_x < 0)
            text_x = 3;
          g.DrawText(font, m_text_color, text_x / 2, text_y / 2, m_name);
        }
        else
        {
          var brush = new SolidBrush(m_text_color);

          // The name starts 15 px right of the thumbnail, and this rectangle is the click area for
          // "NameLabelClick". A narrow control gives a negative width, which skips drawing, but
          // the rectangle is still stored.
          m_name_rect = new RectangleF(ThumbSize.Width + 15, text_y / 2, inner_rect.Width - (ThumbSize.Width + 15), text_height);
          if (m_name_rect.Width >= 0 && m_name_rect.Height >= 0)
          {
            g.DrawText(font, brush, m_name_rect, m_name, Eto.Drawing.FormattedTextWrapMode.Character, Eto.Drawing.FormattedTextAlignment.Left, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
          }
        }
        // Single content items never show the tag or in-use marks. Setting these properties during
        // painting calls Invalidate when they change, which queues one more repaint.
        if (ItemType == ItemType.SingleContent)
        {
          DrawNote = false;
          InUse = false;

          // Arrow height is 30% of the control height capped at 22, and its width is 1.2 times
          // that. For a 40 px control this gives height 12 and width 14.4, placed 31.68 px left of
          // the inner right edge, with its top at y = 15.
          m_dropdown_arrow_height = ClientSize.Height * 0.3f;
          if (m_dropdown_arrow_height > 22)
            m_dropdown_arrow_height = 22;
          m_dropdown_arrow_width = 1.2f * m_dropdown_arrow_height;

          float top = ClientSize.Height - m_dropdown_arrow_height;
          float x = inner_rect.Right - m_dropdown_arrow_width * 2.2f;

          var pt1 = new PointF(x, (top / 2) + 1);
          var pt2 = new PointF(x + m_dropdown_arrow_width, (top / 2) + 1);
          var pt3 = new PointF(x + m_dropdown_arrow_width / 2, (top / 2) + m_dropdown_arrow_height + 1);
          var myPoints = new[] { pt1, pt2, pt3 };
          g.FillPolygon(m_dropdown_arrow_color, myPoints);
          if (ShowEditButton == true)
          {
            // The pencil sits 24 px left of the arrow, and its rectangle becomes the target for
            // "EditClick".
            x = x - 24;
            if (HostUtils.RunningOnOSX)
            {
              var y = ClientSize.Height - PencilIconMac.Height;
              g.DrawImage(PencilIconMac, x, y / 2 + 1);
              m_edit_rect = new RectangleF(x, y / 2 + 1, PencilIconMac.Width, PencilIconMac.Height);
            }
            if (HostUtils.RunningOnWindows)
            {
              var y = ClientSize.Height - PencilIconWin.Height;
              g.DrawImage(s_pencilIconWin, x, y / 2 +1);
              m_edit_rect = new RectangleF(x, y / 2 + 1, PencilIconWin.Width, PencilIconWin.Height);
            }
          }
        }

        if (ItemType == ItemType.DropDownItem)
        {
          DrawNote = false;
        }

        // Total width taken by the tiny icons, so the tag icon can be placed to their left.
        int tinyIcons_width = 0;
        if (TinyIcons != null && TinyIcons.Count > 0) // draw tiny icons (for List mode only)
        {
          int counter = 0;

          int tiny_icon_width = 16;
          foreach (TinyIcon tinyicon in TinyIcons)
          {
            counter++;
            var bitmap = tinyicon.Dib();
            var icon = bitmap.ToEto().WithSize(tiny_icon_width, tiny_icon_width);

            // Icons run right to left in 18 px steps (a 16 px icon plus a 2 px gap): the first at
            // Right - 18, the second at Right - 36.
            var x = inner_rect.Right - (tiny_icon_width + 2) * (counter);
            var y = text_y / 2 + 1;

            g.DrawImage(icon, x, y);
            m_tiny_icons_rects.Add(new RectangleF(x, y , tiny_icon_width, tiny_icon_width));
            m_tiny_icons_tooltips.Add(tinyicon.ToolTip());
          }

          tinyIcons_width = (tiny_icon_width+2) * counter;
        }

        // In List mode the tag icon sits just left of the tiny icons on an AliceBlue patch, and
        // its rectangle becomes the "NoteImageClick" area.
        if (DrawNote == true)// draw the content tag icon
        {
          if (HostUtils.RunningOnOSX)
          {
            g.FillRectangle(Colors.AliceBlue, inner_rect.Right - tinyIcons_width - ContentTagsIconMac.Width, text_y / 2 + 1, ContentTagsIconMac.Width, ContentTagsIconMac.Height);
            g.DrawImage(ContentTagsIconMac, inner_rect.Right - tinyIcons_width - ContentTagsIconMac.Width, text_y / 2 + 1);
            m_tag_rect = new RectangleF(inner_rect.Right - tinyIcons_width - ContentTagsIconMac.Width, text_y / 2 + 1, ContentTagsIconMac.Width, ContentTagsIconMac.Height);
          }
          if (HostUtils.RunningOnWindows)
          {
            g.FillRectangle(Colors.AliceBlue, inner_rect.Right - tinyIcons_width - ContentTagsIconWin.Width, text_y / 2 + 1, ContentTagsIconWin.Width, ContentTagsIconWin.Height);
            g.DrawImage(ContentTagsIconMac, inner_rect.Right - tinyIcons_width - ContentTagsIconWin.Width, text_y / 2 + 1);
            m_tag_rect = new RectangleF(inner_rect.Right - tinyIcons_width - ContentTagsIconWin.Width, text_y / 2 + 1, ContentTagsIconWin.Width, ContentTagsIconWin.Height);
          }
        }
      }

      if (m_mode == IRhRdkThumbnailList_Modes.Thumbnail && ShowLabel == true) //draw Name and/or Icon Notes (where available)
      {
        // The label strip covers the bottom m_label_heigth pixels of the inner rectangle, with its
        // height fixed at 20.
        var label_rect = new RectangleF(new PointF(inner_rect.BottomLeft.X, inner_rect.BottomLeft.Y - m_label_heigth), new SizeF(inner_rect.Width, 20));
        
        g.FillRectangle(m_back_color, label_rect);
        if(ThumbViewFocus == true && Selected == true)
        {
          // For a focused, selected item the strip grows 1 px up and down, so its top separator
          // line moves up by 1 px.
          label_rect.Inflate(0, 1);
        }
          
        g.DrawLine(Colors.Black, label_rect.Left, label_rect.Top, label_rect.Right, label_rect.Top);
        // In Small and Medium sizes a second line marks the top of the tiny-icon strip above the
        // label.
        if(m_size_mode == Sizes.Medium || m_size_mode == Sizes.Small)
          g.DrawLine(Colors.Black, label_rect.Left, label_rect.Top - m_tiny_icon_label_two_heigth, label_rect.Right, label_rect.Top - m_tiny_icon_label_two_heigth);

        var font = Eto.Drawing.SystemFonts.Default();
        int text_width = (int)RDK.Utilities.RdkUtilities.MeasureString(m_name, font).Width;
        int text_height = (int)RDK.Utilities.RdkUtilities.MeasureString(m_name, font).Height;

        // Width kept free at the right of the name for the tag icon, plus 1 px.
        int sepSpace = 1;
        if (DrawNote)
        {
          if (HostUtils.RunningOnOSX)
            sepSpace = sepSpace + ContentTagsIconMac.Width;
          if (HostUtils.RunningOnWindows)
            sepSpace = sepSpace + ContentTagsIconWin.Width;
        }

        // The width is the label's right edge minus the space kept for the tag icon; this
        // rectangle is also the name click area.
        m_name_rect = new RectangleF(label_rect.Left + 2, area.Bottom - m_label_heigth, label_rect.Right - sepSpace, m_label_heigth);

        // Names wider than the label are drawn left-aligned and cut with an ellipsis, and shorter
        // names are centered. For a 96 px label and 60 px text, l = 18.
        if (text_width > label_rect.Width)
        {
          var brush = new SolidBrush(m_text_color);
          g.DrawText(font, brush, m_name_rect, m_name, Eto.Drawing.FormattedTextWrapMode.Character, Eto.Drawing.FormattedTextAlignment.Left, Eto.Drawing.FormattedTextTrimming.CharacterEllipsis);
        }
        else
        {
          int l = ((int)label_rect.Width - text_width) / 2;
          g.DrawText(font, m_text_color, label_rect.Left + l, area.Bottom - m_label_heigth, m_name);
        }

        if (DrawNote == true)// draw the content tag icon
        {
          if (HostUtils.RunningOnOSX)
          {
            // The tag icon is centered vertically in the label, 14 px from its right edge, and its
            // rectangle replaces any earlier tag hit area.
            var y = label_rect.Top + ((label_rect.Height - ContentTagsIconMac.Height) / 2);
            g.FillRectangle(Colors.AliceBlue, label_rect.Right - 14, y, ContentTagsIconMac.Width, ContentTagsIconMac.Height);
            g.DrawImage(ContentTagsIconMac, label_rect.Right - 14, y);
            m_tag_rect = new RectangleF(label_rect.Right - 14, y, ContentTagsIconMac.Width, ContentTagsIconMac.Height);
          }
          if (HostUtils.RunningOnWindows)
          {
            var y = label_rect.Top + ((label_rect.Height - ContentTagsIconWin.Height) / 2);
            g.FillRectangle(Colors.AliceBlue, label_rect.Right - 14, y, ContentTagsIconWin.Width, ContentTagsIconWin.Height);
            g.DrawImage(ContentTagsIconWin, label_rect.Right - 14, y);
            m_tag_rect = new RectangleF(label_rect.Right - 14, y, ContentTagsIconWin.Width, ContentTagsIconWin.Height);
          }
        }
      }
      
      if (m_mode == IRhRdkThumbnailList_Modes.Thumbnail && TinyIcons != null && TinyIcons.Count > 0) // draw tiny icons (for Small and Medium thumbnail mode only)
      {
        int counter = 0;

        int tiny_icon_width = 16;
        // Icons sit just above the bottom of the image area, or of the tiny-icon strip in Small
        // and Medium. For h = 56 in Medium, y = 76 and the icon tops are at 60, or at 58 when the
        // item is focused and selected.
        float y = h;
        if (m_size_mode == Sizes.Small || m_size_mode == Sizes.Medium)
          y += m_tiny_icon_label_two_heigth;
        if (m_thumbViewFocus == true && m_selected == true)
          y = y - 2;

        foreach (TinyIcon tinyicon in TinyIcons)
        {
          counter++;
          var bitmap = tinyicon.Dib();
          var icon = bitmap.ToEto().WithSize(tiny_icon_width, tiny_icon_width);

          var x = inner_rect.Right - (tiny_icon_width + 2) * (counter);
          var y1 = y - tiny_icon_width;

          g.DrawImage(icon, x, y1);
          m_tiny_icons_rects.Add(new RectangleF(x, y1, tiny_icon_width, tiny_icon_width));
          m_tiny_icons_tooltips.Add(tinyicon.ToolTip());
        }
      }

      // Unit text goes at the bottom right with its own background fill, so it stays readable over
      // the image.
      if (DrawUnits == true)
      {
        // This is used in UI list mode only
        var font = Eto.Drawing.SystemFonts.Default();
        var size = g.MeasureString(font, UnitText);
        float text_height = size.Height;
        float text_width = size.Width;

        if (m_mode == IRhRdkThumbnailList_Modes.List)
        {
          // Paint background on the correct location
          g.FillRectangle(m_back_color, area.Width - text_width, area.Height - text_height, text_width, text_height);
          g.DrawText(font, m_text_color, area.Width - text_width, area.Height - text_height, UnitText);
        }
        if (m_mode == IRhRdkThumbnailList_Modes.Thumbnail)
        {
          // Paint background
          if (m_thumbViewFocus == true && m_selected == true)
          {
            // Where the unit text sits in Thumbnail mode depends on whether the item is drawn
            // focused and selected; otherwise it moves 2 px right and down.
            g.FillRectangle(m_back_color, inner_rect.Width - text_width, h - text_height, text_width, text_height);
            g.DrawText(font, m_text_color, inner_rect.Width - text_width, h - text_height, UnitText);
          }
          else
          {
            g.FillRectangle(m_back_color, inner_rect.Width - text_width + 2, h - text_height + 2, text_width, text_height);
            g.DrawText(font, m_text_color, inner_rect.Width - text_width + 2, h - text_height + 2, UnitText);
          }
        }
      }
      
      // A child-selected item gets a dashed border of 10 px dashes every 20 px along each edge
      // instead of a solid outline.
      if (m_child_selected == true)
      {
        int x = (int)inner_rect.Left;
        while (x < inner_rect.Width)
        {
          g.DrawLine(sizedpen, x, inner_rect.Top, x + 10, inner_rect.Top);
          x = x + 20;
        }

        x = (int)inner_rect.Left;
        while (x < inner_rect.Width)
        {
          g.DrawLine(sizedpen, x, inner_rect.Bottom - 1, x + 10, inner_rect.Bottom - 1);
          x = x + 20;
        }

        int y = (int)inner_rect.Top;
        while (y < inner_rect.Height)
        {
          g.DrawLine(sizedpen, inner_rect.Left, y, inner_rect.Left, y + 10);
          y = y + 20;
        }

        y = (int)inner_rect.Top;
        while (y < inner_rect.Height)
        {
          g.DrawLine(sizedpen, inner_rect.Right - 1 , y, inner_rect.Right - 1, y + 10);
          y = y + 20;
        }
      }
      else
      {
        // Shrinking by 1 px keeps the right and bottom edges of the solid outline inside the inner
        // rectangle.
        var r = inner_rect;
        r.Height = r.Height - 1;
        r.Width = r.Width - 1;
        g.DrawRectangle(sizedpen, r);
      }
        
    }
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // Presses to the right of the image's own width plus a 3 px margin are ignored when an image
      // is set.
      if (m_image != null && e.Location.X > m_image.Width + 3)
        return;
      
      // Every press clears dragging; only a later right-button move sets it again.
      m_dragging = false;

      if (e.Buttons == MouseButtons.Alternate)
      {
        // The add, no-content and varies items have no preview to drag; the single content
        // editor's item turns its preview by a right-button drag.
        if (m_item_type != ItemType.AddButtonItem &&
            m_item_type != ItemType.NoContentItem &&
            m_item_type != ItemType.VariesItem)
        {
          // A Shift + right press neither reports the press nor enables dragging.
          if (e.Modifiers.HasFlag(Keys.Shift) == false)
          {
            OnNoteImageCliked("OnImageAlternateButtonDown");
            m_allow_drag = true;
          }
        }

        if (HostUtils.RunningOnOSX)
          e.Handled = true;
      }

      // A primary press is reported for every item type, including add and no-content items.
      if(e.Buttons == MouseButtons.Primary)
      {
        OnNoteImageCliked("OnImagePrimaryButtonDown");
      }
    }
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      // Each move with the right button held after an allowed press reports one drag step, so
      // handlers get a stream of "OnImageAlternateButtonDrag" events.
      if (e.Buttons == MouseButtons.Alternate)
      {
        if (m_allow_drag == true)
        {
          m_dragging = true;
          OnNoteImageCliked("OnImageAlternateButtonDrag");
        }
      }

      // A tiny icon under the cursor supplies the tooltip, and if rectangles overlap the last
      // match wins. Otherwise the tooltip falls back to the name, or to an empty string when there
      // is no name.
      bool tooltipset = false;
      if (m_tiny_icons_rects != null && m_tiny_icons_rects.Count > 0)
      {
        for (int i = 0; i < m_tiny_icons_rects.Count; i++)
        {
          if (m_tiny_icons_rects[i].Contains(e.Location))
          {
            this.ToolTip = m_tiny_icons_tooltips[i];
            tooltipset = true;
          }
        }
      }
      if (tooltipset == false)
      {
        if (ToolTip == null)
        {
          this.ToolTip = m_name == null ? "" : m_name;
        }
        if (m_name != null && this.ToolTip.Equals(m_name) == false)
        {
          this.ToolTip = m_name;
        }
      }
    }

    /// <summary>
    /// One release can raise several events in order: tag click, name click, edit click, then the
    /// generic button-up event.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      // A release that ends a drag is marked handled.
      if (m_dragging == true)
        e.Handled = true;

      
      if (DrawNote == true)
      {
        if (m_tag_rect.Contains(e.Location))
        {
          OnNoteImageCliked("NoteImageClick");
        }
      }
      // Assign-by-layer and assign-by-parent items never report name clicks.
      if (m_item_type != ItemType.AssignByLayer && 
         m_item_type != ItemType.AssignByParent) // AssignTo group
      {
        if (m_name_rect.Contains(e.Location) && e.Buttons == MouseButtons.Primary)
        {
          OnNoteImageCliked("NameLabelClick");
        }
      }
      if(e.Buttons == MouseButtons.Primary)
      {
        if(m_edit_rect.Contains(e.Location) && e.Buttons == MouseButtons.Primary)
        {
          OnNoteImageCliked("EditClick");
        }
      }
      
      if (e.Buttons == MouseButtons.Alternate)
      {
        OnNoteImageCliked("OnImageAlternateButtonUp");
        // A right release withdraws drag permission until the next right press without Shift.
        m_allow_drag = false;
      }

      if (e.Buttons == MouseButtons.Primary)
      {
        OnNoteImageCliked("OnImagePrimaryButtonUp");
      }

      m_dragging = false;
    }

    /// <summary>
    /// These helpers are always called with an explicit string, so that string, not the caller's
    /// name, becomes PropertyName.
    /// </summary>
    void OnImageLostFocus([CallerMemberName] string memberName = null)
    {
      if (ImageLostFocus != null)
        ImageLostFocus(this, new PropertyChangedEventArgs(memberName));
    }
    void OnDeleteKeyPressed([CallerMemberName] string memberName = null)
    {
      if(DeleteKeyPressed != null) 
        DeleteKeyPressed(this, new PropertyChangedEventArgs(memberName));
    }
    void OnNoteImageCliked([CallerMemberName] string memberName = null)
    {
      if (NoteImageClicked != null)
        NoteImageClicked(this, new PropertyChangedEventArgs(memberName));
    }
    /// <summary>
    /// Losing focus raises ImageLostFocus with "OnLostFocus" as the property name.
    /// </summary>
    protected override void OnLostFocus(System.EventArgs e)
    {
      base.OnLostFocus(e);
      OnImageLostFocus("OnLostFocus");
    }
  }
}
