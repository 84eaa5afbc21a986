///////////////////////////////////////////////////////////////////////////////
// Component_MirrorCurve.cs
//
// Description:
//
//    Mirror geometry over a freeform curve.
///////////////////////////////////////////////////////////////////////////////

using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace SquishyXMorphs
{
    /// <summary>
    /// Reflects geometry point by point through a curve. Each point is mapped to twice its foot
    /// point minus itself, where the foot point is its closest point on the curve or, in tangent
    /// mode, its projection onto the tangent line at that closest point.
    /// </summary>
    public class Component_MirrorCurve : GH_Component
    {
        public Component_MirrorCurve()
          : base("Mirror Curve", "Mirror", "Mirror a shape in a freeform curve.", "Transform", "Morph")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to mirror", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C", "Mirror curve", GH_ParamAccess.item);
            // The tangent flag defaults to true.
            pManager.AddBooleanParameter("Tangent", "T", "Mirror tangent (if true, mirror behaviour extends beyond curve ends)", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Mirrored geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            Curve crv = null;
            bool mirrorTangent = true;

            // Any missing input ends the solve with no output.
            if ( !DA.GetData(0, ref geo) )
                return;
            if ( !DA.GetData(1, ref crv) )
                return;
            if ( !DA.GetData(2, ref mirrorTangent) )
                return;

            CurveMirrorSpaceMorph cms = new CurveMirrorSpaceMorph(crv, mirrorTangent);

            {
                cms.PreserveStructure = false;
                cms.QuickPreview = false;
            }

            // The morph is applied to a duplicate, so the incoming geometry is not changed.
            IGH_GeometricGoo output = geo.DuplicateGeometry();
            output = output.Morph(cms);
            DA.SetData(0, output);
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }
        public override Guid ComponentGuid { get { return new Guid("{9C9F8219-AE88-4d29-BA1B-3433ED713639}"); } }
        protected override Bitmap Icon { get { return XformComponents.Properties.Resources.CurveMirror_24x24; } }

        #region Nested Curve SpaceMorph class
        public class CurveMirrorSpaceMorph : SpaceMorph
        {
            protected Curve m_mirror;
            protected bool m_tangent;

            public CurveMirrorSpaceMorph(Curve mirror, bool tangent)
            {
                if ( mirror == null )
                    throw new ArgumentNullException("Mirror cannot be a null reference");
                m_mirror = mirror;
                m_tangent = tangent;
            }

            public override Point3d MorphPoint(Point3d point)
            {
                double curve_parameter = 0.0;

                // If no closest point is found, the point is returned unmoved.
                bool rc = m_mirror.ClosestPoint(point, out curve_parameter);

                if ( !rc )
                    return point;

                Point3d closest_point = m_mirror.PointAt(curve_parameter);

                // For points past a curve end, the closest parameter is the end parameter.
                // Projecting onto the unbounded tangent line then mirrors them across the extended
                // tangent instead of through the end point. Example: with the line curve
                // (0,0,0)-(1,0,0) and the point (2,1,0), the foot is (2,0,0) and the result is
                // (2,-1,0). Without tangent mode the result is (0,-1,0).
                if (m_tangent)
                {
                    // If there's a tangent, just make sure everything is constrained to that tangent vector.
                    // So, if we're already mirroring with a snap to point, this will snap the original point
                    // to the given tangent line instead.
                    Vector3d tangent = m_mirror.TangentAt(curve_parameter);
                    Line tangent_line = new Line(closest_point, closest_point + tangent);

                    closest_point = tangent_line.ClosestPoint(point, false);

                    // Point reflection through the foot point: foot + (foot - point) equals 2·foot
                    // - point.
                    return closest_point + (closest_point - point);
                }
                else
                {
                    return closest_point + (closest_point - point);
                }
            }
        }
        #endregion
    }
}
