using System;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Grasshopper.Kernel;

namespace CurveComponents
{
  /// <summary>
  /// Grasshopper node that outputs a circle tangent to two curves, searched for near a guide point.
  /// </summary>
  public class Component_CircleTanTan : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_CircleTanTan class.
    /// </summary>
    public Component_CircleTanTan()
      : base("Circle TanTan", "CircleTT", "Create a circle tangent to two curves.", "Curve", "Primitive")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve A", "A", "First curve for tangency constraint", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curve B", "B", "Second curve for tangency constraint", GH_ParamAccess.item);
      pManager.AddPointParameter("Point", "P", "Circle center point guide", GH_ParamAccess.item);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCircleParameter("Circle", "C", "Resulting circle", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve1=null;
      Curve curve2 = null;
      Point3d center = Point3d.Unset;

      if( !DA.GetData(0, ref curve1) ) { return; }
      if( !DA.GetData(1, ref curve2) ) { return; }
      if( !DA.GetData(2, ref center) ) { return; }
      // The curves need no validity check here because a successful GetData guarantees they were
      // set.
      if( !center.IsValid ) { return; }

      var len1 = curve1.GetLength();
      var len2 = curve2.GetLength();
      // The search radius is a quarter of the mean curve length. Curves of length 4 and 8 give max
      // = 1.5.
      var max = 0.25 * ((len1 + len2) / 2);

      // The fixed seed makes the random samples, and therefore the result, repeat identically on
      // every solve.
      var rnd = new Random(1);
      var t0 = new Interval(0, RhinoMath.TwoPI);
      var p0 = new Interval(-RhinoMath.HalfPI, RhinoMath.HalfPI);
      // There are 100 tries, each offset 1% of max further out. If max is 0 the loop never runs
      // and only the final error is reported.
      for (double i = 0; i < max; i += 0.01 * max)
      {
        // Each try picks a random direction from the guide point, and the sample point moves
        // further away as i grows.
        var t = t0.ParameterAt(rnd.NextDouble());
        var p = p0.ParameterAt(rnd.NextDouble());
        var v = new Vector3d(Math.Cos(t) * Math.Sin(Math.Abs(p)), Math.Sin(t) * Math.Sin(Math.Abs(p)), Math.Sin(p));
        // On the first pass i is 0, so the guide point itself is tried first.
        v *= i;
        var pt = center + v;

        double t1;
        // The closest-point parameters on each curve seed the tangent-circle fit.
        if (!curve1.ClosestPoint(pt, out t1))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot project to Curve A"); 
          return;
        }
        double t2;
        if (!curve2.ClosestPoint(pt, out t2))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot project to Curve B");
          return;
        }
      
        var circle = Circle.TryFitCircleTT(curve1, curve2, t1, t2);
        // The first valid circle found is output, and no later sample is tried.
        if (circle.IsValid)
        {
          DA.SetData(0, circle);
          return;
        }

        // This warning is raised only after the guide point itself fails. Later passes keep
        // searching.
        if( i == 0 )
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Circle could not be fit in one attempt");
      }

      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No circle could be fit");
    }

    /// <summary>
    /// Gets the exposure of this component in the toolbar.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary | GH_Exposure.obscure; }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{50B204EF-D3DE-41bb-A006-02FBA2D3F709}"); }
    }

    protected override System.Drawing.Bitmap Icon => Properties.Resources.CircleTanTan2Curves_24x24;
  }
}
