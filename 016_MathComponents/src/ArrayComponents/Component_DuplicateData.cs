/*
 * Grasshopper component that repeats a list a given number of times. A boolean input picks the
 * mode: whole copies of the list are appended, or each item is repeated in place. SolveInstance
 * reads the count first, then the order flag, then the data, so a negative count is reported
 * before any data is needed. The icon follows the global prudery level. A handler subscribed in
 * the constructor refreshes the cached icon and the canvas whenever that level changes.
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
using MathComponents.My.Resources;

namespace MathComponents.ArrayComponents
{
    public class Component_DuplicateData : GH_Component, IGH_InitCodeAware
    {
        public Component_DuplicateData()
            : base("Duplicate Data", "Dup", "Duplicate data a predefined number of times.", "Sets", "Sequence")
        {
            // Subscribes for the component's lifetime so PruderyLevelChanged can swap the icon
            // when the global setting changes.
            CentralSettings.PruderyLevelChanged += PruderyLevelChanged;
        }

        /// <summary>
        /// Init code typed when placing the component goes to input 1, the duplication count.
        /// </summary>
        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(1, code);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Data to duplicate", GH_ParamAccess.list);
            // Number defaults to 2 and Order defaults to true, so an unconnected component
            // concatenates two copies of the list.
            pManager.AddIntegerParameter("Number", "N", "Number of duplicates", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Order", "O", "Retain list order", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Duplicated data", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int count = 0;
            if (!DA.GetData(1, ref count)) return;

            // Zero is allowed, so only counts below zero are an error.
            if (count < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Duplication factor must be a positive number or zero");
                return;
            }

            // Zero copies ends the solution without setting the output, rather than emitting an
            // empty list.
            if (count == 0) return;

            List<IGH_Goo> values = new List<IGH_Goo>();
            bool retention = false;
            if (!DA.GetData(2, ref retention)) return;
            if (!DA.GetDataList(0, values)) return;
            // An empty input list also leaves the output unset.
            if (values.Count == 0) return;

            List<IGH_Goo> list = new List<IGH_Goo>();

            // Whole-list copies: for {A, B, C} and count 3 the result is A, B, C, A, B, C, A, B,
            // C, built from the same item references each pass.
            if (retention) // Retain list order
            {
                for (int i = 1; i <= count; i++)
                {
                    foreach (IGH_Goo v in values)
                        list.Add(v);
                }
            }
            else // Do not retain list order, simply duplicate values in order
            {
                // Per-item copies: for {A, B, C} and count 3 the result is A, A, A, B, B, B, C, C,
                // C.
                foreach (IGH_Goo v in values)
                {
                    for (int i = 1; i <= count; i++)
                        list.Add(v);
                }
            }
            DA.SetDataList(0, list);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary | GH_Exposure.obscure;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Unfettered and Prudent share the Duplicate_24x24 icon; every other prudery level
                // gets the alternative bitmap.
                switch (CentralSettings.PruderyLevel)
                {
                    case GH_PruderyFilter.Unfettered:
                    case GH_PruderyFilter.Prudent:
                        return Resources.Duplicate_24x24;
                    default:
                        return Resources.Duplicate_Safe_24x24;
                }
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{DD8134C0-109B-4012-92BE-51D843EDFFF7}"); }
        }

        protected override string HelpDescription
        {
            get
            {
                return this.Description + " Data can be duplicated in two ways, either copies of the list are appended at the end until the number of copies has been reached, or each item is duplicated a number of times before moving on to the next item.<BR><BR>\r\nAn example of a Duplicate operation which retains list order. Input: <BR><BR>\r\nList = {<i>A, B, C</i>} <BR><BR>\r\nOutput:<BR><BR>\r\nList = {<i>A, B, C, A, B, C, A, B, C</i>}<BR><BR>\r\nAn example of a Duplicate operation which does not retain list order. Input: <BR><BR>\r\nList = {<i>A, B, C</i>} <BR><BR>\r\nOutput:<BR><BR>\r\nList = {<i>A, A, A, B, B, B, C, C, C</i>}<BR><BR>";
            }
        }

        /// <summary>
        /// Icons are cached, so the cache must be dropped and the layout and canvas refreshed for
        /// the new Icon choice to appear. The null checks cover a component without attributes and
        /// the case where no canvas is open.
        /// </summary>
        private void PruderyLevelChanged()
        {
            //Clear our icon cache.
            DestroyIconCache();

            //Make sure the component layout is updated.
            if (Attributes != null) Attributes.ExpireLayout();

            //Ensure that the component canvas is redrawn.
            if (Instances.ActiveCanvas != null) Instances.ActiveCanvas.ScheduleRegen(50);
        }
    }
}
