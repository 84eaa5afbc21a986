/*
 * Hidden test command that asks for two objects and a distance, then runs a mesh clash search
 * between them and prints how many interference events it found. Both picks must be mesh objects
 * for the search to run. If either one is not, the command skips the search and still reports
 * success. Cancelling either pick returns failure, and cancelling the distance prompt returns
 * Cancel.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;

namespace Commands.Commands.Developer.Galrivel
{
  [CommandStyle(Style.Hidden)]
  public class TestClash : Command
  {
    public override string EnglishName => "TestClash";

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      Result rc = Result.Failure;

      // PICK FIRST MESH
      GetObject go = new GetObject();
      go.SetCommandPrompt("Pick a mesh");
      GetResult get_rc = go.Get();
      if (get_rc != GetResult.Object)
      {
        return rc;
      }
      ObjRef objref1 = go.Object(0);
      MeshObject meshobj1 = objref1.Object() as MeshObject;


      // PICK SECOND MESH
      GetObject go2 = new GetObject();
      go2.SetCommandPrompt("Pick another mesh");
      // Pre-selected objects are not accepted here, so the second mesh always comes from a fresh
      // interactive pick rather than from the current selection.
      go2.EnablePreSelect(false, true);
      get_rc = go2.Get();
      if (get_rc != GetResult.Object)
      {
        return rc;
      }
      ObjRef objref2 = go2.Object(0);
      MeshObject meshobj2 = objref2.Object() as MeshObject;


      if (null != meshobj1 && null != meshobj2)
      {
        // MeshClash.Search compares sets of meshes, so each single pick is wrapped in its own
        // one-element list.
        List<MeshObject> firstMeshes = new List<MeshObject>();        // list of first meshes
        List<MeshObject> secondMeshes = new List<MeshObject>();        // list of second meshes
        firstMeshes.Add(meshobj1);
        secondMeshes.Add(meshobj2);

        GetNumber get_distance = new GetNumber();
        get_distance.SetCommandPrompt("Distance");
        if (Rhino.Input.GetResult.Number != get_distance.Get())     // get distance for clash operation
        {
          return Result.Cancel;
        }

        double d = get_distance.Number();

        MeshInterference[] mi = MeshClash.Search(firstMeshes, secondMeshes, d);

        RhinoApp.WriteLine("Found {0} clash events\n", mi.Length);
      }

      return Result.Success;
    }
  }
}
