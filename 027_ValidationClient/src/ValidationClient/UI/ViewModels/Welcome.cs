/*
 * First wizard step. It tells the user how many days remain before online validation is required,
 * or that the license is already validated, and its next step is always the email step.
 */
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System;
using ValidationClient.UI.Models;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  class Welcome : BaseValidationStep
  {
    public Welcome(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Welcome to License Validation", 22);

      if (uiModel.License.Data.RequiresOnlineValidation)
      {
        // Days left are truncated and floored at zero. For example, 2.7 days shows 2, while a past
        // deadline and less than one full day both give 0 and the expired wording.
        TimeSpan timeSpan = uiModel.License.Data.OnlineValidationRequiredBefore - Time.NtpDateTimeNow();
        int days = (int)Math.Max(timeSpan.TotalDays, 0);
        if (days == 0)
          Text = string.Format(Localization.LocalizeString("Your license validation grace period has expired.\r\n\r\n{0} requires a valid license to run.", 23), UiModel.License.Product);
        else
          Text = string.Format(Localization.LocalizeString("You have {0} days to validate your license.\r\n\r\n{1} requires a valid license to run.", 24), days, UiModel.License.Product);
        // Only this branch sets the next button text, so an already validated license keeps the
        // base step's value.
        NextButtonText = DefaultNextButtonText;
      }
      else
        Text = Localization.LocalizeString("Your license is already validated.", 431);
    }

    public override Control GetHelpContent()
    {
      return null;
    }

    public override void OnShown()
    {
      base.OnShown();
    }

    public override BaseValidationStep GetNextStep()
    {
      return new EnterEmail(UiModel);
    }
  }
}
