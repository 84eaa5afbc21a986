// Stand-in for the host SDK's kinds of grips (control points shown on an object).
namespace Rhino.DocObjects
{
  public enum GripType
  {
    None = 0,
    CurveControlPoint = 1,
    CurveEditPoint = 2,
    SurfaceControlPoint = 3,
    MeshVertex = 5,
    SubDControlPoint = 7
  }
}
