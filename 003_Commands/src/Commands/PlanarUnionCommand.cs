/*
 * Replaces two or more coplanar planar surfaces with their planar union. The selected objects are
 * filtered down to single-face planar breps, and a plane is taken from the first one.
 * Brep.CreatePlanarUnion then builds the result, and only when it returns non-null are the kept
 * inputs deleted and the results added.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
    public class PlanarUnionCommand : Command
    {
        public override string EnglishName => LOC.COMMANDNAME("PlanarUnion");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            double tolerance = doc.ModelAbsoluteTolerance;
            // Model tolerance is raised to at least RhinoMath.SqrtEpsilon, so a zero model
            // tolerance still gives the union a usable value.
            if (tolerance < RhinoMath.SqrtEpsilon)
                tolerance = RhinoMath.SqrtEpsilon;

            var go = new GetObject
            {
                SubObjectSelect = false
            };
            go.SetCommandPrompt(Localization.LocalizeString("Select coplanar surfaces to union", 2048));
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Surface;
            go.AcceptNothing(true);

            // At least two objects must be picked, and pressing Enter with nothing picked also
            // ends the command as Cancel.
            var rc = go.GetMultiple(2, 0);
            if (rc == Rhino.Input.GetResult.Cancel)
                return Result.Cancel;
            if (rc != Rhino.Input.GetResult.Object)
                return Result.Cancel;

            var breps = new List<Brep>(go.ObjectCount);
            var rhinoObjects = new List<Rhino.DocObjects.RhinoObject>(go.ObjectCount);
            for (int i = 0; i < go.ObjectCount; i++)
            {
                Brep brep = null;

                var objref = go.Object(i);
                if (objref.Geometry() != null)
                    brep = objref.Brep();

                // Objects that are not a single planar face are skipped without a message and stay
                // in the document untouched.
                if (brep is null || brep.Faces.Count != 1)
                    continue;

                var surface = brep.Faces[0];
                if (!surface.IsPlanar())
                    continue;

                breps.Add(brep);
                rhinoObjects.Add(objref.Object());
            }

            // Fewer than two usable surfaces ends with Nothing; for example, picking 3 objects
            // where 2 are non-planar leaves only 1.
            if (breps.Count < 2)
                return Result.Nothing;

            Vector3d[] d = null;
            Point3d B;
            Plane P;

            // The union plane passes through the point at the middle of the first face's domain
            // and uses the face normal there; if evaluation fails, the world XY plane is used.
            var surf = breps[0].Faces[0];
            double u0 = surf.Domain(0).Mid;
            double v0 = surf.Domain(1).Mid;
            var v = surf.NormalAt(u0, v0);
            if (surf.Evaluate(u0, v0, 0, out B, out d))
                P = new Plane(B, v);
            else
                P = Plane.WorldXY;

            var output_breps = Brep.CreatePlanarUnion(breps, P, tolerance);
            if (output_breps == null)
                return Result.Nothing;

            // Deletion happens only after the union succeeded, so a failed union leaves the
            // document as it was.
            for (int i = 0; i < rhinoObjects.Count; i++)
                doc.Objects.Delete(rhinoObjects[i]);

            for (int i = 0; i < output_breps.Length; i++)
                doc.Objects.Add(output_breps[i]);

            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
