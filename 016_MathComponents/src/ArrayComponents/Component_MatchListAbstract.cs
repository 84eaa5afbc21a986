/*
 * Serves as the base for components that take a variable number of lists and return one adjusted
 * list per input, with input i paired to output i. Adding an input also adds an output at the same
 * index, and removing an input removes the output at that index. VariableParameterMaintenance then
 * sets list access on both sides and copies each input's nickname onto its output. Renaming an
 * input re-runs that maintenance through the nickname event, so each pair stays labelled alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;

namespace MathComponents.ArrayComponents
{
    public abstract class Component_MatchListAbstract : GH_Component, IGH_VariableParameterComponent
    {
        protected Component_MatchListAbstract(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory)
        {
            // Input nicknames can be edited, so a rename must re-run maintenance to relabel the
            // output that shares its index.
            Params.ParameterNickNameChanged += ParamNickNameChange;
            this.Hidden = true;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("", "A", "", GH_ParamAccess.item);
            pManager.AddGenericParameter("", "B", "", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.item);
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.item);

            // Runs once both sides are registered. It turns the item-access defaults above into
            // optional list inputs and list outputs named after inputs A and B.
            VariableParameterMaintenance();
        }

        void ParamNickNameChange(object sender, GH_ParamServerEventArgs e)
        {
            if (e.ParameterSide != GH_ParameterSide.Output)
            {
                VariableParameterMaintenance();
            }
        }

        #region Variable parameter stuff
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
                return false;

            return true;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
                return false;
            // With fewer than two inputs, removal is refused, so at least one list pair remains.
            if (Params.Input.Count < 2)
                return false;

            return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            var o = new Param_GenericObject();
            // The output is inserted at the input's index before the input is returned, which
            // keeps input i and output i paired. The new input takes the first letter not already
            // used as an input nickname.
            Params.RegisterOutputParam(o, index);
            return new Param_GenericObject
            {
                NickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEFGHIJKLMNOPQRSTUVWXYZ", Params.Input)
            };
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Removes the output at the index of the input being destroyed, mirroring
            // CreateParameter.
            Params.UnregisterOutputParameter(Params.Output[index]);
            return true;
        }

        public void VariableParameterMaintenance()
        {
            for (int i = 0; i < Params.Input.Count; i++)
            {
                var p = Params.Input[i];
                p.Name = string.Format("List ({0})", p.NickName);
                p.Description = string.Format("List ({0}) to operate on", p.NickName);
                p.Access = GH_ParamAccess.list;
                p.Optional = true;
            }

            for (int i = 0; i < Params.Output.Count; i++)
            {
                var p = Params.Output[i];
                p.Access = GH_ParamAccess.list;
                p.MutableNickName = false;
                // This reads Params.Input[i] for each output, so there must never be more outputs
                // than inputs.
                p.NickName = Params.Input[i].NickName;
                p.Name = string.Format("List ({0})", p.NickName);
                p.Description = string.Format("Adjusted list ({0})", p.NickName);
            }
        }
        #endregion
    }
}
