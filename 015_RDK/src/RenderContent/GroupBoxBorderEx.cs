/*
 * Paints one side of a group-box frame as a Drawable, chosen by the GroupBoxBorderTypeEx passed
 * in: a top strip draws a title, rounded corners, line segments and a small remove button with an
 * X; a bottom strip draws a line with rounded corners; left and right strips are filled with the
 * border colour. Mouse moves toggle a highlight on the remove button, and a mouse-up inside it
 * raises PropertyChanged with "RemoveButtonClick". The button rectangle is recomputed on each
 * paint of a top strip, and the mouse handlers test against whatever was last painted. On Windows
 * the text colour follows application settings changes while the control is loaded.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime;


using RDK.Utilities;
using Rhino;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;



#pragma warning disable 612




namespace RDK.RenderContent
{
  internal class GroupBoxBorderEx : Eto.Forms.Drawable, INotifyPropertyChanged
  {
    public string Text;
    /// <summary>
    /// The setter repaints so a new colour shows at once.
    /// </summary>
    public Color TextColor
    {
      get
      {
        return m_text_color;
      }
      set
      {
        m_text_color = value;
        this.Invalidate();
      }
    }
    /// <summary>
    /// Static, so shared by every instance and by the group box that sizes its strips from them.
    /// </summary>
    public static float LeftRightBorderWidth = 1f;
    public static float TopBottomBorderHeigth = 16f;
    public Font Font;
    GroupBoxBorderTypeEx m_type;

    /// <summary>
    /// Hit-test area of the remove button in client coordinates; it is set only when a top strip
    /// paints.
    /// </summary>
    RectangleF m_remove_btn;

    bool m_bHighlightRemoveButton;

    Color m_text_color;

    /// <summary>
    /// Computed on each read: on macOS, the control text colour at 12.5% alpha; elsewhere the Rhino
    /// paint manager's expander tab border colour, rebuilt from its red, green and blue so the
    /// result is opaque.
    /// </summary>
    public Color BorderColor
    {
      get
      {
        if (HostUtils.RunningOnOSX)
        {
          return new Color(SystemColors.ControlText, 0.125f);
        }

        var rgb = UnsafeNativeMethods.CRhinoUiPaintManager_DrawExpanderHeaderDefaultColor(UnsafeNativeMethods.PaintManagerExpanderHeaderDefaultColorPart.TabBorder);
        var system_color = System.Drawing.Color.FromArgb(rgb);

        return Color.FromArgb(system_color.R, system_color.G, system_color.B);
      }
    }


    public GroupBoxBorderEx(GroupBoxBorderTypeEx type)
    {
      TextColor = RdkUtilities.TextColor_MacWin();
      Font = SystemFonts.Default();
      Text = "";
      m_type = type; 

    }


    /// <summary>
    /// Tracks whether AppSettingsChanged is attached, so repeated loads don't subscribe twice and
    /// unload only detaches what was attached.
    /// </summary>
    bool m_app_settings_hook = false;


    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      //add hook to watch for changes in GUI style for more accurate GUI text rendering colors
      if (HostUtils.RunningOnWindows)
      {
        if (!m_app_settings_hook)
        {
          RhinoApp.AppSettingsChanged += AppSettingsChanged;
          m_app_settings_hook = true;
        }
      }
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      if (HostUtils.RunningOnWindows)
      {
        if (m_app_settings_hook)
        {
          // Detaching on unload stops the application-wide event from holding this control.
          RhinoApp.AppSettingsChanged -= AppSettingsChanged;
          m_app_settings_hook = false;
        }
      }
    }

    void AppSettingsChanged(object sender, EventArgs e)
    {
      var color = RdkUtilities.TextColor();

      // Assigns only on a real change, since the setter repaints.
      if (TextColor != color)
      {
        TextColor = color;
      }
    }

    public override bool Enabled
    {
      set
      {
        // An unchanged value returns early and skips the repaint.
        if (base.Enabled == value)
        {
          return;
        }

        base.Enabled = value;

        Invalidate();
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      // Repaints only when the pointer enters or leaves the button, not on every move inside it.
      if (m_remove_btn.Contains(e.Location))
      {
        if (!m_bHighlightRemoveButton)
        {
          m_bHighlightRemoveButton = true;
          Invalidate();
        }

        return;
      }
      else if (m_bHighlightRemoveButton)
      {
        m_bHighlightRemoveButton = false;
        Invalidate();
      }

    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);

      // Fires on release inside the button; where the press began is not checked.
      if (m_remove_btn.Contains(e.Location))
      {
        //mark the group box for removal event here
        this.OnPropertyChanged("RemoveButtonClick");
      }

    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      // Leaving the control always clears the highlight, covering a pointer that exits straight
      // from the button.
      m_bHighlightRemoveButton = false;
      Invalidate();
    }


    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);


      DrawText(e.Graphics);
    }

    internal void DrawText(Graphics g)
    {
      RectangleF rect_abs = new RectangleF(ClientSize);

      float remove_btn_size_limit = 20f;

      float border_width = 0f;

      Color clr = BorderColor;

      // Half the 16-unit strip height, so 8: lines run along y = 8 and the corner arcs have radius
      // 8.
      border_width = TopBottomBorderHeigth / 2.0f;

      if (m_type == GroupBoxBorderTypeEx.Top)
      {
        SizeF text_size = g.MeasureString(Font, Text);

        float text_Height = text_size.Height;
        float text_width = text_size.Width;

        float remove_btn_margin = 2;


        //let remove the button height and width from the border
        float remove_width = Height - 1;
        // The button is square and one less than the control height: 15 for a 16-high strip.
        float remove_height = Height - 1;

        float text_margin1 = remove_btn_size_limit;

        float text_margin2 = 5;

        // Text starts at x = 8 + 20 = 28; the left line runs from x = 8 to 28 - 5 = 23, and the
        // right line starts 5 past the end of the text.
        float xText = border_width + text_margin1;
        float xText2 = xText + text_width;

        // Centres the text and the button on the line at y = 8; the button top is 8 - 15 / 2 =
        // 0.5.
        float yText = border_width - text_Height / 2f;
        float ybutton = border_width - remove_height / 2f;

        g.DrawText(Font, TextColor, xText, yText, Text);

        //draw left
        g.DrawLine(clr, border_width, border_width, xText - text_margin2, rect_abs.Height - border_width);

        //draw right
        g.DrawLine(clr, xText2 + text_margin2, border_width, rect_abs.Width - border_width - remove_btn_size_limit - remove_btn_margin, rect_abs.Height - border_width);

        //draw right section of top border
        g.DrawLine(clr, rect_abs.Width - border_width - remove_btn_size_limit + remove_width + remove_btn_margin, border_width, rect_abs.Width - border_width, rect_abs.Height - border_width);


        //add the remove button  here
        m_remove_btn = new RectangleF(rect_abs.Width - border_width - remove_btn_size_limit, ybutton, remove_width, remove_height);

        // For width W the button spans x = W - 28 to W - 13, leaving 2-unit gaps to the right line
        // ending at W - 30 and to the short segment from W - 11 to W - 8.
        if (m_bHighlightRemoveButton == false)
        {
          g.FillRectangle(SystemColors.Control, m_remove_btn);
        }
        else
        {
          g.FillRectangle(SystemColors.Highlight, m_remove_btn);
        }

        //draw the x button

        float offset = 3;

        // Two diagonals inset 3 units from the button corners form the X, drawn in black whatever
        // the theme.
        g.DrawLine(Colors.Black, m_remove_btn.TopRight.X - offset, +m_remove_btn.TopRight.Y + offset, m_remove_btn.BottomLeft.X + offset, m_remove_btn.BottomLeft.Y - offset);

        g.DrawLine(Colors.Black, m_remove_btn.BottomRight.X - offset, +m_remove_btn.BottomRight.Y - offset, m_remove_btn.TopLeft.X + offset, m_remove_btn.TopLeft.Y + offset);




        //Draw corner arcs

        RectangleF rect = new RectangleF(0, border_width,
          2 * border_width, 2 * border_width);


        // The arc box sits at (0, 8) and is 16 by 16; sweeping 90° from 180° gives its upper-left
        // quarter, which meets the top line at (8, 8).
        g.DrawArc(clr, rect, 180, 90);

        // This box also subtracts LeftRightBorderWidth (1), which puts its right edge at W - 1.
        RectangleF rect2 = new RectangleF(rect_abs.Width - border_width * 2 - LeftRightBorderWidth, border_width,
          2 * border_width, 2 * border_width);

        g.DrawArc(clr, rect2, 270, 90);
      }

      if (m_type == GroupBoxBorderTypeEx.Bottom)
      {
        //draw bottom border section
        g.DrawLine(clr, border_width, border_width, rect_abs.Width - border_width, rect_abs.Height - border_width);

        //Draw corner arcs

        RectangleF rect = new RectangleF(0, rect_abs.Height - 3 * border_width,
          2 * border_width, 2 * border_width);


        //draw lower left corner
        g.DrawArc(clr, rect, 90, 90);


        RectangleF rect2 = new RectangleF(rect_abs.Width - border_width * 2 - LeftRightBorderWidth, rect_abs.Height - 3 * border_width,
          2 * border_width, 2 * border_width);

        g.DrawArc(clr, rect2, 0, 90);
      }

      if (m_type == GroupBoxBorderTypeEx.Right || m_type == GroupBoxBorderTypeEx.Left)
      {
        // Side strips are solid fills of the whole client area in the border colour.
        g.FillRectangle(clr, rect_abs);
      }


    }

    /// <summary>
    /// event notification
    /// </summary>
    /// <param name="memberName"></param>
    protected void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      // Raising is skipped when nothing has subscribed.
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(memberName));
      }
    }


    public event PropertyChangedEventHandler PropertyChanged;


  }




}
