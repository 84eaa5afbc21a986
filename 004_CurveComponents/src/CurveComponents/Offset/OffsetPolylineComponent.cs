/*
 * Offsets a planar polyline by a distance and returns each resulting loop together with a flag
 * that is true when none of the loop's edges was marked invalid. OffsetShape flattens and closes
 * the input and yields a raw offset chain. That chain is cut at its self-crossings, classified
 * against the input, and split into loops. Each solution's chain is also kept so that baking can
 * draw the colour-coded edges into Rhino.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents.Offset
{
    public class OffsetPolylineComponent : GH_Component
    {
        public OffsetPolylineComponent()
          : base("Offset Polyline", "OP", "Offset a 2D polyline", "Curve", "Util")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "P", "Polyline to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Offset", "O", "Offset results", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Valid", "V", "Offset validity", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            double dist = 0;

            if (!DA.GetData(0, ref crv)) { return; }
            if (!DA.GetData(1, ref dist)) { return; }

            Polyline pline;
            // Only curves that are exactly a polyline are accepted.
            if (!crv.TryGetPolyline(out pline))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Offset curve must be a polyline");
                return;
            }

            List<string> messages;
            // OffsetShape edits pline in place, since Polyline is a class, so the validity check
            // below measures against the flattened, closed outline.
            OffsetShape shape = new OffsetShape(pline, out messages);
            foreach(string message in messages)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, message);
            }

            EdgeChain ec = shape.CreateOffsetChain(dist);
            ec.ShatterSegments();
            ec.ComputeValidity(pline, dist);
            _chains.Add(ec);

            List<EdgeChain> loops = ec.FindLoops();
            List<Polyline> offsetPolylines = new List<Polyline>();
            List<bool> isValid = new List<bool>();
            foreach(EdgeChain loop in loops)
            {
                offsetPolylines.Add(loop.ToPolyline());
                isValid.Add(!loop.ContainsInvalidEdges);
            }

            DA.SetDataList(0, offsetPolylines);
            DA.SetDataList(1, isValid);
        }

        private List<EdgeChain> _chains = new List<EdgeChain>();

        protected override void BeforeSolveInstance()
        {
            // The list is emptied before each solution, so the kept chains belong to the latest
            // run only.
            _chains.Clear();
        }

        public override void BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach(EdgeChain ec in _chains)
            {
                // The debug view is added to the active document before the regular bake of the
                // outputs.
                ec.AddToRhino();
            }

            base.BakeGeometry(doc, att, obj_ids);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{E2C6CAB3-91EA-4C01-900C-646642D3E436}");
    }
}
