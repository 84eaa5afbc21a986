/*
 * Builds combinations of items across all non-empty inputs and writes each list's share of every
 * combination to the output at the same index. SolveInstance gathers the lists, then treats an
 * offsets list as an odometer that Increment advances, with the first list turning fastest. This
 * way every tuple of indices is visited once. A filter chosen by m_mode decides which tuples are
 * dropped, and each surviving tuple appends one item per list, so all written outputs end with the
 * same length. The mode is changed through the context menu, shown on the component Message, and
 * stored in the file as an integer.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MathComponents.ArrayComponents
{
    public class Component_MatchListCrossReference : Component_MatchListAbstract
    {
        /// <summary>
        /// Current filter. It is read by SolveInstance, switched by the menu handlers, saved by
        /// Write and restored by Read.
        /// </summary>
        private Component_MatchListCrossReference.CrossMode m_mode;

        public Component_MatchListCrossReference()
          : base("Cross Reference", "CrossRef", "Cross Reference data from multiple lists", "Sets", "List")
        {
            this.m_mode = Component_MatchListCrossReference.CrossMode.Holistic;
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.CrossReference_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quarternary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{36947590-F0CB-4807-A8F9-9C90C9B20621}");
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The label only needs setting once per solution, so it is set on the first iteration
            // rather than on every data iteration.
            if (DA.Iteration == 0)
            {
                CrossMode mode = this.m_mode;
                switch (mode)
                {
                    case Component_MatchListCrossReference.CrossMode.None:
                        this.Message = null;
                        break;
                    case Component_MatchListCrossReference.CrossMode.Holistic:
                        this.Message = "Holistic";
                        break;
                    case Component_MatchListCrossReference.CrossMode.Diagonal:
                        this.Message = "Diagonal";
                        break;
                    case Component_MatchListCrossReference.CrossMode.Coincident:
                        this.Message = "Coincident";
                        break;
                    case Component_MatchListCrossReference.CrossMode.LowerTriangle:
                        this.Message = "Lower";
                        break;
                    case Component_MatchListCrossReference.CrossMode.LowerTriangleStrict:
                        this.Message = "LowerStrict";
                        break;
                    case Component_MatchListCrossReference.CrossMode.UpperTriangle:
                        this.Message = "Upper";
                        break;
                    case Component_MatchListCrossReference.CrossMode.UpperTriangleStrict:
                        this.Message = "UpperStrict";
                        break;
                }
            }
            // Five parallel lists kept at equal length, with one entry per non-empty input: its
            // data, its output buffer, its last valid index, its current odometer digit, and its
            // parameter index.
            List<List<IGH_Goo>> inputs = new List<List<IGH_Goo>>();
            List<List<IGH_Goo>> outputs = new List<List<IGH_Goo>>();
            List<int> lastIndices = new List<int>();
            List<int> offsets = new List<int>();
            List<int> paramIndices = new List<int>();
            int lastInput = checked(this.Params.Input.Count - 1);
            int inputIndex = 0;
            while (inputIndex <= lastInput)
            {
                List<IGH_Goo> data = new List<IGH_Goo>();
                DA.GetDataList<IGH_Goo>(inputIndex, data);
                // Empty inputs are left out entirely, so they take no part in the combinations and
                // get no output set. paramIndices maps each compacted position back to its real
                // parameter.
                if (data.Count != 0)
                {
                    paramIndices.Add(inputIndex);
                    offsets.Add(0);
                    lastIndices.Add(checked(data.Count - 1));
                    inputs.Add(data);
                    outputs.Add(new List<IGH_Goo>());
                }
                checked { ++inputIndex; }
            }
            // With no non-empty input there is nothing to combine, and no outputs are set.
            if (offsets.Count == 0)
                return;
            // Starting the first digit at -1 makes the first Increment call land on all zeros.
            // This way the tuple (0, 0, ..., 0) is produced rather than stepped over.
            offsets[0] = -1;
            // Each pass handles one index tuple. For a 2-item list A and a 3-item list B, the
            // tuples are (0,0), (1,0), (0,1), (1,1), (0,2), (1,2), giving six combinations before
            // Increment returns false.
            while (this.Increment(offsets, lastIndices, 0))
            {
                // Holistic and None match no case below, so skip stays false for them and every
                // tuple is kept.
                bool skip = false;
                CrossMode mode = this.m_mode;
                switch (mode)
                {
                    case Component_MatchListCrossReference.CrossMode.Diagonal:
                        // Drops only the tuples in which every list uses the same index, such as
                        // (1,1,1).
                        bool allEqual = true;
                        for (int i = 1; i <= offsets.Count - 1; i++)
                        {
                            if (offsets[i] != offsets[0])
                            {
                                allEqual = false;
                                break;
                            }
                        }
                        skip = allEqual;
                        break;
                    case Component_MatchListCrossReference.CrossMode.Coincident:
                        // Checks every pair of positions. One shared index is enough to drop the
                        // tuple, and the outer condition stops the scan once a match has been
                        // found.
                        for (int i = 0; i <= offsets.Count - 2 && !skip; i++)
                        {
                            for (int j = i + 1; j <= offsets.Count - 1; j++)
                            {
                                if (offsets[i] == offsets[j])
                                {
                                    skip = true;
                                    break;
                                }
                            }
                        }
                        break;
                    case Component_MatchListCrossReference.CrossMode.LowerTriangle:
                        // Keeps only tuples whose indices never rise from one list to the next,
                        // that is offsets[0] >= offsets[1] >= .... For two 3-item lists this
                        // leaves (0,0), (1,0), (2,0), (1,1), (2,1), (2,2).
                        for (int i = offsets.Count - 1; i >= 1; i--)
                        {
                            if (offsets[i] > offsets[i - 1])
                            {
                                skip = true;
                                break;
                            }
                        }
                        break;
                    case Component_MatchListCrossReference.CrossMode.LowerTriangleStrict:
                        // Like the lower triangle, but equal neighbours also drop the tuple. Two
                        // 3-item lists therefore keep only (1,0), (2,0), (2,1).
                        for (int i = offsets.Count - 1; i >= 1; i--)
                        {
                            if (offsets[i] >= offsets[i - 1])
                            {
                                skip = true;
                                break;
                            }
                        }
                        break;
                    case Component_MatchListCrossReference.CrossMode.UpperTriangle:
                        // Mirror of the lower case: indices must never fall from one list to the
                        // next. For example, (0,2) is kept and (2,0) is dropped.
                        for (int i = offsets.Count - 1; i >= 1; i--)
                        {
                            if (offsets[i] < offsets[i - 1])
                            {
                                skip = true;
                                break;
                            }
                        }
                        break;
                    case Component_MatchListCrossReference.CrossMode.UpperTriangleStrict:
                        // Indices must strictly rise, so for two 3-item lists only (0,1), (0,2),
                        // (1,2) remain.
                        for (int i = offsets.Count - 1; i >= 1; i--)
                        {
                            if (offsets[i] <= offsets[i - 1])
                            {
                                skip = true;
                                break;
                            }
                        }
                        break;
                }
                if (skip)
                    continue;
                int lastList = checked(inputs.Count - 1);
                int listIndex = 0;
                // One item is appended to every output per kept tuple. Item k of each output
                // therefore belongs to the kth kept combination, and the outputs stay in step.
                while (listIndex <= lastList)
                {
                    int offset = offsets[listIndex];
                    if (offset <= lastIndices[listIndex])
                        outputs[listIndex].Add(inputs[listIndex][offset]);
                    checked { ++listIndex; }
                }
            }
            int lastOutput = checked(outputs.Count - 1);
            int outputIndex = 0;
            while (outputIndex <= lastOutput)
            {
                // Outputs are addressed by the original input index, so each input's combinations
                // leave through the output at the same position.
                DA.SetDataList(paramIndices[outputIndex], (IEnumerable<IGH_Goo>)outputs[outputIndex]);
                checked { ++outputIndex; }
            }
        }

        /// <summary>
        /// Odometer step. It raises the digit at index by one if that digit is below its last
        /// index; otherwise it resets the digit to 0 and carries into the next one. It returns
        /// false once the carry runs past the last list, which ends the loop in SolveInstance.
        /// lengths holds last valid indices rather than counts, so a digit runs from 0 to
        /// lengths[index] inclusive.
        /// </summary>
        private bool Increment(List<int> offsets, List<int> lengths, int index)
        {
            if (index >= offsets.Count)
                return false;
            if (lengths[index] < 0)
                return this.Increment(offsets, lengths, checked(index + 1));
            // A digit at its last index wraps and carries. For example, with last indices (1,2),
            // the offsets (1,0) become (0,1).
            if (offsets[index] >= lengths[index])
            {
                offsets[index] = 0;
                return this.Increment(offsets, lengths, checked(index + 1));
            }
            ++offsets[index];
            return true;
        }

        /// <summary>
        /// None gets no menu item. Each item is shown checked when it matches the current mode, and
        /// its handler only acts on a change.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem itemHolistic = GH_DocumentObject.Menu_AppendItem(menu, "Holistic", new EventHandler(this.Menu_HolisticClicked), true, this.m_mode == Component_MatchListCrossReference.CrossMode.Holistic);
            ToolStripMenuItem itemDiagonal = GH_DocumentObject.Menu_AppendItem(menu, "Diagonal", new EventHandler(this.Menu_DiagonalClicked), true, this.m_mode == Component_MatchListCrossReference.CrossMode.Diagonal);
            ToolStripMenuItem itemCoincident = GH_DocumentObject.Menu_AppendItem(menu, "Coincident", new EventHandler(this.Menu_CoincidentClicked), true, this.m_mode == Component_MatchListCrossReference.CrossMode.Coincident);
            ToolStripMenuItem itemLower = GH_DocumentObject.Menu_AppendItem(menu, "Lower Triangle", new EventHandler(this.Menu_TriangleLowerClicked), true, this.m_mode == Component_MatchListCrossReference.CrossMode.LowerTriangle);
            ToolStripMenuItem itemLowerStrict = GH_DocumentObject.Menu_AppendItem(menu, "Lower Triangle (strict)", new EventHandler(this.Menu_TriangleLowerStrictClicked), true, this.m_mode == Component_MatchListCrossReference.CrossMode.LowerTriangleStrict);
            ToolStripMenuItem itemUpper = GH_DocumentObject.Menu_AppendItem(menu, "Upper Triangle", new EventHandler(this.Menu_TriangleUpperClicked), true, this.m_mode == Component_MatchListCrossReference.CrossMode.UpperTriangle);
            ToolStripMenuItem itemUpperStrict = GH_DocumentObject.Menu_AppendItem(menu, "Upper Triangle (strict)", new EventHandler(this.Menu_TriangleUpperStrictClicked), true, this.m_mode == Component_MatchListCrossReference.CrossMode.UpperTriangleStrict);
            itemHolistic.ToolTipText = "Create all possible combinations." + Environment.NewLine + "This reflects the fundamental interconnectedness of all things.";
            itemDiagonal.ToolTipText = "Do not create those combinations where all items have the same index.";
            itemCoincident.ToolTipText = "Do not create those combinations where any two items have the same index.";
            itemLower.ToolTipText = "Only create combinations in the Lower Triangular Matrix.";
            itemLowerStrict.ToolTipText = "Only create combinations in the Strictly Lower Triangular Matrix.";
            itemUpper.ToolTipText = "Only create combinations in the Upper Triangular Matrix.";
            itemUpperStrict.ToolTipText = "Only create combinations in the Strictly Upper Triangular Matrix.";
        }

        private void Menu_HolisticClicked(object sender, EventArgs e)
        {
            // Clicking the mode that is already active does nothing, so no undo record is made for
            // it.
            if (this.m_mode == Component_MatchListCrossReference.CrossMode.Holistic)
                return;
            // The undo event is recorded before m_mode changes, so it captures the previous mode.
            // ExpireSolution(true) then recomputes the outputs with the new filter.
            this.RecordUndoEvent("Holistic");
            this.m_mode = Component_MatchListCrossReference.CrossMode.Holistic;
            this.ExpireSolution(true);
        }

        private void Menu_DiagonalClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListCrossReference.CrossMode.Diagonal)
                return;
            // Same sequence as the Holistic handler: guard, record undo, switch mode, expire.
            this.RecordUndoEvent("Diagonal");
            this.m_mode = Component_MatchListCrossReference.CrossMode.Diagonal;
            this.ExpireSolution(true);
        }

        private void Menu_CoincidentClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListCrossReference.CrossMode.Coincident)
                return;
            this.RecordUndoEvent("Coincident");
            this.m_mode = Component_MatchListCrossReference.CrossMode.Coincident;
            this.ExpireSolution(true);
        }

        private void Menu_TriangleLowerClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListCrossReference.CrossMode.LowerTriangle)
                return;
            this.RecordUndoEvent("Lower Triangle");
            this.m_mode = Component_MatchListCrossReference.CrossMode.LowerTriangle;
            this.ExpireSolution(true);
        }

        private void Menu_TriangleLowerStrictClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListCrossReference.CrossMode.LowerTriangleStrict)
                return;
            this.RecordUndoEvent("Strictly Lower Triangle");
            this.m_mode = Component_MatchListCrossReference.CrossMode.LowerTriangleStrict;
            this.ExpireSolution(true);
        }

        private void Menu_TriangleUpperClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListCrossReference.CrossMode.UpperTriangle)
                return;
            this.RecordUndoEvent("Upper Triangle");
            this.m_mode = Component_MatchListCrossReference.CrossMode.UpperTriangle;
            this.ExpireSolution(true);
        }

        private void Menu_TriangleUpperStrictClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListCrossReference.CrossMode.UpperTriangleStrict)
                return;
            this.RecordUndoEvent("Strictly Upper Triangle");
            this.m_mode = Component_MatchListCrossReference.CrossMode.UpperTriangleStrict;
            this.ExpireSolution(true);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The mode is stored as its integer value, so the order of the CrossMode members is
            // part of the saved format. Reordering them would change what existing files load as.
            writer.SetInt32("CrossMode", (int)this.m_mode);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // 1 is Holistic, matching the constructor default. It stays in place when the file has
            // no CrossMode entry.
            int mode = 1;
            reader.TryGetInt32("CrossMode", ref mode);
            // The stored integer is cast directly. A value that matches none of the filter cases
            // keeps every tuple, as Holistic does.
            this.m_mode = (Component_MatchListCrossReference.CrossMode)mode;
            return base.Read(reader);
        }

        /// <summary>
        /// Members take the values 0 to 7 in declaration order, and those values are what Write
        /// saves.
        /// </summary>
        private enum CrossMode
        {
            None,
            Holistic,
            Diagonal,
            Coincident,
            LowerTriangle,
            LowerTriangleStrict,
            UpperTriangle,
            UpperTriangleStrict,
        }
    }
}
