/*
 * Adds a burlywood basic render material to the document, then lets the user pick with sub-object
 * selection enabled. The material is assigned to the picked Brep face through a new ObjRef built
 * from the object id and the face's component index.
 */
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestPelmeVex : Command
  {
    public override string EnglishName => "TestPelmeVex";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var m = new Rhino.DocObjects.Material {
        Name = "Burly",
        DiffuseColor = Color.BurlyWood
      };

      var rm = RenderMaterial.CreateBasicMaterial(m, doc);

      doc.RenderMaterials.Add(rm);

      var go = new GetObject {
        SubObjectSelect = true
      };

      if( go.Get() == GetResult.Object )
      {
        var objref = go.Object(0);
        var surface1 = objref.Surface();
        var geom1 = objref.Geometry();
        var index1 = objref.GeometryComponentIndex;
        var face = objref.Face();
        var obj = objref.Object();
        // Picking a whole object or a non-face component gives no face, so the command fails here
        // after the material has already been added.
        if( face == null )
          return Result.Failure;

        // The rebuilt reference is disposed at the end of the block, after AssignTo has used it.
        using( var nobjrec = new ObjRef(doc, obj.Id, face.ComponentIndex()) )
        {
          var surface2 = nobjrec.Surface();
          var geom2 = nobjrec.Geometry();
          var index2 = nobjrec.GeometryComponentIndex;
          var obj2 = nobjrec.Object();

          rm.AssignTo(nobjrec);
        }
      }

      return Result.Success;
    }
  }
}
