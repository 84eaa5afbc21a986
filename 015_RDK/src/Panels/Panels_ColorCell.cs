/*
 * Renders a light's color as a small swatch in a grid cell. ColorCell binds a ColorDrawable to the
 * row's ColorValue and ShowColor, and invalidates it whenever the cell is configured for a row.
 * The drawable paints a square centered in the clip rectangle: first an outline, then a
 * checkerboard when the color is not fully opaque, then the color on top, so its transparency
 * shows against the checks.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RDK.Panels
{
  internal class ColorCell : CustomCell
  {
    protected override Control OnCreateCell(CellEventArgs args)
    {
      var panel = new ColorDrawable();

      panel.BindDataContext(c => c.Color, (LightElement m) => m.ColorValue, DualBindingMode.TwoWay);
      panel.BindDataContext(c => c.ShowColorBox, (LightElement m) => m.ShowColor, DualBindingMode.TwoWay);

      return panel;
    }

    protected override void OnConfigureCell(CellEventArgs args, Control control)
    {
      base.OnConfigureCell(args, control);
      var colorDrawable = control as ColorDrawable;
      colorDrawable?.Invalidate();
    }
  }

  public class ColorDrawable : Drawable
  {
    private Color m_color;
    private bool m_show_color_box = false;

    public event PropertyChangedEventHandler PropertyChanged;

    public Color Color
    {
      get { return m_color; }
      set
      {
        if (!object.Equals(m_color, value))
        {
          m_color = value;
          OnPropertyChanged(nameof(Color));
        }
      }
    }

    /// <summary>
    /// Gets or sets whether the color box is drawn
    /// </summary>
    public bool ShowColorBox
    {
      get { return m_show_color_box; }
      set
      {
        // Setting this does not repaint by itself; the invalidation in the cell's OnConfigureCell
        // draws the change.
        m_show_color_box = value;
      }
    }

    private static float Padding1
    {
      get { return 1.0f; }
    }

    private static float Padding3
    {
      get { return 3.0f; }
    }

    private static Color OutlineColor
    {
      get
      {
        if (Rhino.Runtime.HostUtils.RunningInDarkMode == false)
          return Colors.Black;
        return Color.FromArgb(225, 225, 225, 255);
      }
    }

    private void Draw(Graphics graphics, PaintEventArgs args)
    {
      if (ShowColorBox)
      {
        var pen = new Pen(Colors.Black, 1.0f);

        var cellRect = args.ClipRectangle;
        // The side equals the clip height, then is inset 3 on macOS or 1 elsewhere for the outline
        // and 1 more for the fill. A 20 high cell on Windows gives an 18 square outline around a
        // 16 square interior.
        var colorRect = RectangleF.FromCenter(cellRect.Center, new SizeF(cellRect.Height, cellRect.Height));
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          colorRect.Inflate(-Padding3, -Padding3);
        }
        else
        {
          colorRect.Inflate(-Padding1, -Padding1);
        }

        graphics.FillRectangle(OutlineColor, colorRect);
        colorRect.Inflate(-Padding1, -Padding1);

        // Eto alpha runs from 0 to 1, so any transparency draws the checks.
        if (Color.A < 1.0)
        {
          graphics.FillRectangle(Colors.White, colorRect);
          var smallSquareSize = new SizeF(colorRect.Width / 2.0f, colorRect.Height / 2.0f);

          bool fillColor = false;
          // Two by two checks that alternate each row; for a 16 square interior the 8 square gray
          // checks land at the top right and bottom left.
          for (float y = 0; y < colorRect.Height; y += smallSquareSize.Height)
          {
            var fillColorThisRow = fillColor;
            for (float x = 0; x < colorRect.Width; x += smallSquareSize.Width)
            {
              if (fillColorThisRow)
                graphics.FillRectangle(Colors.Gray, new RectangleF(x + colorRect.X, y + colorRect.Y, smallSquareSize.Width, smallSquareSize.Height));
              fillColorThisRow = !fillColorThisRow;
            }

            fillColor = !fillColor;
          }
        }

        graphics.FillRectangle(Color, colorRect);
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // Repaint so the swatch follows the new size.
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Draw(e.Graphics, e);
    }

    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
