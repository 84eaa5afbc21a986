/*
 * Hangs a chain of a given length between two points under a gravity direction and outputs it as a
 * polyline. SolveInstance reads and validates the inputs and returns a straight line when the
 * chain cannot reach. Otherwise it calls SolveCatenary. That method moves the points into a frame
 * where A sits at the origin, gravity points along -Z and the span runs along +X. There, Catenary
 * finds the curve parameter with the Newton loop in SolveNum and returns a height function, which
 * is sampled and mapped back. SimpleChain, a three-point sag found by bisection, is used whenever
 * the solver gives up or returns null.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_Catenary : GH_Component, IGH_InitCodeAware
  {
    public Component_Catenary()
      : base("Catenary", "Cat", "Create a catenary chain between two points.", "Curve", "Spline") { }

    void IGH_InitCodeAware.SetInitCode(string code)
    {
      // Init code typed when the component is placed is routed to input index 2, the Length
      // parameter.
      this.AssignInitCodeToInputParameter(2, code);
    }

    /// <summary>
    /// Maps an x coordinate in the solver plane to a value; used for the hanging curve and for the
    /// equation and derivative passed to SolveNum.
    /// </summary>
    private delegate double CatenaryDelegate(double x);

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point A", "A", "Start point of catenary", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "End point of catenary", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Length of catenary chain (should be larger than the distance |AB|)", GH_ParamAccess.item);
      // Defaults to -Z, so without input the chain sags downward in world coordinates.
      pManager.AddVectorParameter("Gravity", "G", "Direction of gravity", GH_ParamAccess.item, -Vector3d.ZAxis);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Catenary", "C", "Catenary chain", GH_ParamAccess.item);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary; }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{275671D4-3E87-40bd-8AFF-8E6A5FDBB892}");
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Catenary_24x24;
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d A = Point3d.Unset;
      Point3d B = Point3d.Unset;
      double length = double.NaN;
      Vector3d G = Vector3d.Unset;

      if (!DA.GetData(0, ref A))
        return;
      if (!DA.GetData(1, ref B))
        return;
      if (!DA.GetData(2, ref length))
        return;
      if (!DA.GetData(3, ref G))
        return;

      if (!A.IsValid)
        return;
      if (!B.IsValid)
        return;
      if (!RhinoMath.IsValidDouble(length))
        return;
      if (!G.IsValid)
        return;

      // A chain no longer than the span, plus a tiny tolerance, cannot sag and is output as a
      // straight line with a warning.
      if (A.DistanceTo(B) > length + RhinoMath.SqrtEpsilon)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Chain is taut");
        DA.SetData(0, new LineCurve(A, B));
        return;
      }

      // SolveCatenary returns null when Escape is held, when its frame cannot be inverted, or when
      // an exception is caught.
      Polyline Chain = SolveCatenary(A, B, G, length);

      if (Chain == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Chain computation failed for unknown reasons.");
        Chain = SimpleChain(A, B, G, length);
      }


      DA.SetData(0, Chain);
    }

    private Polyline SolveCatenary(Point3d A, Point3d B, Vector3d G, double length)
    {
      // Untransformed copies let the swapped recursive call below start again from world
      // coordinates.
      Point3d oA = A, oB = B;
      // Solve in new frame:
      Transform planeAlign = Transform.Translation(new Vector3d(-A.X, -A.Y, -A.Z));
      Transform planeRotate = Transform.Rotation(G, -Vector3d.ZAxis, Point3d.Origin);
      // Applied right to left: first translate A to the origin, then rotate gravity onto -Z, so
      // heights in the solver frame are Z values.
      Transform xform2 = planeRotate * planeAlign;
      A.Transform(xform2);
      B.Transform(xform2);

      // The solver expects B on the +X side. Restarting with the endpoints exchanged puts the
      // other point at the origin instead.
      if (B.X < 0.0) // => Swap A & B for swappage...
      {
        if (Grasshopper.Kernel.GH_Document.IsEscapeKeyDown())
          return null;

        return SolveCatenary(oB, oA, G, length);
      }

      Vector3d BaZ = new Vector3d((B.X - A.X), (B.Y - A.Y), 0);
      // BaZ is the horizontal part of AB. Rotating it onto the X axis about the origin keeps Z
      // heights and brings B into the XZ plane.
      Transform planeAlignXAxis = Transform.Rotation(BaZ, Vector3d.XAxis, Point3d.Origin);

      Transform threshScale = Transform.Identity;
      // Short spans are scaled up to a horizontal length of 10, with the chain length scaled by
      // the same factor. For example, a span of 2 gives factor 5 and turns length 3 into 15.
      // xform4 undoes this scale afterwards.
      if (BaZ.Length < 10.0)
      {
        double factor = 10.0 / BaZ.Length;
        threshScale = Transform.Scale(Point3d.Origin, factor);
        length *= factor;
      }

      Transform xform3 = threshScale * planeAlignXAxis;
      A.Transform(xform3);
      B.Transform(xform3);

      // plane2xform is the full world-to-solver map; its inverse, xform4, carries every result
      // back to world space.
      Transform plane2xform = xform3 * xform2;
      Transform xform4 = Transform.Identity;
      if (!plane2xform.TryGetInverse(out xform4))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Transformation into Catenary solver coordinates failed.");
        return null;
      }

      double straightDist = (A.DistanceTo(B));

      // A nearly vertical pair, with a horizontal gap under 1% of document tolerance, skips the
      // catenary solve.
      if (Math.Abs(A.X - B.X) < 0.01 * DocumentTolerance())
      {
        Polyline xchain = SimpleChain(A, B, G, length);
        xchain.Transform(xform4);
        return xchain;
      }

      // Ready to solve....

      int numOfPoints = 50;
      // Sample count for the output polyline, capped at 100.
      numOfPoints = Math.Min(numOfPoints, 100);
      #region Solve catenary:

      try
      {
        // Only the X and Z coordinates matter once B lies in the XZ plane. A tenth of the document
        // tolerance is the Newton step size at which SolveNum stops.
        CatenaryDelegate cat = Catenary(
          A.X, A.Z,
          B.X, B.Z,
          length,
          0.1 * DocumentTolerance());
        if (cat == null)
        {
          Polyline xchain = SimpleChain(A, B, G, length);
          xchain.Transform(xform4);
          return xchain;
        }

        Point3d[] pts = new Point3d[numOfPoints];
        // Even steps from A.X to B.X. For example, a span of 10 with 50 points gives steps of
        // 10/49.
        double div = (B.X - A.X) / (numOfPoints - 1);
        double x = A.X;
        for (int i = 0; i < numOfPoints; ++i)
        {
          // Y stays at A.Y, the plane the alignment placed both points in.
          pts[i] = new Point3d(x, A.Y, cat(x));
          x += div;
        }
        Polyline cp = new Polyline(pts);
        cp.Transform(xform4);

        if (cp[0].DistanceTo(A) > cp[0].DistanceTo(B))
          cp.Reverse();

        return cp;
      }
      catch (Exception nEx)
      {
        // Any exception becomes an error message plus null, which SolveInstance turns into the
        // SimpleChain fallback.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, nEx.Message);
        return null;
      }
      #endregion
    }

    /// <summary>
    /// Builds a V: the midpoint of AB pushed along unit gravity by h, chosen so the two legs add up
    /// to length. Zero gravity, or a length not above the span, gives a two-point straight line.
    /// </summary>
    private Polyline SimpleChain(Point3d A, Point3d B, Vector3d G, double length)
    {
      if (G.IsZero || A.DistanceTo(B) >= length)
      {
        Polyline straight = new Polyline(2);
        straight.Add(A); straight.Add(B);

        return straight;
      }

      G.Unitize();

      // Set the start to max-min:
      double a = 0, b = length, h = 0.5 * (a + b);
      Point3d V = 0.5 * (A + B);
      Point3d VG = V + h * G;

      // Use the Bisection method to find a sufficiently
      // good vertex to place above the AB vector:
      for (int i = 0; i < 1e5; ++i)
      {
        // Halving from the initial width reaches 1e-12 long before the 1e5 iteration cap.
        if (b - a < 1.0e-12)
          break;

        double Sum = A.DistanceTo(VG) + B.DistanceTo(VG);
        double Diff = Sum - length;
        if (Math.Abs(Diff) < 1.0e-12)
          break;

        // Legs too short mean more sag is needed, so the lower bound rises; otherwise the upper
        // bound falls.
        if (Diff < 0.0) a = h;
        else b = h;

        h = 0.5 * (a + b);
        VG = V + h * G;
      }

      Polyline result = new Polyline(3);
      result.Add(A);
      result.Add(VG);
      result.Add(B);

      return result;
    }

    /// <summary>
    /// Solves 2a·sinh(dx/2a) = sqrt(L² − dy²) for the catenary parameter a, where dx and dy are the
    /// horizontal and vertical gaps. Returns y(x) = a·cosh((x+dx0)/a) + dy0. A null return means
    /// Newton failed.
    /// </summary>
    private CatenaryDelegate Catenary(double P1x, double P1y, double P2x, double P2y, double L, double tol)
    {
      // Internal function to compute a sensible Solution to the "chain catenary" problem.

      double dx = P2x - P1x;
      double dy = P2y - P1y;
      var f = new CatenaryDelegate(a0 =>
        {
          return 2.0 * a0 * Math.Sinh(dx / (2.0 * a0)) - Math.Sqrt(L * L - dy * dy);
        });

      var df = new CatenaryDelegate(a0 =>
        {
          // Derivative of f with respect to a0, as Newton's method needs.
          return 2.0 * Math.Sinh(dx / (2.0 * a0)) - dx * Math.Cosh(dx / (2.0 * a0)) / a0;
        });

      int numIterations;
      double errorMargin;
      // Newton start guess from the gaps. For example, dx = 10 and dy = 5 give 1.0 + 0.1 = 1.1.
      double error = (Math.Abs(dx) / 10.0) + (Math.Abs(dy) / 50.0);
      double a = SolveNum(f, df, error, tol, 100, out numIterations, out errorMargin);
      if (double.IsNaN(a))
        return null;

      // Sx1 is P1's x offset from the catenary's lowest point: half of a·ln((L+dy)/(L−dy)) minus
      // dx, shifting the midpoint to the left end.
      double Sx1 = (0.5 * (a * Math.Log((L + dy) / (L - dy)) - dx));
      double Sx2 = (0.5 * (a * Math.Log((L + dy) / (L - dy)) + dx));

      // dx0 maps P1x onto Sx1, and dy0 lifts the curve so that y(P1x) = P1y exactly.
      double dx0 = Sx1 - P1x;
      double dy0 = P1y - a * (Math.Cosh((Sx1) / a));

      // Return Catenary Delegate:
      return new CatenaryDelegate(x =>
        {
          return a * Math.Cosh((x + dx0) / a) + dy0;
        });
    }

    /// <summary>
    /// Newton iteration x ← x − f(x)/df(x) from x0 until two successive values differ by at most
    /// maxError. Returns NaN after more than maxIterations steps or on an infinite or NaN step.
    /// errorMargin gets the last step size only on success.
    /// </summary>
    private double SolveNum(CatenaryDelegate f, CatenaryDelegate df, double x0, double maxError, int maxIterations, out int iterations, out double errorMargin)
    {
      iterations = 0;
      errorMargin = double.NaN;

      // One step is taken before the loop so there are two values to compare.
      double XNext = x0 - f(x0) / df(x0);
      double XLast = x0;
      while (Math.Abs(XNext - XLast) > maxError)
      {
        if (iterations > maxIterations)
          return double.NaN;

        XLast = XNext;
        XNext = XNext - f(XNext) / df(XNext);

        if ((double.IsInfinity(XNext) || double.IsNaN(XNext)))
          return double.NaN;

        iterations++;
      }

      errorMargin = Math.Abs(XNext - XLast);
      return XNext;
    }
  }

}
