///////////////////////////////////////////////////////////////////////////////
// Component_SpatialDeform.cs
//
// Description:
//
//    Spatial deformation defined by syntax.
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
    /// Translates each point of the geometry by an inverse-distance-weighted blend of force
    /// vectors. The vectors are attached to a set of syntax points, and every syntax point
    /// influences all of space.
    /// </summary>
    public class Component_SpatialDeform : GH_Component
    {
        public Component_SpatialDeform()
          : base("Spatial Deform", "Deform", "Perform spatial deformation based on custom space syntax.", "Transform", "Morph")
        {}

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to deform", GH_ParamAccess.item);
            pManager.AddPointParameter("Syntax", "S", "Points describing space syntax.", GH_ParamAccess.list);
            pManager.AddVectorParameter("Forces", "F", "Forces (one for each point in space", GH_ParamAccess.list);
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

            // Any missing input ends the solve with no output.
            if ( !DA.GetData(0, ref geo) ) { return; }
            if ( !DA.GetDataList(1, space) ) { return; }
            if ( !DA.GetDataList(2, forces) ) { return; }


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
                // With one syntax point, the weighted blend is that point's force everywhere, so a
                // plain translation gives the same result as the morph.
                IGH_GeometricGoo translatedgeo = geo.DuplicateGeometry();
                translatedgeo = translatedgeo.Transform(Transform.Translation(forces[0]));
                DA.SetData(0, translatedgeo);
                return;
            }

            IGH_GeometricGoo dup = geo.DuplicateGeometry();
            // SpatialMorph keeps these same list objects and removes invalid entries from them in
            // place.
            SpatialMorph sm      = new SpatialMorph(space, forces);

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
        public override Guid ComponentGuid { get { return new Guid("{66E6596F-6C8F-4ac3-99E0-0C4B7A59A7F7}"); } }
        protected override Bitmap Icon { get { return XformComponents.Properties.Resources.SpatialDeform_24x24; } }

        #region Nested SpatialMorph class
        public class SpatialMorph : SpaceMorph
        {
            /// <summary>
            /// Parallel lists: s_space[i] carries force s_motion[i].
            /// </summary>
            public List<Point3d> s_space;
            public List<Vector3d> s_motion;

            public SpatialMorph(List<Point3d> space, List<Vector3d> forces)
            {
                this.s_space = space;
                this.s_motion = forces;

                // Removal walks backwards so that RemoveAt never shifts an index still to be
                // visited. Both lists lose the same index, so the pairing is kept.
                for ( int i = (s_space.Count - 1); i >= 0; i-- )
                {
                    if ( !s_space[i].IsValid )
                    {
                        s_space.RemoveAt(i);
                        s_motion.RemoveAt(i);
                    }
                }
                // Second pass drops pairs whose force vector is invalid. If every pair is dropped,
                // MorphPoint returns points unmoved.
                for ( int i = (s_space.Count - 1); i >= 0; i-- )
                {
                    if ( !s_motion[i].IsValid )
                    {
                        s_space.RemoveAt(i);
                        s_motion.RemoveAt(i);
                    }
                }
            }

            /// <summary>
            /// The motion is sum(force_i / d_i) divided by sum(1 / d_i). Example: syntax points at
            /// distances 1 and 3 with forces (3,0,0) and (0,0,0) give weights 1 and 1/3. The
            /// weighted sum is (3,0,0) and the total weight is 4/3, so the point moves by
            /// (2.25,0,0).
            /// </summary>
            public override Point3d MorphPoint(Point3d point)
            {
                double transform_weighting = 0.0;
                Vector3d transform_motion = new Vector3d(0, 0, 0);
                double total_weighting;

                for (int x = 0; x < s_space.Count; x++)
                {
                    double weight_length = point.DistanceTo(s_space[x]);
                    // A point sitting on a syntax point moves by exactly that force, which also
                    // avoids dividing by a zero distance.
                    if (weight_length < 0.000000000001)
                        return point + s_motion[x];
                    double weight = 1 / weight_length;
                    transform_weighting += weight;
                    transform_motion += s_motion[x] * weight;
                }

                // Weights are always positive, so the total is zero only when the lists are empty.
                if (transform_weighting == 0.0)
                    return point;

                // The reciprocal of the total weight normalises the summed motion into a weighted
                // average.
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
