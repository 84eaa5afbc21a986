/*
 * Keeps an older Pick'n'Choose layout loadable. It does the same pattern-driven picking as the
 * newer component but is built on the older IGH_VarParamComponent interface. The pattern input and
 * the first two streams are fixed, while streams after them are variable. Variable streams are
 * created through ConstructVariable and renumbered in ParametersModified, and both go through
 * FixParameterFields. Hidden exposure keeps it off the toolbar, and its GUID is the source of the
 * upgrade that swaps it for the current component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.ArrayComponents
{
    /// <summary>
    /// Obsolete version of Pick'n'Choose.
    /// This component has been retained for backwards compatibility
    /// only.
    /// </summary>
    public class Component_PickNChoose_OBSOLETE : GH_Component, IGH_VarParamComponent
    {
        /// <summary>
        /// Initializes a new instance of the Component_PickNChoose_OBSOLETE class.
        /// </summary>
        public Component_PickNChoose_OBSOLETE()
          : base("Pick'n'Choose", "P'n'C", "Pick and choose from a set of input lists.", "Sets", "List")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Pattern", "P", "Pick pattern of input indices", GH_ParamAccess.list);
            pManager.AddGenericParameter("Stream 0", "0", "Input stream 0", GH_ParamAccess.list);
            pManager.AddGenericParameter("Stream 1", "1", "Input stream 1", GH_ParamAccess.list);

            // Stream nicknames are their pattern numbers, so they are locked against editing.
            pManager[1].MutableNickName = false;
            pManager[2].MutableNickName = false;

            pManager[1].Optional = true;
            pManager[2].Optional = true;

            ((Param_Integer)pManager[0]).SetPersistentData(0, 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Picked result", GH_ParamAccess.list);
        }

        protected override string HelpDescription
        {
            get
            {
                return this.Description + " The pattern is specified as a list of index values (integers) that define the order in which input data is collected. For example, imagine three input streams: <BR><BR> " + Environment.NewLine +
                  "<code>" + Environment.NewLine +
                  "(0) = {A;B;C;D;E;F} <BR>" + Environment.NewLine +
                  "(1) = {K;L;M;N;O;P} <BR>" + Environment.NewLine +
                  "(2) = {U;V;W;X;Y;Z} </code><BR><BR>" + Environment.NewLine +
                  "When we pick from these three streams using this pattern {0, 1, 0, 1, 2, 2} we'll get the following output stream:<BR><BR>" + Environment.NewLine +
                  "<code> {A;L;C;N;Y;Z} </code>";
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var pattern = new List<int>();
            // An unread or empty pattern leaves the output unset.
            if (DA.GetDataList(0, pattern) == false || pattern.Count() == 0)
                return;

            #region Gather input data
            var inputs = new List<List<IGH_Goo>>();
            // The inputs after the pattern become streams 0, 1, 2 and so on, in order.
            for (int i = 1; i < Params.Input.Count; i++)
            {
                var stream = new List<IGH_Goo>();
                DA.GetDataList(i, stream);
                inputs.Add(stream);
            }
            #endregion

            #region Extract values using pattern
            var result = new List<IGH_Goo>();
            // Pattern position i is both the output position and the item index taken from stream
            // pattern[i]. For streams {A..F}, {K..P} and {U..Z} with pattern {0,1,0,1,2,2}, the
            // result is A L C N Y Z.
            for (int i = 0; i < pattern.Count; i++)
            {
                int index = pattern[i];
                // Out-of-range stream numbers are reported and skipped, so the result loses one
                // item for each.
                if (index < 0 || index >= inputs.Count)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Pattern index is out of range");
                    continue;
                }

                List<IGH_Goo> stream = inputs[index];
                // A stream with no item i yields a null placeholder, so later items keep their
                // pattern positions.
                if (i >= stream.Count)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input stream too short for pattern");
                    result.Add(null);
                    continue;
                }

				result.Add(stream[i]);
            }
            #endregion

            DA.SetDataList(0, result);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps this component off the toolbar.
                return GH_Exposure.hidden;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.PickNChoose_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{4356EF8F-0CA1-4632-9C39-9E6DCD2B9496}"); }
        }

        public bool IsInputVariable
        {
            get { return true; }
        }

        public bool IsOutputVariable
        {
            get { return false; }
        }

        public bool IsVariableParam(GH_VarParamEventArgs e)
        {
            if (e.Side == GH_VarParamSide.Output)
                return false;

            // Indices 0 to 2 are the pattern and the two registered streams, so they are fixed.
            // Later inputs are variable.
            if (e.Index <= 2)
                return false;

            return true;
        }

        private void FixParameterFields(IGH_Param param, int index)
        {
            // The stream number is the parameter index minus one, since index 0 holds the pattern.
            param.NickName = string.Format("{0}", index - 1);
            param.Name = string.Format("Stream {0}", index - 1);
            param.Description = string.Format("Input stream {0}", index - 1);
            param.Access = GH_ParamAccess.list;
            param.MutableNickName = false;
            param.Optional = true;
        }

        public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
        {
            var param = new Param_GenericObject();
            // Uses the new parameter's index so it is labelled for its slot as soon as it is
            // built.
            FixParameterFields(param, e.Index);
            return param;
        }

        public void ManagerConstructed(GH_VarParamSide side, GH_VariableParameterManager manager)
        {
        }

        /// <summary>
        /// After inputs are added or removed, every stream is relabelled so the numbers again run
        /// 0, 1, 2 with no gaps.
        /// </summary>
        public void ParametersModified(GH_VarParamSide side)
        {
            if (side == GH_VarParamSide.Input)
            {
                for (int i = 1; i < Params.Input.Count; i++)
                {
                    FixParameterFields(Params.Input[i], i);
                }
            }
        }
    }
}
