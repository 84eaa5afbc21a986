/*
 * Subtracts one single-face planar surface from another. The user first picks the surface to keep,
 * then the one to cut away, and each must be a brep with exactly one planar face. A plane is taken
 * at the middle of the first face's parameter domain and passed, with a clamped tolerance, to
 * Brep.CreatePlanarDifference. On a non-null result both input objects are deleted and every
 * result brep is added to the document. A cancelled or empty pick ends with Cancel, and a failed
 * shape check or failed difference ends with Nothing and leaves the document unchanged.
 */
using Eto.Forms;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands.TestCommands
{
using System;
using Command = Rhino.Commands.Command;
  public class PlanarDifferenceCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("PlanarDifference");

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      double tolerance = doc.ModelAbsoluteTolerance;
      // A document tolerance below this floor is raised to it, so a zero or tiny model tolerance
      // is never passed to the difference.
      if (tolerance < 1.490116119385E-08)
        tolerance = 1.490116119385E-08;
      GetObject getObject1 = new GetObject();
      getObject1.SubObjectSelect = false;
      getObject1.SetCommandPrompt(Localization.LocalizeString("Select planar surface to subtract from", 2005));
      getObject1.GeometryFilter = ObjectType.Surface;
      getObject1.AcceptNothing(true);
      GetResult getResult = getObject1.Get();
      if (getResult == GetResult.Cancel)
        return Result.Cancel;
      // AcceptNothing lets Enter end the pick with Nothing, which is treated here like Cancel.
      if (getResult != GetResult.Object)
        return Result.Cancel;
      GetObject getObject2 = new GetObject();
      getObject2.SubObjectSelect = false;
      getObject2.DeselectAllBeforePostSelect = false;
      // The second surface must be picked now: preselected objects are not taken, and the first
      // pick stays selected.
      getObject2.EnablePreSelect(false, true);
      getObject2.SetCommandPrompt(Localization.LocalizeString("Select coplanar surface to subtract", 2006));
      getObject2.GeometryFilter = ObjectType.Surface;
      getObject2.AcceptNothing(true);
      getResult = getObject2.Get();
      if (getResult == GetResult.Cancel)
        return Result.Cancel;
      if (getResult != GetResult.Object)
        return Result.Cancel;
      Brep[] brepArray = new Brep[2];
      RhinoObject[] rhinoObjectArray = new RhinoObject[2];
      brepArray[0] = null;
      ObjRef object1 = getObject1.Object(0);
      GeometryBase geometry1 = object1.Geometry();
      if (geometry1 != null)
        brepArray[0] = object1.Brep();
      if (brepArray[0] == null)
        return Result.Nothing;
      // Only one-face breps pass, so Faces[0] below is the whole surface.
      if (brepArray[0].Faces.Count != 1)
        return Result.Nothing;
      BrepFace face1 = brepArray[0].Faces[0];
      if (!face1.IsPlanar())
        return Result.Nothing;
      rhinoObjectArray[0] = object1.Object();
      brepArray[1] = null;
      ObjRef object2 = getObject2.Object(0);
      GeometryBase geometry2 = object2.Geometry();
      if (geometry2 != null)
        brepArray[1] = object2.Brep();
      if (brepArray[1] == null)
        return Result.Nothing;
      if (brepArray[1].Faces.Count != 1)
        return Result.Nothing;
      BrepFace face2 = brepArray[1].Faces[0];
      if (!face2.IsPlanar())
        return Result.Nothing;
      rhinoObjectArray[1] = object2.Object();
      Plane plane;
      Vector3d[] normals = null;
      BrepFace face3 = brepArray[0].Faces[0];
      double mid1 = face3.Domain(0).Mid;
      double mid2 = face3.Domain(1).Mid;
      Vector3d normalAt = face3.NormalAt(mid1, mid2);
      // The plane sits at the domain midpoint with the face normal there, and world XY is used if
      // evaluation fails.
      if (face3.Evaluate(mid1, mid2, 0, out Point3d point, out normals))
        plane = new Plane(point, normalAt);
      else
        plane = Plane.WorldXY;
      Brep[] brepArray1 = Brep.CreatePlanarDifference(brepArray[0], brepArray[1], plane, tolerance);
      if (brepArray1 == null)
        return Result.Nothing;
      // Inputs are deleted only after the difference succeeds, so a null result leaves both
      // originals in place.
      for (int index = 0; index < rhinoObjectArray.Length; ++index)
        doc.Objects.Delete(rhinoObjectArray[index]);
      for (int index = 0; index < brepArray1.Length; ++index)
        doc.Objects.Add(brepArray1[index]);
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
