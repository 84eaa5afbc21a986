/*
 * Cuts the segment count of selected polyline curves within a tolerance, either replacing each
 * original or adding the reduced result as a new object. The Copy toggle and the tolerance are
 * read from the command settings and written back. The last values used therefore become next
 * run's defaults.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace Commands.Commands
{
  public class ReducePolylineCommand : Command
  {
    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("ReducePolyline"); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Stays Cancel unless a tolerance is entered. It then becomes Failure until at least one
      // curve actually loses a segment.
      Result rc = Result.Cancel;

      bool copy = Settings.GetBool("Copy", false);
      double tol = Settings.GetDouble("Tolerance", doc.ModelAbsoluteTolerance);

      string o_copy = (string)Rhino.UI.Localization.LocalizeCommandOptionName("Copy", 1279);
      OptionToggle o_copy_val = new OptionToggle(copy,
        Rhino.UI.Localization.LocalizeCommandOptionValue("No", 1280),
        Rhino.UI.Localization.LocalizeCommandOptionValue("Yes", 1281));

      GetObject go = new GetObject();
      go.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Select polylines to reduce", 1277));
      go.AddOptionToggle(o_copy, ref o_copy_val);
      go.GeometryFilter = ObjectType.Curve;
      // Option clicks refresh copy and re-prompt. The same toggle is also added to the number
      // prompt, so it can still be changed there.
      while (GetResult.Option == go.GetMultiple(1, 0))
        copy = o_copy_val.CurrentValue;

      if (go.Result() == GetResult.Object && go.ObjectCount > 0)
      {
        GetNumber gn = new GetNumber();
        gn.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Reduction tolerance", 1278));
        gn.SetDefaultNumber(tol);
        // The lower limit is strict, so a tolerance of zero is rejected.
        gn.SetLowerLimit(0.0, true);
        gn.AddOptionToggle(o_copy, ref o_copy_val);
        while (GetResult.Option == gn.Get())
          copy = o_copy_val.CurrentValue;

        if (gn.Result() == GetResult.Number)
        {
          rc = Result.Failure;
          tol = gn.Number();
          for (int i = 0; i < go.ObjectCount; i++)
          {
            Curve c = go.Object(i).Curve();
            Polyline p;
            // Curves that aren't polylines, or where no segment is removed, are left unchanged.
            if (c.TryGetPolyline(out p) && 0 < p.ReduceSegments(tol))
            {
              rc = Result.Success;
              if (copy)
                doc.Objects.AddPolyline(p);
              else
                doc.Objects.Replace(go.Object(i).ObjectId, p);
            }
          }
          doc.Views.Redraw();
        }
      }

      // These run even after a cancel, so a Copy change made before cancelling is kept.
      Settings.SetBool("Copy", copy);
      Settings.SetDouble("Tolerance", tol);

      return rc;
    }
  }
}
