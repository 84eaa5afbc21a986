/*
 * Draws a four-row search menu (names, tags, notes, info), each row an icon plus a localized
 * label, and turns pointer and keyboard input into ContextMenuEvent notifications. Row rectangles
 * are rebuilt from the control width whenever the size changes. Mouse movement records which
 * rectangle is under the cursor and repaints, and painting highlights that rectangle. A click
 * reports the row it landed on, and typed text is reported as a name search carrying the text.
 * Painting also grows the parent form when the measured labels do not fit.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System;

namespace RDK.Controls.BreadCrumb
{
  using ApplicationSettings = Rhino.ApplicationSettings;
  class ContextMenuDrawable : Drawable
  {
    /// <summary>
    /// Hit and highlight rectangles for the four rows, stacked top to bottom at multiples of
    /// item_height and spanning the full control width; InitializeLayout rebuilds them.
    /// </summary>
    RectangleF item_rect1;
    RectangleF item_rect2;
    RectangleF item_rect3;
    RectangleF item_rect4;

    /// <summary>
    /// Form that hosts this control; Draw resizes it rather than this control when the labels need
    /// more room.
    /// </summary>
    Form _parent;

    public delegate void ContextMenuEventHandler(object sender, ContextMenuEvent e);

    public event ContextMenuEventHandler OnContextMenuEvent;

    public Color BackColor { get; set; }

    public bool AlwaysUseHoverColor { get; set; }

    public Color TextColor
    {
      get
      {
        return m_text_color;
      }
      set
      {
        if (m_text_color != value)
        {
          m_text_color = value;
          Invalidate();
        }
      }
    }

    Color m_text_color = SystemColors.ControlText;

    string search_names_text = Localization.LocalizeString("Search names", 74);
    string search_tags_text = Localization.LocalizeString("Search tags", 77);
    string search_notes_text = Localization.LocalizeString("Search notes", 79);
    string search_info_text = Localization.LocalizeString("Search info", 85);

    Image search_names_image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_searchByNameSvg, new Size(16, 16));
    Image search_tags_image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_searchByTagsSvg, new Size(16, 16));
    Image search_notes_image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_searchByNotesSvg, new Size(16, 16));
    Image search_info_image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_infoSvg, new Size(16, 16));

    /// <summary>
    /// Row pitch in pixels, shared by layout, hit testing and drawing; four rows give the initial
    /// height of 80.
    /// </summary>
    int item_height = 20;

    /// <summary>
    /// One of the row rectangles while the pointer is over a row, otherwise Empty so that no row is
    /// highlighted.
    /// </summary>
    RectangleF rect_under_cursor = RectangleF.Empty;

    public ContextMenuDrawable(Form parent)
    {
      // A start width of 20 covers only the icon column; Draw widens the parent once the text is
      // measured.
      Width = 20;
      Height = 4 * item_height;
      _parent = parent;
      CanFocus = true;
      InitializeLayout();
      // Taking focus lets OnTextInput receive typed characters without a prior click.
      Focus();
    }

    void InitializeLayout()
    {
      item_rect1 = new RectangleF(0f, 0f, Width, item_height);
      item_rect2 = new RectangleF(0f, item_height, Width, item_height);
      item_rect3 = new RectangleF(0f, 2 * item_height, Width, item_height);
      item_rect4 = new RectangleF(0f, 3 * item_height, Width, item_height);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // The rows must be rebuilt because their width is copied from Width at layout time.
      InitializeLayout();
      Invalidate();
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      Invalidate();
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      Invalidate();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      // Checks the rows in order and stops at the first hit. It repaints only when the cursor
      // moves to a different row, so motion inside one row causes no redraw. A point outside every
      // row leaves the previous highlight in place until the pointer leaves the control.
      foreach (RectangleF rect in new RectangleF[] { item_rect1, item_rect2, item_rect3, item_rect4 })
      {
        if (rect.Contains(e.Location))
        {
          if (rect != rect_under_cursor)
          {
            rect_under_cursor = rect;
            Invalidate();
          }
          break;
        }
      }
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      rect_under_cursor = RectangleF.Empty;
      Invalidate();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
    }

    protected override void OnTextInput(TextInputEventArgs e)
    {
      base.OnTextInput(e);
      ContextMenuEvent menuEvent = new ContextMenuEvent();
      menuEvent.Type = ContextMenuEventType.name;
      // Keyboard input always becomes a name search whose Key is the typed text.
      menuEvent.Key = e.Text;
      OnContextMenuEvent(this, menuEvent);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      ContextMenuEvent menuEvent = new ContextMenuEvent();
      // When the point is in none of the rows, Type keeps its default value, name, and the event
      // is still raised with an empty Key.
      if (item_rect1.Contains(e.Location))
        menuEvent.Type = ContextMenuEventType.name;
      else if (item_rect2.Contains(e.Location))
        menuEvent.Type = ContextMenuEventType.tags;
      else if (item_rect3.Contains(e.Location))
        menuEvent.Type = ContextMenuEventType.notes;
      else if (item_rect4.Contains(e.Location))
        menuEvent.Type = ContextMenuEventType.info;

      OnContextMenuEvent(this, menuEvent);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Draw(e);
    }

    internal void Draw(PaintEventArgs e)
    {
      Graphics graphics = e.Graphics;
      Color hoverColor = ApplicationSettings.AppearanceSettings.GetPaintColor((ApplicationSettings.PaintColor)19).ToEto();
      Font font = SystemFonts.Default();

      float maxWidth = 0f;
      float maxHeight = 0f;
      // The widest and tallest labels decide whether the menu fits.
      foreach (string text in new string[] { search_names_text, search_tags_text, search_notes_text, search_info_text })
      {
        SizeF size = graphics.MeasureString(font, text);
        if (size.Width > maxWidth)
          maxWidth = size.Width;
        if (size.Height > maxHeight)
          maxHeight = size.Height;
      }

      // Adds 20 for the icon column. For example, a widest label of 100 gives 120, and if this
      // control is narrower than that the parent becomes 125 wide.
      float neededWidth = maxWidth + 20f;
      if (Width < neededWidth)
        _parent.Width = (int)neededWidth + 5;

      // The height check uses four text heights, not item_height. For example, a label height of
      // 15 needs 60, which the initial 80 already covers.
      float neededHeight = maxHeight * 4f;
      if (Height < neededHeight)
        _parent.Height = (int)neededHeight + 5;

      // The highlight is filled first so the icons and text are drawn over it.
      graphics.FillRectangle(hoverColor, rect_under_cursor);

      graphics.DrawImage(search_names_image, 0f, 0f, 16f, 16f);
      graphics.DrawImage(search_tags_image, 0f, item_height, 16f, 16f);
      graphics.DrawImage(search_notes_image, 0f, 2 * item_height, 16f, 16f);
      graphics.DrawImage(search_info_image, 0f, 3 * item_height, 16f, 16f);

      Color textColor = ThemeSettings.Content.Text.Enabled;
      graphics.DrawText(SystemFonts.Default(), textColor, 20f, 0f, search_names_text);
      graphics.DrawText(SystemFonts.Default(), textColor, 20f, item_height, search_tags_text);
      graphics.DrawText(SystemFonts.Default(), textColor, 20f, 2 * item_height, search_notes_text);
      graphics.DrawText(SystemFonts.Default(), textColor, 20f, 3 * item_height, search_info_text);
    }
  }
}
