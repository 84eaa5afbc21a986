/*
 * Grid cell that paints three filled dots in a row, plus a helper that builds a rounded-rectangle
 * path from four corner arcs.
 */
using Eto.Forms;
using Eto;
using Eto.Drawing;

namespace RDK.Panels.Libraries
{
  internal class FolderBrowseButton : DrawableCell
  {
    const float dotsPadding = 7.0f;

    protected override void OnPaint(CellPaintEventArgs e)
    {
      base.OnPaint(e);
      // Dots of diameter 4 sit 7 apart around the middle of the clip rectangle's width and height;
      // for a 30 by 20 rectangle their left edges fall at 6, 13 and 20, with tops at 8.
      var r = e.ClipRectangle;
      float middleX = r.Width / 2f;
      float middleY = r.Height / 2f;

      float radius = 2;
      float diameter = radius * 2;
      e.Graphics.FillEllipse(SystemColors.ControlText, middleX - radius, middleY - radius, diameter, diameter);
      e.Graphics.FillEllipse(SystemColors.ControlText, middleX - radius - dotsPadding, middleY - radius, diameter, diameter);
      e.Graphics.FillEllipse(SystemColors.ControlText, middleX - radius + dotsPadding, middleY - radius, diameter, diameter);
    }

    /// <summary>
    /// Draw rounded rect
    /// </summary>
    /// <param name="bounds">bounding rect</param>
    /// <param name="radius">radius of corners</param>
    public static GraphicsPath DrawRoundedRect(RectangleF bounds, int radius)
    {
      // Arcs go clockwise from the top-left corner and are closed into one figure, and radius 0
      // gives a plain rectangle. For bounds 100 by 50 at the origin with radius 5, the 10-unit arc
      // boxes start at (0,0), (90,0), (90,40) and (0,40).
      float diameter = radius * 2;
      var size = new Size((int)diameter, (int)diameter);
      var arc = new RectangleF(bounds.Location, size);
      var path = new GraphicsPath();

      if (radius == 0)
      {
        path.AddRectangle(bounds);
        return path;
      }

      // top left arc  
      path.AddArc(arc, 180, 90);

      // top right arc  
      arc.X = bounds.Right - diameter;
      path.AddArc(arc, 270, 90);

      // bottom right arc  
      arc.Y = bounds.Bottom - diameter;
      path.AddArc(arc, 0, 90);

      // bottom left arc 
      arc.X = bounds.Left;
      path.AddArc(arc, 90, 90);

      path.CloseFigure();
      return path;
    }
  }
}
