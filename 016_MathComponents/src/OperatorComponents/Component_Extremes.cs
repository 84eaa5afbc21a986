/*
 * Finds the lowest and highest of a user-variable set of optional generic inputs. Each solve
 * collects the non-empty inputs and rejects unsupported quick-cast types. It merges the item types
 * into one common type through CompareTypes: booleans widen to integers, integers widen to
 * numbers, and any text turns everything into text. It then scans the items using the rule for
 * that type. m_textcastwarning is shared between SolveInstance and CompareTypes so the text
 * warning appears once per solution. The variable-parameter methods let inputs be added and
 * removed; each new input gets a unique letter nickname.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Microsoft.VisualBasic.CompilerServices;
using Rhino.Geometry;

namespace MathComponents.OperatorComponents
{
    public class Component_Extremes : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Set once the text-promotion warning has been added. It is reset on the first iteration
        /// of each solution, so the warning shows at most once per solution instead of once per
        /// iteration.
        /// </summary>
        private bool m_textcastwarning;

        public Component_Extremes() : base("Extremes", "Extrz", "Find the extremes in a list of values", "Maths", "Util")
        {
            m_textcastwarning = false;
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Extremes_24x24;

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{37084B3F-2B66-4f3a-9737-80D0B0B7F0CB}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("A", "A", "Value for comparison", GH_ParamAccess.item);
            pManager.AddGenericParameter("B", "B", "Value for comparison", GH_ParamAccess.item);
            // Both inputs are optional, so the component still solves when some are empty; empty
            // inputs are simply skipped.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Mininum", "V-", "Lowest of all values", GH_ParamAccess.item);
            pManager.AddGenericParameter("Maximum", "V+", "Highest of all values", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Iteration 0 is the first call of a new solution.
            if ((DA.Iteration == 0))
            {
                m_textcastwarning = false;
            }

            var objectlist = new List<IGH_QuickCast>();
            // Only meaningful once objectlist holds an item; the first accepted item sets it.
            GH_QuickCastType type = default;
            for (int i = 0, loopTo = Params.Input.Count - 1; i <= loopTo; i++)
            {
                IGH_QuickCast obj = null;
                // The return value is ignored. An empty input leaves obj null, and the null check
                // below skips it.
                DA.GetData(i, ref obj);
                if (obj is object)
                {
                    var thisType = obj.QC_Type;
                    switch (thisType)
                    {
                        case GH_QuickCastType.number:
                        case GH_QuickCastType.integer:
                        case GH_QuickCastType.boolean:
                        case GH_QuickCastType.vector:
                        case GH_QuickCastType.text:
                            {
                                break;
                            }

                        default:
                            {
                                // Any other type, such as a point, aborts the whole iteration with
                                // no outputs set.
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Only booleans, integers, numbers and vectors can be handled by this component");
                                return;
                            }
                    }

                    if (objectlist.Count == 0)
                    {
                        // Seeding with the first item's type makes its own CompareTypes call below
                        // trivially succeed.
                        type = thisType;
                    }

                    // CompareTypes may widen type in place. On an incompatible pair it has already
                    // added an error, so this iteration ends without output.
                    if (!CompareTypes(ref type, thisType))
                        return;
                    objectlist.Add(obj);
                }
            }

            // Every input was empty, so both outputs are set to null.
            if (objectlist.Count == 0)
            {
                DA.SetData(0, null);
                DA.SetData(1, null);
                return;
            }

            switch (type)
            {
                case GH_QuickCastType.boolean:
                    {
                        // Start with min true and max false. Any true item raises max, and any
                        // false item lowers min. Example: {true, false} gives min false and max
                        // true; {true, true} gives min true and max true.
                        bool min = true;
                        bool max = false;
                        for (int i = 0, loopTo = objectlist.Count - 1; i <= loopTo; i++)
                        {
                            if (objectlist[i].QC_Bool() == true)
                                max = true;
                            else
                                min = false;
                        }

                        DA.SetData(0, min);
                        DA.SetData(1, max);
                        break;
                    }

                case GH_QuickCastType.integer:
                    {
                        // Seeding with the opposite extremes lets the first item replace both.
                        // Booleans reach this branch when mixed with integers and are read through
                        // QC_Int.
                        int min = int.MaxValue;
                        int max = int.MinValue;
                        for (int i = 0, loopTo1 = objectlist.Count - 1; i <= loopTo1; i++)
                        {
                            int test = objectlist[i].QC_Int();
                            min = Math.Min(min, test);
                            max = Math.Max(max, test);
                        }

                        DA.SetData(0, min);
                        DA.SetData(1, max);
                        break;
                    }

                case GH_QuickCastType.number:
                    {
                        // double.MinValue is the most negative finite double, not the smallest
                        // positive one. Booleans and integers mixed in are read through QC_Num. A
                        // NaN item makes Math.Min and Math.Max return NaN, so both outputs become
                        // NaN.
                        double min = double.MaxValue;
                        double max = double.MinValue;
                        for (int i = 0, loopTo2 = objectlist.Count - 1; i <= loopTo2; i++)
                        {
                            double test = objectlist[i].QC_Num();
                            min = Math.Min(min, test);
                            max = Math.Max(max, test);
                        }

                        DA.SetData(0, min);
                        DA.SetData(1, max);
                        break;
                    }

                case GH_QuickCastType.text:
                    {
                        // Both values are seeded from the first item, so the loop starts at index
                        // 1. Non-text items mixed in are converted with QC_Text.
                        string min = objectlist[0].QC_Text();
                        string max = objectlist[0].QC_Text();
                        for (int i = 1, loopTo3 = objectlist.Count - 1; i <= loopTo3; i++)
                        {
                            string test = objectlist[i].QC_Text();
                            // With the third argument false, CompareString does a case-sensitive
                            // comparison. Ties keep the earlier item.
                            if (Operators.CompareString(test, min, false) < 0)
                                min = test;
                            if (Operators.CompareString(test, max, false) > 0)
                                max = test;
                        }

                        DA.SetData(0, min);
                        DA.SetData(1, max);
                        break;
                    }

                case GH_QuickCastType.vector:
                    {
                        // Vectors are ranked by length only. With equal lengths, the first one
                        // seen stays. Example: (1,0,0) and (0,1,0) yield (1,0,0) for both outputs.
                        var min = objectlist[0].QC_Vec();
                        var max = objectlist[0].QC_Vec();
                        for (int i = 1, loopTo4 = objectlist.Count - 1; i <= loopTo4; i++)
                        {
                            var test = objectlist[i].QC_Vec();
                            if (test.Length < min.Length)
                                min = test;
                            if (test.Length > max.Length)
                                max = test;
                        }

                        DA.SetData(0, min);
                        DA.SetData(1, max);
                        break;
                    }

                default:
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unhandled data type");
                        break;
                    }
            }
        }

        /// <summary>
        /// Merges the running type t0 with the next item's type t1. It returns true when the two
        /// can be compared and widens t0 through the ref parameter when needed. Text wins over
        /// every other type; otherwise the order is boolean, then integer, then number. Example:
        /// inputs boolean, integer, number turn t0 from boolean to integer to number. A vector next
        /// to a number gives the error and returns false.
        /// </summary>
        private bool CompareTypes(ref GH_QuickCastType t0, GH_QuickCastType t1)
        {
            if (t0 == t1)
            {
                return true;
            }
            else if (t0 == GH_QuickCastType.text | t1 == GH_QuickCastType.text)
            {
                if (!m_textcastwarning)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Since you are comparing text and non-text, all data will be treated as text");
                // Setting the flag after the check keeps later promotions in this solution from
                // repeating the warning.
                m_textcastwarning = true;
                t0 = GH_QuickCastType.text;
                return true;
            }
            else if (t0 == GH_QuickCastType.integer & t1 == GH_QuickCastType.boolean)
            {
                // An integer stays the running type; boolean items are later read through QC_Int.
                return true;
            }
            else if (t0 == GH_QuickCastType.boolean & t1 == GH_QuickCastType.integer)
            {
                t0 = GH_QuickCastType.integer;
                return true;
            }
            else if (t0 == GH_QuickCastType.number & t1 == GH_QuickCastType.boolean)
            {
                // A number stays the running type; booleans are read through QC_Num.
                return true;
            }
            else if (t0 == GH_QuickCastType.boolean & t1 == GH_QuickCastType.number)
            {
                t0 = GH_QuickCastType.number;
                return true;
            }
            else if (t0 == GH_QuickCastType.number & t1 == GH_QuickCastType.integer)
            {
                return true;
            }
            else if (t0 == GH_QuickCastType.integer & t1 == GH_QuickCastType.number)
            {
                t0 = GH_QuickCastType.number;
                return true;
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Extremes can only be computed for data items of similar type");
                return false;
            }
        }

        /// <summary>
        /// Inputs can be inserted at any position; the two outputs are fixed.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
            {
                return false;
            }
            else if (Params.Input.Count <= 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // The new input's nickname is drawn from the letters so that it differs from every
            // existing input nickname.
            var param = new Param_GenericObject();
            var names = new List<string>();
            foreach (var p in Params.Input)
            {
                names.Add(p.NickName);
            }

            param.NickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEFGHIJKLMNOPQRSTUVWXYZ", names);
            return param;
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        /// <summary>
        /// Runs after parameter changes so that every input, old or new, has its Name matching its
        /// nickname, the shared description and the optional flag set at registration.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            foreach (var p in Params.Input)
            {
                p.Name = p.NickName;
                p.Description = "Value for comparison";
                p.Optional = true;
            }
        }
    }
}
