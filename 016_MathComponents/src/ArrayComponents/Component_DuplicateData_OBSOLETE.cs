/*
 * Grasshopper component that repeats a whole list Number times, always appending full copies in
 * list order. Its hidden exposure keeps it off the palette.
 */
using System;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Grasshopper.Kernel.Data;
using System.Collections.Generic;

namespace MathComponents.ArrayComponents
{
    public class Component_DuplicateData_OBSOLETE : GH_Component
    {
        public Component_DuplicateData_OBSOLETE()
            : base("Duplicate data [OBSOLETE]", "Dup", "Duplicates some data a number of times", "Sets", "Sequence") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "The data to duplicate", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Number", "N", "Number of times to duplicate the data", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "The duplicated data", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Starts at int.MinValue, but N has no default, so a failed read returns before the
            // value is used.
            int count = int.MinValue;
            if (DA.GetData(1, ref count))
            {
                if (count < 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot make a negative number of copies.");
                    return;
                }
                var list = new List<object>();
                // An empty or missing list leaves the output unset.
                if (DA.GetDataList(0, list) && list.Count != 0)
                {
                    var result = new List<object>();
                    // For {A, B} and count 2 the result is A, B, A, B; count 0 runs no iterations.
                    for (int i = 1; i <= count; i++)
                    {
                        foreach (var current in list)
                        {
                            result.Add(current);
                        }
                    }
                    // With count 0 the empty result is not assigned, so the output stays unset.
                    if (count > 0)
                        DA.SetDataList(0, result);
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        /// <summary>
        /// The GUID is how saved documents find this component type, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{E6E344AA-F45B-43d5-A2D9-9CF8E8E608DC}"); }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component out of the toolbar while documents that
                // contain it can still use it.
                return GH_Exposure.hidden;
            }
        }
    }
}
