using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Oblique projection onto a plane along direction D, built as a chain of simpler transforms.
    /// </summary>
    public class Component_ProjectAlong : GH_Component
    {
        public Component_ProjectAlong() :
            base(
                "Project Along", "ProjectA",
                "Project an object onto a plane along a direction.",
                "Transform", "Affine")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "Geometry", "G",
                "Geometry to project",
                GH_ParamAccess.item);

            pManager.AddPlaneParameter(
                "Plane", "P",
                "Projection plane",
                GH_ParamAccess.item, Plane.WorldXY);

            pManager.AddVectorParameter(
                "Direction", "D",
                "Projection direction",
                GH_ParamAccess.item, -Vector3d.ZAxis);

            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "Geometry", "G",
                "Projected geometry",
                GH_ParamAccess.item);

            pManager.AddTransformParameter(
               "Transform", "X",
               "Transformation data",
               GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo goo = null;
            DA.GetData(0, ref goo);

            Plane P = Plane.Unset;
            if (!DA.GetData(1, ref P)) { return; }
            if (!P.IsValid) { return; }

            Vector3d D = Vector3d.Unset;
            if (!DA.GetData(2, ref D)) { return; }
            if (!D.IsValid) { return; }

            // Null entries are skipped because the parallel case fills only T0.
            ITransform T0, T1, T2; 
            if (!ProjectMatrix(P, D, out T0, out T1, out T2))
            {
                this.AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Projection is not valid");
                return;
            }

            GH_Transform matrix = new GH_Transform();
            if (T0 != null) { matrix.CompoundTransforms.Add(T0); }
            if (T1 != null) { matrix.CompoundTransforms.Add(T1); }
            if (T2 != null) { matrix.CompoundTransforms.Add(T2); }
            // Rebuilds the cached combined matrix so Value reflects the transforms just added.
            matrix.ClearCaches();
            DA.SetData(1, matrix);

            IGH_GeometricGoo geo = goo as IGH_GeometricGoo;
            if (geo == null) { return; }

            IGH_GeometricGoo geo1 = geo.DuplicateGeometry();
            geo1 = geo1.Transform(matrix.Value);
            DA.SetData(0, geo1);
        }

        /// <summary>
        /// Splits the oblique projection into three steps. First, an orthogonal projection onto the
        /// plane through P.Origin perpendicular to D. Second, a rotation of that plane onto P.
        /// Third, a stretch across their shared line. Returns false when D lies within P to within
        /// 0.01 degrees.
        /// </summary>
        bool ProjectMatrix(Plane P, Vector3d D, out ITransform T0, out ITransform T1, out ITransform T2)
        {
            T0 = null; T1 = null; T2 = null;

            if (P.ZAxis.IsPerpendicularTo(D, RhinoMath.ToRadians(0.01)))
            {
                return false;
            }
            
            T0 = new Projection(P);

            // project along D
            if (P.ZAxis.IsParallelTo(D, RhinoMath.ToRadians(0.01)) != 0)
            {
                // D runs along the plane normal, either sign, so the orthogonal projection already
                // in T0 is the whole answer.
                return true;
            }

            Plane P0 = P;
            Plane P1 = new Plane(P.Origin, -D);
            Vector3d Z0 = P0.ZAxis;
            Vector3d Z1 = P1.ZAxis;
            double angle = Vector3d.VectorAngle(Z0, Z1);

            // intersection line
            Line I;
            // Both planes contain P.Origin, so the intersection line passes through it.
            if (!Rhino.Geometry.Intersect.Intersection.PlanePlane(P0, P1, out I))
            {
                return false;
            }

            Plane P2 = P0;
            // P2 keeps P's normal but takes the intersection line as X, so the stretch acts within
            // P, perpendicular to that line.
            P2.XAxis = I.UnitTangent;
            P2.YAxis = Vector3d.CrossProduct(P2.XAxis, P2.ZAxis);

            // sin(pi/2 - angle) equals cos(angle). A 60 degree tilt gives y = 0.5 and a stretch of
            // 2.
            double y = Math.Sin(Math.PI/2 - angle);
            if (Math.Abs(y) < 1e-32)
            {
                return false;
            }
            double ry = 1.0/y;

            // T0 is replaced here: on this path the projection is onto P1, not onto P.
            T0 = new Projection(P1);
            // Rotating Z1 onto Z0 about P.Origin carries P1 onto P and leaves the intersection
            // line fixed.
            T1 = new Rotation(P0.Origin, Z1, Z0);
            T2 = new Scale(P2, 1, ry, 1);
            return true;
        }

        public override GH_Exposure Exposure
        {
        get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
        get { return new Guid("{06D7BC4A-BA3E-4445-8AB5-079613B52F28}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.ProjectAlong_24x24; }
        }
    }
}
