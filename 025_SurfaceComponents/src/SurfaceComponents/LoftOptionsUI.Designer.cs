using Eto.Forms;

namespace SurfaceComponents.SurfaceComponents
{
    /// <summary>
    /// The designer half of LoftOptionsUI, missing from the repo: creates the controls the other
    /// half wires and reads, with the item orders its index mappings use, and lays them out.
    /// </summary>
    public partial class LoftOptionsUI
    {
        private void InitializeComponent()
        {
            chkClosed = new CheckBox { Text = "Closed loft" };
            chkAlign = new CheckBox { Text = "Align seams" };
            cmbType = new DropDown();
            foreach (var item in new[] { "Normal", "Loose", "Tight", "Uniform", "Straight", "Developable" })
                cmbType.Items.Add(item);
            cmbSimplify = new DropDown();
            foreach (var item in new[] { "None", "Rebuild", "Refit" })
                cmbSimplify.Items.Add(item);
            lblFit = new Label { Text = "Unset" };
            numFit = new NumericStepper();

            Content = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(4, 4),
                Rows =
                {
                    new TableRow(new Label { Text = "Type" }, cmbType),
                    new TableRow(null, chkClosed),
                    new TableRow(null, chkAlign),
                    new TableRow(new Label { Text = "Fitting" }, cmbSimplify),
                    new TableRow(lblFit, numFit)
                }
            };
        }
    }
}
