/*
 * A Grasshopper component interleaves any number of input lists ("streams") into one output list,
 * taking items in the order given by an integer pattern of stream indices. Input 0 is the pattern
 * and every later input is a stream. The IGH_VariableParameterComponent members let the user add
 * or remove streams while the pattern stays first and at least two streams remain, and
 * VariableParameterMaintenance renumbers the streams. SolveInstance replays the pattern, advancing
 * one read position per stream, until a full pass yields no real item. The NullGaps flag is
 * toggled from the context menu, stored in the file, and decides whether exhausted or invalid
 * entries leave null placeholders.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace MathComponents.ArrayComponents
{
    public class Component_Weave : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Set from the menu and persisted by Write and Read. SolveInstance checks it for every
        /// pattern entry that cannot supply an item.
        /// </summary>
        protected bool m_null_gaps;
        public Component_Weave()
            : base("Weave", "Weave", "Weave a set of input data using a custom pattern.", "Sets", "List")
        {
            this.m_null_gaps = false;
        }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // The pattern input's persistent data, set below, defaults it to {0, 1}, which
            // alternates the first two streams item by item.
            pManager.AddIntegerParameter("Pattern", "P", "Weave pattern of input indices", GH_ParamAccess.list);
            // The two unnamed generic list inputs here are the default streams.
            // VariableParameterMaintenance, called next, names them Stream 0 and Stream 1, so it
            // must run after they are added.
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.list);
            pManager.AddGenericParameter("", "", "", GH_ParamAccess.list);
            VariableParameterMaintenance();
            (pManager[0] as Param_Integer).SetPersistentData(new object[] { 0, 1 });
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Weave", "W", "Weave result", GH_ParamAccess.list);
        }

        protected override string HelpDescription
        {
            get
            {
                // Help text with examples of the pattern and the Insert nulls behaviour. It is for
                // display only and SolveInstance does not read it.
                return Description + " The pattern is specified as a list of index values (integers) that define the order in which input data is collected. For example, imagine three input streams: <BR><BR> " + Environment.NewLine +
                    "<code>" + Environment.NewLine + "(0) = {A;B;C;D;E;F} <BR>" + Environment.NewLine + "(1) = {a;b;c;d;e;f} <BR>" + Environment.NewLine + "(2) = {X;Y;Z} </code><BR><BR>" + Environment.NewLine +
                    "When we weave these three streams using this pattern {0, 1, 0, 1, 2} we'll get the following output stream:<BR><BR>" + Environment.NewLine +
                    "<code> {A;a;B;b;X;C;c;D;d;Y;E;e;F;f;Z} </code> <BR><BR> " + Environment.NewLine +
                    "The indices {0} and {1} occur twice as often in the pattern as {2} and the length of the first two streams is also twice the length of the third. This means the pattern can be repeated a whole number of times without there being any gaps. <BR><BR> " +
                    Environment.NewLine + "When the pattern and the streams do not match perfectly, this component can either insert nulls into the output streams or it can ignore streams which have already been depleted. For example: <BR><BR>" + Environment.NewLine +
                    "<code>" + Environment.NewLine + "(0) = {A;B;C} <BR>" + Environment.NewLine + "(1) = {a;b;c;d;e;f} <BR>" + Environment.NewLine + "(2) = {X;Y;Z} </code><BR><BR>" + Environment.NewLine +
                    "When we weave these three streams using the same pattern as last time, we'll get the following output if [Insert nulls] is enabled: <BR><BR>" + Environment.NewLine +
                    "<code> {A;a;B;b;X;C;c;*;d;Y;*;e;*;f;Z} </code> <BR><BR> " + Environment.NewLine +
                    "and when [Insert nulls] is disabled: <BR><BR>" + Environment.NewLine +
                    "<code> {A;a;B;b;X;C;c;d;Y;e;f;Z} </code> <BR><BR>" + Environment.NewLine +
                    "You can add any number of input streams via the [Input Manager] in the menu.";
            }
        }
        /// <summary>
        /// Wraps m_null_gaps. Setting it does not recompute anything, which is why
        /// Menu_NullGapsClicked expires the solution itself.
        /// </summary>
        public bool NullGaps
        {
            get
            {
                return this.m_null_gaps;
            }
            set
            {
                this.m_null_gaps = value;
            }
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            // The message under the component is updated once per solve, on the first iteration,
            // rather than on every data match.
            if (DA.Iteration == 0)
            {
                if (NullGaps)
                    this.Message = "Insert Nulls";
                else
                    this.Message = null;
            }

            List<GH_Integer> pattern = new List<GH_Integer>();
            // Reading the pattern as GH_Integer rather than int lets null entries be detected
            // below. An empty or unreadable pattern produces no output.
            if (DA.GetDataList(0, pattern) && pattern.Count != 0)
            {
                List<List<IGH_Goo>> streams = new List<List<IGH_Goo>>();
                List<int> index_pointers = new List<int>();

                // Every input after the pattern is a stream, and stream k is input k + 1, so a
                // pattern value of 0 means the first stream.
                int last = (this.Params.Input.Count - 1);
                for (int i = 1; i <= last; i++)
                {
                    List<IGH_Goo> stream = new List<IGH_Goo>();
                    // The return value is ignored, so an unreadable stream enters as an empty list
                    // and counts as exhausted from the start.
                    DA.GetDataList(i, stream);

                    streams.Add(stream);
                    // Read positions start at -1 because they are incremented before use, which
                    // makes the first read index 0.
                    index_pointers.Add(-1);
                }

                List<IGH_Goo> OutputStream = new List<IGH_Goo>();

                // The pattern is replayed in whole passes. Any pass that takes at least one real
                // item sets this flag again and keeps the loop running.
                bool bPatternStillReady = true;
                while (bPatternStillReady)
                {
                    List<IGH_Goo> tempList = new List<IGH_Goo>();
                    bPatternStillReady = false;
                    for (int i = 0; i <= (pattern.Count - 1); i++)
                    {
                        // A null pattern entry is replaced in the list by 0, so it selects the
                        // first stream on this pass and on every later pass.
                        if (pattern[i] == null)
                            pattern[i] = new GH_Integer(0);

                        int idx = pattern[i].Value;
                        if (idx >= 0 && idx < streams.Count)
                        {

                            // Each occurrence of a stream in the pattern consumes one more of its
                            // items, so a stream listed twice advances twice per pass.
                            index_pointers[idx]++;
                            int curr_idx = index_pointers[idx];
                            // Once past the end of a stream, the position keeps growing. The entry
                            // adds a null only when NullGaps is on, and it never keeps the loop
                            // alive.
                            if (curr_idx >= streams[idx].Count)
                            {
                                if (NullGaps)
                                    tempList.Add(null);
                            }
                            else
                            {
                                // Trace with pattern {0, 1, 2} and streams {A, B}, {a}, {X, Y}.
                                // Pass 1 gives A a X. Pass 2 gives B Y, or B null Y with nulls on.
                                // Pass 3 finds nothing and ends the loop.
                                tempList.Add(streams[idx][curr_idx]);
                                bPatternStillReady = true;
                            }
                        }
                        else
                        {
                            // An index outside the stream range raises a warning on every pass
                            // that reaches it and adds a null only with NullGaps on. It never ends
                            // the weave by itself.
                            this.AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning, string.Format("Weave index {0} out of bounds {{0 <= i < {1}}}", idx, streams.Count));
                            if (NullGaps)
                                tempList.Add(null);
                        }
                    }
                    // The final pass found only exhausted streams or invalid indices, so it is
                    // dropped along with any nulls it gathered, and the output never ends with a
                    // null-only pass.
                    if (bPatternStillReady)
                        OutputStream.AddRange(tempList);
                }
                // If no pattern value is a valid stream index, the output is an empty list.
                DA.SetDataList(0, OutputStream);
            }
        }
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
                return MathComponents.My.Resources.Resources.Weave_24x24;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{50FACCBD-9C92-4175-A5FA-D65E36013DB6}");
            }
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // The last argument shows a check mark that reflects the current NullGaps state.
            Menu_AppendItem(menu, "Insert nulls", new EventHandler(this.Menu_NullGapsClicked), true, this.NullGaps);
        }
        private void Menu_NullGapsClicked(object sender, EventArgs e)
        {
            this.NullGaps = !this.NullGaps;
            // Expiring with recompute re-runs SolveInstance, which also refreshes the Message
            // text.
            base.ExpireSolution(true);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Stored under the key NullGaps, which Read looks up.
            writer.SetBoolean("NullGaps", this.m_null_gaps);
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Reset first so that a file written without the key loads with nulls off, rather than
            // keeping the current setting.
            this.m_null_gaps = false;
            if (reader.ItemExists("NullGaps"))
                this.m_null_gaps = reader.GetBoolean("NullGaps");
            return base.Read(reader);
        }

        #region IGH_VariableParameterComponent Members

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
                return false;
            // Streams can be inserted anywhere except index 0, which stays reserved for the
            // pattern.
            return !(index == 0);
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
                return false;
            // With only three inputs (the pattern plus two streams) nothing can be removed, so at
            // least two streams always remain.
            if (Params.Input.Count <= 3)
                return false;
            return !(index == 0);
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Every new input is a generic parameter. VariableParameterMaintenance then sets its
            // name and its access.
            return new Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Removal needs no cleanup, so any parameter the Can methods allow may be destroyed.
            return true;
        }

        public void VariableParameterMaintenance()
        {
            // Renumbers every stream after inserts or removals, so input k is named Stream k-1
            // with nickname k-1, matching the values the pattern uses.
            int last = (this.Params.Input.Count - 1);
            for (int i = 1; i <= last; i++)
            {
                IGH_Param param = this.Params.Input[i];
                param.Name = string.Format("Stream {0}", (i - 1));
                param.NickName = string.Format("{0}", (i - 1));
                param.Description = string.Format("Input stream  {0}", (i - 1));
                // List access is forced because SolveInstance reads each stream as a whole list.
                param.Access = GH_ParamAccess.list;
                param.MutableNickName = false;
            }
        }

        #endregion
    }
}
