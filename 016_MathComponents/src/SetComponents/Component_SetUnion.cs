/*
 * Unites any number of list inputs into one list of distinct non-null items. Inputs are read in
 * order. Each item not yet in a shared lookup table is added both to the table and to the output,
 * so the result keeps first-appearance order. Inputs that cannot be read are skipped. The
 * variable-parameter members let users add and remove inputs, each an optional, list-access
 * generic parameter named by an unused letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.SetComponents
{
    public class Component_SetUnion : GH_Component, IGH_VariableParameterComponent
    {
        public Component_SetUnion()
            : base("Set Union", "SUnion", "Creates the union of two sets (the collection of unique objects present in either set).", "Sets", "Sets")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{8EED5D78-7810-4ba1-968E-8A1F1DB98E39}");

        protected override Bitmap Icon => MathComponents.My.Resources.Resources.SetUnion_24x24;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Set A", "A", "Data for set Union.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Set B", "B", "Data for set Union.", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Union", "U", "The Set Union of A and B.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The table answers membership while the output list records order, so both must be
            // updated together for each new item.
            IGH_QuickCastTable table = new IGH_QuickCastTable();
            List<IGH_QuickCast> output = new List<IGH_QuickCast>();
            var loopTo = this.Params.Input.Count - 1;
            for (int setIndex = 0; setIndex <= loopTo; setIndex++)
            {
                var InputSet = new List<IGH_QuickCast>();
                // A failed read skips this input only, and the other inputs still contribute.
                if (DA.GetDataList(setIndex, InputSet))
                {
                    var loopTo1 = InputSet.Count - 1;
                    for (int i = 0; i <= loopTo1; i++)
                    {
                        var data = InputSet[i];
                        // For example, A = {3, 1, 3} with B = {1, 4} gives {3, 1, 4}.
                        if (data is not null && !table.IsDefined(data))
                        {
                            table.AddItem(data);
                            output.Add(data);
                        }
                    }
                }
            }

            // With no readable inputs, or only nulls, an empty list is written.
            DA.SetDataList(0, output);
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Inputs may be inserted; the output side is fixed.
            return side == GH_ParameterSide.Input;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            // Removal is refused for the output and once only one input is left, so at least one
            // input remains.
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
            // Nicknames already in use are collected so that InventUniqueNickname picks a
            // different letter from the given alphabet.
            var invalidNames = new List<string>();
            foreach (IGH_Param existingParam in this.Params.Input)
                invalidNames.Add(existingParam.NickName);

            var output = new Grasshopper.Kernel.Parameters.Param_GenericObject();

            output.NickName = GH_ComponentParamServer.InventUniqueNickname(
                "ABCDEFGHIJKLMNOPQRSTUVWXYZ", invalidNames);
            output.Name = string.Format("Set {0}", output.NickName);
            output.Description = "Data for set Union.";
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
            // Applied to every input, so the default two and any added ones all take lists and may
            // be left unconnected.
            foreach (IGH_Param parameter in this.Params.Input)
            {
                parameter.Access = GH_ParamAccess.list;
                parameter.Optional = true;
            }
        }
    }
}
