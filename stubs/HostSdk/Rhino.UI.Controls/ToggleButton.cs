// Stand-in for the host SDK's toggle button: a button showing one of the host's glyphs (text alignment, bold, leader
// landing), drawn here with GDI+ in black on a clear 16-pixel square.
using System.Drawing;

namespace Rhino.UI.Controls
{
  public class ToggleButton : Eto.Forms.Drawable
  {
    public ToggleButtonType ButtonType { get; set; }

    /// <summary>The glyph of the button's type.</summary>
    public Eto.Drawing.Image Image
    {
      get
      {
        using (var bitmap = new Bitmap(16, 16))
        {
          using (var g = Graphics.FromImage(bitmap))
          using (var pen = new Pen(Color.Black, 1))
          {
            g.Clear(Color.Transparent);
            switch (ButtonType)
            {
              case ToggleButtonType.AlignLeft:
              case ToggleButtonType.AlignCenter:
              case ToggleButtonType.AlignRight:
                // Lines of two lengths, lined up on the side (or middle) the text is aligned to.
                for (var i = 0; i < 4; i++)
                {
                  var length = i % 2 == 0 ? 14 : 8;
                  var left = ButtonType == ToggleButtonType.AlignLeft ? 1 : ButtonType == ToggleButtonType.AlignRight ? 15 - length : (16 - length) / 2;
                  g.DrawLine(pen, left, 2 + i * 4, left + length, 2 + i * 4);
                }
                break;
              case ToggleButtonType.AlignTop:
              case ToggleButtonType.AlignMiddle:
              case ToggleButtonType.AlignBottom:
                // A frame with a bar at the top, middle or bottom.
                g.DrawRectangle(pen, 1, 1, 13, 13);
                var y = ButtonType == ToggleButtonType.AlignTop ? 4 : ButtonType == ToggleButtonType.AlignMiddle ? 8 : 12;
                g.DrawLine(pen, 4, y, 11, y);
                break;
              case ToggleButtonType.BoldSquare:
                using (var font = new System.Drawing.Font(FontFamily.GenericSansSerif, 11, FontStyle.Bold, GraphicsUnit.Pixel))
                  g.DrawString("B", font, Brushes.Black, 3, 1);
                break;
              case ToggleButtonType.LeaderBelow:
              case ToggleButtonType.LeaderRight:
              case ToggleButtonType.LeaderLeft:
                // A text line with the leader's landing below it, or at its right or left.
                g.DrawLine(pen, 5, 7, 11, 7);
                if (ButtonType == ToggleButtonType.LeaderBelow)
                  g.DrawLine(pen, 2, 11, 14, 11);
                else if (ButtonType == ToggleButtonType.LeaderRight)
                  g.DrawLine(pen, 12, 7, 15, 7);
                else
                  g.DrawLine(pen, 1, 7, 4, 7);
                break;
            }
          }
          return bitmap.ToEto();
        }
      }
    }
  }
}
