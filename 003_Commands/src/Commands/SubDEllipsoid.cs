/*
 * Makes a SubD ellipsoid. GetEllipsoid supplies a render mesh, which is converted to a SubD
 * without interpolating its vertices. The SubD is then stretched so its bounding box matches the
 * mesh's box. Face counts, the cap flag and the foci-marking choice round-trip through Settings,
 * and a static Instance points at the most recently constructed command object.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
  public class SubDEllipsoid : Command
  {
    public SubDEllipsoid()
    {
      _instance = this;
    }

    public static SubDEllipsoid Instance => _instance;


    public override string EnglishName => "SubDEllipsoid";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var markFoci = Settings.GetBool("MarkFoci", false);
      var VerticalFaces = Settings.GetInteger("VerticalFaces", 10);
      var AroundFaces   = Settings.GetInteger("AroundFaces"  , 10);
      var Cap           = Settings.GetBool("Cap",true);

      GetEllipsoid gc = new GetEllipsoid
      {
        MarkFoci = markFoci
      };

      var rc = gc.GetMesh(
        ref VerticalFaces,
        ref AroundFaces,
        ref Cap,
        out Mesh renderMesh);
      if (rc != Result.Success)
        return Result.Cancel;

      Mesh meshDebug = renderMesh;
      SubDCreationOptions subDCreationOptions = new SubDCreationOptions();
      // With interpolation off, the mesh vertices act as control points, so the SubD generally
      // comes out smaller than the mesh; the rescale below compensates.
      subDCreationOptions.InterpolateMeshVertices = false;
      using (SubD subD = SubD.CreateFromMesh(meshDebug, subDCreationOptions))
      {
        // Scaling happens about the first point picked for the ellipsoid, with axes parallel to
        // world X, Y and Z.
        var pl = new Plane(gc.FirstPoint, Vector3d.ZAxis);
        var scaleTransform = ScaleToBoundingBoxes(renderMesh, subD, pl);
        subD.Transform(scaleTransform);

        if (Guid.Empty == doc.Objects.AddSubD(subD))
          return Result.Failure;
      }

      doc.Views.Redraw();

      Settings.SetBool("MarkFoci", gc.MarkFoci);
      Settings.SetInteger("VerticalFaces", VerticalFaces);
      Settings.SetInteger("AroundFaces"  , AroundFaces);
      Settings.SetBool("Cap"             , Cap);

      return Result.Success;
    }

    private static Transform ScaleToBoundingBoxes(GeometryBase geometryBaseOne, GeometryBase geometryBaseTwo,
      Plane scalePlane)
    {
      var bb  = geometryBaseOne.GetBoundingBox(true);
      var bb2 = geometryBaseTwo.GetBoundingBox(true);
      // Corners 0→1 measure each box's X extent, 1→2 its Y extent and 0→4 its Z extent, so the
      // ratios reach Transform.Scale in X, Y, Z order. Example: a mesh X extent of 4 over a SubD X
      // extent of 3.2 gives an X factor of 1.25.
      var b1Corners = bb.GetCorners();
      var xEdgeOne = b1Corners[0].DistanceTo(b1Corners[1]);
      var zEdgeOne = b1Corners[1].DistanceTo(b1Corners[2]);
      var yEdgeOne = b1Corners[0].DistanceTo(b1Corners[4]);
      var b2Corners = bb2.GetCorners();
      var xedgetwo = b2Corners[0].DistanceTo(b2Corners[1]);
      var zEdgeTwo = b2Corners[1].DistanceTo(b2Corners[2]);
      var yEdgeTwo = b2Corners[0].DistanceTo(b2Corners[4]);
      var xScale = xEdgeOne / xedgetwo;
      var zScale = zEdgeOne / zEdgeTwo;
      var yScale = yEdgeOne / yEdgeTwo;
      return Transform.Scale(scalePlane, xScale, zScale, yScale);
    }

    private static SubDEllipsoid _instance;
  }
}
