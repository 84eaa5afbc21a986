/*
 * Eto drawable that previews a hatch pattern. On every paint it asks the pattern for preview lines
 * sized to the clip area and draws them one pixel wide. If there are no lines it fills the area
 * instead, and in both cases it then outlines the area.
 */
using System;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;

using Eto.Drawing;
using Eto.Forms;

namespace Commands.UI.DocumentProperties
{
  class DrawHatchPattern : Drawable
  {
    HatchPattern Hp { get; }
    
    public DrawHatchPattern(HatchPattern hatchPattern)
    {
      Hp = hatchPattern;
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      var graphics = e.Graphics;

      var lineColor = SystemColors.ControlText;
      // The pen is one logical pixel wide, and its width falls back to 1 when the control has no
      // parent window yet.
      var pixel_size = ParentWindow?.LogicalPixelSize ?? 1f;
      var pen = new Pen(lineColor, pixel_size);

      var bounds = graphics.ClipBounds;
      // Shrinking the rectangle by one pixel keeps the right and bottom border strokes inside the
      // clip. A 100 by 60 area with a pixel size of 1 becomes 99 by 59.
      bounds.Width -= pixel_size;
      bounds.Height -= pixel_size;

      var preview_line_array = Hp.CreatePreviewGeometry((int)graphics.ClipBounds.Width, (int)graphics.ClipBounds.Height, 0.0);
      // An empty preview is shown as a solid filled box rather than as a blank area.
      if (preview_line_array.Any())
      {
        foreach (var line in preview_line_array)
        {
          // Y is negated to turn the preview geometry into screen coordinates, where Y grows
          // downward.
          var start_point = new PointF(Convert.ToSingle(line.PointAt(0).X), Convert.ToSingle(line.PointAt(0).Y) * -1);
          var end_point = new PointF(Convert.ToSingle(line.PointAt(1).X), Convert.ToSingle(line.PointAt(1).Y) * -1);
          graphics.DrawLine(pen, start_point, end_point);
        }
      }
      else
        graphics.FillRectangle(lineColor, bounds);

      graphics.DrawRectangle(pen, bounds);
    }
  }
}
