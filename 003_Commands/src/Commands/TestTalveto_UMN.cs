using System;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;

namespace Commands.Commands
{
  /// <summary>
  /// This command is used to unify the normals of a mesh.
  /// </summary>
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class TestTalveto_UMN : Rhino.Commands.Command
  {
    /// <summary>
    /// Set by the constructor. Until a command object is constructed, Instance returns null.
    /// </summary>
    static TestTalveto_UMN _instance;
    public TestTalveto_UMN()
    {
      _instance = this;
    }

    ///<summary>The only instance of the TestTalveto_UMN command.</summary>
    public static TestTalveto_UMN Instance
    {
      get { return _instance; }
    }

    public override string EnglishName => "TestTalveto_UMN";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // 1) Ask the user to select a single object
      ObjRef objref;
      var rc = RhinoGet.GetOneObject("Select mesh to unify normals", false, Rhino.DocObjects.ObjectType.Mesh, out objref);
      if (rc != Result.Success) return rc;

      // 2) Access the Mesh geometry
      var mesh = objref.Mesh();
      if( mesh == null ) return Result.Failure; // this should never happen

      // Need to unweld the mesh so it behaves like a SubD when we're checking whether or not the normals
      // should be a consistent orientation
      var unmesh = mesh.DuplicateMesh();
      // The document mesh is replaced by this unwelded copy, so its vertices stay split after the
      // command.
      unmesh.Unweld(180, true);

      // 3) for unweld mesh call Mesh.UnifyNormals()
      var count = unmesh.UnifyNormals();

      // When nothing was flipped, the command returns before Replace, and the document object is
      // not touched.
      if (count == 0)
      {
        RhinoApp.WriteLine("All face normals are already oriented in the same direction.");
        return Result.Success;
      }

      // so the mesh doesn't remain flagged...
      unmesh.Normals.ComputeNormals();

      // 4) Replace mesh setting the mesh vertices.
      doc.Objects.Replace(objref.ObjectId, unmesh);
      // The count is the number of faces UnifyNormals flipped on the unwelded copy.
      doc.Views.Redraw();
      RhinoApp.WriteLine("Reversed the orientation of {0} faces.", count);

      return Result.Success;
    }
  }
}
