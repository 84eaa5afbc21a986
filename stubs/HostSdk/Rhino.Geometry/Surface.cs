// Stand-in for the host SDK's surface base.
namespace Rhino.Geometry
{
  public abstract class Surface : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Surface;
  
    /// <summary>Surface evaluation is the kernel's work, except on the closed forms a derived surface knows.</summary>
    public virtual bool ClosestPoint(Point3d testPoint, out double u, out double v)
    {
      u = v = RhinoMath.UnsetValue;
      return false;
    }

    public virtual Vector3d NormalAt(double u, double v) => Vector3d.Unset;

    public virtual Point3d PointAt(double u, double v) => Point3d.Unset;

    /// <summary>The spans and their parameters in a direction are the kernel's: none here.</summary>
    public virtual int SpanCount(int direction) => 0;

    public virtual double[] GetSpanVector(int direction) => new double[0];

    /// <summary>The parameter domain in a direction (0 u, 1 v); the kernel's, unset here.</summary>
    public virtual Interval Domain(int direction) => Interval.Unset;

    public virtual bool FrameAt(double u, double v, out Plane frame)
    {
      frame = Plane.Unset;
      return false;
    }

    public Brep ToBrep() => Brep.CreateFromSurface(this);

    /// <summary>Extruding a curve is the kernel's work: answers as a failed call.</summary>
    /// <summary>Geodesics on a surface are kernel work: null, as a failed call.</summary>
    public Curve ShortPath(Point2d start, Point2d end, double tolerance) => null;

    public static Surface CreateExtrusion(Curve profile, Vector3d direction) => null;

    /// <summary>Rebuilding to NURBS of given degrees and point counts is kernel work: null, as a failed call.</summary>
    public NurbsSurface Rebuild(int uDegree, int vDegree, int uPointCount, int vPointCount) => null;
  }
}
