/*
 * Plots a function of one variable inside a bordered, gridded panel. A GraphFunction subclass
 * supplies CalculateV; at each paint GraphControl samples it across u from 0 to 1, scales it by
 * the level and turns each sample into a polygon point with MakePoint. The polygon is closed
 * through points outside the plot so it can be filled below the curve, then outlined, and the
 * border lines are drawn over it. Color, grid count and level setters repaint; SetGraphFunction
 * does not.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Color = Eto.Drawing.Color;


namespace RDK.Controls
{
  /// <summary>
  /// Base for the curve shown by GraphControl; the graph info and evaluator are stored for
  /// subclasses to use inside CalculateV.
  /// </summary>
  public abstract class GraphFunction
  {
    protected Rhino.Render.TextureGraphInfo m_texture_graph_info;
    protected Rhino.Render.TextureEvaluator m_texture_evaluator;

    public abstract double CalculateV (double u);

    public void SetGraphInfo (Rhino.Render.TextureGraphInfo tgi)
    {
      m_texture_graph_info = tgi;
    }

    public void SetTextureEvaluator (Rhino.Render.TextureEvaluator te)
    {
      m_texture_evaluator = te;
    }
  }

  class GraphControl : Drawable
  {
    int m_iIndex;
    /// <summary>
    /// Polygon points written by MakePoint from index 0 at each draw; its 600 slots bound how many
    /// points one draw can make.
    /// </summary>
    PointF[] m_aPoints;
    bool m_bIsFilled;
    RectangleF m_Rect;
    GraphFunction m_graph_function;

    int m_iNumGridLines = 10;
    double m_dBorder = 2.0;
    double m_dLevel = 1.0;

    int MaxPoints = 600;

    Color m_colBackground = Colors.LightGrey;
    Color m_colGrid = Colors.DarkGray;
    Color m_colEditorBorder = Colors.DarkGray;
    Color m_colOutline = Colors.Black;
    Color m_colInterior = Colors.Blue;

    public GraphControl ()
    {
      m_aPoints = new PointF[MaxPoints];
    }


    public Color GetBackgroundColor ()
    {
      return m_colBackground;
    }

    public void SetBackgroundColor (Color col)
    {
      m_colBackground = col;
      Invalidate ();
    }

    public Color GridColor ()
    {
      return m_colGrid;
    }

    public void SetGridColor (Color col)
    {
      m_colGrid = col;
      Invalidate ();
    }

    public Color OutlineColor ()
    {
      return m_colOutline;
    }

    public void SetOutlineColor (Color col)
    {
      m_colOutline = col;
      Invalidate ();
    }

    public Color InteriorColor ()
    {
      return m_colInterior;
    }

    public void SetInteriorColor (Color col)
    {
      m_colInterior = col;
      Invalidate ();
    }

    public int NumGridLines ()
    {
      return m_iNumGridLines;
    }

    public void SetNumGridLines (int iNum)
    {
      m_iNumGridLines = iNum;
      Invalidate ();
    }

    public double Level ()
    {
      return m_dLevel;
    }

    public void SetLevel (double d)
    {
      m_dLevel = d;
      Invalidate ();
    }

    public void SetGraphFunction (GraphFunction graph_function)
    {
      m_graph_function = graph_function;
    }

    protected override void OnPaint (PaintEventArgs e)
    {
      base.OnPaint (e);

      DrawGraph (e.Graphics);
    }

    internal void DrawGraph (Graphics g)
    {
      m_Rect = new RectangleF (ClientSize);

      // Background
      g.FillRectangle (m_colBackground, m_Rect);

      // Grid lines
      for (int iDiv = 0; iDiv < m_iNumGridLines; iDiv++)
      {
        // Vertical
        RectangleF rect = m_Rect;
        // Grid lines are one pixel wide and one pixel past each division, e.g. 10 lines in a
        // 200-wide control start at x 1, 21, 41 up to 181.
        rect.Left = (iDiv * rect.Width / m_iNumGridLines) + 1;
        rect.Right = rect.Left + 1;
        g.FillRectangle (m_colGrid, rect);

        rect = m_Rect;
        rect.Top = (iDiv * rect.Height / m_iNumGridLines) + 1;
        rect.Bottom = rect.Top + 1;
        g.FillRectangle (m_colGrid, rect);
      }

      // MakePoint writes at m_iIndex, so it is reset before the first point of every paint.
      m_iIndex = 0;

      double v = m_dLevel * GraphFunction (0.0);
      // Starts just left of the plot at the first value's height, so the outline enters the curve
      // from beyond the left edge.
      MakePoint (-0.05, v);

      // Steps of 0.005 give 201 samples; the bound 1.00001 lets the last step run despite rounding
      // drift in the sum, and Math.Min pins it at 1.0.
      for (double u = 0.0; u < 1.00001; u += 0.005)
      {
        double x = Math.Min (1.0, u);
        v = m_dLevel * GraphFunction (x);
        MakePoint (x, v);
      }

      // These three points run right, then down below the plot, then back left, closing the shape
      // underneath the curve.
      MakePoint (1.05, v);

      MakePoint (1.05, -0.05);

      MakePoint (-0.05, -0.05);

      if (m_bIsFilled)
        g.FillPolygon (m_colInterior, m_aPoints);

      // Line
      Pen pn = new Pen (m_colOutline, 1);
      g.DrawPolygon (pn, m_aPoints);

      // Borders
      g.DrawLine (m_colEditorBorder, m_Rect.TopLeft, m_Rect.TopRight);
      // Bottom and right borders sit m_dBorder pixels in from the edge; top and left lie on it.
      g.DrawLine (m_colEditorBorder, new PointF (m_Rect.BottomLeft.X, m_Rect.BottomLeft.Y - (float)m_dBorder),
        new PointF (m_Rect.BottomRight.X, m_Rect.BottomRight.Y - (float)m_dBorder));
      g.DrawLine (m_colEditorBorder, m_Rect.TopLeft, m_Rect.BottomLeft);
      g.DrawLine (m_colEditorBorder, new PointF (m_Rect.TopRight.X - (float)m_dBorder, m_Rect.TopRight.Y),
        new PointF (m_Rect.BottomRight.X - (float)m_dBorder, m_Rect.BottomRight.Y));
    }

    double GraphFunction (double u)
    {
      // With no function set every value is 0, which draws the curve along the bottom.
      return null == m_graph_function ? 0.0 : m_graph_function.CalculateV (u);
    }

    /// <summary>
    /// Maps u across and v upward inside a border of m_dBorder on each side; e.g. a 205x105 control
    /// has a usable 200x100, so (0.5, 0.25) lands at x 102, y 77.
    /// </summary>
    void MakePoint (double u, double v)
    {
      // (0,0) is at the top left outside the graph.
      // (1,1) is at the bottom right inside the graph.
      v = 1.0 - v;

      // Work out the real coordinates.
      double dlocal_border = m_dBorder * 2;
      double usable_width = m_Rect.Width - 1 - dlocal_border;
      double usable_height = m_Rect.Height - 1 - dlocal_border;
      m_aPoints[m_iIndex].X = (float)(m_dBorder + (u * usable_width));
      m_aPoints[m_iIndex].Y = (float)(m_dBorder + (v * usable_height));

      m_iIndex++;
    }
  }
}
