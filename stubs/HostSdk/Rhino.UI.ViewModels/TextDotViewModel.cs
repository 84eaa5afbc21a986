// Stand-in for the host SDK's text dot dialog model: the dot's texts, font and pixel height, made into a dot.
using Rhino.Geometry;

namespace Rhino.UI.ViewModels
{
  public class TextDotViewModel : ViewModel
  {
    readonly Point3d m_point;

    public TextDotViewModel(TextDot dot)
    {
      Text = dot.Text;
      Text2 = dot.SecondaryText;
      FontFace = dot.FontFace;
      PixelHeight = dot.FontHeight;
      m_point = dot.Point;
    }

    public string Text { get; set; }

    /// <summary>The secondary text.</summary>
    public string Text2 { get; set; }

    public string FontFace { get; set; }

    public int PixelHeight { get; set; }

    /// <summary>A dot with these values, at the point of the dot given (the model's own point for none).</summary>
    public TextDot CreateDotFromCurrentState(TextDot dot) =>
      new TextDot(Text, dot?.Point ?? m_point) { SecondaryText = Text2, FontFace = FontFace, FontHeight = PixelHeight };
  }
}
