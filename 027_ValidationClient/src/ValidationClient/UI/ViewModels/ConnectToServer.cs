/*
 * Probes the network when the step is shown and routes the wizard by the result. HitServers uses
 * one HttpClient to send HEAD requests, first to the licensing ping endpoint and then to two
 * public sites, and stops at the first one that answers OK. A null result pushes
 * ServerNotFoundStep. "online" means the internet is reachable but the licensing service is not,
 * and pushes ValidationServerDown. A server URL is stored on the model, and then the wizard goes
 * to DiscoveryValidateLicense or Registration1 depending on TryNetworkConnectionAgain. The
 * constructor clears the ManualValidationInProgress setting.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Eto.Forms;
using TelteRa.Network;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.ViewModels;

namespace ValidationClient.UI.ViewModels
{
  
  internal class ConnectToServer : BaseValidationStep
  {
    public ConnectToServer(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Connecting to Validation Server", 27);
      Text = Localization.LocalizeString("Please wait...", 28);
      Settings.DeleteSetting("ManualValidationInProgress");
    }

    /// <summary>
    /// Only a 200 status counts as reachable. Any other status, or any exception such as a timeout
    /// or a DNS failure, yields false.
    /// </summary>
    private async Task<bool> IsServerReachable(string url, HttpClient client)
    {
      try
      {
        var request = new HttpRequestMessage(HttpMethod.Head, url);
        var response = await client.SendAsync(request);
        if(response.StatusCode == HttpStatusCode.OK)
          return true;
        return false;
      }
      catch
      {
        return false;
      }
    }
    
    private async Task<string> HitServers()
    {
      using (var client = Proxy.CreateHttpClient())
      {
        // The timeout applies to each probe. With no proxy, three timed-out probes can take about
        // 30 seconds in total; through a proxy they can take about 135.
        var time = 10;
        if (Proxy.RequestIsProxied(@"https://api.licensing.example"))
          time = 45;
        client.Timeout = new TimeSpan(0, 0, time);
        var isReachable = await IsServerReachable(@"https://api.licensing.example/ping", client);
        if (isReachable)
          return @"https://api.licensing.example";
        isReachable = await IsServerReachable(@"http://www.google.com", client);
        if (isReachable)
          return @"online";
        isReachable = await IsServerReachable(@"http://www.baidu.com", client);
        if (isReachable)
          return @"online";
        return null;
      }
    }

    public override async void OnShown()
    {
      // Because OnShown is async void, exceptions raised after this await do not reach the caller.
      string server = await HitServers();
      if (string.IsNullOrEmpty(server))
      {
        Controller.Push(new ServerNotFoundStep(UiModel));
        return;
      }

      if (server == "online")
      {
        Controller.Push(new ValidationServerDown(UiModel));
        return;
      }

      UiModel.ValidationServer = server;
      // The flag is reset in both branches, so a later pass through this step starts from false.
      if (UiModel.TryNetworkConnectionAgain)
      {
        UiModel.TryNetworkConnectionAgain = false;
        Controller.Push(new DiscoveryValidateLicense(UiModel, false));
      }
      else
      {
        UiModel.TryNetworkConnectionAgain = false;
        Controller.Push(new Registration1(UiModel));
      }
    }

    public override Control GetMainContent()
    {
      return new TableLayout(
        new TableRow(new Label { Text = Text, TextAlignment = Eto.Forms.TextAlignment.Center }),
        null,
        new ProgressBar { Indeterminate = true }
      );
    }

    public override BaseValidationStep GetNextStep()
    {
      // This returns Registration1 unconditionally, while OnShown may push a different step.
      return new Registration1(UiModel);
    }
  }
}
