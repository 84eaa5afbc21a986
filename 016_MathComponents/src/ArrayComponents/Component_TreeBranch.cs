/*
 * Extracts one branch from a data tree by path and outputs it as a tree of its own, either under
 * its original path or renumbered to the solve iteration. The Maintain/Renumber choice is toggled
 * from the context menu, shown as the component message and stored with the file.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using System.Windows.Forms;

namespace MathComponents.ArrayComponents
{
    public class Component_TreeBranch : GH_Component
    {
        /// <summary>
        /// True keeps the requested path on the output branch; false replaces it with the iteration
        /// number.
        /// </summary>
        private bool m_maintainPaths;

        public Component_TreeBranch() : base("Tree Branch", "Branch",
            "Retrieve a specific branch from a data tree.",
            "Sets", "Tree")
        {
            m_maintainPaths = true;
            UpdateMessage();
        }
     
        #region Implementation of GH_Component

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary | GH_Exposure.obscure; }
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.DataTreeBranch_24x24;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{3A710C1E-1809-4e19-8C15-82ADCE31CD62}"); }
        }

        protected override string HelpDescription
        {
            get
            {
                return Description + " Elements in a list are identified by their index. The first element is stored at index zero, the second element is stored at index one and so on and so forth. This component allows you to extract a single item from a list by index. <BR><BR> If Wrap equals true, then the index is always remapped (tiled) to be within the valid range of indices.";
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "T", "Data Tree", GH_ParamAccess.tree);
            pManager.AddPathParameter("Path", "P", "Data tree branch path", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Branch", "B", "Branch at {P}", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> tree = null;

            if (DA.GetDataTree(0, out tree))
            {
                GH_Path path = null;

                if (DA.GetData(1, ref path))
                {
                    GH_Structure<IGH_Goo> outTree = new GH_Structure<IGH_Goo>();
                    GH_Path outPath = path;

                    // Renumbering gives each iteration its own branch, so the third path supplied
                    // produces branch {2}.
                    if (!m_maintainPaths)
                        outPath = new GH_Path(DA.Iteration);

                    // A missing path raises an error but still outputs an empty branch at outPath,
                    // so the output keeps one branch per iteration.
                    if (!tree.PathExists(path))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Path {0} does not exist within this tree", path));
                        outTree.EnsurePath(outPath);
                    }
                    else
                        outTree.AppendRange(tree.get_DataList(path), outPath);

                    DA.SetDataTree(0, outTree);
                }
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The item shows a check mark while paths are maintained, and clicking it toggles the
            // mode.
            var menuItem = Menu_AppendItem(menu, "Maintain Paths", Menu_MaintainPathClicked, true, m_maintainPaths);
            menuItem.ToolTipText = "When checked, outputted lists are not renumbered but rather retain their original paths";
        }

        private void Menu_MaintainPathClicked(Object sender, EventArgs e)
        {
            // Undo is recorded before the flag flips, so undo restores the earlier mode. Expiring
            // the solution recomputes the output with the new setting.
            RecordUndoEvent("Maintain paths");
            m_maintainPaths = !m_maintainPaths;
            UpdateMessage();
            ExpireSolution(true);
        }

        private void UpdateMessage()
        {
            if (m_maintainPaths)
                Message = "Maintain";
            else
                Message = "Renumber";
        }

        #region "Serialization/Deserialization"

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("MaintainPaths", m_maintainPaths);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // Files without the key load in Renumber mode, whereas new components start in
            // Maintain mode.
            m_maintainPaths = false;
            reader.TryGetBoolean("MaintainPaths", ref m_maintainPaths);
            
            UpdateMessage();
            return base.Read(reader);
        }

        #endregion

        #endregion
    }
}
