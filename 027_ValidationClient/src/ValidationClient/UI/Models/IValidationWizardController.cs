using System;
using System.Threading;
using System.Threading.Tasks;
using TelteRa.RhinoAccounts;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Models
{
  /// <summary>
  /// The wizard window as its steps drive it.
  /// </summary>
  internal interface IValidationWizardController
  {
    void Push(BaseValidationStep step);
    void Pop();
    void Close();
    void Hide();
    Eto.Forms.Control MainContent { get; }

    /// <summary>
    /// Signs in, then sends the browser to the address redirectUriFn makes and waits for it to come
    /// back; returns that address.
    /// </summary>
    Task<Uri> LoginAndRunRedirectUriActionAsync(Func<Uri, Tuple<OpenIDConnectToken, OAuth2Token>, CancellationToken, Task<Uri>> redirectUriFn, CancellationToken cancelToken);

    /// <summary>
    /// Signs in with the browser sent to uri afterwards, reporting progress (text, sign-in address).
    /// </summary>
    Task<Uri> LoginAndOpenWebUriAsync(Uri uri, CancellationToken cancelToken, Action<Tuple<string, string>> progress);
  }
}
