/*
 * Fits a bi-arc between a start point and tangent and an end point and tangent, passing a ratio
 * input through to BiArc.Solve. SolveInstance reads the five inputs and returns without output if
 * any is missing or invalid. It reports an error when the solver signals failure; on success it
 * publishes both arcs and the combined curve. The two arc outputs are hidden. Instead,
 * DrawViewportWires draws a marker at the end of each arc on output 0, oriented by the arc's
 * tangent there.
 */
using System;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace CurveComponents
{
    public class Component_BiArc : GH_Component
    {
        public Component_BiArc()
          : base("BiArc", "BiArc", "Create a bi-arc based on endpoints and tangents.", "Curve", "Primitive")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Start Point", "S", "Start point of bi-arc.", GH_ParamAccess.item);
            pManager.AddVectorParameter("Start Tangent", "Ts", "Tangent vector at start of bi-arc.", GH_ParamAccess.item);
            pManager.AddPointParameter("End Point", "E", "End point of bi-arc.", GH_ParamAccess.item);
            pManager.AddVectorParameter("End Tangent", "Te", "Tangent vector at end of bi-arc.", GH_ParamAccess.item);
            // The ratio defaults to 0.5 when nothing is connected and is forwarded to BiArc.Solve
            // unchanged.
            pManager.AddNumberParameter("Ratio", "R", "Ratio of bi-arc segment weight", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddArcParameter("First arc", "A1", "First segment of bi-arc curve", GH_ParamAccess.item);
            pManager.AddArcParameter("Second arc", "A2", "Second segment of bi-arc curve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Bi-Arc", "B", "Resulting bi-arc.", GH_ParamAccess.item);

            // The individual arcs are hidden so the preview shows only the joined curve; the end
            // of the first arc is still marked by DrawViewportWires.
            pManager.HideParameter(0);
            pManager.HideParameter(1);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Point3d start_pt = Point3d.Unset, end_pt = Point3d.Unset;
            Vector3d start_dir = Vector3d.Unset, end_dir = Vector3d.Unset;
            double ratio = double.NaN;

            if (!access.GetData(0, ref start_pt)) { return; }
            if (!access.GetData(1, ref start_dir)) { return; }
            if (!access.GetData(2, ref end_pt)) { return; }
            if (!access.GetData(3, ref end_dir)) { return; }
            if (!access.GetData(4, ref ratio)) { return; }

            // NaN or infinite ratios stop the solution here, before the solver is reached.
            if (!RhinoMath.IsValidDouble(ratio))
                return;
            if (!start_pt.IsValid)
                return;
            if (!start_dir.IsValid)
                return;
            if (!end_pt.IsValid)
                return;
            if (!end_dir.IsValid)
                return;

            Arc arc0;
            Arc arc1;
            Curve curve;
            // BiArc.Solve fills all three out values; nothing is written to the outputs unless it
            // returns true.
            if (!BiArc.Solve(start_pt, start_dir, end_pt, end_dir, ratio, out arc0, out arc1, out curve))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "BiArc could not be fitted");
                return;
            }

            access.SetData(0, arc0);
            access.SetData(1, arc1);
            access.SetData(2, curve);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{75F4B0FD-9721-47b1-99E7-9C098B342E67}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.BiArc_24x24; }
        }

        /// <summary>
        /// Draws wires on the Rhino viewport.
        /// </summary>
        /// <param name="args">Preview parameter object.</param>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);

            // There is nothing to mark until a solution has filled the first arc output.
            if (Params.Output[0].VolatileData.IsEmpty)
                return;

            // Drawing is wrapped so that any exception during preview is caught and ignored rather
            // than interrupting the viewport redraw.
            try
            {
                System.Drawing.Color wireColor = args.WireColour;
                // The marker uses the component's wire colour, switching to the selected colour
                // while the component is selected.
                if (Attributes.Selected)
                    wireColor = args.WireColour_Selected;

                // Output 0 was registered as an arc parameter, so its volatile data is read as a
                // tree of GH_Arc. If the cast yields null, the loop throws and the empty catch
                // below absorbs it.
                var tree = Params.Output[0].VolatileData as Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_Arc>;
                foreach (var branch in tree.Branches)
                {
                    if (branch == null)
                        continue;

                    foreach (var ghArc in branch)
                    {
                        if (ghArc == null || !ghArc.IsValid)
                            continue;

                        Arc arc = ghArc.Value;
                        Point3d p = arc.EndPoint;
                        // The tangent is evaluated at EndAngle, the arc's own parameter for its
                        // end point, so the marker points along the direction of travel there.
                        Vector3d tangent = arc.TangentAt(arc.EndAngle);
                        args.Display.DrawMarker(p, tangent, wireColor, 2, 10.0, -0.5 * Math.PI);
                    }
                }
            }
            catch
            {
            }            
        }
    }
}
