/*
 * Shows a text box bound two-way to the license's validation code, plus a link that abandons
 * manual validation and restarts the wizard.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  public class EnterValidationCodeView : Panel
  {
    private EnterValidationCode m_step;

    internal EnterValidationCodeView(EnterValidationCode step)
    {
      m_step = step;

      var orRestartTheValidationWizardAutomatically = new WrappingLinkLabel
      {
        Text = Localization.LocalizeString("Or, restart this validation wizard.", 426)
      };
      orRestartTheValidationWizardAutomatically.Click += onGetValidationCodeAutomatically;

      var validateLink = new WrappingLinkLabel
      {
        Text = "https://www.product.example/validate"
      };

      // A height of -1 lets the box keep its natural height while the width is fixed at 280.
      var codeTextBox = new TextBox { Size = new Size(280, -1) };
      // Two-way, so a code already in UiModel shows up and edits go straight back into it.
      codeTextBox.TextBinding.BindDataContext((EnterValidationCode r) => r.UiModel.License.Data.ValidationCode, (r, val) => r.UiModel.License.Data.ValidationCode = val, mode: DualBindingMode.TwoWay);

      validateLink.Click += (object sender, System.EventArgs e) => Application.Instance.Open(validateLink.Text);

      var inputBox = new TableLayout
      {
        Rows =
        {
          TableLayout.AutoSized(codeTextBox, centered: true),
          TableLayout.AutoSized(orRestartTheValidationWizardAutomatically, new Padding(30), true),
          null
        }
      };

      Content = new TableLayout
      {
        Rows =
        {
          inputBox,
        }
      };
    }

    void onGetValidationCodeAutomatically(object sender, System.EventArgs e)
    {
      // Clearing this setting means ErrorView no longer reports a manual validation in progress.
      Settings.DeleteSetting("ManualValidationInProgress");
      // Restarts through ConnectToServer when Rhino allows internet access, otherwise through
      // ValidateManually, both sharing the same UiModel.
      if (RhinoApp.IsInternetAccessAllowed)
        m_step.Controller.Push(new ConnectToServer(m_step.UiModel));
      else
        m_step.Controller.Push(new ValidateManually(m_step.UiModel));
    }
  }
}
