/*
 * Builds the second wizard page of advanced repair tools. Each tool button is paired with a Help
 * button whose view-model command is indexed separately from the tool's row order.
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
  class MeshRepairPanel2 : MeshRepairWizardPanel
  {
    public MeshRepairPanel2(MeshRepairWizardViewModel dataContext)
      : base(dataContext)
    {
      DataContext = dataContext;
      InitializeComponent();
    }

    /// <summary>
    /// On macOS, the Undo row goes inside the button table; on Windows, it goes below it.
    /// </summary>
    void InitializeComponent()
    {
      var textArea = new TextArea { ReadOnly = true };
      textArea.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.TextAreaText, DualBindingMode.TwoWay);

      #region bind controls
      var unifyMeshNormalsChk = new CheckBox();
      unifyMeshNormalsChk.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.P2ChkUnifyMeshNormalsTxt, DualBindingMode.OneWay);
      unifyMeshNormalsChk.BindDataContext(c => c.Checked, (MeshRepairWizardViewModel m) => m.P2ChkUnifyMeshNormalsChecked);

      // buttons
      var deleteFaces = new Button()
      {
        Text = "Delete Faces".Localize(),
        Command = ViewModel.P2DeleteFacesCmd
      };
      var patchFace = new Button()
      {
        Text = "Patch Face".Localize(),
        Command = ViewModel.P2PatchFaceCmd
      };
      var fillHole = new Button()
      {
        Text = "Fill Hole".Localize(),
        Command = ViewModel.P2FillHoleCmd
      };
      var fillAllHoles = new Button()
      {
        Text = "Fill All Holes".Localize(),
        Command = ViewModel.P2FillAllHolesCmd
      };
      var splitEdge = new Button()
      {
        Text = "Split Edge".Localize(),
        Command = ViewModel.P2SplitEdgeCmd
      };
      var swapEdge = new Button()
      {
        Text = "Swap Edge".Localize(),
        Command = ViewModel.P2SwapEdgeCmd
      };
      var rebuildMesh = new Button()
      {
        Text = "Rebuild Mesh".Localize(),
        Command = ViewModel.P2RebuildMeshCmd
      };
      var matchEdges = new Button()
      {
        Text = "Match Edges".Localize(),
        Command = ViewModel.P2MergeMeshEdgeCmd
      };
      var alignVertices = new Button()
      {
        Text = "Align Vertices".Localize(),
        Command = ViewModel.P2AlignMeshVerticesCmd
      };
      #endregion

      // button table
      var buttonTable = new TableLayout
      {
        Spacing = MeshRepairWizardPanel.SpacingSize,
        Rows =
        {
          new TableRow(alignVertices, new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd8}),
          new TableRow(new TableCell(matchEdges, true), new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd0}),
          new TableRow(deleteFaces, new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd1}),
          new TableRow(patchFace, new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd2}),
          new TableRow(fillHole, new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd3}),
          new TableRow(fillAllHoles, new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd4}),
          new TableRow(splitEdge, new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd5}),
          new TableRow(swapEdge, new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd6}),
          new TableRow(rebuildMesh, new Button{Text = "Help...".Localize(), Command = ViewModel.P2HelpCmd7}),

          new TableRow(unifyMeshNormalsChk),
        }
      };

      // buttons for Mac and Windows
      var undoButton = new Button()
      {
        Text = "Undo".Localize(),
        Command = ViewModel.UndoCommand
      };

      var undoButtonRow = new TableRow(new TableCell(undoButton)
      {
        ScaleWidth = false,
      });

      var layout = new TableLayout
      {
        Spacing = MeshRepairWizardPanel.SpacingSize,
        Rows =
          {
            new TableRow(textArea) {ScaleHeight = true},
            // Mesh Repair Choices separator
            RhinoLayout.NewLabelSeparator("Advanced Repair Tools".Localize(), Eto.Forms.WrapMode.None),

            buttonTable,
          }
      };

      if (HostUtils.RunningOnOSX)
      {
        buttonTable.Rows.Add(undoButtonRow);
      }
      else if (HostUtils.RunningOnWindows)
      {
        // match main window coloring
        textArea.BackgroundColor = AppearanceSettings.GetPaintColor(PaintColor.PanelBackground).ToEto();
        textArea.TextColor = AppearanceSettings.GetPaintColor(PaintColor.PanelText).ToEto();
        unifyMeshNormalsChk.TextColor = GetLabelColor(unifyMeshNormalsChk);
        layout.Rows.Add(undoButtonRow);
        layout.Rows.Add(new Label());
      }

      layout.Rows.Add(new TableRow(new NextBackButtons(ViewModel, true, false)));
      Content = layout;
    }

    Color GetLabelColor(Control ctrl)
    {
      if (!ctrl.Enabled)
      {
        return AppearanceSettings.GetPaintColor(PaintColor.TextDimmed).ToEto();
      }
      return AppearanceSettings.GetPaintColor(PaintColor.PanelText).ToEto();
    }
  }
}
