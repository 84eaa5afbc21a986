// Stand-in for the host SDK's hatch: closed planar boundary curves (one outer, its holes), a pattern index, the
// pattern's rotation. Moving its pattern, its boundary curves and its pattern lines are kernel work: answered as
// the kernel does when it fails, with none.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public class Hatch : GeometryBase
  {
    Hatch() { }

    Curve m_outer;
    readonly List<Curve> m_inner = new List<Curve>();

    public Point3d BasePoint { get; set; }

    public double PatternRotation { get; set; }

    public Plane Plane { get; set; }

    public int PatternIndex { get; set; }

    public void ScalePattern(Transform xform) { }

    public override bool Transform(Transform xform) => false;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Hatch;

    /// <summary>Copies of the outer boundary (outer) or of the holes' boundaries.</summary>
    public Curve[] Get3dCurves(bool outer) => (outer ? new[] { m_outer } : m_inner.ToArray()).Select(c => (Curve)c.Duplicate()).ToArray();

    public BoundingBox GetBoundingBox(bool accurate) => m_outer.GetBoundingBox(accurate);

    /// <summary>
    /// The hatches the closed planar curves bound: a curve inside an odd number of the others (tested at its start,
    /// in their planes) is a hole of the innermost one around it; each other curve bounds a hatch. None when a
    /// curve is open or not planar.
    /// </summary>
    public static Hatch[] Create(IEnumerable<Curve> curves, int hatchPatternIndex, double rotationRadians, double scale, double tolerance)
    {
      var loops = curves.Where(c => c != null).ToList();
      var planes = new Plane[loops.Count];
      for (int i = 0; i < loops.Count; i++)
        if (!loops[i].IsClosed || !loops[i].TryGetPlane(out planes[i], tolerance))
          return new Hatch[0];
      var around = loops.Select((c, i) => Enumerable.Range(0, loops.Count)
        .Where(j => j != i && loops[j].Contains(c.PointAtStart, planes[j], tolerance) == PointContainment.Inside).ToList()).ToList();
      var hatches = new Dictionary<int, Hatch>();
      for (int i = 0; i < loops.Count; i++)
        if (around[i].Count % 2 == 0)
          hatches[i] = new Hatch { m_outer = loops[i], Plane = planes[i], PatternIndex = hatchPatternIndex, PatternRotation = rotationRadians };
      for (int i = 0; i < loops.Count; i++)
        if (around[i].Count % 2 == 1)
          hatches[around[i].OrderByDescending(j => around[j].Count).First()].m_inner.Add(loops[i]);
      return hatches.OrderBy(h => h.Key).Select(h => h.Value).ToArray();
    }

    public void CreateDisplayGeometry(DocObjects.HatchPattern pattern, double patternScale, out Curve[] bounds, out Line[] lines, out Brep solidBrep)
    {
      bounds = new Curve[0];
      lines = new Line[0];
      solidBrep = null;
    }
  }
}
