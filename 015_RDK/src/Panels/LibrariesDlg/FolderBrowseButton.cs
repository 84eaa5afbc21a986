/*
 * A grid cell that paints three filled dots in a row in the control text color, plus a static
 * helper that builds a rounded rectangle path.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels.LibrariesDlg
{
  class FolderBrowseButton : DrawableCell
  {
    protected override void OnPaint(CellPaintEventArgs e)
    {
      base.OnPaint(e);

      RectangleF rect = e.ClipRectangle;

      // For a 40 by 20 clip rectangle the center is (20,10). Each dot is 4 across, with left edges
      // at 18, 11 and 25.
      float spacing = 7;
      float x = rect.Width / 2;
      float y = rect.Height / 2;
      float radius = 2;

      e.Graphics.FillEllipse(SystemColors.ControlText, x - radius, y - radius, radius + radius, radius + radius);
      e.Graphics.FillEllipse(SystemColors.ControlText, x - radius - spacing, y - radius, radius + radius, radius + radius);
      e.Graphics.FillEllipse(SystemColors.ControlText, x - radius + spacing, y - radius, radius + radius, radius + radius);
    }

    /// <summary>
    /// Adds quarter arcs clockwise from top-left, top-right, bottom-right to bottom-left, moving
    /// one diameter-sized arc box around the corners, then closes the figure. A radius of 0 yields
    /// a plain rectangle.
    /// </summary>
    public static GraphicsPath DrawRoundedRect(RectangleF bounds, int radius)
    {
      int diameter = radius * 2;
      SizeF size = new SizeF(diameter, diameter);
      RectangleF arc = new RectangleF(bounds.Location, size);
      GraphicsPath path = new GraphicsPath();

      if (radius == 0)
      {
        path.AddRectangle(bounds);
        return path;
      }

      path.AddArc(arc, 180, 90);

      arc.X = bounds.Right - diameter;
      path.AddArc(arc, 270, 90);

      arc.Y = bounds.Bottom - diameter;
      path.AddArc(arc, 0, 90);

      arc.X = bounds.Left;
      path.AddArc(arc, 90, 90);

      path.CloseFigure();

      return path;
    }
  }
}
