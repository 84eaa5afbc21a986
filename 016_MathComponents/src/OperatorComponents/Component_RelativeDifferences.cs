/*
 * Turns a list of integers, numbers, points or vectors into the differences between each item and
 * the one before it. A zero of the output kind fills the first slot, so the output is as long as
 * the input. SolveInstance rejects nulls and unsupported kinds, then uses the kinds present to
 * choose ComputeNumbers, ComputeIntegers or ComputeVectors. Each of those walks the list once,
 * keeping the previous value.
 */
using System;
using System.Collections.Generic;
using MathComponents.My.Resources;

namespace MathComponents.OperatorComponents
{
    public class Component_RelativeDifferences : Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Component_RelativeDifferences()
            : base("Relative Differences", "RelDif", "Compute relative differences for a list of data", "Maths", "Operators")
        {
        }

        /// <summary>
        /// Component Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.RelativeDifference_24x24;

        /// <summary>
        /// Component Exposure
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.tertiary;

        /// <summary>
        /// Module ID (GUID)
        /// </summary>
        public override Guid ComponentGuid => new Guid("{DD17D442-3776-40b3-AD5B-5E188B56BD4C}");

        /// <summary>
        /// Register Input Parameters
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // The input is generic so one list can carry numbers, integers, booleans, points or
            // vectors.
            pManager.AddGenericParameter("Values", "V", "List of data to operate on (numbers or points or vectors allowed)", Grasshopper.Kernel.GH_ParamAccess.list);
        }

        /// <summary>
        /// Register Output Parameters
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Differenced", "D", "Differences between consecutive items", Grasshopper.Kernel.GH_ParamAccess.list);
        }

        /// <summary>
        /// Solution
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            var data = new List<Grasshopper.Kernel.Types.IGH_QuickCast>();
            if (DA.GetDataList(0, data))
            {
                // Each flag records that at least one item of that family was seen, so all three
                // start false.
                bool canBeIntegers = false;
                bool canBeNumbers = false;
                bool canBeVectors = false;

                foreach (Grasshopper.Kernel.Types.IGH_QuickCast item in data)
                {
                    // A single null ends the solution with an error and no output.
                    if ((item is null))
                    {
                        AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Differences can only be computed for lists without empty elements");
                        return;
                    }
                    else
                    {
                        switch (item.QC_Type)
                        {
                            // Booleans are grouped with integers and later read through QC_Int.
                            case Grasshopper.Kernel.Types.GH_QuickCastType.@bool:
                            case Grasshopper.Kernel.Types.GH_QuickCastType.@int:
                                {
                                    canBeIntegers = true;
                                    break;
                                }

                            case Grasshopper.Kernel.Types.GH_QuickCastType.num:
                                {
                                    canBeNumbers = true;
                                    break;
                                }

                            // Points are grouped with vectors and differenced through QC_Vec, so
                            // for points the result is the displacement vector between them.
                            case Grasshopper.Kernel.Types.GH_QuickCastType.pt:
                            case Grasshopper.Kernel.Types.GH_QuickCastType.vec:
                                {
                                    canBeVectors = true;
                                    break;
                                }

                            // Any other kind, such as text or a colour, ends the solution with an
                            // error.
                            default:
                                {
                                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Differences can only be computed for integers, numbers, points and vectors");
                                    return;
                                }
                        }
                    }
                }

                // Integers and numbers may be mixed, but mixing either of them with points or
                // vectors is an error.
                if (canBeIntegers | canBeNumbers)
                {
                    if (canBeVectors)
                    {
                        AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Differences can only be computed between data of the same basic type.");
                        return;
                    }
                }

                // For an empty list no flag is set and no compute method runs, so output is still
                // null when it is passed to SetDataList.
                var output = default(List<Grasshopper.Kernel.Types.IGH_Goo>);
                // Numbers take priority over integers, so 1, 2.5 and 4 are differenced as numbers
                // through QC_Num and give 0, 1.5 and 1.5.
                if (canBeNumbers)
                {
                    output = ComputeNumbers(data);
                }
                else if (canBeIntegers)
                {
                    output = ComputeIntegers(data);
                }
                else if (canBeVectors)
                {
                    output = ComputeVectors(data);
                }
                DA.SetDataList(0, output);
            }
        }

        /// <summary>
        /// Compute differences between integers. Output is integer.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private List<Grasshopper.Kernel.Types.IGH_Goo> ComputeIntegers(List<Grasshopper.Kernel.Types.IGH_QuickCast> data)
        {
            var output = new List<Grasshopper.Kernel.Types.IGH_Goo>();
            // The leading zero keeps the output aligned one-to-one with the input.
            output.Add(new Grasshopper.Kernel.Types.GH_Integer(0));

            // Checked arithmetic makes a difference outside the int range, such as int.MinValue
            // minus 1, throw OverflowException instead of wrapping.
            checked
            {
                // SolveInstance calls this only after seeing at least one item, so data[0] exists.
                int previous = data[0].QC_Int();
                int count = data.Count - 1;
                for (int i = 1; i <= count; i++)
                {
                    int current = data[i].QC_Int();
                    // For example, inputs 3, 7 and 4 give 0, 4 and -3.
                    output.Add(new Grasshopper.Kernel.Types.GH_Integer(current - previous));
                    previous = current;
                }
            }
            return output;
        }

        /// <summary>
        /// Compute differences between numbers. Output is number.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private List<Grasshopper.Kernel.Types.IGH_Goo> ComputeNumbers(List<Grasshopper.Kernel.Types.IGH_QuickCast> data)
        {
            var output = new List<Grasshopper.Kernel.Types.IGH_Goo>();
            output.Add(new Grasshopper.Kernel.Types.GH_Number(0d));

            // Checked has no effect on double subtraction, so an overflowing difference becomes
            // infinity rather than throwing.
            checked
            {
                double previous = data[0].QC_Num();
                int count = data.Count - 1;
                for (int i = 1, loopTo = count; i <= loopTo; i++)
                {
                    double current = data[i].QC_Num();
                    output.Add(new Grasshopper.Kernel.Types.GH_Number(current - previous));
                    previous = current;
                }
            }
            return output;
        }

        /// <summary>
        /// Compute differences between vectors. Output is vector.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private List<Grasshopper.Kernel.Types.IGH_Goo> ComputeVectors(List<Grasshopper.Kernel.Types.IGH_QuickCast> data)
        {
            var output = new List<Grasshopper.Kernel.Types.IGH_Goo>();
            // The zero vector is the first entry for point lists as well as vector lists.
            output.Add(new Grasshopper.Kernel.Types.GH_Vector(Rhino.Geometry.Vector3d.Zero));

            checked
            {
                var previous = data[0].QC_Vec();
                int count = data.Count - 1;
                for (int i = 1; i <= count; i++)
                {
                    var current = data[i].QC_Vec();
                    // Points (0,0,0) followed by (1,2,0) give the vector (1,2,0) as the second
                    // entry.
                    output.Add(new Grasshopper.Kernel.Types.GH_Vector(current - previous));
                    previous = current;
                }
            }
            return output;
        }
    }
}
