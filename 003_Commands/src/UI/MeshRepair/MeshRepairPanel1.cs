/*
 * Builds the first mesh repair wizard page. It has a read-only text area, six check boxes and
 * Repair and Undo buttons, all bound to the shared view model. On macOS, Repair and Undo sit side
 * by side; on Windows, they are stacked and recolored to match the host.
 */
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino.ApplicationSettings;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime;

namespace Commands.UI.MeshRepair
{
  class MeshRepairPanel1 : MeshRepairWizardPanel
  {
    public MeshRepairPanel1(MeshRepairWizardViewModel dataContext)
      : base(dataContext)
    {
      DataContext = dataContext;
      InitializeComponent();
    }

    void InitializeComponent()
    {
      var textArea = new TextArea { ReadOnly = true };
      textArea.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.TextAreaText, DualBindingMode.TwoWay);

      var degenerateFaces = new CheckBox();
      degenerateFaces.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.DegenerateFacesText, DualBindingMode.OneWay);
      degenerateFaces.BindDataContext(c => c.Checked, (MeshRepairWizardViewModel m) => m.DegererateFacesChecked);

      var zeroLengthEdges = new CheckBox();
      zeroLengthEdges.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.ZeroLengthEdgesText, DualBindingMode.OneWay);
      zeroLengthEdges.BindDataContext(c => c.Checked, (MeshRepairWizardViewModel m) => m.ZeroLengthEdgesChecked);

      var duplicateFaces = new CheckBox();
      duplicateFaces.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.DuplicateFacesText, DualBindingMode.OneWay);
      duplicateFaces.BindDataContext(c => c.Checked, (MeshRepairWizardViewModel m) => m.DuplicateFacesChecked);

      var nonManifoldEdges = new CheckBox();
      nonManifoldEdges.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.NonManifoldEdgesText, DualBindingMode.OneWay);
      nonManifoldEdges.BindDataContext(c => c.Checked, (MeshRepairWizardViewModel m) => m.NonManifoldEdgesChecked);

      var inconsistentNormals = new CheckBox();
      inconsistentNormals.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.InconsistentNormalsText, DualBindingMode.OneWay);
      inconsistentNormals.BindDataContext(c => c.Checked, (MeshRepairWizardViewModel m) => m.InconsistentNormalsChecked);

      var disjointPieces = new CheckBox();
      disjointPieces.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.DisjointPiecesText, DualBindingMode.OneWay);
      disjointPieces.BindDataContext(c => c.Checked, (MeshRepairWizardViewModel m) => m.DisjointChecked);

      var repairMesh = new Button
      {
        Text = "Repair".Localize(),
        Command = ViewModel.RepairMeshCommand
      };
      repairMesh.BindDataContext(c => c.Enabled, (MeshRepairWizardViewModel m) => m.RepairMeshBtnEnabled);

      var undoRepair = new Button
      {
        Text = "Undo".Localize(),
        Command = ViewModel.UndoCommand
      };
      undoRepair.BindDataContext(c => c.Enabled, (MeshRepairWizardViewModel m) => m.UndoButtonEnabled);

      if (HostUtils.RunningOnOSX)
      {
        Content = new TableLayout
        {
          Spacing = MeshRepairWizardPanel.SpacingSize,
          Rows =
          {
            new TableRow(textArea) { ScaleHeight = true },
            new StackLayout // 2nd "panel"
            {
              Padding = 0,
              HorizontalContentAlignment = HorizontalAlignment.Stretch,
              Spacing = 8,
              Items =
              {
                // options listed vertically
                degenerateFaces,
                zeroLengthEdges,
                duplicateFaces,
                nonManifoldEdges,
                inconsistentNormals,
                disjointPieces,

                // buttons: [repair] | [undo]
                new TableLayout
                {
                  Rows =
                  {
                    new TableRow(
                      new TableCell(repairMesh, true),
                      new TableCell(undoRepair, true)
                    )
                  }
                }
              }
            },
            new TableRow(new NextBackButtons(ViewModel, false, true))
          }
        };
      }
      else if (HostUtils.RunningOnWindows)
      {
        // match main window coloring
        textArea.BackgroundColor = AppearanceSettings.GetPaintColor(PaintColor.PanelBackground).ToEto();
        textArea.TextColor = AppearanceSettings.GetPaintColor(PaintColor.PanelText).ToEto();
        degenerateFaces.TextColor = GetLabelColor(degenerateFaces);
        disjointPieces.TextColor = GetLabelColor(disjointPieces);
        duplicateFaces.TextColor = GetLabelColor(duplicateFaces);
        inconsistentNormals.TextColor = GetLabelColor(inconsistentNormals);
        nonManifoldEdges.TextColor = GetLabelColor(nonManifoldEdges);
        zeroLengthEdges.TextColor = GetLabelColor(zeroLengthEdges);

        Content = new TableLayout
        {
          Spacing = MeshRepairWizardPanel.SpacingSize,
          Rows =
          {
            new TableRow(textArea) { ScaleHeight = true },
            new StackLayout
            {
              Padding = 0,
              HorizontalContentAlignment = HorizontalAlignment.Stretch,
              Spacing = 8,
              Items =
              {
                degenerateFaces,
                zeroLengthEdges,
                duplicateFaces,
                nonManifoldEdges,
                inconsistentNormals,
                disjointPieces,
                repairMesh,
                undoRepair,
                new Label(),
              }
            },
            new TableRow(new NextBackButtons(ViewModel, false, true))
          }
        };
      }
    }

    Color GetLabelColor(Control ctrl)
    {
      // Disabled controls get the dimmed text color. The color is read only once, when the layout
      // is built.
      if (!ctrl.Enabled)
      {
        return AppearanceSettings.GetPaintColor(PaintColor.TextDimmed).ToEto();
      }
      return AppearanceSettings.GetPaintColor(PaintColor.PanelText).ToEto();
    }
  }
}
