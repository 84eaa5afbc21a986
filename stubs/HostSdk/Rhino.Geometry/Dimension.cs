// Stand-in for the host SDK's dimension: an annotation whose text "<>" shows its measurement, formatted by its style
// (decimal places: the style's length or angle resolution).
using System.Globalization;

namespace Rhino.Geometry
{
  public abstract class Dimension : AnnotationBase
  {
    protected Dimension() { PlainText = "<>"; }

    /// <summary>Where the text goes against the extension lines (Auto: where it fits).</summary>
    public enum ForceText { Auto, Inside, Right, Left }

    /// <summary>Whether the arrows go inside or outside the extension lines (Auto: where they fit).</summary>
    public enum ForceArrow { Auto, Inside, Outside }

    public ForceText ForceTextPosition { get; set; }

    public ForceArrow ForceArrowPosition { get; set; }

    /// <summary>The text as written, "&lt;&gt;" standing for the measurement.</summary>
    public string PlainUserText => PlainTextWithFields;

    /// <summary>The measured length (or angle in degrees) of the dimension.</summary>
    public abstract double NumericValue { get; }

    internal override string Shown(string text) => base.Shown(text).Replace("<>", DisplayText());

    internal virtual string DisplayText() => NumericValue.ToString("F" + (Style?.LengthResolution ?? 2), CultureInfo.InvariantCulture);

    DocObjects.DimensionStyle Style => RhinoDoc.ActiveDoc?.DimStyles.Find(DimensionStyleId, true);

    public string GetDistanceDisplayText(UnitSystem unitsystem, DocObjects.DimensionStyle style) =>
      NumericValue.ToString("F" + (style?.LengthResolution ?? 2), CultureInfo.InvariantCulture);

    internal void SetStyle(DocObjects.DimensionStyle style)
    {
      if (style == null)
        return;
      DimensionStyleId = style.Id;
      TextHeight = style.TextHeight;
      Font = style.Font;
    }

    /// <summary>A point given in the world, in the plane's coordinates.</summary>
    internal Point2d InPlane(Point3d point)
    {
      Plane.ClosestParameter(point, out var s, out var t);
      return new Point2d(s, t);
    }

    internal Point3d InWorld(Point2d point) => Plane.PointAt(point.X, point.Y);
  }
}
