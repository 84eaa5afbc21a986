/*
 * Lets the user pick one or more meshes and copies their geometry. The copies are written, as
 * meshes and without material definitions, to junk.obj in the user's desktop folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.FileIO;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class TestWriteMeshesToOBJ : Rhino.Commands.Command
  {
    private static TestWriteMeshesToOBJ _instance;
    public TestWriteMeshesToOBJ()
    {
      _instance = this;
    }

    ///<summary>The only instance of the TestWriteMeshesToOBJ command.</summary>
    public static TestWriteMeshesToOBJ Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return "TestWriteMeshesToOBJ"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GetObject go = new GetObject();
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
      go.GetMultiple(1, 0);
      var mesh_list = new List<Mesh>();
      for (int i = 0; i < go.ObjectCount; i++)
      {
        // Working on a copy leaves the document's meshes untouched by the export.
        var mesh = go.Object(i).Mesh().DuplicateMesh();
        if (null != mesh)
          mesh_list.Add(mesh);
      }
      // Wraps default general write options, then narrows the OBJ output to mesh geometry.
      var options = new FileObjWriteOptions(new FileWriteOptions());
      options.ObjectType = FileObjWriteOptions.GeometryType.Mesh;
      options.ExportMaterialDefinitions = false;
      string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
      // The desktop folder comes from the environment, so the output path changes with the user.
      // Success is returned whatever Write reports.
      FileObj.Write(System.IO.Path.Combine(desktop, "junk.obj"), mesh_list.ToArray(), options);
      return Result.Success;
    }
  }
}
