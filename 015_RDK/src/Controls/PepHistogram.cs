/*
 * Shows a single histogram of the rendering a glare post effect works on, with a grayscale strip
 * and a red white-point marker. UpdateFromPEP stores the post effect and recomputes; ComputeValues
 * asks GetHistogram for one column per pixel of the margin-reduced width, and DrawGraph scales
 * them so the tallest column fills the control's height. A mouse click sets the white point to the
 * clicked fraction of the width, repaints and raises OnWhitepointChangedEvent.
 */
using System;
using System.Collections.Generic;

namespace RDK.Controls
{
  using Color = Eto.Drawing.Color;

  class PepHistogram : Eto.Forms.Drawable
  {
    private List<int> m_aColumns;

    private float m_fRangeMin;
    private float m_fRangeMax = 1.0f;

    private int m_iMargin = 8;

    private bool m_bUseAlpha = true;
    private bool m_bLogarithmic;

    /// <summary>
    /// White point as a fraction of the control width, 0 at the left edge and 1 at the right.
    /// </summary>
    float m_fWhitePoint = 0.9f;

    private bool m_bPhotometric;

    Color m_colGraph = Eto.Drawing.Colors.Black;

    // Event for users to call Invalidate.
    public delegate void WhitepointChangedEventHandler (object sender, EventArgs e);
    /// <summary>
    /// Raised on every mouse down.
    /// </summary>
    public event WhitepointChangedEventHandler OnWhitepointChangedEvent;


    public PepHistogram ()
    {
      m_aColumns = new List<int> ();
    }

    Rhino.Render.RenderingPostEffectGlare m_pep;

    /// <summary>
    /// The columns of the rendering the post effect handed to UpdateFromPEP works on; none before
    /// one is handed.
    /// </summary>
    public virtual int[] GetHistogram (int width, int height, float fMin, float fMax, bool bPhotometric, bool bUseAlpha, bool bLogarithmic)
    {
      if (m_pep == null)
        return new int[0];

      return m_pep.GetHistogram (width, height, fMin, fMax, bPhotometric, bUseAlpha, bLogarithmic);
    }

    /// <summary>
    /// Counts the columns again from the rendering that post effect works on.
    /// </summary>
    public void UpdateFromPEP (Rhino.Render.RenderingPostEffectGlare pep)
    {
      m_pep = pep;
      ComputeValues ();
    }

    protected override void OnMouseDown (Eto.Forms.MouseEventArgs e)
    {
      var rect = new Eto.Drawing.RectangleF (ClientSize);
      // E.g. a click at X 150 in a 300-wide control sets the white point to 0.5.
      m_fWhitePoint = e.Location.X / rect.Width;

      SafeInvalidate ();

      base.OnMouseDown (e);

      // Raised after the repaint request, passing the mouse event arguments as the event data.
      OnWhitepointChangedEvent?.Invoke (this, e);
    }

    public void SafeInvalidate ()
    {
      if (Loaded)
        Invalidate ();
    }

    public void SetUsePhotometricValues (bool bPhotometric)
    {
      m_bPhotometric = bPhotometric;
    }

    public float WhitePoint ()
    {
      return m_fWhitePoint;
    }

    public void SetWhitePoint (float f)
    {
      m_fWhitePoint = f;
      SafeInvalidate ();
    }

    public void Refresh ()
    {
      ComputeValues ();
    }

    private Eto.Drawing.RectangleF GetDrawRect ()
    {
      var rect = new Eto.Drawing.RectangleF (ClientSize);
      rect.Inflate (-m_iMargin, 0);
      return rect;
    }

    /// <summary>
    /// Replaces the columns on every call; before any post effect is set the list ends up empty and
    /// DrawGraph draws nothing.
    /// </summary>
    void ComputeValues ()
    {
      m_aColumns.Clear();

      var rect = GetDrawRect ();
      var grapharray = GetHistogram ((int)rect.Width, (int)rect.Height,
                                     m_fRangeMin, m_fRangeMax,
                                     m_bPhotometric,
                                     m_bUseAlpha,
                                     m_bLogarithmic);
      m_aColumns = new List<int> (grapharray);

      SafeInvalidate ();
    }

    /// <summary>
    /// Largest column, or 0 for an empty list or all-zero columns; DrawGraph treats 0 as nothing to
    /// draw, which also keeps the scale from dividing by zero.
    /// </summary>
    private int GetMaxValue ()
    {
      var max = 0;
      for (var i = 0 ; i < m_aColumns.Count ; i++)
      {
        if (m_aColumns[i] > max)
          max = m_aColumns[i];
      }

      return max;
    }

    public void SetRange (float fMin, float fMax)
    {
      if (m_fRangeMin != fMin || m_fRangeMax != fMax)
      {
        m_fRangeMin = fMin;
        m_fRangeMax = fMax;

        ComputeValues ();
      }
    }

    protected override void OnPaint (Eto.Forms.PaintEventArgs e)
    {
      base.OnPaint (e);

      DrawGraph (e.Graphics);
    }

    internal void DrawGraph (Eto.Drawing.Graphics g)
    {
      if (GetMaxValue () == 0)
        return;

      var parent_size = ClientSize;
      var client = new Eto.Drawing.RectangleF (ClientSize);

      var vertical_scale = parent_size.Height; 	// Vertical scale based on height of parent's window
      var max = GetMaxValue ();
      // Scales so the tallest column spans the full height; e.g. height 100 and max 400 give 0.25,
      // so a column of 200 draws 50 pixels tall.
      var scale = vertical_scale / (double)max;

      // Without photometric values the white-point marker stops 10 pixels short of the bottom,
      // leaving the 8-pixel grayscale strip uncovered.
      if (!m_bPhotometric)
        vertical_scale -= 10;

      g.FillRectangle (Eto.Drawing.SystemColors.WindowBackground, client);

      for (var i = 0 ; i < m_aColumns.Count ; i++)
      {
        g.FillRectangle (Eto.Drawing.Colors.Black, i, client.Height - (float)(m_aColumns[i] * scale), 1, (float)(m_aColumns[i] * scale));

        if (!m_bPhotometric)
        {
          // Gray ramp from black at the left towards white at the right, e.g. column 150 of 300
          // gives 127.
          var c = (int)((double)i / parent_size.Width * 255.0);
          g.FillRectangle (Color.FromArgb (c, c, c, 255), i, client.Height - 8, 1, 8);
        }
      }

      // White-point
      var white_point = (int)(client.Width * m_fWhitePoint);
      // A one-pixel red line at the white-point fraction of the width, e.g. 0.9 of 300 pixels is x
      // 270.
      g.FillRectangle (Color.FromArgb (255, 0, 0, 255), white_point, 0, 1, vertical_scale);
    }
  }
}
