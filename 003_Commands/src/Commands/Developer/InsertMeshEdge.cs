/*
 * Hidden test command that splits one picked quad face of a mesh into two triangles along its A–C
 * diagonal and writes the edited mesh back to the picked object. Picking a triangle ends with
 * Failure and changes nothing.
 */
using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands.Developer
{
  [System.Runtime.InteropServices.Guid("2592a2db-fe3e-47bc-952b-07d1fdb73bfd")]
  [CommandStyle(Style.Hidden)]
  public class InsertMeshEdge : Command
  {
    public override string EnglishName => "TestInsertMeshEdge";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt("Select a mesh face");
      go.SubObjectSelect = true;
      // Sub-object selection with the mesh-face filter lets the pick return a single face, whose
      // index is read from the component index below.
      go.GeometryFilter = ObjectType.MeshFace;
      go.Get();
      if (go.CommandResult() != Result.Success) return go.CommandResult();

      var obj_ref = go.Object(0);
      var obj = obj_ref.Object();
      var faceIndex = obj_ref.GeometryComponentIndex.Index;
      var id = new Guid();
      id = obj_ref.ObjectId;
      var m = obj_ref.Mesh();

      var verts = m.Vertices;
      var faces = m.Faces;

      var face = m.Faces[faceIndex];

      if (face.IsTriangle)
      {
        RhinoApp.WriteLine("Got a tri face");
        return Result.Failure;
      }
      else
      {
        RhinoApp.WriteLine("Got a quad face");
        // Both triangles are appended after the existing faces, so faceIndex still points at the
        // original quad when it is deleted below.
        m.Faces.AddFace(face.A, face.B, face.C);
        m.Faces.AddFace(face.A, face.C, face.D);

        List<int> dFaces = new List<int>() {faceIndex};

        Line l1 = new Line(verts[0], verts[2]);
        Line l2 = new Line(verts[1], verts[3]);

        // Deleting the quad only after adding the triangles leaves them in its place. Recomputing
        // normals and Compact then bring the mesh arrays in line with the new face list.
        m.Faces.DeleteFaces(dFaces);
        m.Normals.ComputeNormals();
        m.Compact();

        // The edited mesh replaces the geometry of the object picked above, found by its id.
        doc.Objects.Replace(id, m);
        doc.Views.Redraw();

        RhinoApp.WriteLine("Oh, Hello Rhino");
        return Result.Success;
      }
  }
}
}
