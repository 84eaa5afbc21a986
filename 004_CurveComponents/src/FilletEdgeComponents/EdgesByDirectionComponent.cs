/*
 * Picks the brep edges whose tangent stays within an angle tolerance of at least one given
 * direction vector along their whole length. BeforeSolveInstance reads whether the angle input is
 * in degrees into _degrees, and SolveInstance uses that flag to convert the angle to radians
 * before testing. EdgeDirection tests every edge against every direction. An edge matching any
 * direction is output as a copied curve, together with its index and a comma-separated list of the
 * positions of its matching directions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;

namespace FilletEdgeComponents
{
    public sealed class EdgesByDirectionComponent : GH_Component
    {
        /// <summary>
        /// Degree flag set in BeforeSolveInstance and read during each SolveInstance call.
        /// </summary>
        private bool _degrees;

        public EdgesByDirectionComponent()
          : base("Edges from Directions", "EdgesDir",
              "Select brep edges based on edge direction", "Surface", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep for edge extraction", GH_ParamAccess.item);
            pManager.AddVectorParameter("Directions", "D", "Directions to filter", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Reflex", "R", "If true, angle test includes the reflex angle", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Angle", "A", "Direction angle tolerance.", GH_ParamAccess.item, 0.0);

            // Marking the number as an angle parameter lets the user switch it between degrees and
            // radians, and BeforeSolveInstance reads that choice back.
            if (pManager[3] is Param_Number angleParam)
            {
                angleParam.AngleParameter = true;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E", "Found edges", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "I", "Edge indices", GH_ParamAccess.list);
            pManager.AddTextParameter("Map", "M", "Direction map per edge", GH_ParamAccess.list);
        }

        protected override Bitmap Icon => CurveComponents.Properties.Resources.EdgesByDirection_24x24;

        public override Guid ComponentGuid => new Guid("{64FF9813-8FE8-4708-AC9F-61B825213E83}");
        public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;

        protected override void BeforeSolveInstance()
        {
            _degrees = false;
            if (Params.Input[3] is Param_Number angleParam)
            {
                _degrees = angleParam.UseDegrees;
            }
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Brep brep = null;
            var dirs = new List<Vector3d>();
            bool reflex = true;
            double angle = 0.0;

            if (!access.GetData(0, ref brep)) { return; }
            if (!access.GetDataList(1, dirs)) { return; }
            if (!access.GetData(2, ref reflex)) { return; }
            // When no angle can be read, the document angle tolerance is used without any degree
            // conversion.
            if (!access.GetData(3, ref angle))
            {
                angle = DocumentAngleTolerance();
            }
            else if (_degrees)
            {
                angle = RhinoMath.ToRadians(angle);
            }

            if (brep is null) { return; }
            if (dirs.Count is 0) { return; }

            // Floors the tolerance at 0.01 degrees, expressed in radians, so the default of zero
            // still accepts edges whose tangent differs from the direction only by numeric noise.
            angle = Math.Max(angle, RhinoMath.ToRadians(0.01));

            int numEdges = brep.Edges.Count;
            var curvelist = new List<Curve>();
            var indexlist = new List<int>();
            var maplist = new List<string>();

            for (int i = 0; i < numEdges; i++)
            {
                BrepEdge edge = brep.Edges[i];
                var map = new List<int>();

                for (int d = 0; d < dirs.Count; d++)
                {
                    if (EdgeDirection(edge, dirs[d], reflex, angle))
                    {
                        map.Add(d);
                    }
                }
                // The map string lists the matching direction indices, for example "0,2" when
                // directions 0 and 2 both match this edge.
                if (map.Count > 0)
                {
                    curvelist.Add(edge.DuplicateCurve());
                    indexlist.Add(edge.EdgeIndex);
                    maplist.Add(string.Join(",", map));
                }
            }
            access.SetDataList(0, curvelist);
            access.SetDataList(1, indexlist);
            access.SetDataList(2, maplist);
        }

        /// <summary>
        /// Returns true only if the tangent at every sample lies within angle of dir. The first
        /// sample outside the tolerance ends the test with false. Samples use five intervals per
        /// degree per span, including both ends.
        /// </summary>
        private static bool EdgeDirection(Curve edge, Vector3d dir, bool reflex, double angle)
        {
            int count = edge.SpanCount * edge.Degree * 5;
            double min = edge.Domain.Min;
            double max = edge.Domain.Max;

            for (int i = 0; i <= count; i++)
            {
                double t = i / (double)count;
                t = min + t * (max - min);
                Vector3d tan = edge.TangentAt(t);
                double alpha = Vector3d.VectorAngle(tan, dir);
                // With reflex set, an angle above 90 degrees is folded to its supplement, so
                // tangents running opposite to dir also match: 170 degrees becomes 10 degrees.
                // Without reflex it stays at 170 and fails any tolerance below that.
                if (alpha > Math.PI / 2)
                {
                    if (reflex)
                    {
                        alpha = Math.PI - alpha;
                    }
                }
                if (alpha > angle)
                {
                    return false;
                }
            }
            return true;
        }

    }
}
