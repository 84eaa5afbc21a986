/*
 * Draws a 3-pixel divider line with a small dot at its middle, in the theme's normal border
 * colour. On Windows it listens for app settings changes while loaded, rereads the colour and
 * repaints. The m_hook flag pairs each subscription made in OnLoadComplete with one removal in
 * OnUnLoad.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.ApplicationSettings;
using Rhino.Runtime;
using Rhino.UI;

namespace RDK.Controls
{
  class SplitterLine : Drawable
  {
    private readonly bool m_bVertical = true;
    private Color m_color;
    private bool m_hook;

    public SplitterLine(bool vertical)
    {
      m_bVertical = vertical;
      Size = new Size(3, 3);
      m_color = AppearanceSettings.GetPaintColor(PaintColor.NormalBorder).ToEto();
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      // The flag keeps repeated load events from subscribing the handler more than once.
      if (!m_hook)
      {
        if (HostUtils.RunningOnWindows)
        {
          Rhino.RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
        }
        m_hook = true;
      }
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      if (m_hook)
      {
        if (HostUtils.RunningOnWindows)
        {
          Rhino.RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;
        }
        m_hook = false;
      }
    }

    /// <summary>
    /// Rereads the border colour and calls Invalidate, so OnPaint draws again with the new colour.
    /// </summary>
    void OnAppSettingsChanged(object sender, EventArgs e)
    {
      m_color = AppearanceSettings.GetPaintColor(PaintColor.NormalBorder).ToEto();
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Draw(e.Graphics);
    }

    internal void Draw(Graphics g)
    {
      // With the flag set, the line runs across the full width at y = 1. For Width 100 it goes
      // from (0,1) to (100,1), with a 3x3 dot whose left edge is at x = 50.
      if (m_bVertical)
      {
        g.DrawLine(m_color, 0, 1, Width, 1);
        g.FillEllipse(m_color, Width / 2, 0, 3, 3);
      }
      else
      {
        // Otherwise the line runs down the full height at x = 1, with the dot's top edge at Height
        // / 2.
        g.DrawLine(m_color, 1, 0, 1, Height);
        g.FillEllipse(m_color, 0, Height / 2, 3, 3);
      }
    }
  }
}
