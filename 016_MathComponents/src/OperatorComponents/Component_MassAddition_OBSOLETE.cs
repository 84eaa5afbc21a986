using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Sums a list of numbers into a single total; hidden but kept so saved definitions still load.
    /// </summary>
    public class Component_MassAddition_OBSOLETE : GH_Component
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_MassAddition_OBSOLETE" />
        ///     class.
        /// </summary>
        public Component_MassAddition_OBSOLETE()
            : base("Mass Addition", "MA", "Perform mass addition of a list of numbers", "Scalar", "Util")
        {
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
        ///     Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Input", "I", "Input values for mass addition", GH_ParamAccess.list);
        }

        /// <summary>
        ///     Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "R", "Resulting of mass addition", GH_ParamAccess.item);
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
            var inputNum = new List<GH_Number>();

            // When the list cannot be retrieved, no output is set and the result stays empty.
            if (DA.GetDataList(0, inputNum))
            {
                // An empty list yields a total of 0.
                double sum = 0;
                foreach (var gooNumber in inputNum)
                {
                    // Null entries are skipped, so they act like 0 instead of failing the whole
                    // sum.
                    if (gooNumber != null)
                        sum += gooNumber.Value;
                }

                // The sum is plain double arithmetic, so overflow gives infinity.
                DA.SetData(0, new GH_Number(sum));
            }
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.MassAddition_24x24; }
        }

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{BB64B2FB-F87A-432f-86F8-393F4EE21310}"); }
        }
    }
}
