///////////////////////////////////////////////////////////////////////////////
// Component_SpatialDeform_CustomFalloff.cs
//
// Description:
//
//    Spatial deformation defined by syntax and falloff function.
///////////////////////////////////////////////////////////////////////////////

using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Expressions;
using Rhino.Geometry;

namespace SquishyXMorphs
{
    /// <summary>
    /// Same inverse-weighted blend as the plain spatial deform, but each weight comes from a user
    /// expression in x, the distance to the syntax point.
    /// </summary>
    public class Component_SpatialDeform2 : GH_Component
    {
        public Component_SpatialDeform2()
          : base("Spatial Deform (custom)", "Deform", "Perform spatial deformation based on custom space syntax.", "Transform", "Morph")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to deform", GH_ParamAccess.item);
            pManager.AddPointParameter("Syntax", "S", "Points describing space syntax.", GH_ParamAccess.list);
            pManager.AddVectorParameter("Forces", "F", "Forces (one for each point in space", GH_ParamAccess.list);
            // The default falloff 1.0/x reproduces the plain inverse-distance weighting.
            pManager.AddTextParameter("Falloff", "f", "Falloff function (for variable 'x')", GH_ParamAccess.item, "1.0/x");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Deformed geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            List<Point3d> space = new List<Point3d>();
            List<Vector3d> forces = new List<Vector3d>();
            string falloff = null;

            if ( !DA.GetData(0, ref geo) ) { return; }
            if ( !DA.GetDataList(1, space) ) { return; }
            if ( !DA.GetDataList(2, forces) ) { return; }
            // Any missing input, including the falloff text, ends the solve with no output.
            if ( !DA.GetData(3, ref falloff) ) { return; }


            // We need to have the same amount of initial and target points.
            if ( space.Count != forces.Count )
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal numbers of initial and target points.");
                return;
            }
            // If spatial definition contains no data, return the geometry unchanged.
            if ( space.Count == 0 )
            {
                DA.SetData(0, geo);
                return;
            }
            // If the spatial definition contains only one element, we'll just simply translate the geometry.
            if ( space.Count == 1 )
            {
                // With one syntax point, any nonzero weight normalises to that point's force, so a
                // plain translation is used.
                IGH_GeometricGoo translatedgeo = geo.DuplicateGeometry();
                translatedgeo = translatedgeo.Transform(Transform.Translation(forces[0]));
                DA.SetData(0, translatedgeo);
                return;
            }

            IGH_GeometricGoo dup = geo.DuplicateGeometry();
            // The morph keeps these list objects and removes invalid pairs from them in place.
            SpatialMorph sm      = new SpatialMorph(space, forces, falloff);

            {
                sm.PreserveStructure = false;
                sm.QuickPreview      = false;
            }

            dup = dup.Morph(sm);
            DA.SetData(0, dup);
        }

        protected override string HelpDescription
        {
            get
            {
                return (base.HelpDescription + " In this component, space is defined by a number of freely spaced points. "
                                             + "Each point affects the space directly around it most strongly, but the radius of influence is infinite. "
                                             + "Geometry is deformed based on the weighted and combined forces for all points in the spatial definition.");
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary | GH_Exposure.obscure; } }
        public override Guid ComponentGuid { get { return new Guid("{331B74F1-1F1F-4f37-B253-24FCDADA29E3}"); } }
        protected override Bitmap Icon { get { return XformComponents.Properties.Resources.SpatialDeformCustom_24x24; } }

        #region Nested SpatialMorph class
        public class SpatialMorph : SpaceMorph
        {
            private GH_ExpressionParser m_parser;
            private List<Point3d> m_space;
            private List<Vector3d> m_motion;

            public SpatialMorph(List<Point3d> space, List<Vector3d> forces, string falloff)
            {
                // Parse the falloff curve
                m_parser = new GH_ExpressionParser(true);
                // The falloff text is rewritten into parser syntax and its symbols are cached once
                // here; MorphPoint only rebinds x and evaluates it for each point.
                m_parser.CacheSymbols(GH_ExpressionSyntaxWriter.RewriteAll(falloff));

                this.m_space = space;
                this.m_motion = forces;

                // Backwards removal of invalid points, done on both lists so indices stay paired.
                for ( int i = (m_space.Count - 1); i >= 0; i-- )
                {
                    if ( !m_space[i].IsValid )
                    {
                        m_space.RemoveAt(i);
                        m_motion.RemoveAt(i);
                    }
                }
                // Second pass for invalid force vectors; an empty result leaves every point
                // unmoved.
                for ( int i = (m_space.Count - 1); i >= 0; i-- )
                {
                    if ( !m_motion[i].IsValid )
                    {
                        m_space.RemoveAt(i);
                        m_motion.RemoveAt(i);
                    }
                }
            }

            /// <summary>
            /// Weighted average of forces with weights from the falloff. Example: falloff 1.0/x^2
            /// at distances 1 and 2 with forces (4,0,0) and (0,0,0) gives weights 1 and 0.25. The
            /// summed motion is (4,0,0) and the total is 1.25, so the point moves by (3.2,0,0).
            /// </summary>
            public override Point3d MorphPoint(Point3d point)
            {
                double transform_weighting = 0.0;
                Vector3d transform_motion = new Vector3d(0, 0, 0);
                double total_weighting;

                for (int x = 0; x < m_space.Count; x++)
                {
                    double weight_length = point.DistanceTo(m_space[x]);

                    double weight = 0.0;
                    try
                    {
                        // x is rebound to the current distance before each evaluation.
                        m_parser.AddVariable("x", weight_length);
                        weight = m_parser.Evaluate()._Double;
                    }
                    catch (Exception) // In case it throws a div-by-0 due to a specified falloff.
                    {
                        // A failed evaluation becomes a large but finite weight, so that syntax
                        // point dominates the blend without being taken as an exact hit.
                        weight = 1e6;
                    }

                    // A weight of positive infinity or Double.MaxValue is treated as an exact hit:
                    // the point moves by that force alone.
                    if (Double.IsPositiveInfinity(weight) || (weight == Double.MaxValue))
                        return point + m_motion[x];
                    // Weights are not clamped, so a falloff that yields zero or negative values is
                    // blended as-is.
                    transform_weighting += weight;
                    transform_motion += m_motion[x] * weight;
                }

                // A zero total, for instance from a falloff that evaluates to 0 or weights that
                // cancel out, leaves the point unmoved rather than dividing by zero.
                if (transform_weighting == 0.0)
                    return point;

                // The summed motion is scaled by the reciprocal of the total weight to form the
                // weighted average.
                total_weighting = 1 / transform_weighting;
                transform_motion.X *= total_weighting;
                transform_motion.Y *= total_weighting;
                transform_motion.Z *= total_weighting;

                return point + (transform_motion);
            }
        }
        #endregion
    }
}
