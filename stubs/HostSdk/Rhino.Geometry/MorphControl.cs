// Stand-in for the host SDK's morph control: the curve or surface whose change deforms objects. The deformation is
// kernel work; the control only holds its curve or surface.
namespace Rhino.Geometry
{
  public class MorphControl : GeometryBase
  {
    public NurbsCurve Curve { get; internal set; }

    public NurbsSurface Surface { get; internal set; }

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.MorphControl;

    /// <summary>Moving a control moves its NURBS form, which is the kernel's: false.</summary>
    public override bool Transform(Transform xform) => false;
  }
}
