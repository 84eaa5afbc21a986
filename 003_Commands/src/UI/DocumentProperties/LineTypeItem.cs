/*
 * Holds one row of linetype data and draws its dash pattern as a preview. LineTypeItem keeps the
 * name, pattern text and flags, and raises a change notification for the name. DrawLineType reads
 * an item's Pattern and IsMillimeter and paints the comma-separated lengths as alternating dashes
 * and gaps across the middle of its area.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Commands.UI.DocumentProperties
{
  class LineTypeItem : Rhino.UI.ViewModel
  {
    string m_name;

    public string Name
    {
      get { return m_name; }
      // Once SetProperty accepts a new value, commas are stripped and whitespace is trimmed, so "
      // Dash,ed " is stored as "Dashed".
      set
      {
        if( !SetProperty(value, ref m_name, nameof(Name)) )
          return;
        if( !string.IsNullOrEmpty(value) )
        {
          string toEdit = value.Replace(",", "");
          string edited = toEdit.Trim();
          m_name = edited;
        }
        else
        {
          m_name = value;
        }
      }
    }

    public string PatternMM { get; set; }
    public string Pattern { get; set; }
    public string OriginalPattern { get; set; }
    public Linetype LineType { get; set; }
    public bool PatternBoxEnabled { get; set; }
    public bool IsMillimeter { get; set; }
    public bool ConvertRequired { get; set; }
    public int LineTypeIndex { get; set; }
    public bool Import { get; set; }
    public bool NewLinetype { get; set; }
    public bool CanDelete { get; set; }
  }

  class DrawLineType : Drawable
  {
    public DrawLineType(LineTypeItem lti)
    {
      LinetypeItem = lti;
      Invalidate();
    }

    LineTypeItem LinetypeItem { get; }

    protected override void OnPaint(PaintEventArgs e)
    {
      if( LinetypeItem == null)
        return;

      var color = SystemColors.ControlText;
      var graphics = e.Graphics;
      var rect1 = graphics.ClipBounds;
      var pxSize = this.ParentWindow?.LogicalPixelSize ?? 1.0f;

      // The border is inset by one logical pixel so its stroke stays inside the white fill.
      var rect2 = new Rectangle(rect1);
      rect2.Width -= 1 * (int)pxSize;
      rect2.Height -= 1 * (int)pxSize;

      graphics.FillRectangle(Colors.White, rect1);
      graphics.DrawRectangle(color, rect2);

      int inner_margin1 = Convert.ToInt16(4.0f * pxSize, System.Globalization.CultureInfo.InvariantCulture);
      int inner_margin2 = Convert.ToInt16(1.0f * pxSize, System.Globalization.CultureInfo.InvariantCulture);

      int width = Convert.ToInt16(rect1.Width - 1.0f * inner_margin1, System.Globalization.CultureInfo.InvariantCulture);
      // Gives pixels per millimetre, which is 6 at one pixel per point.
      double pixelFactor = 6.0f * graphics.PixelsPerPoint;
      int yOffset = (int)rect1.Height / 2;

      int i;

      // keep only digits, commas and periods so the pattern can be parsed.
      string pattern = Regex.Replace(string.Format(LinetypeItem.Pattern, CultureInfo.InvariantCulture),
                                    "[^\\d,.]",
                                    "",
                                    RegexOptions.CultureInvariant);

      // Minus signs are stripped too, so lengths are never negative. A single entry is drawn as a
      // solid line.
      var numbers = pattern.Split(',').ToList<string>();
      int count = numbers.Count;
      int xpos = Convert.ToInt16(rect1.X + 1.0f * inner_margin1, CultureInfo.InvariantCulture);
      if (count <= 1)
      {
        graphics.DrawLine(new Pen(color,(int)pxSize),
          new PointF(xpos, yOffset),
          new PointF(width, yOffset));
      }
      else
      {
        for (i = 0; i < 250 && xpos < width; i++)
        {
          for (int j = 0; (xpos < (width)) && (j < count); ++j)
          {
            if (xpos >= width)
              break;

		        // Entries that fail to parse, such as the empty one in "1,,2", are skipped without
		        // moving the position, but they still shift the dash and gap parity.
		        if (double.TryParse(numbers[j].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out double pattern_val))
		        {
		          if (!LinetypeItem.IsMillimeter)
              {
			            // For example, 0.5 inch becomes 12.7 mm, which is 76 pixels at a factor of
			            // 6.
			            pattern_val *= 25.4;
              }
		          double px = pixelFactor * pattern_val;
			        if ( Math.Abs(pattern_val) <= 0.0 )
			        {
				        px = 1.0;
			        }
		          int pixels = (int) px;

		          // Segments shorter than one logical pixel are lengthened so they stay visible.
		          if ((int) px < inner_margin2)
			          pixels += inner_margin2;

		          if (pixels >= width)
		            pixels = width;

		          // Even entries are drawn as dashes and odd entries are left as gaps, and both
		          // advance the position.
		          if (j % 2 == 0)
		          {
		            graphics.DrawLine(new Pen(color, (int)pxSize),
					          new PointF(xpos, yOffset),
					          new PointF(xpos + pixels, yOffset));
		          }
		          xpos += pixels;
		        }
	        }
	      }
      }
    }
  }
}
