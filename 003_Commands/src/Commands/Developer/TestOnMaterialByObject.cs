/*
 * Asks the user for one object, adds a new red material to the document's material table, and
 * points the object's attributes at that material.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using System;
using System.Drawing;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestOnMaterialByObject : Command
  {
    public override string EnglishName => "TestOnMaterialByObject";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rc = RhinoGet.GetOneObject("Select renderable object", false, ObjectType.AnyObject, out var obj_ref);
      if (rc != Result.Success)
        return rc;

      var material_index = doc.Materials.Add(new Material { DiffuseColor = Color.Red });
      // A negative index means the material was not added, so the object is left untouched.
      if (material_index < 0)
        return Result.Failure;

      var rhino_object = obj_ref.Object();
      if (rhino_object == null)
        return Result.Failure;

      // The attributes are copied, edited and written back through ModifyAttributes.
      // MaterialSource must be MaterialFromObject, or the object keeps taking its material from
      // its layer or parent instead of using the new index.
      var attributes = rhino_object.Attributes.Duplicate();
      attributes.MaterialIndex = material_index;
      attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
      doc.Objects.ModifyAttributes(obj_ref, attributes, false);

      doc.Views.Redraw();

      return Result.Success;
    }
  }
}
