/*
 * Hidden command that explodes one selected mesh into one-face meshes and optionally filters out
 * faces that are long and thin. Option input is read in a loop until an object or a non-option
 * result comes back. Each face is copied into a new mesh with its own three or four vertices. The
 * ratio of its longest to shortest squared edge, and whether its bounding box fits in a cube of
 * half-width FilterFarAway, decide if the face is added. The source mesh is deleted only when at
 * least one face mesh was added.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Linq;

namespace MeshCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestExplodeMeshAnomalyCommand : Command
  {
    public override string EnglishName => "TestExplodeMeshAnomaly";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      OptionToggle filterLongTiny = new OptionToggle(false, "No", "Yes");
      OptionDouble farvalue = new OptionDouble(1e6);
      ObjRef refObj;
      using (var go = new GetObject())
      {
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
        go.AddOptionDouble("FilterFarAway", ref farvalue);
        go.AddOptionToggle("FilterLongTiny", ref filterLongTiny);

        GetResult rc;
        do
        {
          rc = go.Get();
        } while (rc == GetResult.Option);
        if (rc != GetResult.Object)
          return go.CommandResult();

        refObj = go.Object(0);
        if (refObj == null)
          return Result.Failure;
      }
      var filterResults = filterLongTiny.CurrentValue;
      // The absolute value is used, so a negative entry gives the same cube. The default 1e6 spans
      // from (-1e6, -1e6, -1e6) to (1e6, 1e6, 1e6).
      var farAwayValue = Math.Abs(farvalue.CurrentValue);

      var mesh = refObj.Mesh();
      if (mesh == null)
        return Result.Failure;

      var faces = mesh.Faces;
      var vertices = mesh.Vertices;

      var far = new Point3d(farAwayValue, farAwayValue, farAwayValue);
      var box = new BoundingBox(-far, far);

      bool deleteFlag = false;
      for (int iFace = 0; iFace < mesh.Faces.Count; iFace++)
      {
        bool pushFlag = true;

        double lengthSquared1;
        double lengthSquared2;

        var face = faces[iFace];
        var submesh = new Mesh();
        var mvl = submesh.Vertices;
        // A triangle face repeats C as D, so only A, B and C are copied, and the new face uses
        // indices 0, 1 and 2.
        if (face.IsTriangle)
        {
          submesh.Faces.AddFace(new MeshFace(0, 1, 2));
          // Setting Count sizes the vertex list so that the indexed assignments below fill slots 0
          // to 2.
          mvl.Count = 3;

          Point3d p0 = submesh.Vertices[0] = vertices[face.A];
          Point3d p1 = submesh.Vertices[1] = vertices[face.B];
          Point3d p2 = submesh.Vertices[2] = vertices[face.C];

          var len0 = p0.DistanceToSquared(p1);
          var len1 = p1.DistanceToSquared(p2);
          var len2 = p2.DistanceToSquared(p0);

          // These are squared lengths, so the threshold of 100 below means the longest edge is
          // more than 10 times the shortest. Edges of 1 and 11 give 121 and the face is dropped;
          // edges of 1 and 9 give 81 and it is kept.
          lengthSquared1 = Math.Min(Math.Min(len0, len1), len2);
          lengthSquared2 = Math.Max(Math.Max(len0, len1), len2);
        }
        else
        {
          submesh.Faces.AddFace(new MeshFace(0, 1, 2, 3));
          mvl.Count = 4;

          Point3d p0 = submesh.Vertices[0] = vertices[face.A];
          Point3d p1 = submesh.Vertices[1] = vertices[face.B];
          Point3d p2 = submesh.Vertices[2] = vertices[face.C];
          Point3d p3 = submesh.Vertices[3] = vertices[face.D];

          var len0 = p0.DistanceToSquared(p1);
          var len1 = p1.DistanceToSquared(p2);
          var len2 = p2.DistanceToSquared(p3);
          var len3 = p3.DistanceToSquared(p0);

          lengthSquared1 = Math.Min(Math.Min(Math.Min(len0, len1), len2), len3);
          lengthSquared2 = Math.Max(Math.Max(Math.Max(len0, len1), len2), len3);
        }

        // If the shortest edge is zero and the longest is not, the ratio is infinity and the face
        // is dropped when FilterLongTiny is on.
        if (filterResults && lengthSquared2 / lengthSquared1 > 100.0)
        {
          pushFlag = false;
        }
        // This check runs whatever the toggle is set to. A face is kept only if its whole bounding
        // box lies inside the cube.
        if (!box.Contains(submesh.GetBoundingBox(true)))
        {
          pushFlag = false;
        }
        if (pushFlag)
        {
          doc.Objects.Add(submesh);
          deleteFlag = true;
        }
      }

      // When every face was filtered out, the selected mesh stays in the document.
      if (deleteFlag)
      {
        doc.Objects.Delete(refObj, true);
      }

      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
