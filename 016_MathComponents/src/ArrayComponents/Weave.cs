/*
 * A hidden weave component performs the same pattern-driven interleaving as Component_Weave,
 * alongside an upgrade object that swaps it for Component_Weave. The component uses the
 * IGH_VarParamComponent interface. IsVariableParam protects the pattern and the first two streams,
 * ConstructVariable builds new stream inputs, and ParametersModified renumbers all streams after a
 * change. SolveInstance replays an integer pattern, advancing one read position per stream, until
 * a pass produces no real item, and NullGaps decides whether gaps become nulls.
 * Upgrade_WeaveComponent pairs this component's GUID with Component_Weave's and returns the
 * swapped-in component.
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
    public class Component_Weave_OBSOLETE : GH_Component, IGH_VarParamComponent
    {
        /// <summary>
        /// Toggled from the context menu and saved by Write and Read. SolveInstance consults it for
        /// entries that cannot supply an item.
        /// </summary>
        protected bool m_nullGaps;
        public Component_Weave_OBSOLETE()
            : base("Weave", "Weave", "Weave a set of input streams using a custom pattern.", "Sets", "List")
        {
            this.m_nullGaps = false;
        }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // The persistent data set below gives the pattern a default of {0, 1}, which
            // alternates the two default streams.
            pManager.AddIntegerParameter("Pattern", "P", "Weave pattern of input indices", GH_ParamAccess.list);
            pManager.AddGenericParameter("Stream 0", "0", "Input stream 0", GH_ParamAccess.list);
            pManager.AddGenericParameter("Stream 1", "1", "Input stream 1", GH_ParamAccess.list);
            // The stream nicknames are locked so they stay equal to the indices the pattern refers
            // to.
            pManager[1].MutableNickName = false;
            pManager[2].MutableNickName = false;
            (pManager[0] as Param_Integer).SetPersistentData(new object[] {0, 1});
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Weave", "W", "Weave result", GH_ParamAccess.list);
        }
        protected override string HelpDescription
        {
            get
            {
                // Help text with examples of the pattern and the Insert nulls option. It is for
                // display only and the solve does not read it.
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
        public bool NullGaps
        {
            get
            {
                return this.m_nullGaps;
            }
            set
            {
                this.m_nullGaps = value;
            }
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            // The component message is refreshed once per solve, on the first iteration only.
            if (DA.Iteration == 0)
            {
                if (NullGaps)
                    this.Message = "Insert Nulls";
                else
                    this.Message = null;
            }

            // The pattern is read directly as int values. An empty or unreadable pattern leaves
            // the output unset.
            List<int> pattern = new List<int>();
            if (DA.GetDataList(0, pattern) && pattern.Count != 0)
            {
                List<List<IGH_Goo>> streams = new List<List<IGH_Goo>>();
                List<int> index_pointers = new List<int>();

                // Inputs from index 1 onward are streams, so pattern value k addresses input k +
                // 1.
                int last = (this.Params.Input.Count - 1);
                for (int i = 1; i <= last; i++)
                {
                    List<IGH_Goo> stream = new List<IGH_Goo>();
                    // The read result is ignored, so a stream that cannot be read takes part as an
                    // empty, already exhausted list.
                    DA.GetDataList(i, stream);

                    streams.Add(stream);
                    // Each stream's read position starts at -1 and is incremented before use, so
                    // its first read is index 0.
                    index_pointers.Add(-1);
                }

                List<IGH_Goo> OutputStream = new List<IGH_Goo>();

                // Whole passes over the pattern repeat while the previous pass took at least one
                // real item.
                bool bPatternStillReady = true;
                while (bPatternStillReady)
                {
                    List<IGH_Goo> tempList = new List<IGH_Goo>();
                    bPatternStillReady = false;
                    for (int i = 0; i <= (pattern.Count - 1); i++)
                    {
                        int idx = pattern[i];
                        if (idx >= 0 && idx < streams.Count)
                        {

                            // Every occurrence of a stream in the pattern moves its position
                            // forward by one, so repeating an index in the pattern draws from that
                            // stream more often.
                            index_pointers[idx]++;
                            int curr_idx = index_pointers[idx];
                            // An exhausted stream contributes a null only when NullGaps is on, and
                            // it does not keep the loop going.
                            if (curr_idx >= streams[idx].Count)
                            {
                                if (NullGaps)
                                    tempList.Add(null);
                            }
                            else
                            {
                                // With pattern {0, 1, 0, 1, 2} and streams {A, B, C}, {a, b, c, d,
                                // e, f}, {X, Y, Z}, pass 2 yields C, c, then a gap because stream
                                // 0 is exhausted, then d, Y. The gap becomes a null only with
                                // NullGaps on.
                                tempList.Add(streams[idx][curr_idx]);
                                bPatternStillReady = true;
                            }
                        }
                        else
                        {
                            // Out-of-range indices warn on every pass that reaches them and add a
                            // null only with NullGaps on.
                            this.AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning, string.Format("Weave index {0} out of bounds {{0 <= i < {1}}}", idx, streams.Count));
                            if (NullGaps)
                                tempList.Add(null);
                        }
                    }
                    // The last pass, which found no real item, is discarded together with any
                    // nulls it collected.
                    if (bPatternStillReady)
                        OutputStream.AddRange(tempList);
                }
                DA.SetDataList(0, OutputStream);
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the toolbar while an instance in a
                // document still solves.
                return GH_Exposure.hidden;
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
                // UpgradeFrom in Upgrade_WeaveComponent returns this same GUID.
                return new Guid("{160C1DF2-E2E8-48e5-B538-F2D6981007E3}");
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
            // Expiring with recompute re-runs SolveInstance with the new setting and updates the
            // message.
            base.ExpireSolution(true);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Written under the key NullGaps, which Read looks up.
            writer.SetBoolean("NullGaps", this.m_nullGaps);
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Reset first so that files saved without the key load with nulls off.
            this.m_nullGaps = false;
            if (reader.ItemExists("NullGaps"))
                this.m_nullGaps = reader.GetBoolean("NullGaps");
            return base.Read(reader);
        }

        #region IGH_VarParamComponent Members

        public bool IsInputVariable
        {
            get
            {
                // Only inputs can vary, and IsOutputVariable returns false.
                return true;
            }
        }

        public bool IsOutputVariable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Inputs 0 to 2 (the pattern and the first two streams) are fixed, so only streams from
        /// index 3 onward are variable, and no output is.
        /// </summary>
        public bool IsVariableParam(GH_VarParamEventArgs e)
        {
            if (e.Side == GH_VarParamSide.Output)
                return false;
            return !(e.Index <= 2);
        }

        private void FixParameterFields(IGH_Param param, int index)
        {
            // The index is the input position, so the stream number is one less; for example,
            // input 3 becomes Stream 2 with nickname 2.
            param.NickName = string.Format("{0}", (index - 1));
            param.Name = string.Format("Stream {0}", (index - 1));
            param.Description = string.Format("Input stream {0}", (index - 1));
            param.Access = GH_ParamAccess.list;
            param.MutableNickName = false;
        }

        public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
        {
            // New inputs are generic list parameters, named from the position they are inserted
            // at.
            Param_GenericObject generic = new Param_GenericObject();
            this.FixParameterFields(generic, e.Index);
            return generic;
        }

        public void ManagerConstructed(GH_VarParamSide side, Grasshopper.GUI.GH_VariableParameterManager manager)
        {
        }

        public void ParametersModified(GH_VarParamSide side)
        {
            // After any input change, every stream is renamed from its current position, so the
            // numbering stays contiguous after a removal.
            if (side == GH_VarParamSide.Input)
            {
                int last = (this.Params.Input.Count - 1);
                for (int i = 1; i <= last; i++)
                    this.FixParameterFields(this.Params.Input[i], i);
            }
        }

        #endregion

    }

    // This component upgrades the old, hidden Weave component into the new one.
    // The new Weave component uses the VariableParameterMaintenance method to properly adjust the param properties, not just the 
    // postfix numbers.
    public class Upgrade_WeaveComponent : IGH_UpgradeObject
    {
        public Upgrade_WeaveComponent()
        {
        }

        #region IGH_UpgradeObject Members

        /// <summary>
        /// Equal to the ComponentGuid of Component_Weave_OBSOLETE.
        /// </summary>
        public Guid UpgradeFrom
        {
            get
            {
                return new Guid("{160C1DF2-E2E8-48e5-B538-F2D6981007E3}");
            }
        }

        /// <summary>
        /// Equal to the ComponentGuid of Component_Weave.
        /// </summary>
        public Guid UpgradeTo
        {
            get
            {
                return new Guid("{50FACCBD-9C92-4175-A5FA-D65E36013DB6}");
            }
        }

        public DateTime Version
        {
            get
            {
                return new DateTime(2011, 12, 5, 21, 0, 0);
            }
        }

        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            // The target is cast to IGH_Component and swapped for a component with the UpgradeTo
            // GUID, and the result of SwapComponents is returned.
            return GH_UpgradeUtil.SwapComponents(target as IGH_Component, this.UpgradeTo);
        }

        #endregion
    }
}
