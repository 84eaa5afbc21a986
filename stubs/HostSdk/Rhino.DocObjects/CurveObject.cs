// Stand-in for the host SDK's curve object: a document object whose geometry is a curve.
namespace Rhino.DocObjects
{
  public class CurveObject : RhinoObject
  {
    internal CurveObject(Geometry.Curve curve, ObjectAttributes attributes) : base(curve, attributes) { }

    public Geometry.Curve CurveGeometry => Geometry as Geometry.Curve;

    /// <summary>The object's name (its attributes').</summary>
    public string Name { get => Attributes.Name; set => Attributes.Name = value; }
  }
}
