/*
 * Grasshopper components that merge several data trees into one output tree, differing only in how
 * many inputs they have. The abstract base registers one optional, tree-access input per name
 * returned by InputVariableNames. Each subclass therefore sets its input count just by listing
 * names, plus its own id and a null icon. At solve time the base reads each input's volatile data
 * directly and folds it, in input order, into the cleared output structure. All classes here are
 * hidden from the toolbar.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Runtime.CompilerServices;

namespace MathComponents
{
    namespace MergeComponents
    {
        public abstract class Component_AbstractMerge : GH_Component
        {
            #region Component Constructors
            /// <summary>
            /// Every subclass lands in the Sets &gt; Tree panel; only the name, abbreviation and
            /// description passed up from the subclass vary.
            /// </summary>
            protected Component_AbstractMerge(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, "Sets", "Tree")
            {
            }
            #endregion

            #region Component Methods
            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                // A null array leaves the component with no inputs at all, since both loops below
                // sit inside this check.
                string[] variableNames = InputVariableNames;
                if (variableNames is not null)
                {
                    int indexNumber = 0;
                    for (int i = 0; i < variableNames.Length; i = unchecked(i + 1))
                    {
                        string variableName = variableNames[i];
                        // Counted from one so descriptions read #1, #2 and so on: for names {A, B}
                        // the inputs become Stream A (nickname A, Input stream #1) and Stream B
                        // (nickname B, Input stream #2).
                        indexNumber = checked(indexNumber + 1);
                        pManager.AddGenericParameter(string.Format("Stream {0}", variableName), variableName, "Input stream #" + Conversions.ToString(indexNumber), GH_ParamAccess.list);
                    }

                    // Runs only after all inputs are added. It replaces the list access given
                    // above with tree access and marks every input optional, so an unconnected
                    // stream does not block the solution.
                    foreach (IGH_Param input in base.Params.Input)
                    {
                        input.Optional = true;
                        input.Access = GH_ParamAccess.tree;
                    }
                }
            }

            protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
                pManager.AddGenericParameter("Stream", "S", "Merged stream", GH_ParamAccess.item);
            }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                // The solver may call this more than once per solution. The whole merge happens on
                // the first pass, because reading volatile data directly already covers every
                // branch of every input, and later passes do nothing.
                if (DA.Iteration <= 0)
                {
                    // The result is written straight into the output's volatile data instead of
                    // through DA, so gap logic is switched off for this solve.
                    DA.DisableGapLogic();
                    GH_Structure<IGH_Goo> result = (GH_Structure<IGH_Goo>)base.Params.Output[0].VolatileData;
                    // Clearing first keeps data from an earlier solution out of the new result.
                    result.Clear();
                    int lastInput = checked(base.Params.Input.Count - 1);
                    for (int i = 0; i <= lastInput; i = checked(i + 1))
                    {
                        GH_Structure<IGH_Goo> branch = (GH_Structure<IGH_Goo>)base.Params.Input[i].VolatileData;
                        // Inputs are merged in index order, and branches with the same path from
                        // different inputs end up in one branch with earlier inputs' items first.
                        // For example, A holding {0}:[1,2] and B holding {0}:[3] give {0}:[1,2,3].
                        result.MergeStructure(branch);
                    }
                }
            }
            #endregion

            #region Component Properties
            /// <summary>
            /// Defines the inputs: one per entry, with the entry as nickname and as the suffix of
            /// "Stream ".
            /// </summary>
            protected abstract string[] InputVariableNames { get; }

            protected abstract override System.Drawing.Bitmap Icon { get; }

            /// <summary>
            /// Each concrete subclass must return its own fixed id, since Grasshopper identifies a
            /// component type in saved documents by this value.
            /// </summary>
            public abstract override Guid ComponentGuid { get; }

            public override GH_Exposure Exposure
            {
                get
                {
                    return GH_Exposure.hidden;
                }
            }
            #endregion
        }

        public class Component_Merge2 : Component_AbstractMerge
        {
            public Component_Merge2() : base("Merge", "Merge", "Merge two streams into one.")
            {
            }

            /// <summary>
            /// Two names give two inputs, Stream A and Stream B.
            /// </summary>
            protected override string[] InputVariableNames
            {
                get { return new string[] { "A", "B" }; }
            }

            public override Guid ComponentGuid
            {
                get { return new Guid("{86866576-6CC0-485a-9CD2-6F7D493F57F7}"); }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get { return null; }
            }
        }

        public class Component_Merge3 : Component_AbstractMerge
        {
            public Component_Merge3() : base("Merge 03", "M3", "Merge three streams into one.")
            {
            }

            protected override string[] InputVariableNames
            {
                // Three names give inputs A, B and C; the merge logic is inherited unchanged.
                get { return new string[] { "A", "B", "C" }; }
            }

            public override Guid ComponentGuid
            {
                get { return new Guid("{481F0339-1299-43ba-B15C-C07891A8F822}"); }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get { return null; }
            }
        }

        public class Component_Merge4 : Component_AbstractMerge
        {
            public Component_Merge4() : base("Merge 04", "M4", "Merge four streams into one.")
            {
            }

            protected override string[] InputVariableNames
            {
                get { return new string[] { "A", "B", "C", "D" }; }
            }

            public override Guid ComponentGuid
            {
                get { return new Guid("{B5BE5D1F-717F-493c-B958-816957F271FD}"); }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get { return null; }
            }
        }
        public class Component_Merge5 : Component_AbstractMerge
        {
            public Component_Merge5() : base("Merge 05", "M5", "Merge five streams into one.")
            {
            }
            protected override string[] InputVariableNames
            {
                get { return new string[] { "A", "B", "C", "D", "E" }; }
            }

            public override Guid ComponentGuid
            {
                get { return new Guid("{F4B0F7B4-5A10-46c4-8191-58D7D66FFDFF}"); }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get { return null; }
            }
        }

        public class Component_Merge6 : Component_AbstractMerge
        {
            public Component_Merge6() : base("Merge 06", "M6", "Merge six streams into one.")
            {
            }

            protected override string[] InputVariableNames
            {
                get { return new string[] { "A", "B", "C", "D", "E", "F" }; }
            }

            public override Guid ComponentGuid
            {
                get { return new Guid("{AC9B4FAF-C9D5-4f6a-A5E9-58C0C2CAC116}"); }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get { return null; }
            }
        }

        public class Component_Merge8 : Component_AbstractMerge
        {
            public Component_Merge8() : base("Merge 08", "M8", "Merge eight streams into one.")
            {
            }

            protected override string[] InputVariableNames
            {
                get { return new string[] { "A", "B", "C", "D", "E", "F", "G", "H" }; }
            }

            public override Guid ComponentGuid
            {
                get { return new Guid("{A70AA477-0109-4e75-BA73-78725DCA0274}"); }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get { return null; }
            }
        }

        public class Component_Merge10 : Component_AbstractMerge
        {
            public Component_Merge10() : base("Merge 10", "M10", "Merge ten streams into one.")
            {
            }

            protected override string[] InputVariableNames
            {
                // Ten names, A through J, give the largest fixed variant here with ten inputs.
                get { return new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J" }; }
            }

            public override Guid ComponentGuid
            {
                get { return new Guid("{22F66FF6-D281-453c-BD8C-36ED24026783}"); }
            }

            protected override System.Drawing.Bitmap Icon
            {
                get { return null; }
            }
        }
    }
}
