/*
 * For each selected Brep, duplicates its first face and adds two boxes. The green box comes from
 * the duplicated face's tight bounding box. The violet box comes from the same face after it has
 * been added to and read back from the document, and the temporary face object is then deleted.
 * Comparing the two boxes shows whether the document copy has different bounds.
 */
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestSyrevo2 : Command
  {
    public override string EnglishName => "TestSyrevo2";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rhinoObjects = doc.Objects.GetSelectedObjects(false, false).ToList();

      foreach (var rhinoObject in rhinoObjects)
      {
        var b = rhinoObject.Geometry as Brep;
        if (b != null)
        {
          var attributes = new ObjectAttributes {ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Green};
          var face = b.Faces[0].DuplicateFace(true);
          var box = face.GetBoundingBox(true);
          doc.Objects.AddBrep(box.ToBrep(), attributes);

          var attributes2 = new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Violet };
          // The temporary face is added with default attributes. Only the violet box uses
          // attributes2.
          var id = doc.Objects.AddBrep(face);
          var brep = doc.Objects.Find(id).Geometry as Brep;
          box = brep.GetBoundingBox(true);
          doc.Objects.AddBrep(box.ToBrep(), attributes2);
          // The quiet flag is set to true on this deletion of the temporary face object.
          doc.Objects.Delete(id, true);
        }
      }

      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
