/*
 * Holds two versions of the sort component: a hidden one built on IGH_VarParamComponent and the
 * current Component_SortList built on IGH_VariableParameterComponent. Both read input 0 as numeric
 * keys and every later input as an optional list reordered by those keys. Output i carries the
 * reordered input i, and output 0 carries the sorted keys. Each value list is sorted against its
 * own copy of the unsorted keys, and the keys themselves are sorted last. Most of the remaining
 * code keeps outputs matched to inputs in count and nickname whenever a value input is added,
 * removed or renamed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.ArrayComponents
{
    public class Component_SortList_OBSOLETE2 : GH_Component, IGH_VarParamComponent
    {
        public Component_SortList_OBSOLETE2()
            : base("Sort List", "Sort", "Sort a list of numeric keys.", "Sets", "List")
        {
        }

        /// <summary>
        /// Uses attributes whose layout copies each input nickname onto the output at the same
        /// index.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new Component_SortListAttributes_OBSOLETE(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Keys", "K", "List of sortable keys", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values A", "A", "Optional list of values to sort synchronously", GH_ParamAccess.list);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("List", "L", "Sorted keys", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values A", "A", "Synchronous values in A", GH_ParamAccess.list);
            // The user cannot edit this output's nickname; it is set from the matching input
            // instead.
            pManager[1].MutableNickName = false;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_Number> keys = new List<GH_Number>();
            if (!DA.GetDataList(0, keys) || keys.Count == 0) return;
            double[] keyArray = new double[keys.Count];
            for (int i = 0; i < keys.Count; i++)
            {
                // A null key becomes NaN, which keeps the key array the same length as the value
                // lists. Array.Sort places NaN before every number.
                keyArray[i] = keys[i] == null ? double.NaN : keys[i].Value;
            }

            // Value inputs run from index 1 to the last input. An empty list is skipped, and its
            // output stays unset.
            int lastInput = Params.Input.Count - 1;
            for (int i = 1; i <= lastInput; i++)
            {
                List<IGH_Goo> values = new List<IGH_Goo>();
                DA.GetDataList(i, values);
                if (values.Count > 0)
                {
                    SortList(DA, keyArray, values, i);
                }
            }
            // The keys are sorted only after every value list has used their original order.
            Array.Sort(keyArray);
            DA.SetDataList(0, keyArray);
        }

        /// <summary>
        /// Reorders valueList by a sorted copy of the keys and writes it to param_index. If the
        /// lengths differ, a warning is added and the output is left unset.
        /// </summary>
        protected void SortList(IGH_DataAccess DA, double[] keyArray, List<IGH_Goo> valueList, int param_index)
        {
            if (keyArray.Length != valueList.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Key and Value lists have different lengths, synchronous sorting is impossible");
                return;
            }

            double[] karray = new double[keyArray.Length];
            Array.Copy(keyArray, karray, keyArray.Length);
            IGH_Goo[] varray = valueList.ToArray();

            Array.Sort(karray, varray);

            List<IGH_Goo> outList = new List<IGH_Goo>();
            outList.AddRange(varray);
            DA.SetDataList(param_index, outList);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Sort_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{CACB2C64-61B5-46db-825D-C61D5D09CC08}"); }
        }
        protected override string HelpDescription => this.Description + " In order for something to be sorted, it must first be comparable. Most types of data are not comparable, Numbers and Strings being pretty much the sole exceptions. If you want to sort other types of data, such as curves, you'll need to create a list of keys first.<BR><BR>\r\nLet's say we want to sort a list of curves by length. The first thing we need to do is create a new list of numbers which represents the length of each curve:<BR><BR>\r\nCurves = {<i>L, XS, M, XXL, S, XL</i>} <BR>\r\nLengths = {<i>25, 1, 10, 65, 3, 40</i>}<BR><BR>\r\nWe can now sort the numbers, while synchronously sorting the curves:<BR><BR>\r\nLengths = {<i>1, 3, 10, 25, 40, 65</i>}<BR>\r\nCurves = {<i>XS, S, M, L, XL, XXL</i>}";

        #region IGH_VarParamComponent Members

        public bool IsInputVariable
        {
            get { return true; }
        }

        public bool IsOutputVariable
        {
            get { return false; }
        }

        /// <summary>
        /// Only inputs after the key input may be added or removed; the output side is never
        /// variable.
        /// </summary>
        public bool IsVariableParam(GH_VarParamEventArgs e)
        {
            return (e.Side != GH_VarParamSide.Output) && (e.Index >= 1);
        }

        /// <summary>
        /// Prepares a value input: optional, list access, and a name built from its nickname, so
        /// nickname B gives "Values B".
        /// </summary>
        private void FixParameterFields(IGH_Param param)
        {
            param.Optional = true;
            param.Access = GH_ParamAccess.list;
            param.Name = string.Format("Values {0}", param.NickName);
            param.Description = string.Format("Optional list of values to sort synchronously");

        }

        /// <summary>
        /// New value inputs are generic object parameters, prepared by FixParameterFields before
        /// they are returned.
        /// </summary>
        public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
        {
            Param_GenericObject param = new Param_GenericObject();
            FixParameterFields(param);
            return param;
        }


        public void ManagerConstructed(GH_VarParamSide side, GH_VariableParameterManager manager)
        {
            // Nicknames for new inputs come from a string pattern built on the letters A to Z.
            manager.NameConstructor = new GH_StringPattern("ABCDEFGHIJKLMNOPQRSTUVWXYZ", 3);
        }


        /// <summary>
        /// After the inputs change, rebuilds the outputs to match. The output at each value input's
        /// index is reused or created, then renamed after that input, and extra outputs at the end
        /// are removed. Example: inputs K, A, B, C with outputs L, A reuse output 1 and add outputs
        /// 2 and 3. Inputs K, A with outputs L, A, B, C remove the last two outputs.
        /// </summary>
        public void ParametersModified(GH_VarParamSide side)
        {
            if (side == GH_VarParamSide.Input)
            {
                bool changedCount = false;
                // The sync object is taken before any output is added or removed and is passed to
                // Params.Sync once the output list is final.
                GH_ComponentParamServer.IGH_SyncObject objSync = Params.EmitSyncObject();
                for (int i = 1; i <= Params.Input.Count - 1; i++)
                {
                    IGH_Param param = Params.Input[i];
                    FixParameterFields(param);

                    IGH_Param ourParam = null;
                    if (i < Params.Output.Count)
                    {
                        ourParam = Params.Output[i];
                    }
                    else
                    {
                        changedCount = true;
                        ourParam = new Param_GenericObject();
                        Params.Output.Add(ourParam);
                    }

                    ourParam.NickName = Params.Input[i].NickName;
                    ourParam.Name = string.Format("Values {0}", ourParam.NickName);
                    ourParam.Description = string.Format("Synchronous values in {0}", ourParam.NickName);
                    ourParam.MutableNickName = false;
                    ourParam.Access = GH_ParamAccess.list;
                }


                // Counts the outputs beyond the input count; a count of zero or less removes
                // nothing.
                int j = Params.Output.Count - Params.Input.Count;
                while (j >= 1)
                {
                    changedCount = true;
                    Params.Output.RemoveAt(Params.Output.Count - 1);
                    j--;
                }

                Params.Sync(objSync);
                // The parameters-changed notice is raised only when outputs were added or removed,
                // not when outputs were only renamed.
                if (changedCount) Params.OnParametersChanged();
            }
        }

        #endregion
    }

    /// <summary>
    /// Current sort component. Both upgrade rules swap the older components to this GUID.
    /// </summary>
    public class Component_SortList : GH_Component, IGH_VariableParameterComponent
    {
        public Component_SortList()
            : base("Sort List", "Sort", "Sort a list of numeric keys.", "Sets", "List")
        {
            // Subscribing in the constructor routes nickname edits on either side to
            // ParamObjectChanged for the life of the component.
            Params.ParameterChanged += ParamObjectChanged;
        }



        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Keys", "K", "List of sortable keys", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values A", "A", "Optional list of values to sort synchronously", GH_ParamAccess.list);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Keys", "K", "Sorted keys", GH_ParamAccess.list);
            pManager.AddGenericParameter("Values A", "A", "Synchronous values in A", GH_ParamAccess.list);
        }



        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> keys = new List<double>();
            // If the keys are missing or empty, the solution ends with no output set.
            if (!DA.GetDataList(0, keys) || keys.Count == 0) return;

            int lastInput = Params.Input.Count - 1;
            for (int i = 1; i <= lastInput; i++)
            {
                List<IGH_Goo> values = new List<IGH_Goo>();
                DA.GetDataList(i, values);
                // An empty value list clears its output explicitly instead of leaving it unset.
                if (values.Count == 0) DA.SetDataList(i, null);
                else
                {
                    // Each call gets a new array of keys still in input order, because keys.Sort
                    // runs only after this loop.
                    SortList(DA, keys.ToArray(), values, i);
                }
            }
            keys.Sort();
            DA.SetDataList(0, keys);
        }


        /// <summary>
        /// If the lengths differ, this adds a warning and clears only that output, and the other
        /// value lists still sort. Otherwise the values are reordered by a sorted copy of the keys:
        /// keys {3, 1, 2} with values {c, a, b} give {a, b, c}.
        /// </summary>
        protected void SortList(IGH_DataAccess DA, double[] keyArray, List<IGH_Goo> valueList, int idx)
        {
            if (keyArray.Length != valueList.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Key and Value lists have different lengths, synchronous sorting is impossible");
                DA.SetDataList(idx, null);
                return;
            }

            double[] karray = new double[keyArray.Length];
            Array.Copy(keyArray, karray, keyArray.Length);
            IGH_Goo[] varray = valueList.ToArray();


            Array.Sort(karray, varray);
            DA.SetDataList(idx, varray);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.Sort_24x24; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{6F93D366-919F-4dda-A35E-BA03DD62799B}"); }
        }
        protected override string HelpDescription => this.Description + " In order for something to be sorted, it must first be comparable. Most types of data are not comparable, Numbers and Strings being pretty much the sole exceptions. If you want to sort other types of data, such as curves, you'll need to create a list of keys first.<BR><BR>\r\nLet's say we want to sort a list of curves by length. The first thing we need to do is create a new list of numbers which represents the length of each curve:<BR><BR>\r\nCurves = {<i>L, XS, M, XXL, S, XL</i>} <BR>\r\nLengths = {<i>25, 1, 10, 65, 3, 40</i>}<BR><BR>\r\nWe can now sort the numbers, while synchronously sorting the curves:<BR><BR>\r\nLengths = {<i>1, 3, 10, 25, 40, 65</i>}<BR>\r\nCurves = {<i>XS, S, M, L, XL, XXL</i>}";




        /// <summary>
        /// Keeps nicknames paired across the two sides. When a parameter above index 0 on either
        /// side is renamed, the counts are repaired first so the same index exists on the other
        /// side, then the nickname is copied across. The key parameters at index 0 are never
        /// synced.
        /// </summary>
        private void ParamObjectChanged(object sender, GH_ParamServerEventArgs e)
        {
            switch (e.OriginalArguments.Type)
            {
                case GH_ObjectEventType.NickName:
                    if (e.ParameterIndex != 0)
                    {
                        RepairParameterMatching();
                        switch (e.ParameterSide)
                        {
                            case GH_ParameterSide.Input:
                                Params.Output[e.ParameterIndex].NickName = Params.Input[e.ParameterIndex].NickName;
                                break;
                            case GH_ParameterSide.Output:
                                Params.Input[e.ParameterIndex].NickName = Params.Output[e.ParameterIndex].NickName;
                                break;
                        }
                    }
                    break;
                // This case also reruns VariableParameterMaintenance, so names and descriptions
                // follow the new nickname.
                case GH_ObjectEventType.NickNameAction:
                    if (e.ParameterIndex != 0)
                    {
                        RepairParameterMatching();
                        switch (e.ParameterSide)
                        {
                            case GH_ParameterSide.Input:
                                Params.Output[e.ParameterIndex].NickName = Params.Input[e.ParameterIndex].NickName;
                                break;
                            case GH_ParameterSide.Output:
                                Params.Input[e.ParameterIndex].NickName = Params.Output[e.ParameterIndex].NickName;
                                break;
                        }
                        VariableParameterMaintenance();
                    }
                    break;
            }
        }

        #region IGH_VariableParameterComponent

        /// <summary>
        /// Inputs may be inserted at any position except 0, so the key input always stays first.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return (side != GH_ParameterSide.Output) && (index != 0);
        }

        /// <summary>
        /// Removal needs more than two inputs and never targets index 0, so the key input and at
        /// least one value input always remain.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return (side != GH_ParameterSide.Output) && (Params.Input.Count > 2) && (index != 0);
        }

        /// <summary>
        /// Registers an output at the same index, so output i stays paired with input i. The new
        /// input's empty nickname is later replaced by VariableParameterMaintenance.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            Params.RegisterOutputParam(new Param_GenericObject(), index);
            return new Param_GenericObject { NickName = string.Empty };
        }

        /// <summary>
        /// Removes the output paired with the input being removed.
        /// </summary>
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            Params.UnregisterOutputParameter(Params.Output[index]);
            return true;
        }

        /// <summary>
        /// Sets up every value input and gives any input with an empty nickname a unique letter. It
        /// then repairs the counts if they differ and copies each input's name and nickname onto
        /// its output. Index 0 on either side is never touched.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            int i = Params.Input.Count - 1;
            for (int j = 1; j <= i; j++)
            {
                var param = Params.Input[j];

                if (string.IsNullOrEmpty(param.NickName))
                {
                    param.NickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEFGHIJKLMNOPQRSTUVWXYZ", Params.Input);
                }

                param.Name = string.Format("Values {0}", param.NickName);
                param.Description = "Optional list of values to sort synchronously";
                param.Access = GH_ParamAccess.list;
                param.Optional = true;
            }

            // RepairParameterMatching calls back into this method, but only after the counts
            // match, so this branch is not taken a second time.
            if (Params.Output.Count != Params.Input.Count)
            {
                RepairParameterMatching();
            }

            for (int j = 1; j <= Params.Input.Count - 1; j++)
            {
                var param = Params.Output[j];

                param.Name = Params.Input[j].Name;
                param.NickName = Params.Input[j].NickName;
                param.Description = string.Format("Synchronous values in {0}", param.NickName);
                param.Access = GH_ParamAccess.list;
            }
        }
        /// <summary>
        /// Adds generic outputs at the end, or removes outputs from the end, until the output count
        /// equals the input count, then reruns maintenance. Example: three inputs and five outputs
        /// lose the last two outputs.
        /// </summary>
        private void RepairParameterMatching()
        {
            if (Params.Output.Count == Params.Input.Count) return;
            while (Params.Output.Count != Params.Input.Count)
            {
                if (Params.Output.Count < Params.Input.Count)
                {
                    Params.RegisterOutputParam(new Param_GenericObject());
                }
                else if (Params.Output.Count > Params.Input.Count)
                {
                    Params.UnregisterOutputParameter(Params.Output[Params.Output.Count - 1]);
                }
            }
            VariableParameterMaintenance();
        }
        #endregion
    }
}
