/*
 * Paints a right-hand corner marker of a thumbnail as a 35-pixel-wide Drawable. When InUse is set,
 * it fills a small right triangle in the corner with a colour taken from InUseColors and outlines
 * the triangle's diagonal edge in black. The bottom-right corner also prints UnitText in its lower
 * right when DrawUnits is set, whether or not the item is in use. The property setters only store
 * values, so the owner must repaint for changes to show.
 */
using System;
using Rhino;
using Rhino.UI.Controls;
using Rhino.Display;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.UI;
using Rhino.Render.DataSources;
using Eto.Threading;
using Eto.Drawing;
using Eto.Forms;  
 

namespace RDK.Controls.Thumbnaillist
{
	/// <summary>
	/// Corner control
	/// </summary>
	internal class Corner : Drawable
	{
		CornerType m_corner_type;
		Sizes m_size_mode;
		Size m_size;
    private bool m_draw_units;
    private string m_unit_text;
    private bool m_in_use;
    private int m_height;
    /// <summary>
    /// Indexed by corner type: index 1 for TopRight and 2 for BottomRight. When InUse is set, the
    /// list therefore needs at least two entries, or three for a bottom-right corner.
    /// </summary>
    private List<Color4f> m_inusecolors;

    public List<Color4f> InUseColors
    {
      get { return m_inusecolors; }
      set
      {
        if (value != m_inusecolors)
        {
          m_inusecolors = value;
        }
      }
    }

    public bool InUse
    {
      get { return m_in_use; }
      set
      {
        if (value != m_in_use)
        {
          m_in_use = value;
        }
      }
    }

    public bool DrawUnits
    {
      get { return m_draw_units; }
      set
      {
        if (value != m_draw_units)
        {
          m_draw_units = value;
        }
      }
    }

    public string UnitText
    {
      get { return m_unit_text; }
      set
      {
        // value must not be null because CompareTo is called on it; a null m_unit_text always
        // compares as different, so the first assignment is stored.
        if (value.CompareTo(m_unit_text) != 0)
        {
          m_unit_text = value;
        }
      }
    }


		/// <summary>
		/// Constructor
		/// </summary>
    public Corner(CornerType type, Sizes size_mode, Size size, bool drawunits, string unittext, bool inuse, List<Color4f> colors)
		{

      // Height is taken from the size here and quartered below; for example, a size height of 100
      // gives Height and m_height of 25, with Width 35.
      Height = size.Height;
      m_inusecolors = colors;
      
			m_corner_type = type;
			m_size = size;
			m_size_mode = size_mode;
      m_draw_units = drawunits;
      m_in_use = inuse;
      m_unit_text = unittext;
      Height = Height / 4;
      m_height = Height;
      Width = 35;
		}

		public override bool Enabled
		{
			set
			{
				if (Enabled == value) return;
				
				base.Enabled = value;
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
      RectangleF rect = new RectangleF(ClientSize);
      if (m_in_use)
      {
        // Corner types other than TopRight and BottomRight keep index 1, but neither triangle
        // branch draws for them.
        int index = 1;
        if (m_corner_type == CornerType.TopRight) index = 1;
        if (m_corner_type == CornerType.BottomRight) index = 2;

        // The constructor receives the components in red, green, blue, alpha order.
        Color inuse_color = new Color(InUseColors[index].R, InUseColors[index].G, InUseColors[index].B, InUseColors[index].A);

        if (m_corner_type == CornerType.TopRight)
        {
          // Right angle at the top-right: with Width 35 and m_height 25, the points are (35,0),
          // (35,25) and (10,0), and the black edge joins the last two.
          PointF p1 = new PointF(rect.Width, 0);
          PointF p2 = new PointF(rect.Width, m_height);
          PointF p3 = new PointF(rect.Width - m_height, 0);
          PointF[] points = { p1, p2, p3 };
          g.FillPolygon(inuse_color, points);
          g.DrawLine(Colors.Black, p2, p3);
        }

        if (m_corner_type == CornerType.BottomRight)
        {
          // Right angle at the bottom-right: the points are (W,0), (W,h) and (W-h,h), and the
          // black edge runs from the top point to the bottom-left point.
          PointF p1 = new PointF(rect.Width, 0);
          PointF p2 = new PointF(rect.Width, m_height);
          PointF p3 = new PointF(rect.Width - m_height, m_height);
          PointF[] points = { p1, p2, p3 };
          g.FillPolygon(inuse_color, points);
          g.DrawLine(Colors.Black, p1, p3);
        }
      }

      // Drawn after the triangle, so the unit text sits on top of it.
      if (m_corner_type == CornerType.BottomRight)
      {
        DrawUnitsText(g);
      }
    }
    
    private void DrawUnitsText(Graphics g)
    {
      if (DrawUnits)
      {
        RectangleF rect = new RectangleF(ClientSize);

        Font bFont = SystemFonts.Default();
        // The default font is scaled to half size for Small and 0.7 for Medium; any other size
        // mode keeps the default.
        if (m_size_mode == Sizes.Small)
          bFont = new Font(bFont.Family, bFont.Size * 0.5f, bFont.FontStyle, bFont.FontDecoration);
        if (m_size_mode == Sizes.Medium)
          bFont = new Font(bFont.Family, bFont.Size * 0.7f, bFont.FontStyle, bFont.FontDecoration);

        SizeF sz = g.MeasureString(bFont, UnitText);
        float nHeight = sz.Height;
        float nWidth = sz.Width;

        // The text and its background patch are anchored to the bottom-right; for example, text
        // measuring 20x12 in a 35x25 corner starts at (15,13).
        g.FillRectangle(SystemColors.ControlBackground, rect.Width - nWidth, rect.Height - nHeight, nWidth, nHeight);
        g.DrawText(bFont, SystemColors.ControlText, rect.Width - nWidth, rect.Height - nHeight, UnitText);
      }
    }
  }
}
