using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

namespace LinearXForms
{
    /// <summary>
    /// Affine map that carries the corners of a source triangle onto those of a target triangle,
    /// paired in polyline vertex order from index 0.
    /// </summary>
    public class Component_TriangleMapping : GH_Component
    {
        public Component_TriangleMapping() :
            base(
                "Triangle Mapping", "TriMap",
                "Transform geometry from one triangle into another.",
                "Transform", "Affine")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(
                "Geometry", "G",
                "Base geometry",
                GH_ParamAccess.item);

            pManager.AddCurveParameter(
                "Source", "S",
                "Triangle to map from",
                GH_ParamAccess.item);

            pManager.AddCurveParameter(
                "Target", "T",
                "Triangle to map into",
                GH_ParamAccess.item);

            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(
                "Geometry", "G",
                "Mapped geometry",
                GH_ParamAccess.item);

            pManager.AddTransformParameter(
               "Transform", "X",
               "Transformation data",
               GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            DA.GetData(0, ref geo);

            Curve src = null;
            if (!DA.GetData(1, ref src)) { return; }

            Curve trg = null;
            if (!DA.GetData(2, ref trg)) { return; }

            Polyline polySrc = ToTriangle(src, "Source");
            if (polySrc == null) { return; }

            Polyline polyTrg = ToTriangle(trg, "Target");
            if (polyTrg == null) { return; }

            Vector3d srcX = polySrc[1] - polySrc[0];
            Vector3d srcY = polySrc[2] - polySrc[0];
            // The cross product follows vertex order, so reversing one triangle's order flips its
            // normal and mirrors the mapped result.
            Vector3d srcZ = Vector3d.CrossProduct(srcX, srcY);

            Vector3d trgX = polyTrg[1] - polyTrg[0];
            Vector3d trgY = polyTrg[2] - polyTrg[0];
            Vector3d trgZ = Vector3d.CrossProduct(trgX, trgY);

            // Unit normals keep the out-of-plane distance: a point 1 unit above the source
            // triangle lands 1 unit from the target along its normal.
            srcZ.Unitize();
            trgZ.Unitize();

            Transform Sm = Transform.ChangeBasis(Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, srcX, srcY, srcZ);
            // Tm * Sm applies Sm first. Sm expresses a point in source edge coordinates and Tm
            // rebuilds it from the target edges, so srcX maps to trgX and srcY to trgY.
            Transform Tm = Transform.ChangeBasis(trgX, trgY, trgZ, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

            GH_Transform matrix = new GH_Transform();
            // Order matters: move source corner 0 to the origin, change basis, then move to target
            // corner 0. Example: source (0,0,0),(2,0,0),(0,2,0) and target (0,0,0),(4,0,0),(0,4,0)
            // send (1,1,0) to (2,2,0).
            matrix.CompoundTransforms.Add(new Translation(Point3d.Origin - polySrc[0]));
            matrix.CompoundTransforms.Add(new Generic(Tm * Sm));
            matrix.CompoundTransforms.Add(new Translation(polyTrg[0] - Point3d.Origin));
            matrix.ClearCaches();
            DA.SetData(1, matrix);

            if (geo == null) { return; }
            IGH_GeometricGoo geo1 = geo.DuplicateGeometry();
            geo1 = geo1.Transform(matrix.Value);
            DA.SetData(0, geo1);
        }

        Polyline ToTriangle(Curve curve, string name)
        {
            Polyline points;
            curve.TryGetPolyline(out points);

            if (points == null)
            {
                this.AddRuntimeMessage(
                   GH_RuntimeMessageLevel.Error,
                   name + " curve must be a polyline");
                return null;
            }
            // Near-duplicate vertices are merged first, so a doubled corner does not push the
            // point count past four.
            points.CollapseShortSegments(1.490116119385E-07);

            // An open three-point polyline is closed by repeating its start. A valid triangle
            // therefore always has exactly four points, the last equal to the first.
            if (!points.IsClosed) { points.Add(points[0]); }
            if (points.Count != 4)
            {
                this.AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    name + " curve must be a triangular polyline");
                return null;
            }

            for (int i = 0; i < 3; i++)
            {
                if (points.SegmentAt(i).Length < 1.490116119385E-08)
                {
                    this.AddRuntimeMessage(
                        GH_RuntimeMessageLevel.Error,
                        name + " triangle may not have zero-length segments");
                    return null;
                }
            }

            return points;
        }
        
        public override GH_Exposure Exposure
        {
        get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
        get { return new Guid("{61D81100-C4D3-462D-8B51-D951C0AE32DB}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.TriangleMapping_24x24; }
        }
    }
}
