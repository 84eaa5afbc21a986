/*
 * Asks the user whether to tie the license to an account or keep it on this computer. The account
 * button pushes a network step. The single-computer button may ask for confirmation, then saves
 * the registration, marks the result Standalone and closes the wizard.
 */
#pragma warning disable 1591

using Eto.Forms;
using Eto.Drawing;
using System;
using Rhino.UI;
using System.Diagnostics;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using Rhino;
using Button = Eto.Forms.Button;

namespace ValidationClient.UI.Views
{
  class OfferRhinoAccountView : Panel
  {
    OfferRhinoAccount m_step;

    public OfferRhinoAccountView(OfferRhinoAccount step)
    {
      m_step = step;

      var layout = new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Spacing = 10
      };

      // Two empty items push the prompt down from the top of the panel.
      layout.Items.Add("");
      layout.Items.Add("");
      layout.Items.Add(Localization.LocalizeString("To use your license anywhere:", 488));

      var loginButton = new Button
      {
        Text = Localization.LocalizeString("Add To Your Rhino Account", 490)
      };
      loginButton.Click += LoginButton_Click;
      layout.Items.Add(new StackLayoutItem(loginButton, HorizontalAlignment.Center));
      layout.Items.Add(Localization.LocalizeString("or", 44));

      var singlecomputerbutton = new Button
      {
        Text = Localization.LocalizeString("Use Only on This Computer", 504)
      };
      singlecomputerbutton.Click += SingleComputerButton_Click;
      layout.Items.Add(singlecomputerbutton);

      var learnMoreLabel = new WrappingLinkLabel
      {
        Text = Localization.LocalizeString("Help me decide...", 489),
      };
      learnMoreLabel.Click += LearnMoreLink_Click;

      layout.Items.Add(learnMoreLabel);

      Content = layout;
    }


    private void SingleComputerButton_Click(object sender, EventArgs e)
    {
      // The null-conditional chain makes any missing link compare false, so the confirmation is
      // skipped and the flow goes on.
      if (m_step?.UiModel?.License?.Data?.LicenseCount == 1)
      {
        // RH-58703 - The license_count server setting will always return 1
        // if we know it does not support multiple machines. Show a confirmation dialog. 
        var res = MessageBox.Show((m_step.Controller as Dialog),
          Localization.LocalizeString(
            "To use this license on another computer in the future, " +
            "you will first need to remove it from this computer.\r\n\r\n" +
            "Are you sure you want to use your license only on this computer?", 478),
          Localization.LocalizeString("This computer only?", 479),
          MessageBoxButtons.YesNo, MessageBoxType.Warning, MessageBoxDefaultButton.Default);

        // Any answer other than Yes leaves the view open with nothing saved.
        if (DialogResult.Yes != res)
          return;
      }
      // Without a UiModel nothing can be saved or flagged, so the click does nothing.
      if (m_step?.UiModel == null) return;
      m_step.UiModel.Registration.Save();
      // Result records the single-computer choice in the shared model before the controller
      // closes.
      m_step.UiModel.Result = LicenseUiModelResult.Standalone;
      m_step?.Controller.Close();
    }

    void LearnMoreLink_Click(object sender, EventArgs e)
    {
      Process.Start("https://www.product.example/go/about-rhino-accounts");
    }

    /// <summary>
    /// Same save, Standalone result and close as the single-computer button, but with no
    /// license-count check or confirmation.
    /// </summary>
    void ThisComputerOnlyLabel_Click(object sender, EventArgs e)
    {
      m_step.UiModel.Registration.Save();
      m_step.UiModel.Result = LicenseUiModelResult.Standalone;
      m_step.Controller.Close();
    }

    private void LoginButton_Click(object sender, EventArgs e)
    {
      // Hands the same UiModel to the account network step instead of closing.
      m_step.Controller.Push(new RhinoAccountsNetworkActivityStep(m_step.UiModel));
    }

  }
}
#pragma warning restore 1591
