using ValidationClient.UI.Models;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Views;
using static ZooCommon.ZooClientSettings;
#if SERVER
using ValidationServer.UI;
#endif

namespace ValidationClient.UI.ViewModels
{
  class SetZooServer : BaseValidationStep
  {
    public SetZooServer(LicenseUiModel uiModel) : base(uiModel)
    {
      uiModel.ShowDiscoveryUseLanZoo = false;
      this.AgreesToEula = true;
      this.ShowDiscoveryModeOptions = true;

      Title = Localization.LocalizeString("Set Zoo Server", 425);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;

      if (uiModel.ShowDiscoveryUseLanZoo)
      {
        uiModel.Registration.EmailAddress = string.Empty;
        uiModel.Registration.ConfirmEmailAddress = string.Empty;
      }
    }

    public override Control GetMainContent()
    {
      return new SetZooServerView(this);
    }

    public override void OnLinkClicked()
    {
      UiModel.SkipRegistration = true;
      Controller.Push(new SelectLicense(UiModel));
    }

    public override bool OnNextButtonClicked()
    {
      if (!Validate())
      {
        return false;
      }

      if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Automatic)
      {
        UiModel.Result = LicenseUiModelResult.ZooAutoDetect;

      }
      else if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Manual)
      {
        UiModel.Result = LicenseUiModelResult.ZooManualDetect;
      }

      Controller.Close();
      return true;
    }

    public bool Validate()
    {
      string hostName = "";
      string err;

      if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Automatic)
      {
        hostName = DefaultHostName();

        if (string.IsNullOrEmpty(hostName))
        {
          string msg = Localization.LocalizeString("Unable to detect Zoo server automatically.", 180);
          Dialogs.MessageBoxWarning(UiModel.Controller, msg);
          UiModel.ZooDetectionMethod = ZooDetectionMethod.Manual;
          return false;
        }
      }
      else
      {
        string zooServerName = UiModel.ZooServerName?.Trim();

        if (string.IsNullOrEmpty(zooServerName))
        {
          Dialogs.MessageBoxWarning(UiModel.Controller, Localization.LocalizeString("Please enter the host name or IP address of your Zoo server.", 430));
          return false;
        }

        hostName = LookupHostName(zooServerName);

        if (string.IsNullOrEmpty(hostName))
        {
          string msg = string.Format(Localization.LocalizeString("Unable to find the Zoo server \"{0}\".", 181), zooServerName);
          Dialogs.MessageBoxWarning(UiModel.Controller, msg);
          return false;
        }
      }

      err = Localization.LocalizeString("CanPingZooServer delegate not implemented.", 150);

      if (UiModel.CanPingZooServer != null)
      {
        if (UiModel.CanPingZooServer(hostName))
        {
          if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Manual)
          {
            SetZooServerName(UiModel.ZooServerName);
            WriteZooServerKey(UiModel.ZooServerName);
          }
          else
          {
            SetZooServerName("");
            RemoveZooServerKey();
          }

          return true;
        }
        else
        {
          if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Automatic)
          {
            err = Localization.LocalizeString("Connectivity test with Zoo server failed.", 184);
          }
          else
          {
            err = string.Format(Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" failed.", 185), UiModel.ZooServerName);
          }
        }
      }

      Dialogs.MessageBoxWarning(UiModel.Controller, err);
      return false;
    }
  }
}
