// The host's animation set-up: a flythrough along a camera path curve, kept in the document's animation properties
// for a recorder (RecordAnimation) to capture frame by frame in the active view. The camera moves along the curve in
// equal steps of its domain, looking at the point one step ahead.
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;

namespace Host
{
  public class SetFlythroughAnimationCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "SetFlythroughAnimation";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rc = RhinoGet.GetOneObject("Select camera path curve", false, ObjectType.Curve, out var pathRef);
      if (rc != Result.Success)
        return rc;
      var path = pathRef.Curve();
      if (path == null)
        return Result.Failure;
      var frames = 50;
      rc = RhinoGet.GetInteger($"Number of frames <{frames}>", true, ref frames);
      if (rc != Result.Success && rc != Result.Nothing)
        return rc;
      if (frames < 1)
      {
        RhinoApp.WriteLine("An animation has at least one frame.");
        return Result.Failure;
      }
      var name = "Flythrough";
      rc = RhinoGet.GetString("Animation name", true, ref name);
      if (rc != Result.Success && rc != Result.Nothing)
        return rc;

      // Frame i: the camera at Min + i·step, the target one step further (step: the domain over the frame count).
      var domain = path.Domain;
      var step = domain.Length / frames;
      var camera = Enumerable.Range(0, frames).Select(i => path.PointAt(domain.Min + i * step)).ToArray();
      var target = Enumerable.Range(1, frames).Select(i => path.PointAt(domain.Min + i * step)).ToArray();
      doc.AnimationProperties = new AnimationProperties
      {
        CaptureType = AnimationProperties.CaptureTypes.flythrough,
        AnimationName = name,
        CameraPathId = pathRef.ObjectId,
        FrameCount = frames,
        CameraPoints = camera,
        TargetPoints = target,
        ViewportName = doc.Views.ActiveView?.Title ?? "",
        DisplayMode = doc.Views.ActiveView?.ActiveViewport.DisplayMode?.Id ?? Guid.Empty,
      };
      RhinoApp.WriteLine($"Flythrough \"{name}\": {frames} frame(s) in the {doc.AnimationProperties.ViewportName} view.");
      return Result.Success;
    }
  }
}
