/*
 * Shows a three-page mesh repair wizard for one document. Its view model is fetched from the
 * document's runtime data, keyed by the view model type, or created there on first use. The page
 * shown follows the view model's CurrentPanelIndex. The index-change handler is attached on Load
 * and removed on UnLoad, so it only swaps content while the panel is loaded.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.UI.MeshRepair
{
  [Guid("BA2D7D41-FE6E-4C5D-9D6B-6147D8F7EE3B")]
  public class MeshRepairPanel : Scrollable, IHelp
  {
    /// <summary>
    /// Kept so the change handler can find the document again later.
    /// </summary>
    readonly uint m_docserial;

    public static Guid PanelId => typeof(MeshRepairPanel).GUID;

    public MeshRepairPanel(uint documentRuntimeSerialNumber)
    {
      Border = BorderType.None;

      m_docserial = documentRuntimeSerialNumber;
      Padding = RhinoLayout.Padding(3);

      var doc = RhinoDoc.FromRuntimeSerialNumber(documentRuntimeSerialNumber);
      var view =
        doc?.RuntimeData.GetValue(
            typeof(ViewModels.MeshRepairWizardViewModel),
            rhinoDoc => new ViewModels.MeshRepairWizardViewModel(documentRuntimeSerialNumber));

      // An unknown serial leaves the panel empty and WizardPanels null.
      if (view == null)
        return;

      DataContext = view;

      WizardPanels = new MeshRepairWizardPanel[]
      {
        new MeshRepairPanel0(view),
        new MeshRepairPanel1(view),
        new MeshRepairPanel2(view)
      };

      Content = WizardPanels[view.CurrentPanelIndex];

      Load += (sender, args) => { view.CurrentPanelIndexChanged += View_CurrentPanelIndexChanged; };
      UnLoad += (sender, args) => { view.CurrentPanelIndexChanged -= View_CurrentPanelIndexChanged; };
    }

    void View_CurrentPanelIndexChanged(object sender, EventArgs e)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(m_docserial);

      // Re-fetched from runtime data instead of holding a reference, so a document that is gone
      // yields null and no change.
      var view =
        doc?.RuntimeData.GetValue(
            typeof(ViewModels.MeshRepairWizardViewModel),
            rhinoDoc => new ViewModels.MeshRepairWizardViewModel(m_docserial));

      if (view == null)
        return;

      Content = WizardPanels[view.CurrentPanelIndex];
    }

    private MeshRepairWizardPanel[] WizardPanels { get; }

    public string HelpUrl => "commands/meshrepair.htm";
  }

  /// <summary>
  /// First wizard page: a read-only text area and the Check, Repair and Next buttons, with their
  /// enabled state and commands bound to the view model.
  /// </summary>
  class MeshRepairPanel0 : MeshRepairWizardPanel
  {
    public MeshRepairPanel0(ViewModels.MeshRepairWizardViewModel dataContext) : base(dataContext)
    {
      InitializeComponent();
    }

    void InitializeComponent()
    {
      var textArea = new TextArea
      {
        ReadOnly = true
      };
      textArea.TextBinding.BindDataContext((ViewModels.MeshRepairWizardViewModel m) => m.TextAreaText);

      var checkButton = new Button { Text = Localization.LocalizeString("Check Mesh", 1216) };
      checkButton.BindDataContext(c => c.Enabled, (ViewModels.MeshRepairWizardViewModel m) => m.CheckButtonEnabled);
      checkButton.Command = ViewModel.CheckMeshCommand;

      var repairButton = new Button { Text = Localization.LocalizeString("Repair Mesh", 1217) };
      repairButton.BindDataContext(c => c.Enabled, (ViewModels.MeshRepairWizardViewModel m) => m.RepairMeshBtnEnabled);
      repairButton.Command = ViewModel.RepairMeshCommand;

      var nextButton = new Button { Text = Localization.LocalizeString("Next", 1218) };
      nextButton.BindDataContext(c => c.Enabled, (ViewModels.MeshRepairWizardViewModel m) => m.NextButtonEnabled);
      nextButton.Command = ViewModel.NextCommand;

      var buttonsView = new StackLayout
      {
        Padding = new Eto.Drawing.Padding(0),
        Spacing = MeshRepairWizardPanel.Spacing
      };

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        buttonsView.HorizontalContentAlignment = HorizontalAlignment.Left;

        buttonsView.Items.Add(
          new TableLayout
          {
            Padding = new Eto.Drawing.Padding(0),
            Rows = {
              new TableRow
              {
                Cells =
                {
                  new TableCell(checkButton, false),
                  new TableCell(repairButton, false),
                }
              }
            }
          });

        buttonsView.Items.Add(new StackLayoutItem(nextButton, false) { HorizontalAlignment = HorizontalAlignment.Right });
      }
      else if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        // use the application's edit box background and text colors on Windows
        textArea.BackgroundColor = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.EditBoxBackground).ToEto();
        textArea.TextColor = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.TextEnabled).ToEto();

        buttonsView.HorizontalContentAlignment = HorizontalAlignment.Stretch;

        buttonsView.Items.Add(checkButton);
        buttonsView.Items.Add(repairButton);
        buttonsView.Items.Add(nextButton);
      }

      var layout = new TableLayout
      {
        Spacing = SpacingSize,
        Rows =
        {
          new TableRow { Cells = { textArea }, ScaleHeight = true }, // text area control
          buttonsView
        }
      };

      Content = layout;
    }
  }
}
