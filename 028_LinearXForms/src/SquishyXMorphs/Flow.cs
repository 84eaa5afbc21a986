/*
 * Grasshopper component that flows one geometry item from a base curve onto a target curve with
 * Rhino's FlowSpaceMorph. SolveInstance reads the seven inputs in registration order and builds
 * the morph from the curves and flags. It hands the morph, the geometry and the Rigid flag to the
 * inherited SolveInstanceHelper, whose result becomes the single output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Morphs;

namespace SquishyXMorphs
{
    public class Flow : MorphComponent
    {
        public Flow() : base("Flow", "Flow", "Re-aligns objects from a base curve to a target curve.")
        { }

        protected override void RegisterInputParams(GH_InputParamManager PM)
        {
            PM.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            PM.AddCurveParameter("Base", "C0", "Base curve", GH_ParamAccess.item);
            PM.AddCurveParameter("Target", "C1", "Target curve", GH_ParamAccess.item);
            PM.AddBooleanParameter("Reverse Base", "R0", "If true, then direction of the base curve is reversed.", GH_ParamAccess.item, false);
            PM.AddBooleanParameter("Reverse Target", "R1", "If true, then direction of the target curve is reversed.", GH_ParamAccess.item, false);
            PM.AddBooleanParameter("Stretch", "S", "If true, the length of objects along the curve directions is changed to reflect the curve dimensions.", GH_ParamAccess.item, true);
            // Rigid is registered seventh, at index 6; Read and SolveInstance both rely on that
            // index, so inserting inputs before it means updating both.
            PM.AddBooleanParameter("Rigid", "R", "Geometry will not be deformed as it is transformed", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager PM)
        {
            PM.AddGeometryParameter("Geometry", "G", "Morphed geometry", GH_ParamAccess.item);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The 6 is the Rigid input's index, and this runs before the base class restores the
            // saved component.
            EnsureRigidInputData(reader, 6);
            return base.Read(reader);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            Curve crvBase = null;
            Curve crvDest = null;
            bool reverseBase = false;
            bool reverseDest = false;
            bool stretch = true;
            bool rigid = false;

            // Any failed read aborts the solve with no output; the three reverse and stretch
            // booleans carry defaults, so normally only missing geometry or curves stop it.
            if (!DA.GetData(0, ref geo)) return;
            if (!DA.GetData(1, ref crvBase)) return;
            if (!DA.GetData(2, ref crvDest)) return;
            if (!DA.GetData(3, ref reverseBase)) return;
            if (!DA.GetData(4, ref reverseDest)) return;
            if (!DA.GetData(5, ref stretch)) return;
            if (!DA.GetData(6, ref rigid)) return;
            
            // The last constructor argument means "prevent stretching", so Stretch is inverted:
            // Stretch true passes false and lets lengths scale with the curves.
            var morph = new FlowSpaceMorph(crvBase, crvDest, reverseBase, reverseDest, !stretch)
            {
                PreserveStructure = false,
                QuickPreview = false,
            };

            // The helper's return value replaces the input geometry and is what gets published.
            geo = SolveInstanceHelper(morph, geo, rigid);
            DA.SetData(0, geo);
        }

        protected override Bitmap Icon
        {
            get
            {
                return XformComponents.Properties.Resources.FlowMorph_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        public override System.Guid ComponentGuid
        {
            get
            {
                // Saved definitions find this component by this GUID, so changing it breaks
                // existing files.
                return new Guid("{C3249DA4-3F8E-4400-833E-E4E984D28657}");
            }
        }
    }
}
