/*
 * Lets the user pick one point cloud and asks how many of its points to keep. It then runs a
 * random subsample on a background task while GetCancel shows progress and accepts Esc. On
 * success, the original object is replaced by the subsample and the number of removed points is
 * printed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class DecimateCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "TestDecimate";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GetObject go = new GetObject();
      go.SetCommandPrompt("Select point cloud to decimate");
      go.GeometryFilter = ObjectType.PointSet;
      go.SubObjectSelect = false;
      go.Get();
      if (go.CommandResult() != Result.Success)
      {
        return go.CommandResult();
      }

      var objref = go.Object(0);
      var point_cloud = objref.PointCloud();
      if (null == point_cloud)
      {
        return Result.Failure;
      }

      var count = point_cloud.Count;
      var prompt = $"Point cloud has {count} points. Number of points to keep";

      GetInteger gi = new GetInteger();
      gi.SetCommandPrompt(prompt);
      // The inclusive limits of 2 and count − 1 force at least one point to be removed. For
      // example, a 3-point cloud allows only 2.
      gi.SetLowerLimit(2, false);
      gi.SetUpperLimit(count - 1, false);
      gi.Get();
      if (gi.CommandResult() != Result.Success)
      {
        return gi.CommandResult();
      }
      var points_to_keep = gi.Number();
      if (points_to_keep == count)
      {
        return Result.Nothing;
      }

      GetCancel gc = new GetCancel();
      gc.SetCommandPrompt("Decimating. Press Esc to cancel");
      gc.ProgressReporting = true;

      // The same token is passed to Task.Run and to the subsample call, so Esc stops the work both
      // before and during its run.
      var t = Task.Run(() => point_cloud.GetRandomSubsample((uint)points_to_keep, gc.Token, gc.Progress), gc.Token);
      // Wait keeps Rhino responsive until the task ends or the user cancels. Its result becomes
      // the command's result.
      var rc = gc.Wait(t, doc);

      if (rc == Result.Success)
      {
        // The task result is read only after a Success result, so a cancelled task is never
        // awaited here.
        var task_point_cloud = t.Result;
        if (null != task_point_cloud && task_point_cloud.IsValid)
        {
          doc.Objects.Replace(objref, task_point_cloud);
          doc.Views.Redraw();

          // For example, keeping 400 of 1000 points reports "600 points removed".
          var removed_points = count - points_to_keep;
          if (1 == removed_points)
            prompt = "1 point removed from point cloud.";
          else
            prompt = $"{removed_points} points removed from point cloud.";
          RhinoApp.WriteLine(prompt);
        }
      }

      return rc;

    }
  }
}
