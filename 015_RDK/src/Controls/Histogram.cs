/*
 * Abstract base for a control that draws one or more overlaid histograms, each in its own color. A
 * subclass implements GetHistogram to return one column height per pixel of drawing width for a
 * given graph index; ComputeValues asks for every graph and stores the results, and OnPaint draws
 * them as one-pixel vertical bars rising from the bottom. Range, photometric, alpha and
 * logarithmic settings reach GetHistogram only when ComputeValues runs, which SetRange, SetGamma
 * and Refresh trigger.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;


namespace RDK.Controls
{
  abstract class Histogram : Drawable
  {
    /// <summary>
    /// One list of column heights per graph, kept index-aligned with m_graph_colors by AddGraph.
    /// </summary>
    readonly List<List<int>> m_graph_data;
    readonly List<Color> m_graph_colors;

    float m_fRangeMin;
    float m_fRangeMax = 1f;
    float m_fGamma = 1f;

    int m_iMargin = 8;

    bool m_bUseAlpha = true;
    bool m_bLogarithmic;
    bool m_bPhotometric;

    public Histogram ()
    {
      m_graph_data = new List<List<int>> ();
      m_graph_colors = new List<Color> ();
    }


    void SafeInvalidate ()
    {
      if (Loaded)
        Invalidate ();
    }

    void ComputeValues ()
    {
      // Until the control is loaded, visible and has a non-empty size, the stored values stay as
      // they were and nothing is repainted.
      if (Bounds.IsZero || Bounds.IsEmpty || !Loaded || !Visible)
        return;

      if (m_graph_data.Count <= 0)
        return;

      foreach (var list in m_graph_data)
        list.Clear ();

      var rect = GetDrawRect ();
      for (var i = 0 ; i < m_graph_data.Count ; i++)
      {
        // Width and height come from the draw rect, so a 300-pixel client asks for 284 columns,
        // leaving 8 pixels of margin on each side.
        var values = GetHistogram ((int)rect.Width, (int)rect.Height, m_fRangeMin, m_fRangeMax, (uint)i, m_bPhotometric, m_bUseAlpha, m_bLogarithmic);
        m_graph_data[i] = new List<int> (values);
      }

      SafeInvalidate ();
    }

    public abstract int[] GetHistogram (int width, int height, float fMin, float fMax, uint graph, bool bPhotometric, bool bUseAlpha, bool bLogarithmic);

    RectangleF GetDrawRect ()
    {
      var rect = new RectangleF (ClientSize);
      rect.Inflate (-m_iMargin, 0);
      return rect;
    }

    protected override void OnPaint (PaintEventArgs e)
    {
      base.OnPaint (e);

      DrawGraph (e.Graphics);
    }

    internal void DrawGraph (Graphics g)
    {
      var rect = GetDrawRect ();
      var client = new RectangleF (ClientSize);

      // Background color
      g.FillRectangle (Color.FromArgb (230, 230, 230, 255), client);

      // White color
      g.FillRectangle (Enabled ? Color.FromRgb (0xffffff) : Color.FromRgb (0xf0ecea), rect);

      // Park the graph bases at the bottom of the drawing rectangle
      var bottom = rect.Height;

      // Value j becomes a bar one pixel wide at rect.Left + j, value pixels tall; later graphs
      // paint over earlier ones, and a disabled control grays every bar.
      for (var i = 0 ; i < m_graph_data.Count ; i++)
      {
        var lvalues = m_graph_data[i];
        var drawColor = m_graph_colors[i];

        for (var j = 0 ; j < lvalues.Count ; j++)
        {
          var value = lvalues[j];
          g.FillRectangle (Enabled ? drawColor : Color.FromRgb (0xa0a0a0), j + rect.Left, bottom - value, 1, value);
        }
      }

      // Draw the graph border lines
      const float lineWidth = 1f;
      g.DrawLine (Colors.DarkGray, client.TopLeft, client.TopRight);
      g.DrawLine (Colors.DarkGray, new PointF (client.BottomLeft.X, client.BottomLeft.Y - lineWidth), new PointF (client.BottomRight.X, client.BottomRight.Y - lineWidth));
      g.DrawLine (Colors.DarkGray, client.TopLeft, client.BottomLeft);
      g.DrawLine (Colors.DarkGray, new PointF (client.TopRight.X - lineWidth, client.TopRight.Y), new PointF (client.BottomRight.X - lineWidth, client.BottomRight.Y));
    }

    public void SetRange (float fMin, float fMax, bool update = true)
    {
      // Exact float comparison: an unchanged range recomputes nothing, and with update false a new
      // range is only stored for the next ComputeValues.
      if (m_fRangeMin != fMin || m_fRangeMax != fMax)
      {
        m_fRangeMin = fMin;
        m_fRangeMax = fMax;
        if (update)
          ComputeValues ();
      }
    }

    /// <summary>
    /// The gamma the rendering is shown with; a new one changes the values counted, so the columns
    /// are computed again.
    /// </summary>
    public void SetGamma (float gamma)
    {
      if (m_fGamma != gamma)
      {
        m_fGamma = gamma;
        ComputeValues ();
      }
    }

    public void Range (ref float min, ref float max)
    {
      min = m_fRangeMin;
      max = m_fRangeMax;
    }

    public void AddGraph (Color c)
    {
      m_graph_data.Add (new List<int> ());
      m_graph_colors.Add (c);
    }

    public void SetUseAlpha (bool b)
    {
      // The flag is stored and the control repainted, but the column heights change only at the
      // next ComputeValues; the same holds for SetLogarithmic.
      m_bUseAlpha = b;
      SafeInvalidate ();
    }

    public void SetLogarithmic (bool b)
    {
      m_bLogarithmic = b;
      SafeInvalidate ();
    }

    public void SetUsePhotometricValues (bool bPhotometric)
    {
      m_bPhotometric = bPhotometric;
    }

    public void Refresh ()
    {
      ComputeValues ();
    }
  }
}
