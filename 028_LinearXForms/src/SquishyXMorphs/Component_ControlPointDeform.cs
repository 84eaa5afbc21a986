///////////////////////////////////////////////////////////////////////////////
// Component_ControlPointDeform.cs
//
// Description:
//
//    Deform geometry by moving control points around.
///////////////////////////////////////////////////////////////////////////////

using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace SquishyXMorphs
{
    /// <summary>
    /// Moves individual control points of one geometry. Each control point or mesh vertex that lies
    /// within 1e-10 of an entry in Points is shifted by the Motion vector at the same index. Mesh
    /// vertices are moved directly. A single-face brep or a surface is handled as a NURBS surface
    /// with its trims copied back. Any other type is converted to a NURBS curve.
    /// </summary>
    public class Component_ControlPointDeform : GH_Component
    {
        public Component_ControlPointDeform()
          : base("Point Deform", "PDeform", "Deform a shape by moving control-points individually", "Transform", "Morph")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to deform", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "P", "Control-point locations to deform.", GH_ParamAccess.list);
            pManager.AddVectorParameter("Motion", "M", "Motion vector for each control-point", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Deformed geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            List<Point3d> points = new List<Point3d>();
            List<Vector3d> motion = new List<Vector3d>();

            // Any missing input ends the solve with no output.
            if ( !DA.GetData(0, ref geo) ) { return; }
            if ( !DA.GetDataList(1, points) ) { return; }
            if ( !DA.GetDataList(2, motion) ) { return; }

            // Points and vectors are paired by index, so the two lists must be the same length.
            if ( points.Count != motion.Count )
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal numbers of points and motion vectors");
                return;
            }
            // With no points, the input geometry is passed through unchanged.
            if ( points.Count == 0 )
            {
                DA.SetData(0, geo);
                return;
            }

            // We do different operations on data based on the output type. Surfaces and post-normal-change Breps have to be converted back, and meshes are simply moved.
            if (geo is GH_Mesh)
            {
                Mesh m = (geo as GH_Mesh).Value;
                
                if (m != null)
                {
                    // The mesh is duplicated so that moving vertices leaves the incoming mesh
                    // untouched; a null mesh value is passed straight to the output.
                    m = m.DuplicateMesh();
                    DeformMesh(m, points, motion);
                }
                DA.SetData(0, m);
                return;
            }
            else if (geo is GH_Brep)
            {
                if ((geo as GH_Brep).Value == null)
                    return;
                // Only single-face breps are accepted, because the brep is rewrapped as one
                // surface below.
                if ((geo as GH_Brep).Value.Faces.Count > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Breps with more than one face cannot be deformed by control-points.");
                    return;
                }
                geo = new GH_Surface((geo as GH_Brep).Value);
            }

            if (geo is GH_Surface)
            {

                BrepFace f = (geo as GH_Surface).Face;
                if (f != null)
                {
                    // The face's surface is deformed as a NURBS surface. CopyTrimCurves then
                    // rebuilds a brep by applying the face's trims to the moved surface, using the
                    // document tolerance.
                    NurbsSurface nsrf = f.ToNurbsSurface();
                    DeformSurface(nsrf, points, motion);
                    Brep brep = Brep.CopyTrimCurves(f, nsrf, DocumentTolerance());
                    DA.SetData(0, brep);
                }
            }
            else
            {
                Curve crv = null;
                // GH_Conversion.Both allows both primary and secondary conversions to a curve;
                // geometry that cannot become a curve is reported as an error.
                if ( GH_Convert.ToCurve(geo, ref crv, GH_Conversion.Both) )
                {
                    NurbsCurve ncrv = crv.ToNurbsCurve();
                    DeformCurve(ncrv, points, motion);
                    DA.SetData(0, ncrv);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, String.Format("Geometry of type {0} cannot be deformed by control-points", geo.TypeName));
                }
            }
        }

        /// <summary>
        /// Each control point is matched against the targets in list order, and only the first
        /// target within 1e-10 is applied. Duplicate target points therefore only use the earliest
        /// vector. Example: a control point at (0,0,0) with Points [(0,0,0)] and Motion [(0,0,1)]
        /// moves to (0,0,1). Control points with no exact match keep their location.
        /// </summary>
        private void DeformCurve(NurbsCurve curve, List<Point3d> points, List<Vector3d> motion)
        {
            for (int i = 0; i < curve.Points.Count; i++)
            {
                ControlPoint cp = curve.Points[i];
                for (int k = 0; k < points.Count; k++)
                {
                    if (cp.Location.DistanceTo(points[k]) < 1e-10)
                    {
                        cp.Location = points[k] + motion[k];
                        break;
                    }
                }
                // ControlPoint is a value type, so the edited copy must be written back for the
                // curve to change.
                curve.Points[i] = cp;
            }
        }

        private void DeformSurface(NurbsSurface surface, List<Point3d> points, List<Vector3d> motion)
        {
            for (int i = 0; i < surface.Points.CountU; i++)
            for (int k = 0; k < surface.Points.CountV; k++)
            {
                // Same matching as DeformCurve, applied to every control point of the U by V grid.
                ControlPoint cp = surface.Points.GetControlPoint(i, k);
                for (int j = 0; j < points.Count; j++)
                {
                    if (cp.Location.DistanceTo(points[j]) < 1e-10)
                    {
                        cp.Location = points[j] + motion[j];
                        break;
                    }
                }
                // The edited copy is written back to the surface's control-point grid.
                surface.Points.SetControlPoint(i, k, cp);
            }
        }

        private void DeformMesh(Mesh mesh, List<Point3d> points, List<Vector3d> motion)
        {
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                // Same first-match rule as DeformCurve; every vertex is written back, whether it
                // moved or not.
                Point3d pt = mesh.Vertices.Point3dAt(i);
                for (int j = 0; j < points.Count; j++)
                {
                    if(pt.DistanceTo(points[j]) < 1e-10)
                    {
                        pt = points[j] + motion[j];
                        break;
                    }
                }
                mesh.Vertices.SetVertex(i, pt);
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        public override Guid ComponentGuid { get { return new Guid("{4DBD15C7-EBCB-4AF6-B3BD-32E80502520C}"); } }
        protected override Bitmap Icon { get { return XformComponents.Properties.Resources.PointDeform_24x24; } }
    }
}
