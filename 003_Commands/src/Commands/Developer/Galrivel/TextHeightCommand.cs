/*
 * Hidden test command that raises a picked text entity's height by one unit through an override
 * dimension style. The text's style is duplicated under an unused name, its height is increased
 * and the height field is marked as overridden. A copy of the text carrying that override then
 * replaces the original in the document.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;


namespace Commands.Commands.Developer.Galrivel
{
  [CommandStyle(Style.Hidden)]
  public class TextHeightCommand : Command
  {
    public override string EnglishName => "rcTextHeight";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GetObject go = new GetObject();
      go.SetCommandPrompt("Pick some text");
      GetResult rc = go.Get();
      if (rc != GetResult.Object) return go.CommandResult();
      ObjRef objref = go.Object(0);
      RhinoObject rhobj = objref.Object();
      TextEntity txt = rhobj.Geometry as TextEntity;
      if (txt == null) return Result.Failure;

      DimensionStyle ds = doc.DimStyles.Find(txt.DimensionStyleId, true);
      string name = doc.DimStyles.GetUnusedStyleName(ds.Name);
      DimensionStyle newds = ds.Duplicate(name, Guid.Empty, ds.Id);
      // Example: a style height of 2.5 gives 3.5 on the override.
      newds.TextHeight = ds.TextHeight + 1;
      newds.SetFieldOverride(DimensionStyle.Field.TextHeight); // force override
      // The text is replaced with a copy that carries newds as its override style.
      TextEntity newtxt = txt.Duplicate() as TextEntity;
      newtxt.SetOverrideDimStyle(newds);
      doc.Objects.Replace(objref, newtxt);
      return Result.Success;
    }
  }
}
