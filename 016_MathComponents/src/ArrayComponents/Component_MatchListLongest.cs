/*
 * Pads shorter input lists to the length of the longest one and writes each list to the output at
 * the same index. SolveInstance reads every input, finds the largest count, and for each non-empty
 * list below that count builds a padded list according to m_mode. Lists that are empty or already
 * full length are passed through as read. The mode is picked from the context menu, shown in the
 * component Message, and saved in the file as an integer.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MathComponents.ArrayComponents
{
    public class Component_MatchListLongest : Component_MatchListAbstract
    {
        /// <summary>
        /// Padding rule for short lists. It is set to RepeatLast by the constructor and by Read
        /// when the file lacks an entry, and it is switched by the menu handlers.
        /// </summary>
        private Component_MatchListLongest.PaddingMode m_mode;

        public Component_MatchListLongest()
          : base("Longest List", "Long", "Grow a collection of lists to the longest length amongst them", "Sets", "List")
        {
            this.m_mode = Component_MatchListLongest.PaddingMode.RepeatLast;
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.LongestList_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quarternary | GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{8440FD1B-B6E0-4bdb-AA93-4EC295C213E9}");
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The label is set once per solution, on the first iteration only.
            if (DA.Iteration == 0)
            {
                PaddingMode mode = this.m_mode;
                switch (mode)
                {
                    case Component_MatchListLongest.PaddingMode.None:
                        this.Message = null;
                        break;
                    case Component_MatchListLongest.PaddingMode.RepeatLast:
                        this.Message = "Repeat Last";
                        break;
                    case Component_MatchListLongest.PaddingMode.RepeatFirst:
                        this.Message = "Repeat First";
                        break;
                    case Component_MatchListLongest.PaddingMode.Interpolate:
                        this.Message = "Interpolate";
                        break;
                    case Component_MatchListLongest.PaddingMode.RepeatFlipped:
                        this.Message = "Flip";
                        break;
                    case Component_MatchListLongest.PaddingMode.RepeatWrapped:
                        this.Message = "Wrap";
                        break;
                }
            }
            // Every input is kept here, empty ones included, so a list's position equals the
            // parameter index used when its output is written.
            List<List<IGH_Goo>> lists = new List<List<IGH_Goo>>();
            int maxCount = 0;
            int lastInput = checked(this.Params.Input.Count - 1);
            int inputIndex = 0;
            while (inputIndex <= lastInput)
            {
                List<IGH_Goo> data = new List<IGH_Goo>();
                DA.GetDataList<IGH_Goo>(inputIndex, data);
                lists.Add(data);
                maxCount = Math.Max(maxCount, data.Count);
                checked { ++inputIndex; }
            }
            // If all inputs are empty there is nothing to pad, and no outputs are set.
            if (maxCount == 0)
                return;
            int lastList = checked(lists.Count - 1);
            for (int listIndex = 0; listIndex <= lastList; listIndex = checked(listIndex + 1))
            {
                List<IGH_Goo> list = lists[listIndex];
                // Only non-empty short lists are padded. An empty list has no item to repeat, so
                // it falls through and is output empty.
                if (list.Count > 0 && list.Count < maxCount)
                {
                    PaddingMode paddingMode = this.m_mode;
                    switch (paddingMode)
                    {
                        case Component_MatchListLongest.PaddingMode.RepeatFirst:
                            // Prepends the first item until the length matches, so [a, b] padded
                            // to 4 becomes [a, a, a, b]. It edits the list read from the input in
                            // place.
                            IGH_Goo first = list[0];
                            while (list.Count != maxCount)
                                list.Insert(0, first);
                            DA.SetDataList(listIndex, (IEnumerable<IGH_Goo>)list);
                            continue;
                        case Component_MatchListLongest.PaddingMode.RepeatLast:
                            // Appends the last item until the length matches, so [a, b] padded to
                            // 4 becomes [a, b, b, b].
                            IGH_Goo last = list[checked(list.Count - 1)];
                            while (list.Count != maxCount)
                                list.Add(last);
                            DA.SetDataList(listIndex, (IEnumerable<IGH_Goo>)list);
                            continue;
                        case Component_MatchListLongest.PaddingMode.Interpolate:
                            // Stretches the list by mapping each target slot to a proportional
                            // source index. maxCount - 1 is never 0 here: a padded list has at
                            // least one item and fewer than maxCount, so maxCount is at least 2.
                            List<IGH_Goo> interpolated = new List<IGH_Goo>();
                            int lastTarget = checked(maxCount - 1);
                            int target = 0;
                            while (target <= lastTarget)
                            {
                                // Convert.ToInt32 rounds halves to even. For 2 items stretched to
                                // 4, targets 0..3 give -0.5, 0.17, 0.83 and 1.5, which round to 0,
                                // 0, 1 and 2. The clamp below turns 2 into 1, so the result is [a,
                                // a, b, b].
                                int source = Convert.ToInt32((double)target / (double)checked(maxCount - 1) * list.Count - 0.5);
                                // The clamp keeps the rounded index inside the list at either end.
                                if (source < 0)
                                    source = 0;
                                else if (source >= list.Count)
                                    source = checked(list.Count - 1);
                                interpolated.Add(list[source]);
                                checked { ++target; }
                            }
                            DA.SetDataList(listIndex, (IEnumerable<IGH_Goo>)interpolated);
                            continue;
                        case Component_MatchListLongest.PaddingMode.RepeatWrapped:
                            List<IGH_Goo> wrapped = new List<IGH_Goo>();
                            // The cursor starts at -1 so the first step reads item 0, and it wraps
                            // to 0 after the last item. For example, [a, b, c] padded to 7 gives
                            // a, b, c, a, b, c, a.
                            int wrapCursor = -1;
                            int lastWrapped = checked(maxCount - 1);
                            int wrapIndex = 0;
                            while (wrapIndex <= lastWrapped)
                            {
                                wrapCursor = checked(wrapCursor + 1);
                                if (wrapCursor >= list.Count)
                                    wrapCursor = 0;
                                wrapped.Add(list[wrapCursor]);
                                checked { ++wrapIndex; }
                            }
                            DA.SetDataList(listIndex, (IEnumerable<IGH_Goo>)wrapped);
                            continue;
                        case Component_MatchListLongest.PaddingMode.RepeatFlipped:
                            List<IGH_Goo> flipped = new List<IGH_Goo>();
                            // Bounces between the ends without repeating the end items. For
                            // example, [a, b, c] padded to 7 gives a, b, c, b, a, b, c.
                            int flipCursor = -1;
                            bool forward = true;
                            int lastFlipped = checked(maxCount - 1);
                            int flipIndex = 0;
                            while (flipIndex <= lastFlipped)
                            {
                                if (forward)
                                {
                                    flipCursor = checked(flipCursor + 1);
                                    if (flipCursor >= list.Count)
                                    {
                                        // On passing the end, the cursor steps back to the
                                        // second-to-last item. Math.Max keeps it at 0 for a
                                        // one-item list, which then repeats that item.
                                        flipCursor = Math.Max(checked(list.Count - 2), 0);
                                        forward = false;
                                    }
                                }
                                else
                                {
                                    flipCursor = checked(flipCursor - 1);
                                    if (flipCursor < 0)
                                    {
                                        // On passing the start, the cursor steps to item 1, or to
                                        // item 0 when the list has only one item.
                                        flipCursor = Math.Min(1, checked(list.Count - 1));
                                        forward = true;
                                    }
                                }
                                flipped.Add(list[flipCursor]);
                                checked { ++flipIndex; }
                            }
                            DA.SetDataList(listIndex, (IEnumerable<IGH_Goo>)flipped);
                            continue;
                        default:
                            continue;
                    }
                }
                // Lists that needed no padding are output unchanged.
                DA.SetDataList(listIndex, (IEnumerable<IGH_Goo>)list);
            }
        }

        /// <summary>
        /// None gets no menu item. Each item is shown checked when it matches the current mode.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem itemFirst = GH_DocumentObject.Menu_AppendItem(menu, "Repeat First", new EventHandler(this.Menu_RepeatFirstClicked), true, this.m_mode == Component_MatchListLongest.PaddingMode.RepeatFirst);
            ToolStripMenuItem itemLast = GH_DocumentObject.Menu_AppendItem(menu, "Repeat Last", new EventHandler(this.Menu_RepeatLastClicked), true, this.m_mode == Component_MatchListLongest.PaddingMode.RepeatLast);
            ToolStripMenuItem itemInterpolate = GH_DocumentObject.Menu_AppendItem(menu, "Interpolate", new EventHandler(this.Menu_InterpolateClicked), true, this.m_mode == Component_MatchListLongest.PaddingMode.Interpolate);
            ToolStripMenuItem itemWrap = GH_DocumentObject.Menu_AppendItem(menu, "Wrap", new EventHandler(this.Menu_RepeatWrappedClicked), true, this.m_mode == Component_MatchListLongest.PaddingMode.RepeatWrapped);
            ToolStripMenuItem itemFlip = GH_DocumentObject.Menu_AppendItem(menu, "Flip", new EventHandler(this.Menu_RepeatFlippedClicked), true, this.m_mode == Component_MatchListLongest.PaddingMode.RepeatFlipped);
            itemFirst.ToolTipText = "Repeat the first item in short lists.";
            itemLast.ToolTipText = "Repeat the last item in short lists.";
            itemInterpolate.ToolTipText = "Repeat all items in short lists.";
            itemWrap.ToolTipText = "Repeat the entire list over and over again.";
            itemFlip.ToolTipText = "Repeat the entire list back and forth.";
        }

        private void Menu_RepeatFirstClicked(object sender, EventArgs e)
        {
            // Clicking the mode that is already active does nothing, so no undo record is made.
            if (this.m_mode == Component_MatchListLongest.PaddingMode.RepeatFirst)
                return;
            // The undo event is recorded before the mode changes, so it captures the previous
            // mode. Expiring the solution then rebuilds the outputs with the new padding.
            this.RecordUndoEvent("Repeat First");
            this.m_mode = Component_MatchListLongest.PaddingMode.RepeatFirst;
            this.ExpireSolution(true);
        }

        private void Menu_RepeatLastClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListLongest.PaddingMode.RepeatLast)
                return;
            this.RecordUndoEvent("Repeat Last");
            this.m_mode = Component_MatchListLongest.PaddingMode.RepeatLast;
            this.ExpireSolution(true);
        }

        private void Menu_InterpolateClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListLongest.PaddingMode.Interpolate)
                return;
            this.RecordUndoEvent("Repeat Interpolate");
            this.m_mode = Component_MatchListLongest.PaddingMode.Interpolate;
            this.ExpireSolution(true);
        }

        private void Menu_RepeatWrappedClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListLongest.PaddingMode.RepeatWrapped)
                return;
            this.RecordUndoEvent("Repeat Wrap");
            this.m_mode = Component_MatchListLongest.PaddingMode.RepeatWrapped;
            this.ExpireSolution(true);
        }

        private void Menu_RepeatFlippedClicked(object sender, EventArgs e)
        {
            if (this.m_mode == Component_MatchListLongest.PaddingMode.RepeatFlipped)
                return;
            this.RecordUndoEvent("Repeat Flip");
            this.m_mode = Component_MatchListLongest.PaddingMode.RepeatFlipped;
            this.ExpireSolution(true);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The mode is stored as an integer, so the member order of PaddingMode is part of the
            // saved format.
            writer.SetInt32("PaddingMode", (int)this.m_mode);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // 2 is RepeatLast, the constructor default. It is kept when the file has no
            // PaddingMode entry.
            int mode = 2;
            reader.TryGetInt32("PaddingMode", ref mode);
            this.m_mode = (Component_MatchListLongest.PaddingMode)mode;
            return base.Read(reader);
        }

        /// <summary>
        /// Members are numbered 0 to 5 in declaration order, which differs from the order used by
        /// the Message switch and the menu.
        /// </summary>
        private enum PaddingMode
        {
            None,
            RepeatFirst,
            RepeatLast,
            Interpolate,
            RepeatWrapped,
            RepeatFlipped,
        }
    }
}
