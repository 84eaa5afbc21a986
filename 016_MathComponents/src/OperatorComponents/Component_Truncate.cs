/*
 * Trims the smallest and largest values from a list of numbers or integers. It removes a share of
 * the sorted list set by the truncation factor, half from each end. SolveInstance validates the
 * factor and classifies each non-null item, replacing text that parses as an integer or real
 * expression in place and raising an error on anything else. It then sorts the non-null values as
 * ints when every item is integral, otherwise as doubles, and outputs the middle range.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using MathComponents.My.Resources;

namespace MathComponents.OperatorComponents
{
    public class Component_Truncate : GH_Component
    {
        public Component_Truncate()
            : base("Truncate", "Trunc", "Perform truncation of numerical extremes", "Maths", "Util")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Input", "I", "Input values for truncation", GH_ParamAccess.list);
            // The factor defaults to 0, which keeps every item.
            pManager.AddNumberParameter("Truncation factor", "t", "Truncation factor. Must be between 0.0 (no trucation) and 1.0 (full truncation)", GH_ParamAccess.item, 0d);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "T", "Truncated set", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var items = new List<Grasshopper.Kernel.Types.IGH_QuickCast>();
            double truncation_factor = double.NaN;
            if (DA.GetDataList(0, items) && DA.GetData(1, ref truncation_factor))
            {
                // An empty list produces no output rather than an empty one.
                if (items.Count == 0)
                {
                    return;
                }

                // A factor that fails Rhino's validity check produces no output.
                if (!Rhino.RhinoMath.IsValidDouble(truncation_factor))
                {
                    return;
                }

                // Negative factors are clamped to 0, meaning no truncation.
                if (truncation_factor <= 0d)
                {
                    truncation_factor = 0d;
                }

                // A factor of 1 or more returns without setting the output.
                if (truncation_factor >= 1d)
                {
                    return;
                }

                // Both flags start true. A floating-point item clears only areAllIntegers, while
                // an unsupported item clears both.
                bool areAllPureNumbers = true;
                bool areAllIntegers = true;
                checked
                {
                    int loopTo = items.Count - 1;
                    for (int i = 0; i <= loopTo; i++)
                    {
                        if (items[i] is object)
                        {
                            bool reevaluate;
                            // The loop runs again after a text item has been replaced, so the
                            // parsed GH_Integer or GH_Number is then classified by the integer or
                            // number case.
                            do
                            {
                                reevaluate = false;
                                switch (items[i].QC_Type)
                                {
                                    case Grasshopper.Kernel.Types.GH_QuickCastType.@bool:
                                    case Grasshopper.Kernel.Types.GH_QuickCastType.@int:
                                        {
                                            break;
                                        } // supported

                                    case Grasshopper.Kernel.Types.GH_QuickCastType.num:
                                        {
                                            areAllIntegers = false;
                                            break;
                                        } // supported

                                    case Grasshopper.Kernel.Types.GH_QuickCastType.text:
                                        {
                                            // Text is evaluated as an expression. A rational
                                            // result becomes a GH_Integer from its _Int value, a
                                            // real result becomes a GH_Number, and anything else
                                            // counts as unsupported.
                                            var parsed_text = Grasshopper.Kernel.GH_Convert.ParseExpression(items[i].QC_Text(), true);
                                            switch (parsed_text.Type)
                                            {
                                                case Grasshopper.Kernel.Expressions.GH_VariantType.rational:
                                                    {
                                                        items[i] = new Grasshopper.Kernel.Types.GH_Integer(parsed_text._Int); // integer type is most liberal for subsequent QC operations
                                                        reevaluate = true;
                                                        break;
                                                    }

                                                case Grasshopper.Kernel.Expressions.GH_VariantType.real:
                                                    {
                                                        items[i] = new Grasshopper.Kernel.Types.GH_Number(parsed_text._Double);
                                                        reevaluate = true;
                                                        break;
                                                    }

                                                default:
                                                    {
                                                        areAllPureNumbers = false;
                                                        areAllIntegers = false;
                                                        break;
                                                    }
                                            }

                                            break;
                                        }

                                    default:
                                        {
                                            areAllPureNumbers = false;
                                            areAllIntegers = false;
                                            break; // unsupported types here
                                        }
                                }
                            }
                            while (reevaluate);
                        }

                        // Both flags are cleared only by an unsupported item, so the first such
                        // item stops the solution with an error.
                        if (!areAllPureNumbers && !areAllIntegers)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Truncation requires lists of pure, non-complex numbers");
                            return;
                        }
                    }

                    // Lists of integers stay integral, while a mix of integers and numbers falls
                    // through to the double branch below.
                    if (areAllIntegers)
                    {
                        // easy case - integers
                        var data = new List<int>(items.Count); // optimistic!
                        for (int i = 0; i <= items.Count - 1; i++)
                        {
                            // Null items are left out, so the trim is based on the non-null count.
                            if (items[i] is object)
                            {
                                data.Add(items[i].QC_Int());
                            }
                        }

                        // The number removed from each end is the factor times half the count,
                        // rounded by Convert.ToInt32 to the nearest integer with halves going to
                        // the even one. Ten items at factor 0.5 give 2.5, which rounds to 2 and
                        // keeps sorted indices 2 to 7.
                        int trunc_number = Convert.ToInt32(truncation_factor * 0.5 * data.Count);
                        int trunc_lower = trunc_number;
                        int trunc_upper = data.Count - trunc_number;

                        data.Sort();
                        // This condition holds exactly when trunc_number is above zero.
                        if (trunc_upper - trunc_lower < data.Count) // i.e. only shorten if we have something to chop off
                        {
                            // Lower meets upper when half of an even count is cut from each end.
                            // For example, 4 items at factor 0.9 give 1.8, which rounds to 2 and
                            // leaves nothing.
                            if (trunc_lower == trunc_upper)
                            {
                                data.Clear(); // empty list case
                            }
                            else
                            {
                                // GetRange takes trunc_upper minus trunc_lower items from the
                                // sorted list, starting at trunc_lower.
                                data = data.GetRange(trunc_lower, trunc_upper - trunc_lower);
                            }
                        }

                        DA.SetDataList(0, data);
                    }

                    else if (areAllPureNumbers)
                    {
                        // easy case - purenumbers
                        var data = new List<double>(items.Count); // optimistic!
                        for (int i = 0; i <= items.Count - 1; i++)
                        {
                            if (items[i] is object)
                            {
                                data.Add(items[i].QC_Num());
                            }
                        }

                        // The trim is the same as in the integer branch, with integers and
                        // booleans widened through QC_Num.
                        int trunc_number = Convert.ToInt32(truncation_factor * 0.5 * data.Count);
                        int trunc_lower = trunc_number;
                        int trunc_upper = data.Count - trunc_number;

                        data.Sort();
                        if (trunc_upper - trunc_lower < data.Count) // i.e. only shorten if we have something to chop off
                        {
                            if (trunc_lower == trunc_upper)
                            {
                                data.Clear(); // empty list case
                            }
                            else
                            {
                                data = data.GetRange(trunc_lower, trunc_upper - trunc_lower);
                            }
                        }

                        DA.SetDataList(0, data);
                    }
                }
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary | GH_Exposure.obscure;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{BD96F893-D57B-4f04-90D0-DCA0D72FF2F9}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.BoxPlot_24x24;
            }
        }
    }
}
