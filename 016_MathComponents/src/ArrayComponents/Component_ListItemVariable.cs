/*
 * Returns items from a list by index, with one output per offset around a chosen base output, so
 * output n yields the item at index + (n − base). BeforeSolveInstance inspects the input trees
 * once per solution. When there are at least 50 index values and the data, index and wrap trees
 * line up in a supported shape, it picks a bulk mode. SolveInstance then builds every output tree
 * in one pass through SelectItemsFromList and AssignOutputs, instead of looking up one index in
 * one list per iteration. The variable-parameter methods keep the base index on the same output as
 * outputs are added or removed at either end, and the base index is saved with the file so the
 * offsets survive reloading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Microsoft.VisualBasic.CompilerServices;

namespace MathComponents.ArrayComponents
{
    /// <summary>
    /// This class provides an implementation of a Variable list item accessor.
    /// </summary>
    public class Component_ListItemVariable : GH_Component, IGH_VariableParameterComponent, IGH_InitCodeAware
    {
        #region "Members"

        /// <summary>
        /// Defines the Wrapping and Item Retrieval Optimization modes.
        /// </summary>
        private enum ItemOptimization
        {
            /// <summary>
            /// None leaves the component on per-iteration solving. The other three modes name how
            /// data branches pair with index branches on the bulk path, matching the rules listed
            /// in BeforeSolveInstance.
            /// </summary>
            None = 0,
            OneDataList_ManyIndexLists = 1,
            ManyDataLists_OneIndexList = 2,
            ManyDataLists_ManyIndexLists = 3
        }

        /// <summary>
        /// Where the bulk path reads wrap flags: one value for everything, one list read by
        /// position within each index branch, or a wrap tree read branch by branch by path
        /// position.
        /// </summary>
        private enum WrapOptimization
        {
            None = 0,
            SingleValue = 1,
            SingleList = 2,
            MatchingTree = 3
        }

        /// <summary>
        /// Both modes are reset and chosen again in BeforeSolveInstance before each solution. A
        /// non-None item mode is what switches SolveInstance to the bulk path.
        /// </summary>
        private Component_ListItemVariable.ItemOptimization _itemOptimization;
        private Component_ListItemVariable.WrapOptimization _wrapOptimization;

        /// <summary>
        /// Holds wrap flags only in the SingleValue and SingleList modes; MatchingTree reads the
        /// wrap input tree directly instead.
        /// </summary>
        private readonly List<GH_Boolean> _wrapLookup;
        
        /// <summary>
        /// Position of the output that returns the item at exactly the supplied index. Outputs
        /// below it return index −1, −2 and so on, and outputs above it return +1, +2. The insert
        /// and remove callbacks and Read keep it in range.
        /// </summary>
        private int m_baseIndex;

        #endregion
        
        /// <summary>
        /// Starts with no optimization and a base index of zero, matching the single output created
        /// in RegisterOutputParams.
        /// </summary>
        public Component_ListItemVariable()
            : base("List Item", "Item", "Retrieve a specific item from a list.", "Sets", "List")
        {
            _itemOptimization = ItemOptimization.None;
            _wrapOptimization = WrapOptimization.None;

            _wrapLookup = new List<GH_Boolean>();

            m_baseIndex = 0;
        }

        #region IGH_InitCodeAware
        /// <summary>
        /// Init code typed when placing the component is assigned to input 1, the Index.
        /// </summary>
        public void SetInitCode(string code)
        {
            base.AssignInitCodeToInputParameter(1, code);
        }

        #endregion

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "Base list", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Index", "i", "Item index", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Wrap", "W", "Wrap index to list bounds", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Item", "i", "Item at {i'}", GH_ParamAccess.item);
            // Applies the base labelling and item access to the single default output, while
            // m_baseIndex is still 0.
            VariableParameterMaintenance();
        }

        protected override void BeforeSolveInstance()
        {
            // Clearing first means any early return below leaves the component on the
            // per-iteration path, rather than reusing the previous solution's mode.
            _itemOptimization = ItemOptimization.None;
            _wrapOptimization = WrapOptimization.None;
            _wrapLookup.Clear();
            
            // Don't bother optimizing unless we have at least 50 index items
            if (Params.Input[1].VolatileData.DataCount < 50)
            {
                // The threshold counts index values across all branches, so 10 branches of 5
                // indices qualify while one branch of 49 does not.
                return;
            }

            // Optimization rules:
            //  1 list in A   || many lists in B        (1 list (internally)   -> many lists)
            //  many lists in A  ||  1 list in B           (many lists -> 1 list (internally))
            //  many lists in A  || many lists in B      (many lists -> many lists)

            var rawDataPaths = Params.Input[0].VolatileData.PathCount;
            var indexPaths = Params.Input[1].VolatileData.PathCount;

            // Look for wrap optimization first, since this always applies.
            var wrapPaths = Params.Input[2].VolatileData.PathCount;
            // A single wrap value in the whole tree takes priority over any branch layout, even
            // when the index tree has many paths.
            if (Params.Input[2].VolatileData.DataCount == 1)
            {
                // Only one wrap value
                var c = (GH_Boolean) Params.Input[2].VolatileData.get_Branch(0)[0];
                // A null wrap value cannot be resolved, so optimization is abandoned and the item
                // mode stays None.
                if (c == null)
                {
                    return;
                }

                _wrapLookup.Add(c);
                _wrapOptimization = WrapOptimization.SingleValue;
            }
            else if (wrapPaths == 1)
            {
                // List of wrap values
                _wrapLookup.AddRange((List<GH_Boolean>) Params.Input[2].VolatileData.get_Branch(0));
                // Each flag in this list is later matched by its position within an index branch,
                // not by the index value. Positions past the end of the list reuse its last flag.
                _wrapOptimization = WrapOptimization.SingleList;
            }
            else if (wrapPaths == indexPaths)
            {
                // Matching number of wrap values to index paths
                _wrapOptimization = WrapOptimization.MatchingTree;
            }
            else
            {
                // This is as good as we can do with the optimizer
                return;
            }
            
            // One data branch qualifies however many index branches there are; every index branch
            // then reads from that same list.
            if (rawDataPaths == 1)
            {
                _itemOptimization = ItemOptimization.OneDataList_ManyIndexLists;
            }
            else if (rawDataPaths > 1 && indexPaths == 1)
            {
                _itemOptimization = ItemOptimization.ManyDataLists_OneIndexList;
            }
            else if (rawDataPaths == indexPaths)
            {
                _itemOptimization = ItemOptimization.ManyDataLists_ManyIndexLists;
            }
            else
            {
                // When data and index trees do not pair up, the wrap mode is dropped too, so the
                // per-iteration path runs with no leftover lookup data.
                _itemOptimization = ItemOptimization.None;
                _wrapOptimization = WrapOptimization.None;
                _wrapLookup.Clear();
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If we have an optimization available, do not bother solving any of these parameters
            if (_itemOptimization != ItemOptimization.None)
            {
                DA.DisableGapLogic();
                // The bulk solvers fill every output for the whole data tree at once. So only the
                // first iteration does the work, and the component solution is then aborted to
                // stop further iterations.
                if (DA.Iteration <= 1)
                {
                    switch (_itemOptimization)
                    {
                        case ItemOptimization.OneDataList_ManyIndexLists:
                            Solve_OneDataList_ManyIndexLists();
                            break;
                        case ItemOptimization.ManyDataLists_OneIndexList:
                            Solve_ManyDataLists_OneIndexList();
                            break;
                        case ItemOptimization.ManyDataLists_ManyIndexLists:
                            Solve_ManyDataLists_ManyIndexLists();
                            break;
                    }

                    DA.AbortComponentSolution();
                }
                
                return;
            }

            // This gets run if no optimization is available...
            var index = 0;
            var wrap = false;
            // If either value is missing, every output stays empty for this iteration.
            if (!DA.GetData(1, ref index) || !DA.GetData(2, ref wrap))
            {
                return;
            }

            var list = new List<IGH_Goo>();
            // An empty list returns before any index is tested, so it raises no out-of-range
            // warning.
            if (!DA.GetDataList(0, list) || list.Count == 0)
            {
                return;
            }

           var lastOutput = Params.Output.Count - 1;
           var n = 0;
           while (n <= lastOutput)
           {
               // The offset is measured from the base output. With base 1, three outputs and index
               // 5, the outputs ask for 4, 5 and 6; with Wrap on and a 6-item list, the last one
               // tiles back to 0.
               var itemIndex = index + (n - m_baseIndex);
               if (wrap)
                   itemIndex = GH_MathUtil.WrapInteger(itemIndex, list.Count);

               // An out-of-range request leaves that output without data. Only the base output
               // raises a warning, so offsets that spill past the ends stay quiet.
               if (itemIndex < 0)
               {
                   /* Supplied index too low */
                   if (n == m_baseIndex)
                   {
                       AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Supplied index too low.");
                   }
               }
               else
               {
                   if (itemIndex >= list.Count)
                   {
                       /* Supplied index too high*/
                       if (n == m_baseIndex)
                       {
                           AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Supplied index too high.");
                       }
                   }
                   else
                   {
                       DA.SetData(n, list[itemIndex]);
                   }
               }
               n++;
           }
        }

        /// <summary>
        /// Finds the wrap flag for index position itemIndex within branch pathIndex, according to
        /// the chosen wrap mode. It returns false when no flag can be found, and the caller then
        /// appends a null. Positions past the end of a wrap list or branch reuse its last flag:
        /// with flags [true, false], positions 2 and 3 both read false.
        /// </summary>
        private bool ResolveWrapValue(int pathIndex, int itemIndex, ref bool wrapValue)
        {
            switch (_wrapOptimization)
            {
                case WrapOptimization.SingleValue:
                    wrapValue = _wrapLookup[0].Value;
                    return true;
                case WrapOptimization.SingleList:
                    if (itemIndex < 0)
                    {
                        return false;
                    }

                    if (itemIndex >= _wrapLookup.Count)
                    {
                        itemIndex = checked(_wrapLookup.Count - 1);
                    }

                    if (_wrapLookup[itemIndex] == null)
                    {
                        return false;
                    }

                    wrapValue = _wrapLookup[itemIndex].Value;
                    return true;
                case WrapOptimization.MatchingTree:
                {
                    var tree = Params.Input[2].VolatileData;
                    // In MatchingTree the wrap branch is chosen by position, so index branch 3
                    // uses the fourth wrap branch whatever their path names are.
                    if (pathIndex < 0)
                    {
                        return false;
                    }

                    if (pathIndex >= tree.PathCount)
                    {
                        return false;
                    }

                    if (itemIndex < 0)
                    {
                        return false;
                    }

                    if (itemIndex >= tree.get_Branch(pathIndex).Count)
                    {
                        itemIndex = checked(tree.get_Branch(pathIndex).Count - 1);
                    }
                    
                    var lookup = RuntimeHelpers.GetObjectValue(tree.get_Branch(pathIndex)[itemIndex]);
                    if (lookup == null)
                    {
                        return false;
                    }

                    wrapValue = ((GH_Boolean)lookup).Value;
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// For every index in one index branch, appends one entry to each output tree under the
        /// given path. Every output branch therefore ends up as long as the index list, with nulls
        /// in place of missing or out-of-range items. pathIndex selects the wrap branch in
        /// MatchingTree mode, and trees holds one structure per output, in output order.
        /// </summary>
        private void SelectItemsFromList(
            List<IGH_Goo> list,
            List<GH_Integer> indices,
            GH_Path path,
            int pathIndex,
            List<GH_Structure<IGH_Goo>> trees)
        {
            // Ensure the correct paths exist in the result trees.
            foreach (var tree in trees)
            {
                // Creating the path up front keeps an empty branch in every output even when the
                // index list is empty.
                tree.EnsurePath(path);
            }
            
            var lastIndex = checked(indices.Count - 1);
            var j = 0;
            while (j <= lastIndex)
            {
                // If we don't have an index value,
                if (indices[j] == null)
                {
                    // Add a null value
                    foreach (var tree in trees)
                    {
                        tree.Append(null, path);
                    }

                    // Continue to next item
                    j++;
                    continue;
                }

                var itemIndex = indices[j].Value;

                // Resolve wrap value
                var wrapValue = false;
                // The wrap flag is resolved by the index's position j, not by its value.
                if (!ResolveWrapValue(pathIndex, j, ref wrapValue))
                {
                    // We could not resolve a wrap value at this index, add a null
                    foreach (var tree in trees)
                    {
                        tree.Append(null, path);
                    }

                    // Continue to next item
                    j++;
                    continue;
                }

                // Find the new item index for each tree
                var treeCount = checked(trees.Count - 1);
                // With base 1, three outputs and index value 4, the trees receive items 3, 4 and
                // 5. If the list has 5 items and Wrap is off, the third tree gets a null.
                for (var treeIndex = 0; treeIndex <= treeCount; treeIndex++)
                {
                    // Resolve index
                    var trueIndex = itemIndex + (treeIndex - m_baseIndex);
                    if (wrapValue)
                        trueIndex = GH_MathUtil.WrapInteger(trueIndex, list.Count);
                
                    if (trueIndex < 0)
                    {
                        // Supplied index too low, no possible solution
                        trees[treeIndex].Append(null, path);
                        continue;
                    }

                    if (trueIndex >= list.Count)
                    {
                        // Supplied index too high, no possible solution
                        trees[treeIndex].Append(null, path);
                        continue;
                    }

                    // Retrieve item
                    trees[treeIndex].Append(list[trueIndex], path);
                }

                // Move to next index value
                j++;
            }
        }

        /// <summary>
        /// Replaces each output's volatile data with its matching built tree; outTrees must hold
        /// one entry per output, in order.
        /// </summary>
        private void AssignOutputs(List<GH_Structure<IGH_Goo>> outTrees)
        {
            var treeCount = checked(outTrees.Count - 1);
            for (var treeIndex = 0; treeIndex <= treeCount; treeIndex++)
            {
                var outTree = (GH_Structure<IGH_Goo>) Params.Output[treeIndex].VolatileData;
                outTree.Clear();
                outTree.MergeStructure(outTrees[treeIndex]);
            }
        }

        /// <summary>
        /// Every index branch reads from data branch 0, and the results keep the index branch
        /// paths. Branch position i also picks the wrap branch.
        /// </summary>
        private void Solve_OneDataList_ManyIndexLists()
        {
            var trees = new List<GH_Structure<IGH_Goo>>(Params.Output.Count);
            for (var n = 0; n <= Params.Output.Count - 1; n++)
            {
                trees.Add(new GH_Structure<IGH_Goo>());
            }

            var list = (List<IGH_Goo>)Params.Input[0].VolatileData.get_Branch(0);
            var indices = (GH_Structure<GH_Integer>) Params.Input[1].VolatileData;

            var lastPath = checked(indices.PathCount - 1);
            var i = 0;
            while (i <= lastPath)
            {
                var path = indices.get_Path(i);
                var indexList = indices.Branches[i];
                SelectItemsFromList(list, indexList, path, i, trees);
                i++;
            }
            
            AssignOutputs(trees);
        }

        /// <summary>
        /// The same index list is applied to each data branch, and the results keep the data branch
        /// paths. pathIndex is always 0, matching the single index branch.
        /// </summary>
        private void Solve_ManyDataLists_OneIndexList()
        {
            var trees = new List<GH_Structure<IGH_Goo>>(Params.Output.Count);
            for (var n = 0; n <= Params.Output.Count - 1; n++)
            {
                trees.Add(new GH_Structure<IGH_Goo>());
            }

            var lists = (GH_Structure<IGH_Goo>)Params.Input[0].VolatileData;
            var indexList = (List<GH_Integer>)Params.Input[1].VolatileData.get_Branch(0);
            
            var lastPath = checked(lists.PathCount - 1);
            var i = 0;
            while (i <= lastPath)
            {
                var list = lists.Branches[i];
                var path = lists.get_Path(i);
                SelectItemsFromList(list, indexList, path, 0, trees);
                i++;
            }

            AssignOutputs(trees);
        }

        /// <summary>
        /// Data branch i is paired with index branch i by position, not by path, and the results
        /// keep the data branch paths.
        /// </summary>
        private void Solve_ManyDataLists_ManyIndexLists()
        {
            var trees = new List<GH_Structure<IGH_Goo>>(Params.Output.Count);
            for (var n = 0; n <= Params.Output.Count - 1; n++)
            {
                trees.Add(new GH_Structure<IGH_Goo>());
            }

            var lists = (GH_Structure<IGH_Goo>)Params.Input[0].VolatileData;
            var indices = (GH_Structure<GH_Integer>)Params.Input[1].VolatileData;
            
            var lastPath = checked(lists.PathCount - 1);
            var i = 0;
            while (i <= lastPath)
            {
                var list = lists.Branches[i];
                var indexList = indices.Branches[i];
                var path = lists.get_Path(i);
                SelectItemsFromList(list, indexList, path, i, trees);
                i++;
            }

            AssignOutputs(trees);
        }

        #region Implementation of GH_Component

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.ListIndex_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{59DAF374-BC21-4A5E-8282-5504FB7AE9AE}"); }
        }
        #endregion
        
        #region "IGH_VariableParameterComponent Methods"
        /// <summary>
        /// Determines if this component can insert a parameter on a given side.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Only outputs can be added, and only at either end, so the offsets stay contiguous
            // around the base.
            if (side == GH_ParameterSide.Input)
            {
                return false;
            }

            if (index == 0)
            {
                return true;
            }

            if (index == Params.Output.Count)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Determines if this component can remove a parameter on a given side.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            // The base output can never be removed, and other outputs only from either end, so no
            // gap opens in the offsets.
            if (side == GH_ParameterSide.Input)
            {
                return false;
            }

            if (index == m_baseIndex)
            {
                return false;
            }

            if (index == 0)
            {
                return true;
            }

            if (index == Params.Output.Count - 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a new input or output parameter for this component on a given side.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Inserting at or before the base pushes it up one place so it keeps pointing at the
            // same output. For example, base 1 with an insert at index 0 becomes base 2.
            if (index <= m_baseIndex)
            {
                m_baseIndex += 1;
            }
            
            return new Param_GenericObject();
        }

        /// <summary>
        /// Destroys an existing parameter for this component on a given side.
        /// </summary>
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Mirrors CreateParameter: removing an output below the base shifts the base down one
            // place.
            if (index == m_baseIndex)
            {
                return false;
            }

            if (index < m_baseIndex)
            {
                m_baseIndex -= 1;
            }

            return true;
        }
        /// <summary>
        /// Performs maintenance on the variable parameters for this component.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            // Every output gets a fixed nickname and item access, whether the user added it or a
            // file restored it.
            foreach (var item in Params.Output)
            {
                item.MutableNickName = false;
                item.Access = GH_ParamAccess.item;
            }

            var baseOutput = Params.Output[m_baseIndex];
            baseOutput.Name = "Item";
            baseOutput.NickName = "i";
            baseOutput.Description = "Item at {i'}";

            // Labels count outward from the base; with four outputs and base 1 the nicknames read
            // "-1", "i", "+1", "+2". The doubled braces in the format strings produce literal
            // braces, e.g. "Item at {-1'}".
            var belowOffset = 0;
            var firstBelowBase = m_baseIndex - 1;
            for (var i = firstBelowBase; i >= 0; i--)
            {
                belowOffset += 1;

                var param = Params.Output[i];
                param.Name = string.Format("Item -{0:D}", belowOffset);
                param.NickName = string.Format("-{0:D}", belowOffset);
                param.Description = string.Format("Item at {{-{0:D}'}}", belowOffset);
            }

            var aboveOffset = 0;
            var firstAboveBase = m_baseIndex + 1;
            var lastOutput = Params.Output.Count - 1;
            for (var i = firstAboveBase; i <= lastOutput; i++)
            {
                aboveOffset += 1;
                
                var param = Params.Output[i];
                param.Name = string.Format("Item +{0:D}", aboveOffset);
                param.NickName = string.Format("+{0:D}", aboveOffset);
                param.Description = string.Format("Item at {{+{0:D}'}}", aboveOffset);
            }
        }

        #endregion
        #region "Serialization/Deserialization"

        public override bool Write(GH_IWriter writer)
        {
            // Read restores the outputs first and then reads this value back.
            writer.SetInt32("BaseOutputIndex", m_baseIndex);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // The outputs must be restored before the base index can be checked against their
            // count.
            if (!base.Read(reader))
            {
                return false;
            }
            
            // Retrieve base index from reader
            m_baseIndex = -1;
            // Files without this key keep -1, which the checks below treat as invalid.
            reader.TryGetInt32("BaseOutputIndex", ref m_baseIndex);

            // Ensure base item is valid
            if (m_baseIndex < 0 || m_baseIndex >= Params.Output.Count)
            {
                // Falls back to the first output named "Item" or nicknamed "i", the labels given
                // to the base output, using a case-sensitive comparison.
                for (var i = 0; i <= Params.Output.Count - 1; i++)
                {
                    var desc = Params.Output[i];
                    if (!(Operators.CompareString(desc.Name, "Item", false) == 0 ||
                          Operators.CompareString(desc.NickName, "i", false) == 0))
                    {
                        continue;
                    }

                    m_baseIndex = i;
                    break;
                }
            }

            if (m_baseIndex < 0 || m_baseIndex >= Params.Output.Count)
            {
                // The last resort is the middle output. Convert.ToInt32 rounds halves to even, so
                // 4 outputs give 1.5 → 2 and 2 outputs give 0.5 → 0.
                m_baseIndex = Convert.ToInt32(0.5 * (Params.Output.Count - 1));
            }

            // Update names
            VariableParameterMaintenance();

            return true;
        }

        #endregion
    }
}
