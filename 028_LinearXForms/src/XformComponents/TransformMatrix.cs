/*
 * Grasshopper parameter that carries a list of transforms and shows the first non-null one as a
 * 4x4 grid of numbers on the canvas. Data collection picks the displayed matrix, and the digit
 * count sets how many decimals each cell shows. TransformMatrixAttributes reads both when it lays
 * out and paints the grid. The digit count is changed from the context menu with undo support, and
 * is saved and restored with the document under the key "Digits".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using GH_IO.Serialization;

namespace XformComponents
{
    public class TransformMatrix : GH_Param<GH_Transform>
    {
        /// <summary>
        /// Decimal places shown per matrix cell; 3 unless changed through the menu, the Digits
        /// setter or a loaded file.
        /// </summary>
        private int _decimals = 3;

        /// <summary>
        /// List access, so every incoming transform is kept in the volatile data, though only one
        /// of them is displayed.
        /// </summary>
        public TransformMatrix() : base(new GH_InstanceDescription("Transform Matrix", "Matrix",
          "A 4x4 Transformation matrix", "Transform", "Util"), GH_ParamAccess.list)
        {
            // Identity until data arrives, so the grid has values to paint before the first
            // solution.
            DisplayTransform = Transform.Identity;
        }

        public override void CreateAttributes()
        {
            // Replaces the default attributes with the resizable grid display.
            m_attributes = new TransformMatrixAttributes(this);
        }

        public override Guid ComponentGuid => new Guid("{93C24899-F456-4785-84F2-314958B9347B}");

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        protected override Bitmap Icon => Properties.Resources.MatrixDisplay_24x24;

        /// <summary>
        /// The matrix drawn in the cells. Only data collection assigns it, and it falls back to
        /// identity when there is nothing to show.
        /// </summary>
        public Transform DisplayTransform { get; private set; }

        public int Digits
        {
            get { return _decimals; }
            // Clamps into 2..10, so setting 12 stores 10 and setting 1 stores 2. The menu handler
            // and Read assign the field directly and do not pass through this clamp.
            set
            {
                _decimals = value;
                _decimals = Math.Min(_decimals, 10);
                _decimals = Math.Max(_decimals, 2);
            }
        }

        protected override void CollectVolatileData_Custom()
        {
            // Drops whatever was collected and resets the display to identity, so the grid does
            // not keep showing a matrix from an earlier solution.
            VolatileData.Clear();
            DisplayTransform = Transform.Identity;
        }
        protected override void CollectVolatileData_FromSources()
        {
            // Base collection runs first so that m_data holds this solution's transforms before
            // they are scanned.
            base.CollectVolatileData_FromSources();
            // Reset before scanning, so an empty input, or one holding only nulls, displays
            // identity.
            DisplayTransform = Transform.Identity;
            foreach (GH_Transform item in m_data)
            {
                if (item != null)
                {
                    DisplayTransform = item.Value;
                    // Stops at the first non-null item; later transforms stay in the data but are
                    // never drawn.
                    return;
                }
            }
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendWireDisplay(menu);
            Menu_AppendDisconnectWires(menu);
            Menu_AppendSeparator(menu);
            // Each item is checked when it matches the current setting. All items share one
            // handler, which reads the number back from the item text.
            Menu_AppendItem(menu, "2 digits", Menu_DigitsClicked, true, _decimals == 2);
            Menu_AppendItem(menu, "3 digits", Menu_DigitsClicked, true, _decimals == 3);
            Menu_AppendItem(menu, "4 digits", Menu_DigitsClicked, true, _decimals == 4);
            Menu_AppendItem(menu, "5 digits", Menu_DigitsClicked, true, _decimals == 5);
            Menu_AppendItem(menu, "6 digits", Menu_DigitsClicked, true, _decimals == 6);
            Menu_AppendItem(menu, "7 digits", Menu_DigitsClicked, true, _decimals == 7);
            Menu_AppendItem(menu, "8 digits", Menu_DigitsClicked, true, _decimals == 8);
            Menu_AppendSeparator(menu);
        }
        private void Menu_DigitsClicked(object sender, EventArgs e)
        {
            if (!(sender is ToolStripMenuItem item))
                return;
            // Splits text such as "5 digits" into "5" and "digits"; text of any other shape is
            // ignored.
            string[] words = item.Text.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 2)
                return;
            if (!int.TryParse(words[0], out int s))
                return;
            // Choosing the count that is already active returns early, so no empty undo record is
            // made.
            if (_decimals == s)
                return;
            // Recorded before the field changes so the undo step captures the old digit count.
            RecordUndoEvent("Matrix Digits");
            _decimals = s;
            // Column widths in Layout depend on the length of the formatted text, so the layout is
            // expired before the canvas is repainted.
            Attributes.ExpireLayout();
            Instances.InvalidateCanvas();
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("Digits", _decimals);
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            // Reset to the default first, so a file written without the "Digits" key loads with 3
            // rather than whatever value this instance held before.
            _decimals = 3;
            reader.TryGetInt32("Digits", ref _decimals);
            return base.Read(reader);
        }
    }
}
