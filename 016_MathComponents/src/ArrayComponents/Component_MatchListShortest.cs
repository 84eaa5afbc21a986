/*
 * Cuts every non-empty input list down to the length of the shortest non-empty one. The mode is
 * chosen from the context menu: drop items from the start, drop them from the end, or keep evenly
 * spaced items. The mode lives in m_mode. The menu handlers change it with an undo record and
 * re-solve, and SolveInstance reads it for both the canvas message and the trimming. Write and
 * Read store it under the TrimMode key. Inputs and outputs come in pairs from the base class, so
 * output i receives the adjusted version of input i.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;

namespace MathComponents.ArrayComponents
{
    public class Component_MatchListShortest : Component_MatchListAbstract
    {
        enum TrimMode
        {
            None,
            TrimFromStart,
            TrimFromEnd,
            Interpolate
        }

        /// <summary>
        /// Current trimming rule. It is TrimFromEnd by default and whenever the stored value is
        /// absent.
        /// </summary>
        private TrimMode m_mode;

        public Component_MatchListShortest()
            : base("Shortest List", "Short", "Shrink a collection of lists to the shortest length amongst them", "Sets", "List")
        {
            m_mode = TrimMode.TrimFromEnd;
        }

        protected override Bitmap Icon
        {
            get
            {
                return MathComponents.My.Resources.Resources.ShortestList_24x24;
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
            get { return new Guid("{5A13EC19-E4E9-43da-BF65-F93025FA87CA}"); }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The message depends only on the mode, so it is set once per solution rather than on
            // every iteration.
            if (DA.Iteration == 0)
            {
                switch (m_mode)
                {
                    case TrimMode.None:
                        this.Message = null;
                        break;
                    case TrimMode.TrimFromEnd:
                        this.Message = "Trim End";
                        break;
                    case TrimMode.TrimFromStart:
                        this.Message = "Trim Start";
                        break;
                    case TrimMode.Interpolate:
                        this.Message = "Interpolate";
                        break;
                    default:
                        break;
                }
            }

            var dataTrees = new List<List<IGH_Goo>>();

            int minLength = int.MaxValue;

            // Gather input and determine minimum list length
            for (int i = 0; i < Params.Input.Count; i++)
            {
                var temp = new List<IGH_Goo>();
                DA.GetDataList(i, temp);
                dataTrees.Add(temp);
                // Empty lists are skipped when finding the minimum, so an unconnected optional
                // input does not force everything to zero length.
                if (temp.Count > 0)
                    minLength = Math.Min(minLength, temp.Count);
            }

            // MaxValue remains only when every list was empty, and the solve then ends with no
            // outputs set.
            if (minLength == int.MaxValue || minLength == 0)
                return;

            for (int i = 0; i < dataTrees.Count; i++)
            {
                var temp = dataTrees[i];

                if (temp.Count > minLength)
                {
                    switch (m_mode)
                    {
                        case TrimMode.TrimFromStart:
                            // Drops the surplus from the front. For example, 5 items with a
                            // minimum of 3 removes items 0 and 1 and keeps items 2, 3 and 4.
                            temp.RemoveRange(0, temp.Count - minLength);
                            DA.SetDataList(i, temp);
                            break;
                        case TrimMode.TrimFromEnd:
                            temp.RemoveRange(minLength, temp.Count - minLength);
                            DA.SetDataList(i, temp);
                            break;
                        case TrimMode.Interpolate:
                            var I = new List<IGH_Goo>();
                            for (int j = 0; j < minLength; j++)
                            {
                                // t runs from 0 to 1 across the kept items and is scaled to a
                                // source index, then rounded by Convert.ToInt32, which sends
                                // halves to the even number. With 5 items and a minimum of 3, t =
                                // 0, 0.5 and 1 gives -0.5, 2.0 and 4.5, so indices 0, 2 and 4 are
                                // kept. With a minimum of 1, t is 0 and the first item is kept.
                                double t = minLength > 1 ? (double)j / (minLength - 1) : 0.0;
                                int k = Convert.ToInt32(t * temp.Count - 0.5);
                                // Clamping keeps k inside the source list whatever the rounding
                                // does at the ends.
                                if (k < 0)
                                    k = 0;
                                else if (k >= temp.Count)
                                    k = temp.Count - 1;

                                I.Add(temp[k]);
                            }
                            DA.SetDataList(i, I);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Lists already at the minimum length, and empty lists, pass through
                    // unchanged.
                    DA.SetDataList(i, temp);
                }
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Each item's check mark reflects the current mode, so the three items act as a single
            // choice.
            ToolStripMenuItem itemTrimStart = Menu_AppendItem(menu, "Trim Start", new EventHandler(Menu_TrimStartClicked), true, m_mode == TrimMode.TrimFromStart);
            ToolStripMenuItem itemTrimEnd = Menu_AppendItem(menu, "Trim End", new EventHandler(Menu_TrimEndClicked), true, m_mode == TrimMode.TrimFromEnd);
            ToolStripMenuItem itemInterpolate = Menu_AppendItem(menu, "Interpolate", new EventHandler(Menu_InterpolateClicked), true, m_mode == TrimMode.Interpolate);

            itemTrimStart.ToolTipText = "Remove items from the beginning of long lists.";
            itemTrimEnd.ToolTipText = "Remove items from the end of long lists.";
            itemInterpolate.ToolTipText = "Remove interspersed items from long lists.";
        }

        private void Menu_TrimStartClicked(Object sender, EventArgs e)
        {
            // Choosing the active mode again returns early, so no undo record or re-solve is
            // produced.
            if (m_mode == TrimMode.TrimFromStart)
                return;

            RecordUndoEvent("Trim Start");
            m_mode = TrimMode.TrimFromStart;
            // Expiring recomputes the outputs with the new mode. The undo record was taken before
            // the change, so it restores the old value.
            this.ExpireSolution(true);
        }

        private void Menu_TrimEndClicked(Object sender, EventArgs e)
        {
            if (m_mode == TrimMode.TrimFromEnd)
                return;

            RecordUndoEvent("Trim End");
            m_mode = TrimMode.TrimFromEnd;
            this.ExpireSolution(true);
        }
        private void Menu_InterpolateClicked(Object sender, EventArgs e)
        {
            if (m_mode == TrimMode.Interpolate)
                return;

            RecordUndoEvent("Trim Interpolate");
            m_mode = TrimMode.Interpolate;
            this.ExpireSolution(true);
        }


        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("TrimMode", (int)m_mode);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // When the key is absent, TryGetInt32 leaves mode untouched, so the TrimFromEnd
            // default applies.
            int mode = (int)TrimMode.TrimFromEnd;
            reader.TryGetInt32("TrimMode", ref mode);
            m_mode = (TrimMode)mode;
            return base.Read(reader);
        }
    }
}
