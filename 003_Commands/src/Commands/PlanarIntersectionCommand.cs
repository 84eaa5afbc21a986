/*
 * Replaces two selected planar surfaces with the breps returned by Brep.CreatePlanarIntersection.
 * The command asks for exactly two surfaces and keeps only those whose brep has a single planar
 * face. It builds the working plane from the first face at the midpoint of its parameter domains.
 * When the result is not null, it deletes both originals and adds every returned brep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

namespace Commands.Commands
{
    public class PlanarIntersectionCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("PlanarIntersection"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The tolerance is raised to RhinoMath.SqrtEpsilon, so a zero or tiny document
            // tolerance never reaches the intersection.
            double tolerance = doc.ModelAbsoluteTolerance;
            if (tolerance < RhinoMath.SqrtEpsilon)
                tolerance = RhinoMath.SqrtEpsilon;

            GetObject go = new GetObject()
            {
                SubObjectSelect = false
            };
            go.SetCommandPrompt(Localization.LocalizeString("Select two coplanar surfaces to intersect", 2016));
            go.GeometryFilter = ObjectType.Surface;
            go.AcceptNothing(true);
            // GetMultiple(2, 2) requires exactly two objects; AcceptNothing lets Enter end the
            // prompt, which returns a result other than Object and cancels.
            GetResult rc = go.GetMultiple(2, 2);
            if (rc == GetResult.Cancel)
                return Result.Cancel;
            if (rc != GetResult.Object)
                return Result.Cancel;
            if (go.ObjectCount != 2)
                return Result.Cancel;

            List<Brep> breps = new List<Brep>(go.ObjectCount);
            List<RhinoObject> rhobjs = new List<RhinoObject>(go.ObjectCount);
            for (int i = 0; i < go.ObjectCount; i++)
            {
                Brep brep = null;
                ObjRef oref = go.Object(i);
                if (null != oref.Geometry())
                    brep = oref.Brep();
                // Multi-face breps and non-planar faces are dropped without a message, so such a
                // selection ends with Nothing below.
                if (null != brep && 1 == brep.Faces.Count)
                {
                    BrepFace face = brep.Faces[0];
                    if (face.IsPlanar())
                    {
                        breps.Add(brep);
                        rhobjs.Add(oref.Object());
                    }
                }
            }

            if (breps.Count != 2)
                return Result.Nothing;

            Vector3d[] derivatives = null;
            BrepFace bface = breps[0].Faces[0];
            // Uses the midpoints of both domains; for example, u in [0, 10] gives u = 5.
            double u = bface.Domain(0).Mid;
            double v = bface.Domain(1).Mid;
            Vector3d normal = bface.NormalAt(u, v);
            Plane plane;
            // If evaluation fails, the plane falls back to WorldXY.
            if (bface.Evaluate(u, v, 0, out Point3d point, out derivatives))
                plane = new Plane(point, normal);
            else
                plane = Plane.WorldXY;

            Brep[] intersection_breps = Brep.CreatePlanarIntersection(breps[0], breps[1], plane, tolerance);
            // A null result leaves the original surfaces untouched.
            if (null == intersection_breps)
                return Result.Nothing;

            // The originals are deleted only after a result exists.
            for (int i = 0; i < rhobjs.Count; i++)
            {
                doc.Objects.Delete(rhobjs[i]);
            }
            for (int i = 0; i < intersection_breps.Length; i++)
                doc.Objects.Add(intersection_breps[i]);

            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
