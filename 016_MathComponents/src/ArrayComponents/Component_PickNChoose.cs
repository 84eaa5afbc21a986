/*
 * Builds one output list by walking an integer pattern. Entry i names a stream, and item i of that
 * stream is taken, so the position in the pattern is also the item index. Input 0 is the pattern,
 * and every later input is a stream numbered from 0. The variable-parameter methods keep input 0
 * fixed and require at least two streams. They also renumber the streams after each change, so
 * pattern values keep matching the nicknames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.ArrayComponents
{
    public class Component_PickNChoose : GH_Component, IGH_VariableParameterComponent
    {
        #region Constructor
        public Component_PickNChoose()
          : base("Pick'n'Choose", "P'n'C", "Pick and choose from a set of input data.", "Sets", "List")
        {
        }
        #endregion

        #region Component components
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Pattern", "P", "Pick pattern of input indices", GH_ParamAccess.list);
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.list);
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.list);

            // Names the two streams 0 and 1 and makes them optional lists. The pattern input then
            // gets persistent values 0 and 1.
            VariableParameterMaintenance();

            ((Param_Integer)pManager[0]).SetPersistentData(0, 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Picked result", GH_ParamAccess.list);
        }
        #endregion

        #region Documentation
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
        #endregion

        #region Solution Logic
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var pattern = new List<int>();
            // An unread or empty pattern ends the solve without setting the output.
            if (DA.GetDataList(0, pattern) == false || pattern.Count() == 0)
                return;

            #region Gather input data
            var inputs = new List<List<IGH_Goo>>();
            // Starts at 1 so that inputs[k] is stream k, matching the numbers used in the pattern.
            for (int i = 1; i < Params.Input.Count; i++)
            {
                var stream = new List<IGH_Goo>();
				DA.GetDataList(i, stream);
                inputs.Add(stream);
            }
            #endregion

            #region Extract values using pattern
            var result = new List<IGH_Goo>();
            // Using the help text's streams and pattern {0, 1, 0, 1, 2, 2}: i = 0 takes stream 0
            // item 0 (A), and i = 1 takes stream 1 item 1 (L). This continues up to stream 2 item
            // 5 (Z), giving A L C N Y Z.
            for (int i = 0; i < pattern.Count; i++)
            {
                int index = pattern[i];
                // A pattern value that names no stream adds nothing, so every later result moves
                // one position earlier.
                if (index < 0 || index >= inputs.Count)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Pattern index is out of range");
                    continue;
                }

                List<IGH_Goo> stream = inputs[index];
                // The item index is i, not a per-stream counter, so a stream needs more than i
                // items. The null placeholder keeps the output aligned with the pattern.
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
        #endregion

        #region GUI
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary | GH_Exposure.obscure;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.PickNChoose_24x24;
            }
        }
        #endregion


        public override Guid ComponentGuid
        {
            get { return new Guid("{03B801EB-87CD-476a-A591-257FE5D5BF0F}"); }
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
                return false;

            // Index 0 is the pattern, so nothing may be inserted before it.
            if (index == 0)
                return false;
                
            return true;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
                return false;
            // Three inputs means the pattern plus two streams, the smallest layout allowed.
            if (Params.Input.Count <= 3)
                return false;
            if (index == 0)
                return false;
                
            return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Returns a bare generic input. Its stream name, list access and optional flag are set
            // by VariableParameterMaintenance.
            return new Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        public void VariableParameterMaintenance()
        {
            // Stream nicknames are i - 1, so after an insertion or removal the streams are
            // renumbered 0, 1, 2 in order. Pattern values then point at the current positions.
            for (int i = 1; i < Params.Input.Count; i++)
            {
                var param = this.Params.Input[i];
                param.NickName = string.Format("{0}", i - 1);
                param.Name = string.Format("Stream {0}", i - 1);
                param.Description = string.Format("Input stream {0}", i - 1);
                param.Access = GH_ParamAccess.list;
                param.MutableNickName = false;
                param.Optional = true;
            }
        }
    }
}
