/*
 * Intersects any number of list inputs, keeping only items found in every input that supplies at
 * least one item. The first input whose data can be read seeds a lookup table with its distinct
 * non-null items. Each later readable, non-empty input replaces that table with a new one holding
 * only the items the two share. Inputs that cannot be read, or that deliver an empty list, are
 * passed over instead of emptying the result. The variable-parameter members let users add and
 * remove inputs, each created as an optional, list-access generic parameter with an unused letter
 * nickname.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_SetIntersection : GH_Component, IGH_VariableParameterComponent
    {
        public Component_SetIntersection()
            : base("Set Intersection", "Intersection", "Creates the intersection of two sets (the collection of unique objects present in both sets).", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{82F19C48-9E73-43a4-AE6C-3A8368099B08}");

        protected override System.Drawing.Bitmap Icon => MathComponents.My.Resources.Resources.SetIntersection_24x24;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "Data for set Intersection", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Data for set Intersection", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Union", "U", "The Set Union of all input sets", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // This table is shared by both loops: it first holds the seed set, then the running
            // intersection.
            var currentSet = new IGH_QuickCastTable();

            {
                // Declared outside the loop so the index of the seeding input survives the break.
                int i;
                var loopTo = this.Params.Input.Count - 1;
                for (i = 0; i <= loopTo; i++)
                {
                    var newSet = new List<IGH_QuickCast>();
                    if (DA.GetDataList(i, newSet))
                    {
                        var loopTo1 = newSet.Count - 1;
                        for (int j = 0; j <= loopTo1; j++)
                        {
                            var data = newSet[j];
                            if (data is not null && !currentSet.IsDefined(data))
                            {
                                currentSet.AddItem(data);
                            }
                        }

                        // Stops after the first readable input. If no input is readable, i ends
                        // equal to the input count.
                        break;
                    }
                }

                // The narrowing loop starts after the seed. When no input was readable, i is past
                // the last index, the loop does not run, and the output stays empty.
                i = i + 1;
                var loopTo2 = this.Params.Input.Count - 1;
                for (i = i; i <= loopTo2; i++)
                {
                    var newSet = new List<IGH_QuickCast>();
                    if (DA.GetDataList(i, newSet))
                    {
                        // An empty list is skipped rather than intersected, so it does not clear
                        // the result.
                        if (newSet is null || newSet.Count == 0)
                        {
                            continue;
                        }

                        // A fresh table per input keeps each shared item once and drops items not
                        // in the current set. For example, A = {1, 2, 3}, then B = {3, 2, 4}, then
                        // C = {2, 3} narrows {1, 2, 3} to {2, 3} and keeps {2, 3}.
                        var intersection = new IGH_QuickCastTable();
                        var loopTo3 = newSet.Count - 1;
                        for (int j = 0; j <= loopTo3; j++)
                        {
                            var data = newSet[j];
                            if (data is object && currentSet.IsDefined(data) && !intersection.IsDefined(data))
                            {
                                intersection.AddItem(data);
                            }
                        }

                        currentSet = intersection;
                    }
                }
            }

            // If every input was empty or unreadable, this table is still empty here.
            DA.SetDataList(0, currentSet.Items);
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Only inputs may be added; the single output is fixed.
            return side == GH_ParameterSide.Input;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            // Removal is refused on the output side and once only one input is left, so the last
            // input can never be removed.
            if (side == GH_ParameterSide.Output)
            {
                return false;
            }
            else if (this.Params.Input.Count < 2)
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
            // Existing nicknames are collected so that InventUniqueNickname picks a letter from
            // the given alphabet that is not already in use.
            var invalidNames = new List<string>();
            foreach (IGH_Param existingParam in this.Params.Input)
                invalidNames.Add(existingParam.NickName);

            var output = new Grasshopper.Kernel.Parameters.Param_GenericObject();

            output.NickName = GH_ComponentParamServer.InventUniqueNickname(
                "ABCDEFGHIJKLMNOPQRSTUVWXYZ", invalidNames);

            output.Name = string.Format("Set {0}", output.NickName);
            output.Description = "Data for set Intersection";
            output.Access = GH_ParamAccess.list;

            return output;
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Removing an input needs no cleanup here.
            return true;
        }

        public void VariableParameterMaintenance()
        {
            // Applied to every input, including the two registered at construction, so all inputs
            // take lists and may be left unconnected.
            foreach (IGH_Param parameter in this.Params.Input)
            {
                parameter.Access = GH_ParamAccess.list;
                parameter.Optional = true;
            }
        }
    }
}
