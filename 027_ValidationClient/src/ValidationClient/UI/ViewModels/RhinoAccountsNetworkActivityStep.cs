using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json.Linq;
using Rhino.UI;
using ValidationClient;
using Rhino.Resources;
using ValidationClient.UI.Models;
#if SERVER
using ValidationServer.UI;
#endif

namespace ValidationClient.UI.ViewModels
{
  internal class RhinoAccountsNetworkActivityStep : BaseValidationStep
  {
    CancellationTokenSource cancellationTokenSource;
    ProgressBar progressBar = new ProgressBar { Indeterminate = true };
    Label progressLabel = new Label();
    Label descriptionLabel = new Label();
    LinkButton browserDidntOpenButton = new LinkButton();

    TextArea URLLabel = new TextArea {
      BackgroundColor = new Color(0, 0, 0, 0),
      Visible = false,
      ReadOnly = true,
    };

    public RhinoAccountsNetworkActivityStep(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Rhino.UI.Localization.LocalizeString("Rhino Account", 480);

      progressLabel.TextAlignment = TextAlignment.Center;
      progressLabel.Font = new Font(progressLabel.Font.Family.ToString(), progressLabel.Font.Size + 4, FontStyle.Bold, progressLabel.Font.FontDecoration);

      descriptionLabel.TextAlignment = TextAlignment.Center;

      browserDidntOpenButton.Text = Rhino.UI.Localization.LocalizeString("My Browser Didn't Open...", 481);
      browserDidntOpenButton.Click += BrowserDidntOpen_Click;

      BackButtonText = DefaultBackButtonText;
    }

    private void BrowserDidntOpen_Click(object sender, EventArgs e)
    {
      browserDidntOpenButton.Visible = false;
      URLLabel.Visible = true;
      descriptionLabel.Text = Rhino.UI.Localization.LocalizeString("Copy and paste the link below in your browser:", 483);
    }

    private Task<Uri> AddLicenseRedirectFunc(Uri uri, Tuple<TelteRa.RhinoAccounts.OpenIDConnectToken, TelteRa.RhinoAccounts.OAuth2Token> tokens, CancellationToken cancellationToken)
    {
      Application.Instance.Invoke(() =>
      {
        progressLabel.Text = Rhino.UI.Localization.LocalizeString("Waiting for you to add license...", 484);
        descriptionLabel.Text = Rhino.UI.Localization.LocalizeString("Your web browser opened to help you add a license.", 485);
      });
      var qs = HttpUtility.ParseQueryString(string.Empty);
      qs.Add("controller", "add_licenses");
      if (!string.IsNullOrEmpty(UiModel.License.Data.ProductLicense))
      {
        qs.Add("licenseKeys[]", UiModel.License.Data.ProductLicense);
      }
      else if (UiModel.ExistingLicense.IsValid())
      {
        qs.Add("licenseKeys[]", UiModel.ExistingLicense.Data.ProductLicense);
      }
      qs.Add("productIds[]", UiModel.ZooClientParameters.LicenseGuid.ToString());
      qs.Add("redirectURL", uri.ToString());
      qs.Add("previousLicenseKeys[]", UiModel.Registration.UpgradeCDKey);
      qs.Add("email", UiModel.Registration.EmailAddress);
      var url = $"https://www.vendor.example/licenses?{qs.ToString()}";
      return Task.FromResult(new Uri(url));
    }

    async Task LoginAndAddLicenseAsync(CancellationToken cancelToken)
    {
      try
      {
        var uri = await UiModel.Controller.LoginAndRunRedirectUriActionAsync(AddLicenseRedirectFunc, cancelToken);

        if (uri != null)
        {
          Application.Instance.Invoke(() =>
          {
            progressLabel.Text = Rhino.UI.Localization.LocalizeString("Waiting for you to login...", 482);
            URLLabel.Visible = false;
            browserDidntOpenButton.Visible = true;
          });

          uri = await UiModel.Controller.LoginAndOpenWebUriAsync(uri, cancelToken, x =>
          {
            Application.Instance.Invoke(() =>
            {
              descriptionLabel.Text = x.Item1;
              if (x.Item2 != null) URLLabel.Text = x.Item2;
            });
          });
        }

        Application.Instance.Invoke(() =>
        {
          UiModel.Result = LicenseUiModelResult.CloudZoo;
          Controller.Close();
        });
        return;
      }
      catch (Exception e)
      {
        Application.Instance.Invoke(() =>
        {
          if (Rhino.UI.Dialogs.ShowMessage(e.Message, "", ShowMessageButton.RetryCancel, ShowMessageIcon.Error) == ShowMessageResult.Retry)
          {
            return;
          }

          Controller.Pop();
        });
      }
    }

    public override void OnShown()
    {
      if (cancellationTokenSource != null)
      {
        if (!cancellationTokenSource.IsCancellationRequested)
          cancellationTokenSource.Cancel();
      }

      cancellationTokenSource = new CancellationTokenSource();
      LoginAndAddLicenseAsync(cancellationTokenSource.Token);
    }

    public override bool OnBackButtonClicked()
    {
      cancellationTokenSource.Cancel();
      return true;
    }

    public override Control GetMainContent()
    {
      return new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
          {
            "",
            "",
            progressLabel,
            progressBar,
            descriptionLabel,
            new TableLayout {
              Rows = 
              {
                new TableRow(
                  null,
                  browserDidntOpenButton,
                  null
                )
              }
            },
            URLLabel
          }
      };
    }
  }
}
