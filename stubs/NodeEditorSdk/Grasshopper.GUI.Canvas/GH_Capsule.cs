// Stand-in for the node editor SDK's capsule: a component-shaped box with grips, drawn with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Grasshopper.GUI.Canvas
{
  public class GH_Capsule : IDisposable
  {
    readonly List<float> m_inputs = new List<float>();
    readonly List<float> m_outputs = new List<float>();

    GH_Capsule(RectangleF box, GH_Palette palette)
    {
      Box = box;
      Palette = palette;
      RenderEngine = new GH_CapsuleRenderEngine { Box = box };
    }

    public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette) => new GH_Capsule(box, palette);

    /// <summary>
    /// The radius and highlight arguments are ignored, and Render draws a plain rectangle, whereas
    /// the SDK's capsule rounds its corners by the radius.
    /// </summary>
    public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette, int radius, int highlight) => new GH_Capsule(box, palette);

    /// <summary>A capsule with a text centred in textbox.</summary>
    public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text) =>
      new GH_Capsule(box, palette) { m_text = text, m_textBox = textbox };

    string m_text;
    RectangleF m_textBox;

    public RectangleF Box { get; }
    public GH_Palette Palette { get; set; }
    public GH_CapsuleRenderEngine RenderEngine { get; }
    bool m_jaggedLeft, m_jaggedRight;

    public void AddInputGrip(float y) => m_inputs.Add(y);
    public void AddInputGrip(PointF point) => m_inputs.Add(point.Y);
    public void AddOutputGrip(float y) => m_outputs.Add(y);
    public void AddOutputGrip(PointF point) => m_outputs.Add(point.Y);

    /// <summary>
    /// Render in this stub never reads these flags, whereas the SDK draws the chosen sides jagged.
    /// </summary>
    public void SetJaggedEdges(bool left, bool right)
    {
      m_jaggedLeft = left;
      m_jaggedRight = right;
    }

    public void Render(Graphics graphics, bool selected, bool locked, bool hidden)
    {
      var style = GH_CapsuleRenderEngine.GetImpliedStyle(Palette, selected, locked, hidden);
      using (var fill = style.CreateBrush(Box, 1f))
      using (var edge = new Pen(style.Edge))
      {
        graphics.FillRectangle(fill, Box);
        graphics.DrawRectangle(edge, Box.X, Box.Y, Box.Width, Box.Height);
      }
      foreach (var y in m_inputs)
        GH_CapsuleRenderEngine.RenderInputGrip(graphics, 1f, new PointF(Box.Left, y), true);
      foreach (var y in m_outputs)
        GH_CapsuleRenderEngine.RenderOutputGrip(graphics, 1f, new PointF(Box.Right, y), true);
      if (m_text != null)
        Grasshopper.GUI.GH_GraphicsUtil.RenderCenteredText(graphics, m_text, GH_FontServer.StandardAdjusted, style.Text,
          new PointF(m_textBox.X + m_textBox.Width / 2, m_textBox.Y + m_textBox.Height / 2));
    }

    public void Dispose() { }
  }
}
