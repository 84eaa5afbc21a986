/*
 * Constructs triangle centres from three corner points by building three lines, trimming them to
 * the triangle and averaging where they meet. AbstractTriangle reads the corners, builds edges AB,
 * BC, CA and their plane, rejects missing, degenerate or near-colinear input, then passes
 * everything to the subclass's SolveTriangle. Each subclass builds its three lines, trims them
 * with Extend and finds the centre with TripleMeet: TriangleCircumcentre from perpendicular edge
 * bisectors, TriangleIncentre from corner angle bisectors.
 */
using System;
namespace XformComponents
{
  using Grasshopper.Kernel;
  using Rhino.Geometry;
  using Rhino.Geometry.Intersect;
  public abstract class AbstractTriangle : GH_Component
  {
    /// <summary>
    /// Weight for averaging the six closest points in TripleMeet.
    /// </summary>
    private const double Sixth = 1.0 / 6.0;
    protected abstract void SolveTriangle(IGH_DataAccess DA, Point3d a, Point3d b, Point3d c, Line ab, Line bc, Line ca, Plane plane);
    protected AbstractTriangle(string name, string nickname, string description) : base(name, nickname, description, "Math", "Trig") { }
    public override GH_Exposure Exposure { get { return GH_Exposure.quinary | GH_Exposure.obscure; } }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point A", "A", "First triangle corner", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Second triangle corner", GH_ParamAccess.item);
      pManager.AddPointParameter("Point C", "C", "Third triangle corner", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var a = Point3d.Unset;
      var b = Point3d.Unset;
      var c = Point3d.Unset;
      // Any missing corner ends the solve silently, with no outputs.
      if (!DA.GetData(0, ref a)) return;
      if (!DA.GetData(1, ref b)) return;
      if (!DA.GetData(2, ref c)) return;
      var ab = new Line(a, b);
      var bc = new Line(b, c);
      var ca = new Line(c, a);
      // A line between coincident corners is invalid, so repeated points also stop here without a
      // message.
      if (!ab.IsValid) return;
      if (!bc.IsValid) return;
      if (!ca.IsValid) return;
      var plane = new Plane(a, b, c);
      if (!plane.IsValid) return;
      // IsParallelTo returns nonzero for parallel or antiparallel directions within 0.01 degrees,
      // so corners lying nearly on one line give an error instead of a solve.
      if (ab.Direction.IsParallelTo(bc.Direction, Rhino.RhinoMath.ToRadians(0.01)) != 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Triangle corners cannot be colinear.");
      }
      else
      {
        SolveTriangle(DA, a, b, c, ab, bc, ca, plane);
      }
    }
    /// <summary>
    /// Trims a ray to whichever of two boundaries it meets nearer its start. LineLine works on the
    /// infinite lines, so a hit may lie past the ray's end or behind its start; only the distance
    /// from From decides. Example: hits 3 and 5 units away end the result on boundary0 at 3. If
    /// boundary1 is parallel and its hit fails, boundary0 is used.
    /// </summary>
    protected Line Extend(Line ray, Line boundary0, Line boundary1)
    {
      double t0, t1;
      var hit0 = Intersection.LineLine(ray, boundary0, out t0, out var _);
      var hit1 = Intersection.LineLine(ray, boundary1, out t1, out var _);
      var ct0 = ray.PointAt(t0);
      var ct1 = ray.PointAt(t1);
      var d0 = ray.From.DistanceTo(ct0);
      var d1 = ray.From.DistanceTo(ct1);
      if (!hit1 || (hit0 && d0 < d1)) return new Line(ray.From, ct0);
      return new Line(ray.From, ct1);
    }
    /// <summary>
    /// The result ends where the infinite ray line crosses the infinite boundary line, whatever the
    /// ray's original length.
    /// </summary>
    protected Line Extend(Line ray, Line boundary)
    {
      Intersection.LineLine(ray, boundary, out double t0, out var _);
      return new Line(ray.From, ray.PointAt(t0));
    }
    /// <summary>
    /// Takes the closest points for each pair of lines and averages all six. If the three lines
    /// truly meet, the six points coincide and the result is that point; small numerical misses
    /// land it between them.
    /// </summary>
    protected Point3d TripleMeet(Line l0, Line l1, Line l2)
    {
      Intersection.LineLine(l0, l1, out double t_01, out double t_10);
      var p0 = l0.PointAt(t_01);
      var p1 = l1.PointAt(t_10);
      Intersection.LineLine(l1, l2, out t_01, out t_10);
      var p2 = l1.PointAt(t_01);
      var p3 = l2.PointAt(t_10);
      Intersection.LineLine(l2, l0, out t_01, out t_10);
      var p4 = l2.PointAt(t_01);
      var p5 = l0.PointAt(t_10);
      return (Sixth * p0) + (Sixth * p1) + (Sixth * p2) + (Sixth * p3) + (Sixth * p4) + (Sixth * p5);
    }
  }
  public class TriangleCircumcentre : AbstractTriangle
  {
    public TriangleCircumcentre() : base("Circumcentre", "CCentre", "Generate the triangle circumcentre from perpendicular bisectors.") { }
    public override Guid ComponentGuid { get { return new Guid("{21D0767C-5340-4087-AA09-398D0E706908}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.CircumCentre_24x24; } }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Circumcentre", "C", "Circumcentre point for triangle", GH_ParamAccess.item);
      pManager.AddLineParameter("Bisector AB", "AB", "Perpendicular bisector line emanating from edge AB", GH_ParamAccess.item);
      pManager.AddLineParameter("Bisector BC", "BC", "Perpendicular bisector line emanating from edge AB", GH_ParamAccess.item);
      pManager.AddLineParameter("Bisector CA", "CA", "Perpendicular bisector line emanating from edge AB", GH_ParamAccess.item);
    }
    protected override void SolveTriangle(IGH_DataAccess DA, Point3d a, Point3d b, Point3d c, Line ab, Line bc, Line ca, Plane plane)
    {
      // Each bisector starts at an edge midpoint pointing to the edge end; rotating it 90° about
      // the plane normal around that midpoint makes it perpendicular to the edge within the
      // triangle's plane.
      var abPerp = new Line(ab.PointAt(0.5), ab.To);
      var bcPerp = new Line(bc.PointAt(0.5), bc.To);
      var caPerp = new Line(ca.PointAt(0.5), ca.To);
      abPerp.Transform(Transform.Rotation(Math.PI / 2.0, plane.ZAxis, abPerp.From));
      bcPerp.Transform(Transform.Rotation(Math.PI / 2.0, plane.ZAxis, bcPerp.From));
      caPerp.Transform(Transform.Rotation(Math.PI / 2.0, plane.ZAxis, caPerp.From));
      // Each bisector is trimmed against the two edges it does not start on.
      abPerp = Extend(abPerp, bc, ca);
      bcPerp = Extend(bcPerp, ab, ca);
      caPerp = Extend(caPerp, ab, bc);
      var centre = TripleMeet(abPerp, bcPerp, caPerp);
      DA.SetData(0, centre);
      DA.SetData(1, abPerp);
      DA.SetData(2, bcPerp);
      DA.SetData(3, caPerp);
    }
  }
  public class TriangleIncentre : AbstractTriangle
  {
    public TriangleIncentre() : base("Incentre", "ICentre", "Generate the triangle incentre from angle bisectors.") { }
    public override Guid ComponentGuid { get { return new Guid("{C3342EA2-E181-46AA-A9B9-E438CCBFB831}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.InCentre_24x24; } }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Incentre", "I", "Incentre point for triangle", GH_ParamAccess.item);
      pManager.AddLineParameter("Bisector A", "A", "Perpendicular bisector line emanating from corner A", GH_ParamAccess.item);
      pManager.AddLineParameter("Bisector B", "B", "Perpendicular bisector line emanating from corner B", GH_ParamAccess.item);
      pManager.AddLineParameter("Bisector C", "C", "Perpendicular bisector line emanating from corner C", GH_ParamAccess.item);
    }
    protected override void SolveTriangle(IGH_DataAccess DA, Point3d a, Point3d b, Point3d c, Line ab, Line bc, Line ca, Plane plane)
    {
      // Unit vectors from each corner along its two edges; adding a pair gives a rhombus diagonal,
      // which halves the corner angle. Example: unit edges (1,0,0) and (0,1,0) sum to (1,1,0), at
      // 45°.
      var ab_A = new Vector3d(b - a);
      var ba_B = new Vector3d(a - b);
      var ca_A = new Vector3d(c - a);
      var ac_C = new Vector3d(a - c);
      var bc_B = new Vector3d(c - b);
      var cb_C = new Vector3d(b - c);
      ab_A.Unitize();
      ba_B.Unitize();
      ca_A.Unitize();
      ac_C.Unitize();
      bc_B.Unitize();
      cb_C.Unitize();
      var dirA = ab_A + ca_A;
      var dirB = ba_B + bc_B;
      var dirC = ac_C + cb_C;
      var aBis = new Line(a, dirA);
      var bBis = new Line(b, dirB);
      var cBis = new Line(c, dirC);
      // Each angle bisector is extended to meet the opposite edge, since the vector sum only gives
      // a direction.
      aBis = Extend(aBis, bc);
      bBis = Extend(bBis, ca);
      cBis = Extend(cBis, ab);
      Point3d incentre; incentre = TripleMeet(aBis, bBis, cBis);
      DA.SetData(0, incentre);
      DA.SetData(1, aBis);
      DA.SetData(2, bBis);
      DA.SetData(3, cBis);
    }
  }
}
