// Stand-in for the host SDK's list of curves: a plain list.
namespace Rhino.Collections
{
  public class CurveList : RhinoList<Geometry.Curve>
  {
    public CurveList() { }

    public CurveList(int initialCapacity) : base(initialCapacity) { }
  }
}
