using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// The length of a line, annotated along it; the text is the format with the length as {0}.
  /// </summary>
  public class LineDimension : AbstractDimension
  {
    public LineDimension(Line line, string text, double size)
    {
      AddLineDimension(line, Up(line), string.Format(text, line.Length), size);
    }
  }
}
