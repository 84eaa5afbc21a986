using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Multiplies a list of numbers with running products; hidden but kept so saved definitions
    /// still load.
    /// </summary>
    public class Component_MassMultiplication_OBSOLETE : GH_Component
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="MathComponents.OperatorComponents.Component_MassMultiplication_OBSOLETE" /> class.
        /// </summary>
        public Component_MassMultiplication_OBSOLETE()
            : base("Mass Multiplication", "MM", "Perform mass multiplication of a list of numbers", "Maths",
                "Operators")
        {
        }

        /// <summary>
        ///     Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Input", "I", "Input numbers for mass multiplication", GH_ParamAccess.list);
        }

        /// <summary>
        ///     Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "R", "Result of mass multiplication", GH_ParamAccess.item);
            pManager.AddNumberParameter("Partial Results", "Pr", "List of partial results", GH_ParamAccess.list);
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
            var listInputNumbers = new List<double>();
            // When the list cannot be retrieved, neither output is set.
            if (DA.GetDataList(0, listInputNumbers))
            {
                var listResults = new List<GH_Number>();
                // The product starts at the multiplicative identity, so an empty list yields 1 and
                // no partial results.
                double finalResult = 1;
                var loopTo = listInputNumbers.Count - 1;
                for (var i = 0; i <= loopTo; i++)
                {
                    // Any zero makes this and every later partial result 0; large values overflow
                    // to infinity.
                    finalResult *= listInputNumbers[i];
                    // One partial result per input: 2, 3, 4 gives 2, 6, 24.
                    listResults.Add(new GH_Number(finalResult));
                }

                DA.SetData(0, finalResult);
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
            get { return new Guid("{921775F7-BF22-4cfc-A4DB-C415A56069C4}"); }
        }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.MassMultiplication_24x24; }
        }
    }
}
