using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.Operations;
using MathComponents.My.Resources;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    /// Adds a list of mixed items through the shared Addition operation, folding left and keeping
    /// every running total.
    /// </summary>
    public class Component_MassAddition : GH_Component
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MathComponents.OperatorComponents.Component_MassAddition" /> class.
        /// </summary>
        public Component_MassAddition() : base("Mass Addition", "MA", "Perform mass addition of a list of items",
            "Maths", "Operators")
        {
        }

        /// <summary>
        ///     Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Input", "I", "Input values for mass addition.", GH_ParamAccess.list);
        }

        /// <summary>
        ///     Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Result of mass addition", GH_ParamAccess.item);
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
                // The conversion drops items it cannot convert, so a shorter list signals
                // unsupported inputs.
                var quickList = Operation.GooToQuickType(list);
                if (quickList.Count != list.Count)
                {
                    // This is reported but not fatal: the remaining convertible items are still
                    // summed.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Not all input data types are supported");
                }

                // If nothing converts, no output is set at all.
                if (quickList.Count != 0)
                {
                    // The first item seeds the fold, so a single-item list is returned unchanged
                    // as both the result and the only partial result.
                    var currentResult = quickList[0];
                    var resultList = new List<IGH_QuickCast>();
                    resultList.Add(currentResult);
                    var addition = Operations.Addition.Instance;
                    for (var index = 1; index < quickList.Count; index++)
                    {
                        IGH_QuickCast result = null;
                        var err = addition.Perform(currentResult, quickList[index], out result);
                        // A failed step is skipped: the running result keeps its previous value
                        // and no partial entry is added.
                        if (result == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, err);
                        }
                        else
                        {
                            // For inputs 1, 2, 3 the partial results are 1, 3, 6 and the result is
                            // 6.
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
        /// Shown in the tertiary section of the ribbon.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// <returns>Unique ID</returns>
        public override Guid ComponentGuid => new Guid("{5B850221-B527-4bd6-8C62-E94168CD6EFA}");

        protected override Bitmap Icon => Resources.MassAddition_24x24;
    }
}
