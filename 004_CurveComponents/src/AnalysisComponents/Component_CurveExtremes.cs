/*
 * Finds the lowest and highest points of a curve, measured along the Z axis of an input plane. The
 * curve is duplicated twice, and each copy is flattened onto a plane placed well below or well
 * above it. On the original, the point nearest each flattened copy is the extreme on that side,
 * because the vertical gap is smallest there while the sideways gap can drop to zero.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using CurveComponents.Properties;

namespace AnalysisComponents
{
    public class Component_CurveExtremes : GH_Component
    {
        public Component_CurveExtremes()
          : base
          (
            "Extremes",
            "X-tremez",
            "Find the extremes (highest and lowest points) on a curve.",
            "Curve",
            "Analysis"
          ) {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "C", "Base curve", GH_ParamAccess.item);
            // Without a connected plane the direction defaults to World XY, so heights are
            // measured along world Z.
            pManager.AddPlaneParameter("Plane", "P", "Plane for extreme direction.", GH_ParamAccess.item, Plane.WorldXY);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddPointParameter("Highest", "H", "Highest point on curve.", GH_ParamAccess.item);
            pManager.AddPointParameter("Lowest", "L", "Lowest point on curve.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            Curve curve = null;
            if (!DA.GetData(0, ref curve)) return;

            Plane plane = Plane.Unset;
            if (!DA.GetData(1, ref plane)) return;
            if (!plane.IsValid) return;

            BoundingBox box = curve.GetBoundingBox(false);
            if (!box.IsValid) return;

            // Only the plane's orientation is kept from the input; recentring it on the box makes
            // the two offsets below symmetric about the curve.
            plane.Origin = box.Center;
            Plane pln0 = plane, pln1 = plane;
            // Every point of the box lies within half its diagonal of the centre, so an offset of
            // twice the diagonal puts both planes clear of the curve; for a diagonal of 10 the
            // planes sit 20 units below and above the centre.
            pln0.Translate((2.0 * box.Diagonal.Length) * -plane.ZAxis);
            pln1.Translate((2.0 * box.Diagonal.Length) * plane.ZAxis);

            Curve temp0 = curve.DuplicateCurve();
            Curve temp1 = curve.DuplicateCurve();

            temp0.Transform(Transform.PlanarProjection(pln0));
            temp1.Transform(Transform.PlanarProjection(pln1));

            // closest points
            curve.ClosestPoints(temp0, out Point3d ptN0, out Point3d tmpN0);
            curve.ClosestPoints(temp1, out Point3d ptN1, out Point3d tmpN1);

            // Lowest (output 1) takes the point nearest the lower copy, and Highest (output 0)
            // takes the point nearest the upper copy.
            DA.SetData(1, ptN0);
            DA.SetData(0, ptN1);
        }

        public override Guid ComponentGuid {
            get { return new Guid("{EBD6C758-19AE-4d74-AED7-B8A0392FF743}"); }
        }

        public override GH_Exposure Exposure {
            get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        protected override Bitmap Icon {
            get { return Resources.CurveExtremes_24x24; }
        }
    }
}
