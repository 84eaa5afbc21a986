/*
 * Lets the user pick any number of whole objects and resets each one's display order attribute to
 * zero, committing each object and then redrawing all views once.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public class ClearDrawOrderCommand : Command
  {
    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("ClearDrawOrder"); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      using (GetObject go = new GetObject())
      {
        go.SubObjectSelect = false;
        // The minimum count is zero, so the pick can end successfully with nothing selected; the
        // count check below turns that case into a failure.
        go.GetMultiple(0, -1);
        if (go.CommandResult() != Result.Success)
        {
          return go.CommandResult();
        }

        int count = go.ObjectCount;
        if (count < 1)
          return Result.Failure;

        for (int i = 0; i < count; i++)
        {
          ObjRef obj_ref = go.Object(i);
          Rhino.DocObjects.RhinoObject obj = obj_ref.Object();
          obj.Attributes.DisplayOrder = 0;
          obj.CommitChanges();
        }
      }

      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
