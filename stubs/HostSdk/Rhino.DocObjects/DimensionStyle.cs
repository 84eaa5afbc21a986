// Stand-in for the host SDK's annotation style: its name, id, font and sizes, kept as plain values.
using System;

namespace Rhino.DocObjects
{
  public class DimensionStyle
  {
    public enum ArrowType
    {
      None = 0,
      UserBlock = 1,
      SolidTriangle = 2,
      Dot = 3,
      Tick = 4,
      ShortTriangle = 5,
      OpenArrow = 6,
      Rectangle = 7,
      LongTriangle = 8,
      LongerTriangle = 9
    }

    public enum LeaderCurveStyle
    {
      None = 0,
      Polyline = 1,
      Spline = 2
    }

    public enum LeaderContentAngleStyle
    {
      Horizontal = 0,
      Aligned = 1,
      Rotated = 2
    }

    public DimensionStyle() { }

    public string Name { get; set; } = "";

    public Guid Id { get; internal set; } = Guid.NewGuid();

    /// <summary>Its index in the document's style table; -1 while it is in none.</summary>
    public int Index { get; internal set; } = -1;

    public Font Font { get; set; } = UI.Annotations.Functions.DefaultRhinoFont;

    public double TextHeight { get; set; } = 1;

    /// <summary>Model-space scale of the style's sizes.</summary>
    public double DimensionScale { get; set; } = 1;

    /// <summary>Decimal places of lengths.</summary>
    public int LengthResolution { get; set; } = 2;

    /// <summary>Decimal places of angles.</summary>
    public int AngleResolution { get; set; } = 2;

    public bool DrawForward { get; set; } = true;

    public TextHorizontalAlignment TextHorizontalAlignment { get; set; } = TextHorizontalAlignment.Left;

    public TextVerticalAlignment TextVerticalAlignment { get; set; } = TextVerticalAlignment.Top;

    public ArrowType LeaderArrowType { get; set; } = ArrowType.SolidTriangle;

    public Guid LeaderArrowBlockId { get; set; }

    public double LeaderArrowLength { get; set; } = 1;

    public LeaderCurveStyle LeaderCurveType { get; set; } = LeaderCurveStyle.Polyline;

    public LeaderContentAngleStyle LeaderContentAngleType { get; set; } = LeaderContentAngleStyle.Horizontal;

    public DimensionStyle Duplicate()
    {
      var copy = (DimensionStyle)MemberwiseClone();
      copy.Id = Guid.NewGuid();
      copy.Index = -1;
      return copy;
    }
  }
}
