using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace MathComponents.DomainComponents
{
    /// <summary>
    /// Defines a <see cref="GH_Component"/> class that attempts to search through a
    /// list of <see cref="Interval"/> instances and test inclusion of a specific number.
    /// </summary>
    public class Component_FindDomain : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_FindDomain"/> class.
        /// </summary>
        public Component_FindDomain() : base("Find Domain", "FDom", "Find the first domain that contains a specific value", "Maths", "Domain")
        {
        }
        #endregion
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_FindDomain"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.FindInterval_24x24; } }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_FindDomain"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_FindDomain"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{0B5C7FAD-0473-41aa-BF52-D7A861DCAA29}"); } }
        /// <summary>
        /// Registers the input param for the <see cref="Component_FindDomain"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "D", "Collection of domains to search", GH_ParamAccess.list);
            pManager.AddNumberParameter("Number", "N", "Number to test", GH_ParamAccess.item);
            // With Strict false, a value lying exactly on an end counts as inside.
            pManager.AddBooleanParameter("Strict", "S", "Strict comparison, if true then the value must be on the interior of a domain", GH_ParamAccess.item, false);
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_FindDomain"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index", "I", "Index of first domain that includes the specified value", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Neighbour", "N", "Index of domain that is closest to the specified value", GH_ParamAccess.item);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_FindDomain"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> list = new List<Interval>();
            double target = double.NaN;
            bool strict = false;
            if (!(DA.GetDataList(0, list) && DA.GetData(1, ref target) && DA.GetData(2, ref strict))) { return; }
            // An empty domain list writes nothing at all.
            if (list.Count == 0) { return; }

            // A NaN or infinite number reports -1 on both outputs.
            if (!RhinoMath.IsValidDouble(target))
            {
                DA.SetData(0, -1);
                DA.SetData(1, -1);
                return;
            }

            double mindist2 = double.MaxValue;
            int minindex = -1;

            for (int i = 0; i < list.Count; i++)
            {
                // The first match wins and is also reported as the neighbour.
                if (list[i].IncludesParameter(target, strict))
                {
                    DA.SetData(0, i);
                    DA.SetData(1, i);
                    return;
                }

                // This is the distance to the nearer end: below Min it is Min minus target,
                // otherwise target minus Max. With domains 0-1 and 3-5 and a target of 2.5, the
                // distances are 1.5 and 0.5, so Index is -1 and Neighbour is 1. In strict mode, a
                // value on an end scores 0.
                double d = 0.0;
                if (target <= list[i].Min)
                    d = list[i].Min - target;
                else
                    d = target - list[i].Max;

                // Strict less-than keeps the earliest domain on ties.
                if (d < mindist2)
                {
                    mindist2 = d;
                    minindex = i;
                }
            }

            DA.SetData(0, -1);
            DA.SetData(1, minindex);
        }
    }
}
