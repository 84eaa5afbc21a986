using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    ///     Class Component_MassAddition_OBSOLETE_AS_WELL.
    /// </summary>
    public class Component_MassAddition_OBSOLETE_AS_WELL : GH_Component
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="MathComponents.OperatorComponents.Component_MassAddition_OBSOLETE_AS_WELL" />
        ///     class.
        /// </summary>
        public Component_MassAddition_OBSOLETE_AS_WELL()
            : base("Mass Addition", "MA", "Perform mass addition of a list of numbers", "Scalar", "Util")
        {
        }

        /// <summary>
        ///     Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input is a list of numbers; both outputs are built from one pass over it.
            pManager.AddNumberParameter("Input", "I", "Input values for mass addition", GH_ParamAccess.list);
        }

        /// <summary>
        ///     Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "R", "Resulting of mass addition", GH_ParamAccess.item);
            // The partial results list holds the running total after each non-null input.
            pManager.AddNumberParameter("Partial Result", "Pr", "List of partial results", GH_ParamAccess.list);
        }

        /// <summary>
        ///     This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        ///     The DA object can be used to retrieve data from input parameters and
        ///     to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var listInput = new List<GH_Number>();
            // When the list cannot be retrieved, neither output is set.
            if (DA.GetDataList(0, listInput))
            {
                var listResults = new List<GH_Number>();
                double finalSum = 0;
                var loopTo = listInput.Count - 1;
                for (var i = 0; i <= loopTo; i++)
                {
                    // Null entries are skipped and add no partial entry, so the partial list can
                    // be shorter than the input.
                    if (listInput[i] != null)
                    {
                        finalSum += listInput[i].Value;
                        if (listResults.Count == 0)
                        {
                            // The first running total is a copy of the first non-null item, so the
                            // output never shares an object with the input list.
                            listResults.Add(listInput[i].DuplicateNumber());
                        }
                        else
                        {
                            // Each new total is the previous running total plus this item. For
                            // inputs 1, 2, 3 the partial results are 1, 3, 6.
                            listResults.Add(new GH_Number(listResults[listResults.Count - 1].Value + listInput[i].Value));
                        }
                    }
                }

                // An empty or all-null list gives a result of 0 and an empty partial list.
                DA.SetData(0, finalSum);
                DA.SetDataList(1, listResults);
            }
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{74D95062-0BEC-4a4e-9026-5141FCA954A6}"); }
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.MassAddition_24x24; }
        }
    }
}
