/*
 * Hidden test command that edits the pattern rotation of one picked hatch. The stored rotation is
 * in radians, so it is shown in degrees as the prompt's default, and the entered value is
 * converted back before it is written. The document object is replaced only when the number
 * changes, and the views are redrawn on every successful path.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System;

namespace Commands.Commands.Developer.Galrivel
{
  [CommandStyle(Style.Hidden)]
  public class TestHatchRotation : Command
  {
    public override string EnglishName => "TestHatchRotation";

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      GetObject go = new GetObject();
      go.SetCommandPrompt("Pick a hatch");
      go.GeometryFilter = ObjectType.Hatch;
      go.DisablePreSelect();
      go.Get();
      // A cancelled pick or any other non-success outcome is passed through unchanged before the
      // object is read.
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      if (go.Result() != Rhino.Input.GetResult.Object)
        return Result.Failure;


      ObjRef objRef = go.Object(0);
      Hatch hatch = objRef.Hatch();

      RhinoObject hatchObject = go.Object(0).Object();

      double patternRotationDeg = RhinoMath.ToDegrees(hatch.PatternRotation);
      GetNumber gn = new GetNumber();
      gn.AcceptNothing(true);
      gn.SetCommandPrompt("Pattern rotation");
      gn.SetDefaultNumber(patternRotationDeg);
      gn.Get();
      if (gn.CommandResult() != Result.Success)
        return gn.CommandResult();

      if (gn.Result() != Rhino.Input.GetResult.Number)
        return Result.Failure;

      double rotationDeg = gn.Number();
      if (rotationDeg != patternRotationDeg)
      {
        // The hatch is edited through a duplicate and then swapped in with Replace, with
        // copy-history switched on only around that one call.
        Hatch hatchCopy = hatch.Duplicate() as Hatch;
        hatchCopy.PatternRotation = RhinoMath.ToRadians(rotationDeg);

        hatchObject.SetCopyHistoryOnReplace(true);
        doc.Objects.Replace(objRef, hatchCopy);
        hatchObject.SetCopyHistoryOnReplace(false);
      }

      doc.Views.Redraw();

      return Result.Success;
    }
  }
}
