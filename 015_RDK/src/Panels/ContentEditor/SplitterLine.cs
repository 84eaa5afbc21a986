/*
 * Paints a 3 by 3 divider line with a dot in Rhino's normal border color. On Windows it follows
 * application settings changes: it subscribes to AppSettingsChanged when loading completes and
 * unsubscribes on unload. On each change it re-reads the color and repaints.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.UI;
using System;

namespace RDK.Panels.ContentEditor
{
  class SplitterLine : Drawable
  {
    private bool m_bVertical = true;
    private Color m_color;
    /// <summary>
    /// Records whether the settings handler is attached, so a repeated load or unload neither
    /// subscribes twice nor unsubscribes twice.
    /// </summary>
    bool m_hook;

    public SplitterLine(bool vertical)
    {
      m_bVertical = vertical;
      Size = new Size(3, 3);
      m_color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.NormalBorder).ToEto();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawLine(e.Graphics);
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      if (!m_hook)
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
          RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
        m_hook = true;
      }
    }
    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      if (m_hook)
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
          RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;
        m_hook = false;
      }
    }

    void OnAppSettingsChanged(object sender, EventArgs e)
    {
      m_color = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.NormalBorder).ToEto();
      Invalidate();
    }

    /// <summary>
    /// When m_bVertical is true, it draws a horizontal line at y = 1 across the full width, with a
    /// 3 by 3 dot at the horizontal middle. Otherwise it draws a vertical line at x = 1 down the
    /// full height, with the dot at the vertical middle.
    /// </summary>
    internal void DrawLine(Graphics g)
    {
      if (m_bVertical)
      {
        g.DrawLine(m_color, 0, 1, Width, 1);
        g.FillEllipse(m_color, Width / 2, 0, 3, 3);
      }
      else
      {
        g.DrawLine(m_color, 1, 0, 1, Height);
        g.FillEllipse(m_color, 0, Height / 2, 3, 3);
      }
    }
  }
}
