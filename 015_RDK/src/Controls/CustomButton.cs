/*
 * Draws a small button as three dots in its centre, in the host's text color, with a gray right
 * and bottom edge while the mouse is over it. Colors are read from the RDK utilities at
 * construction and again when Enabled changes. On Windows they are also read when application
 * settings change, through a handler hooked on load and unhooked on unload. Each color change
 * calls Invalidate, so OnPaint redraws through DrawLine.
 */
using System;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.Display;
using Rhino.Collections;
using Eto.Forms;
using Eto.Drawing;
using Rhino;

#pragma warning disable 1591

namespace RDK.Controls
{
  internal class CustomButton : Drawable
  {
    private Color m_text_color;
    private Color m_text_disabled_color;
    private Font m_font;
    private bool m_draw_border = false;
    /// <summary>
    /// Records whether the handler is subscribed, so repeated load or unload events add or remove
    /// it only once.
    /// </summary>
    private bool m_app_settings_hook = false;

    public Font Font
    {
      get { return m_font; }
      set { m_font = value; }
    }

    public CustomButton()
    {
      // DrawLine centres the dots from ClientSize, so a resize keeps them centred.
      Width = 25;
      Height = 25;
      m_text_color = Utilities.RdkUtilities.TextColor_MacWin();
      m_text_disabled_color = Utilities.RdkUtilities.TextDisabledColor_MacWin();
      m_draw_border = false;
      var font = SystemFonts.Default();
    }

    protected override void OnLoadComplete(EventArgs e)
    {
	    base.OnLoadComplete(e);

      if (HostUtils.RunningOnWindows)
      {
        if (!m_app_settings_hook)
        {
          Rhino.RhinoApp.AppSettingsChanged += AppSettingsChanged;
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
          Rhino.RhinoApp.AppSettingsChanged -= AppSettingsChanged;
          m_app_settings_hook = false;
        }
      }
    }

    private void AppSettingsChanged(object sender, EventArgs e)
    {
      Color new_color = Utilities.RdkUtilities.TextColor_MacWin();
      // Invalidates only when a color really differs, so unrelated settings changes cause no
      // repaint.
      if (m_text_color != new_color)
      {
        m_text_color = new_color;
        Invalidate();
      }

      new_color = Utilities.RdkUtilities.TextDisabledColor_MacWin();
      if (m_text_disabled_color != new_color)
      {
        m_text_disabled_color = new_color;
	      Invalidate();
      }
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
	    base.OnEnabledChanged(e);

      // DrawLine reads only m_text_color, so the Enabled state picks which color goes into it.
      if (Enabled)
        m_text_color = Utilities.RdkUtilities.TextColor_MacWin();
      else
        m_text_color = Utilities.RdkUtilities.TextDisabledColor_MacWin();
      Invalidate();
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
	    base.OnMouseLeave(e);

	    if (Enabled)
	    {
        m_draw_border = false;
        Invalidate();
	    }
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
	    base.OnMouseEnter(e);

	    if (Enabled)
	    {
        m_draw_border = true;
        Invalidate();
	    }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
	    base.OnPaint(e);

      DrawLine(e.Graphics);
    }

    internal void DrawLine(Graphics g)
    {
      var bounds = new RectangleF(ClientSize);
      // Integer halves of the client size: for 25 by 25 both are 12, so the 2 by 2 dots sit at x
      // 8, 12 and 16 on row 12.
      int height = ClientSize.Height / 2, width = ClientSize.Width / 2;
      g.FillEllipse(m_text_color, width - 4, height, 2f, 2f);
      g.FillEllipse(m_text_color, width - 0, height, 2f, 2f);
      g.FillEllipse(m_text_color, width + 4, height, 2f, 2f);

      if(m_draw_border )
      {
        // Drawing at Width-1 and Height-1 keeps the one-pixel edges inside the client area.
        g.DrawLine(Colors.Gray, bounds.Width - 1, 0, bounds.Width-1, bounds.Height);
        g.DrawLine(Colors.Gray, 0, bounds.Height-1, bounds.Width, bounds.Height-1);
      }
    }

  }
}
