/*
 * Paints a horizontal colour strip evaluated from curve-graph XML, one pixel column at a time,
 * over a two-tone grey checkerboard so that transparency shows. The evaluator is rebuilt from the
 * XML at construction and whenever XML is assigned; assignment also repaints.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls
{
internal class SwatchCtrl : Drawable
{
  private string m_xml;
  private CurveGraphEvaluator m_curve_graph_evaluator;

  public string XML
  {
    get => m_xml;
    set
    {
      m_xml = value;
      m_curve_graph_evaluator = new CurveGraphEvaluator(m_xml);
      Invalidate();
    }
  }

  public SwatchCtrl(string xml)
  {
    Height = 30;
    Width = 20;

    m_xml = xml;

    m_curve_graph_evaluator = new CurveGraphEvaluator(m_xml);
  }

  public override bool Enabled
  {
    set
    {
      if (base.Enabled == value)
        return;

      base.Enabled = value;
      Invalidate();
    }
  }

  protected override void OnPaint(PaintEventArgs e)
  {
    base.OnPaint(e);
    DrawControl(e.Graphics);
  }

  internal void DrawControl(Graphics gr)
  {
    Color swatch_color = new Color(0f, 0f, 0f, 1f);
    // At most four curves are read, as red, green, blue and alpha in that order; any further
    // curves are ignored.
    int curve_count = System.Math.Min(4, m_curve_graph_evaluator.CurveCount());
    int width = ClientSize.Width - 1;
    int height = ClientSize.Height - 2;
    int r = 0, g = 0, b = 0;
    var draw_rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
    Rectangle fill_rect = new Rectangle();

    for (int x = draw_rect.Left; x < draw_rect.Right; x++)
    {
      // With a ClientSize width of 20, width is 19, so columns 0..19 map t from 0 to 1.
      float t = (float)x /
                width; // x position on curve normalised to range 0 - 1 (where 0 is left side of swtach and 1 right side)

      for (int i = 0; i < curve_count; i++)
      {
        if (i == 0)
          swatch_color.R = (float)m_curve_graph_evaluator.GetCurveY(i, t); // red channel
        if (i == 1)
          swatch_color.G = (float)m_curve_graph_evaluator.GetCurveY(i, t); // green channel
        if (i == 2)
          swatch_color.B = (float)m_curve_graph_evaluator.GetCurveY(i, t); // blue channel
        if (i == 3)
          swatch_color.A = (float)m_curve_graph_evaluator.GetCurveY(i, t); // alpha channel
      }

      // With fewer than three curves the column is grey, taken from the first curve; with none it
      // stays black. Alpha stays 1 unless a fourth curve sets it.
      if (curve_count < 3)
        swatch_color.B = swatch_color.G = swatch_color.R;

      // Squares repeat every height pixels, counting from the right edge, and the first half of
      // each period is odd, which swaps the two greys between the top and bottom halves. With
      // height 28 and width 19, column 0 gives 19 mod 28 = 19, which is not below 14, so the top
      // half gets 192.
      bool odd = (((width - x) % height) < (height / 2));

      fill_rect.Left = (int)x;
      fill_rect.Right = (int)(x + 1);

      float R = swatch_color.Rb;
      float G = swatch_color.Gb;
      float B = swatch_color.Bb;

      float A = System.Math.Max(0, System.Math.Min(1, (float)swatch_color.A));

      fill_rect.Top = 1;
      fill_rect.Bottom = draw_rect.Height / 2;

      // Lerps by alpha from the checker grey to the colour byte: A of 0 shows only grey, and A of
      // 1 shows only the colour.
      var blend = odd ? 255f : 192f;
      r = (int)Lerp((float)A, blend, R);
      g = (int)Lerp((float)A, blend, G);
      b = (int)Lerp((float)A, blend, B);

      var rgb = Color.FromArgb(r, g, b);

      gr.FillRectangle(rgb, fill_rect);

      // The bottom band starts one row above the end of the top band, so the two overlap by a row.
      fill_rect.Top = fill_rect.Bottom - 1;
      fill_rect.Bottom = draw_rect.Bottom;

      blend = odd ? 192f : 255f;
      r = (int)Lerp((float)A, blend, R);
      g = (int)Lerp((float)A, blend, G);
      b = (int)Lerp((float)A, blend, B);

      rgb = Color.FromArgb(r, g, b);

      gr.FillRectangle(rgb, fill_rect);
    }
  }

  private float Lerp(float f, float a, float b)
  {
    return a + (f * (b - a));
  }
}

}
