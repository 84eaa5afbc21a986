/*
 * Merges the bounding boxes of all input geometry and builds a GH_SanityXForm from that combined
 * box. Each item is then output twice: once after MakeSane, and once after MakeInsane is applied
 * on top of that, so the two lists show the forward transform and its round trip. If
 * CreateSanityXForms returns false, a warning is raised and nothing is output.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Types;

namespace XformComponents
{
    public class Component_SanityCheck : GH_Component
    {
        public Component_SanityCheck()
          : base("Sanity XForm", "MWHAHAHA!!",
            "Apply a sanity transformation to f a r - a w a y, tiny or HUGE geometry",
            "Transform", "Euclidean")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to transform", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Sane geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Wackometry", "W", "Reinstated insane geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var geometry = new List<IGH_GeometricGoo>();
            if(!DA.GetDataList(0, geometry))
            {
                return;
            }

            // An empty list also returns here, before geometry[0] is read to start the box.
            if(geometry.Count == 0)
            {
                return;
            }

            // The box starts from the first item and grows with each Union until it covers every
            // item.
            var bounds = geometry[0].Boundingbox;
            for(var i = 1; i < geometry.Count; i++)
            {
                bounds.Union(geometry[i].Boundingbox);
            }

            var xform = new GH_SanityXForm();
            if(xform.CreateSanityXForms(bounds) == false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Geometry was already deemed sane");
                return;
            }

            var saneGeometry = new List<IGH_GeometricGoo>(geometry.Count);
            var reinstatedGeometry = new List<IGH_GeometricGoo>(geometry.Count);
            // Each item goes through one duplicated goo. Its sane state is captured with
            // DuplicateGeometry before MakeInsane runs on that same goo, so both output lists keep
            // matching indices.
            for(var i = 0; i < geometry.Count; i++)
            {
                var goo = geometry[i].DuplicateGeometry();
                xform.MakeSane(ref goo);
                saneGeometry.Add(goo.DuplicateGeometry());

                xform.MakeInsane(ref goo);
                reinstatedGeometry.Add(goo.DuplicateGeometry());
            }

            DA.SetDataList(0, saneGeometry);
            DA.SetDataList(1, reinstatedGeometry);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{03B3DB66-D7E8-4d2d-BC0C-122913317254}"); }
        }
    }
}
