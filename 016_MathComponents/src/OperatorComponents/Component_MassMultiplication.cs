using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.Operations;
using Resources = MathComponents.My.Resources.Resources;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    ///     Class Component_MassMultiplication.
    /// </summary>
    public class Component_MassMultiplication : GH_Component
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="MathComponents.OperatorComponents.Component_MassMultiplication" /> class.
        /// </summary>
        public Component_MassMultiplication()
            : base("Mass Multiplication", "MM", "Perform mass multiplication of a list of items", "Maths", "Operators")
        {
        }

        /// <summary>
        ///     Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Generic items are accepted so any type the Multiplication operation supports can be
            // chained.
            pManager.AddGenericParameter("Input", "I", "Input values for mass multiplication.",
                GH_ParamAccess.list);
        }

        /// <summary>
        ///     Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Result of mass multiplication", GH_ParamAccess.item);
            pManager.AddGenericParameter("Partial Results", "Pr", "List of partial results", GH_ParamAccess.list);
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
            var list = new List<IGH_Goo>();
            if (DA.GetDataList(0, list))
            {
                // Items that cannot be converted are dropped, which shortens the list compared
                // with the input.
                var quickList = Operation.GooToQuickType(list);
                if (quickList.Count != list.Count)
                {
                    // The unsupported items are reported, but the product of the remaining ones is
                    // still computed.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Not all input data types are supported");
                }

                // When no item converts, both outputs are left unset.
                if (quickList.Count != 0)
                {
                    // The fold starts from the first item rather than 1, so a single input passes
                    // through unchanged.
                    var currentResult = quickList[0];
                    var resultList = new List<IGH_QuickCast>();
                    resultList.Add(currentResult);
                    var multiplication = Operations.Multiplication.Instance;
                    for (var index = 1; index < quickList.Count; index++)
                    {
                        IGH_QuickCast result = null;
                        var err = multiplication.Perform(currentResult, quickList[index], out result);
                        // When a step fails, its error is shown and the item is skipped; the
                        // running product and partial list stay as they were.
                        if (result == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, err);
                        }
                        else
                        {
                            // The product folds left: 2, 3, 4 gives partial results 2, 6, 24.
                            currentResult = result;
                            resultList.Add(result);
                        }
                    }

                    DA.SetData(0, currentResult);
                    DA.SetDataList(1, resultList);
                }
            }
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions resolve the component through this ID; editing it orphans existing
            // instances.
            get { return new Guid("{E44C1BD7-72CC-4697-80C9-02787BAF7BB4}"); }
        }

        protected override Bitmap Icon
        {
            get { return Resources.MassMultiplication_24x24; }
        }
    }
}
