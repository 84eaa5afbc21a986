/*
 * Collects curves and points from a first selection, then closed curves as holes from a second
 * selection. It passes all three lists to Mesh.CreatePatch with a null first argument and adds the
 * resulting mesh when one is produced. Success is returned either way.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Collections;
using System.Collections.Generic;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class TestRhinoCommonMeshPatch : Rhino.Commands.Command
  {
    /// <summary>
    /// Set by the constructor, so Instance returns the most recently constructed command object.
    /// </summary>
    static TestRhinoCommonMeshPatch _instance;
    public TestRhinoCommonMeshPatch()
    {
      _instance = this;
    }

    ///<summary>The only instance of the TestRhinoCommonMeshPatch command.</summary>
    public static TestRhinoCommonMeshPatch Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return "TestRhinoCommonMeshPatch"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GetObject go = new GetObject();
      go.SetCommandPrompt("Select curves and points");
      go.GeometryFilter = ObjectType.Curve | ObjectType.Point;
      // A minimum of 1 and a maximum of 0 accept one or more objects with no upper limit.
      go.GetMultiple(1, 0);

      int i, count = go.Objects().Length;
      List<Curve> curveList = new List<Curve>();
      List<Point3d> pointList = new List<Point3d>();
      for (i = 0; i < count; i++)
      {
        // Each object is tried as a curve first. It is tried as a point only when it is not a
        // curve, so no object lands in both lists.
        Curve crv = go.Object(i).Curve();
        if (crv != null)
          curveList.Add(crv);

        else
        {
          Point pnt = go.Object(i).Point();
          if (pnt != null)
            pointList.Add(pnt.Location);
        }
      }

      GetObject go2 = new GetObject();
      go2.SetCommandPrompt("Select holes");
      go2.GeometryFilter = ObjectType.Curve;
      go2.GeometryAttributeFilter = GeometryAttributeFilter.ClosedCurve;
      // Preselection is disabled here, so objects still selected from the first prompt are not
      // taken as holes.
      go2.EnablePreSelect(false, true);
      go2.GetMultiple(1, 0);

      count = go2.Objects().Length;
      List<Curve> holeList = new List<Curve>();

      for (i = 0; i < count; i++)
      {
        Curve crv = go2.Object(i).Curve();
        if (crv != null)
          holeList.Add(crv);
      }

      // The angle is given as 15 degrees and converted to radians, as the method expects.
      Mesh rc = Mesh.CreatePatch(null, RhinoMath.ToRadians(15), null, holeList, curveList, pointList, true, 1);
      if (rc != null)
        doc.Objects.AddMesh(rc);

      return Result.Success;
    }
  }
}
