// Stand-in for the host SDK's text object: a line of text on a plane, its height in model units, and its font.
namespace Rhino.Geometry
{
  public class TextEntity : GeometryBase
  {
    public string PlainText { get; set; } = "";

    public Plane Plane { get; set; } = Plane.WorldXY;

    public double TextHeight { get; set; } = 1;

    public DocObjects.Font Font { get; set; } = new DocObjects.Font("DejaVu Sans");

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Annotation;

    public override bool Transform(Transform xform)
    {
      var plane = Plane;
      var x = xform * (plane.Origin + plane.XAxis) - xform * plane.Origin;
      var y = xform * (plane.Origin + plane.YAxis) - xform * plane.Origin;
      Plane = new Plane(xform * plane.Origin, x, y);
      return true;
    }
  }
}
