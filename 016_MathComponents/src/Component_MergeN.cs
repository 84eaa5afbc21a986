/*
 * Three Grasshopper components that gather a changeable number of input streams into one output
 * tree. Component_MergeN keeps its first two inputs fixed, builds further inputs from their index
 * and renumbers all of them after any change. On solve it merges every input's volatile data into
 * the output's volatile data once. Component_MergeVariable adds a fresh input whenever its last
 * input gets wired and merges the trees DA returns into a new structure. Component_Entwine keeps
 * inputs apart, flattening each into branch {0;i} or prefixing its paths with i, chosen by a saved
 * menu toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;

namespace MathComponents
{
    namespace MergeComponents
    {
        public class Component_MergeN : GH_Component, IGH_VarParamComponent
        {
            #region Component Constructors
            public Component_MergeN() : base("Merge Multiple", "Merge", "Merge multiple input streams into one", "Sets", "Tree")
            {
            }
            #endregion

            #region Component Methods
            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                pManager.AddGenericParameter("Stream 0", "0", "Input stream #1", GH_ParamAccess.list);
                pManager.AddGenericParameter("Stream 1", "1", "Input stream #2", GH_ParamAccess.list);
                // Nicknames are fixed to the stream number so users cannot rename them;
                // ParametersModified keeps them in step when inputs are added.
                Params.Input[0].MutableNickName = false;
                Params.Input[1].MutableNickName = false;
                Params.Input[0].Optional = true;
                Params.Input[1].Optional = true;
            }

            protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
                pManager.AddGenericParameter("Stream", "S", "Merged stream", GH_ParamAccess.tree);
            }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                // All inputs are read as whole trees from volatile data, so only the first
                // iteration does any work.
                if (DA.Iteration > 0) return;
                // The output is filled directly rather than through DA, so gap logic is switched
                // off.
                DA.DisableGapLogic();

                GH_Structure<IGH_Goo> res = (GH_Structure<IGH_Goo>)Params.Output[0].VolatileData;
                // Cleared so each solution starts from an empty tree rather than adding to the
                // previous result.
                res.Clear();
                for (int i = 0; i <= Params.Input.Count - 1; i++)
                {
                    GH_Structure<IGH_Goo> branch = (GH_Structure<IGH_Goo>)Params.Input[i].VolatileData;
                    // Equal paths from different inputs share one branch, with lower-numbered
                    // inputs' items first.
                    res.MergeStructure(branch);
                }
            }
            #endregion

            #region Component Properties
            public override GH_Exposure Exposure
            {
                get
                {
                    return GH_Exposure.hidden;
                }
            }

            public override Guid ComponentGuid
            {
                get
                {
                    return new Guid("{0B6C5DAC-6C93-4158-B8D1-CA3187D45F25}");
                }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get
                {
                    return null;
                }
            }
            #endregion

            #region IGH_VarParamComponent
            public bool IsInputVariable
            {
                get
                {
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

            private void FixParameterFields(IGH_Param param, int index)
            {
                // Names come straight from the zero-based index: the input at index 2 becomes
                // Stream 2, nickname 2, Input stream #2. This replaces the one-based descriptions
                // that RegisterInputParams gave the first two inputs.
                param.NickName = string.Format("{0}", index);
                param.Name = string.Format("Stream {0}", index);
                param.Description = string.Format("Input stream #{0}", index);
                param.MutableNickName = false;
                param.Optional = true;
                // Tree access matches how SolveInstance reads each input as a whole structure.
                param.Access = GH_ParamAccess.tree;
            }

            public bool IsVariableParam(GH_VarParamEventArgs e)
            {
                if (e.Side == GH_VarParamSide.Output) return false;
                // Indexes 0 and 1 are the two inputs from RegisterInputParams and cannot be added
                // or removed; only later inputs are variable.
                if (e.Index <= 1) return false;
                return true;
            }

            public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
            {
                if (e.Side == GH_VarParamSide.Input)
                {
                    Param_GenericObject param = new Param_GenericObject();
                    FixParameterFields(param, e.Index);
                    return param;
                }
                else
                {
                    // The output side is never variable, so nothing is built for it.
                    return null;
                }
            }

            public void ManagerConstructed(GH_VarParamSide side, GH_VariableParameterManager manager)
            {
            }

            public void ParametersModified(GH_VarParamSide side)
            {
                if (side == GH_VarParamSide.Input)
                {
                    // Every input is renumbered after a change, so names stay continuous:
                    // inserting a stream at index 2 among 0, 1, 2 turns the old Stream 2 into
                    // Stream 3.
                    for (int i = 0; i <= Params.Input.Count - 1; i++)
                    {
                        FixParameterFields(Params.Input[i], i);
                    }
                }
            }
            #endregion
        }

        public class Component_MergeVariable : GH_Component, IGH_VariableParameterComponent
        {
            #region Component Constructors
            public Component_MergeVariable() : base("Merge", "Merge", "Merge a bunch of data streams", "Sets", "Tree")
            {
                // Subscribing here lets the component grow a new input whenever its last input
                // gets a wire; see ParamSourcesChanged.
                Params.ParameterSourcesChanged += ParamSourcesChanged;
            }
            #endregion

            #region Component Properties
            protected override System.Drawing.Bitmap Icon
            {
                get
                {
                    return My.Resources.Resources.Merge_24x24;
                }
            }

            public override GH_Exposure Exposure
            {
                get
                {
                    return GH_Exposure.secondary | GH_Exposure.obscure;
                }
            }

            public override Guid ComponentGuid
            {
                get
                {
                    return new Guid("{3CADDDEF-1E2B-4c09-9390-0E8F78F7609F}");
                }
            }
            #endregion

            #region Component Methods
            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                // The empty names are overwritten by VariableParameterMaintenance whenever it
                // runs.
                pManager.AddGenericParameter(string.Empty, string.Empty, string.Empty, GH_ParamAccess.list);
                pManager.AddGenericParameter(string.Empty, string.Empty, string.Empty, GH_ParamAccess.list);
            }

            protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
                pManager.AddGenericParameter("Result", "R", "Result of merge", GH_ParamAccess.tree);
            }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                // Inputs are fetched as whole trees, so the merge is done once, on the first
                // iteration.
                if (DA.Iteration > 0) return;

                GH_Structure<IGH_Goo> res = new GH_Structure<IGH_Goo>();
                for (int i = 0; i <= Params.Input.Count - 1; i++)
                {
                    GH_Structure<IGH_Goo> branch = null;
                    // An input for which GetDataTree fails or gives null adds nothing, and the
                    // remaining inputs are still merged.
                    if (DA.GetDataTree<IGH_Goo>(i, out branch))
                    {
                        if (branch != null)
                        {
                            // Equal paths from different inputs share one branch, items in input
                            // order.
                            res.MergeStructure(branch);
                        }
                    }
                }

                // Unlike Component_MergeN, the result is a new structure handed to DA rather than
                // written into the output's volatile data.
                DA.SetDataTree(0, res);
            }
            #endregion

            private void ParamSourcesChanged(object sender, GH_ParamServerEventArgs e)
            {
                // Only a wiring change on the last input that leaves it with a source adds an
                // input, so one free input always trails the wired ones. With D1 and D2, wiring D2
                // adds D3. Wiring D1 or unwiring D2 changes nothing.
                if (e.ParameterSide != GH_ParameterSide.Input) return;
                if (e.ParameterIndex != Params.Input.Count - 1) return;
                if (e.Parameter.SourceCount == 0) return;

                // Index equals the current count, so the new input goes at the end.
                IGH_Param newParam = CreateParameter(GH_ParameterSide.Input, Params.Input.Count);
                Params.RegisterInputParam(newParam);
                // Maintenance names the new input and renumbers the rest before
                // OnParametersChanged reports the altered layout.
                VariableParameterMaintenance();
                Params.OnParametersChanged();
            }

            #region IGH_VariableParameterComponent
            public bool CanInsertParameter(GH_ParameterSide side, int index)
            {
                // Inputs may be inserted at any position; outputs never.
                return side == GH_ParameterSide.Input;
            }

            public bool CanRemoveParameter(GH_ParameterSide side, int index)
            {
                if (side == GH_ParameterSide.Output)
                {
                    return false;
                }
                else if (Params.Input.Count > 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public IGH_Param CreateParameter(GH_ParameterSide side, int index)
            {
                return new Param_GenericObject();
            }

            public bool DestroyParameter(GH_ParameterSide side, int index)
            {
                // No cleanup is needed, so removal always goes ahead.
                return true;
            }

            public void VariableParameterMaintenance()
            {
                for (int index = 0; index <= Params.Input.Count - 1; index++)
                {
                    // Numbering is one-based, so index 0 becomes Data 1 / D1. Every input is reset
                    // each time, which keeps the names in order after inserts or removals.
                    Params.Input[index].Name = string.Format("Data {0}", index + 1);
                    Params.Input[index].NickName = string.Format("D{0}", index + 1);
                    Params.Input[index].Description = string.Format("Data stream {0}", index + 1);
                    Params.Input[index].Optional = true;
                    Params.Input[index].MutableNickName = false;
                    // Optional and list access are applied here because inserted inputs start as
                    // plain generic parameters.
                    Params.Input[index].Access = GH_ParamAccess.list;
                }
            }
            #endregion
        }

        public class Component_Entwine : GH_Component, IGH_VariableParameterComponent
        {
            #region Component Properties
            /// <summary>
            /// Backing field for FlattenInputs; the setter only acts when the value actually
            /// changes.
            /// </summary>
            private bool _flatten;
            #endregion

            #region Component Constructors
            public Component_Entwine() : base("Entwine", "Entwine", "Flatten and combine a collection of data streams", "Sets", "Tree")
            {
                // Setting the field and then toggling the property twice runs the setter's change
                // branch twice. This ends on true, with Message set to Flatten and the inputs
                // named. Assigning true once would match the field and do nothing.
                _flatten = true;
                FlattenInputs = !FlattenInputs;
                FlattenInputs = !FlattenInputs;
            }
            #endregion

            #region Component Methods
            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                pManager.AddGenericParameter(string.Empty, string.Empty, string.Empty, GH_ParamAccess.list);
                pManager.AddGenericParameter(string.Empty, string.Empty, string.Empty, GH_ParamAccess.list);
                pManager.AddGenericParameter(string.Empty, string.Empty, string.Empty, GH_ParamAccess.list);
            }

            protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
                pManager.AddGenericParameter("Result", "R", "Entwined result", GH_ParamAccess.item);
            }

            protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
            {
                // The check mark shows the current FlattenInputs value.
                ToolStripMenuItem flattenItem = Menu_AppendItem(menu, "Flatten Inputs", Menu_FlattenClicked, true, FlattenInputs);
                flattenItem.ToolTipText = "When checked, all input data will be flattened";
            }

            private void Menu_FlattenClicked(object sender, EventArgs e)
            {
                // Recorded before the change, so undo restores the previous mode.
                RecordUndoEvent("Flatten Inputs");
                FlattenInputs = !FlattenInputs;
                // Recomputes with the new mode; the setter has already renamed the inputs.
                ExpireSolution(true);
            }

            public override bool Write(GH_IWriter writer)
            {
                // Stored under the same key that Read looks for.
                writer.SetBoolean("FlattenInputs", FlattenInputs);
                return base.Write(writer);
            }

            public override bool Read(GH_IReader reader)
            {
                // Documents saved without the key open in flatten mode.
                FlattenInputs = true;
                if (reader.ItemExists("FlattenInputs"))
                {
                    FlattenInputs = reader.GetBoolean("FlattenInputs");
                }
                return base.Read(reader);
            }

            public bool FlattenInputs
            {
                get
                {
                    return _flatten;
                }
                set
                {
                    if (_flatten != value)
                    {
                        _flatten = value;
                        // The message under the component shows the active mode, and the input
                        // names follow it.
                        if (_flatten)
                        {
                            Message = "Flatten";
                        }
                        else
                        {
                            Message = "Graft";
                        }
                        VariableParameterMaintenance();
                    }
                }
            }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                if (DA.Iteration > 0) return;

                GH_Structure<IGH_Goo> res = new GH_Structure<IGH_Goo>();
                // In flatten mode each input becomes exactly one branch {0;i}. For example, input
                // 2 holding {0;0}:[a,b] and {0;1}:[c] gives {0;2}:[a,b,c].
                if (FlattenInputs)
                {
                    for (int i = 0; i <= Params.Input.Count - 1; i++)
                    {
                        GH_Structure<IGH_Goo> branch = null;
                        if (DA.GetDataTree<IGH_Goo>(i, out branch))
                        {
                            res.AppendRange(branch.FlattenData(), new GH_Path(0, i));
                        }
                    }
                }
                else
                {
                    for (int i = 0; i <= Params.Input.Count - 1; i++)
                    {
                        GH_Structure<IGH_Goo> branch = null;
                        if (DA.GetDataTree<IGH_Goo>(i, out branch))
                        {
                            // Graft mode keeps every branch of the input, in the input's own path
                            // order.
                            for (int j = 0; j <= branch.PathCount - 1; j++)
                            {
                                GH_Path path = branch.Paths[j];
                                // Prefixing the input index keeps inputs apart, so branch {1;3} of
                                // input 2 becomes {2;1;3}. Two inputs with identical paths
                                // therefore never share a branch.
                                path = path.PrependElement(i);
                                List<IGH_Goo> branchData = branch.Branches[j];
                                res.AppendRange(branchData, path);
                            }
                        }
                    }
                }

                DA.SetDataTree(0, res);
            }
            #endregion

            #region IGH_VariableParameterComponent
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
                else if (Params.Input.Count < 2)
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
                return new Param_GenericObject();
            }

            public bool DestroyParameter(GH_ParameterSide side, int index)
            {
                return true;
            }

            public void VariableParameterMaintenance()
            {
                for (int i = 0; i <= Params.Input.Count - 1; i++)
                {
                    if (FlattenInputs)
                    {
                        // Names show where an input's data lands: in flatten mode input 1 shows
                        // {0;1}, and in graft mode {1;x}, with x standing for its own paths.
                        // Doubled braces are literal braces in string.Format.
                        Params.Input[i].Name = string.Format("Branch {{0;{0}}}", i);
                        Params.Input[i].NickName = string.Format("{{0;{0}}}", i);
                    }
                    else
                    {
                        Params.Input[i].Name = string.Format("Branch {{{0};x}}", i);
                        Params.Input[i].NickName = string.Format("{{{0};x}}", i);
                    }
                    Params.Input[i].Description = "Data to entwine";
                    Params.Input[i].Optional = true;
                    Params.Input[i].MutableNickName = false;
                    Params.Input[i].Access = GH_ParamAccess.list;
                }
            }
            #endregion

            #region Component Properties
            protected override System.Drawing.Bitmap Icon
            {
                get
                {
                    return My.Resources.Resources.Entwine_24x24;
                }
            }

            public override GH_Exposure Exposure
            {
                get
                {
                    return GH_Exposure.secondary | GH_Exposure.obscure;
                }
            }

            public override Guid ComponentGuid
            {
                get
                {
                    return new Guid("{C9785B8E-2F30-4f90-8EE3-CCA710F82402}");
                }
            }
            #endregion
        }
    }
}
