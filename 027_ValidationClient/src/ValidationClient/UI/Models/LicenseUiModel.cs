using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using EtoUI.Model;
using TelteRa.RhinoAccounts;
using Rhino;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Rhino.Runtime;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ZooCommon;
using Eto.Forms;

namespace ValidationClient.UI.Models
{
  /// <summary>
  /// Represents view model data. 
  /// ViewModel.RaisePropertyChanged events bound to this class are used by the parent progam to know when a license validation has executed or not.
  /// </summary>
  public class LicenseUiModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Never null after construction: the two-argument constructor swaps a null license for a fresh
    /// one, so SetLicenseData and the menu commands can dereference License.Header and License.Data
    /// directly.
    /// </summary>
    public ZooLicense License { get; set; } = new ZooLicense();
    
    private EtoUI.Model.Registration registration;
    private EtoUI.Model.DbContext context;
    private ZooDetectionMethod m_ZooDetectionMethod;
    public bool ShowEulaAgreements { get; set; } = true;

    public LicenseUiModel(ZooClientParameters parameters) : this(parameters, null)
    {
    }

    public LicenseUiModel(ZooClientParameters parameters, ZooLicense license)
    {
      ZooClientParameters = parameters;
      if (license == null)
        License = new ZooLicense();
      else
        License = license;
    }

    public ZooClientParameters ZooClientParameters { get; private set; }
    public Control ParentWindow { get; set; }
    public string ZooServerName { get; set; }
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged on every assignment, even when the value is unchanged, so listeners
    /// see each set.
    /// </summary>
    public ZooDetectionMethod ZooDetectionMethod
    {
      get { return m_ZooDetectionMethod; }
      set {
        m_ZooDetectionMethod = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ZooDetectionMethod)));
      }
    }

    public CanPingZooServerDelegate CanPingZooServer;
    /// <summary>
    /// Optional initial step which is shown first in the wizard. This should either be a ValidationStep, or related to it e.g., Welcome.
    /// Alternatively, InitialErrorMessage may be provided.
    /// </summary>
    public object InitialStep { get; set; }

    /// <summary>
    /// String matching the raw header line read from the license file.
    /// </summary>
    public string RawHeader { get; set; }
    public LicenseDiscoveryUserParameters UserParameters { get; set; }
    /// <summary>
    /// Existing license details, if any.
    /// </summary>
    public ZooLicense ExistingLicense { get; set; }
    /// <summary>
    /// Only validate the signature of the existing license to see if it's valid
    /// </summary>
    public bool ValidateOffline { get; set; }
    /// <summary>
    /// An optional initial error message which is displayed on the first step. This should only be provided if an InitialStep is not provided.
    /// </summary>
    public string InitialErrorMessage { get; set; }
    /// <summary>
    /// Offline validate the license and write it to a file at some predetermined location.
    /// </summary>
    public bool SaveLicenseToFile { get; set; }
    /// <summary>
    /// Skip registration parameters.
    /// </summary>
    public bool SkipRegistration { get; set; }
    /// <summary>
    /// Don't ask the user to try again from the control connectivity page if the current error message is network related
    /// </summary>
    public bool TryNetworkConnectionAgain { get; set; }
    /// <summary>
    /// Is this license validation process started from the GUI, or from command-line?
    /// </summary>
    public bool CalledFromZoo { get; set; }
    public ValidationStatus? ExitCode { get; set; }
    /// <summary>
    /// The locale to send along when making network calls. This is translated into Accept-Language HTTP header.
    /// </summary>
    public uint Locale { get; set; }
    /// <summary>
    /// Proxy used during HTTP calls. If not set, we use the default proxy.
    /// </summary>
    public IWebProxy Proxy { get; set; }

    /// <summary>
    /// Created lazily on first read and reused after that, so every step sharing this model sees
    /// the same context.
    /// </summary>
    public DbContext DbContext
    {
      get { return context ?? (context = new DbContext()); }
    }

    /// <summary>
    /// The validation server to connect to.
    /// </summary>
    public string ValidationServer { get; set; }

    /// <summary>
    /// This should be derived automatically from the ValidationServer.
    /// </summary>
    public string PingUrl
    {
      // Plain concatenation: a ValidationServer ending in "/" yields a double slash, and a null
      // server yields just "/ping".
      get
      {
        return ValidationServer + "/ping";
      }
    }

    /// <summary>
    /// This should be derived automatically from the ValidationServer.
    /// </summary>
    public string ValidationUrl
    {
      get
      {
        return ValidationServer + "/license/validate";
      }
    }

    /// <summary>
    /// Skip LAN zoo and cloud zoo discovery.
    /// </summary>
    public bool SkipLicenseDiscovery { get; set; }

    /// <summary>
    /// Skip login prompt.
    /// </summary>
    public bool SkipLoginPrompt { get; set; }

    /// <summary>
    /// Gets the email address of the logged in user.
    /// </summary>
    public Func<string> GetCloudZooLoggedInUserName { get; set; }
    /// <summary>
    /// Logs the user out from Cloud Zoo.
    /// </summary>
    public Func<bool> CloudZooLogoutAction { get; set; }

    public Func<CancellationToken, IProgress<Tuple<string, string>>, Task> CloudZooLoginAsync { get; set; }
    public Func<CancellationToken, IProgress<Tuple<string,string>>, Func<Uri,Tuple<OpenIDConnectToken,OAuth2Token>,CancellationToken,Task<Uri>>, bool, Task> CloudZooLoginAsyncWithRedirect { get; set; }

    /// <summary>
    /// Include a "New Email and Key" step
    /// </summary>
    public bool ChangeLicense { get; set; }
    /// <summary>
    /// Has the view model shown "New Email and Key" step?
    /// </summary>
    public bool ChangeLicenseShown { get; set; }

    /// <summary>
    /// Only allow single-computer licenses while changing license key
    /// </summary>
    public bool ViewerModeOnly { get; set; }

    /// <summary>
    /// Start license discovery on network step if set to true.
    /// </summary>
    public bool StartDiscoveryAtNetworkStep { get; set; }

    /// <summary>
    /// Should override to ChangeLicenseReturnOldLicenseValidationOnSuccess    
    /// </summary>
    public bool ChangeLicenseReturnOldLicenseValidationOnSuccess { get; set; }

    public bool ShowDiscoveryUseLanZoo { get; set; }
    public bool ShowDiscoveryEnterKey { get; set; }

    public bool ShowRemoveLicenseButton { get; set; }

    public bool ChangeLicenseFloatLicense { get; set; }
    /// <summary>
    /// Offers only CloudZoo by default.
    /// </summary>
    public bool OfferCloudZooOnly { get; set; }

    public LicenseDiscoveryStatus LicenseDiscoveryStatus { get; set; }

    internal string ErrorMessage { get; set; }

    /// <summary>
    /// Lazily created and shared with every step through BaseValidationStep.Registration, so an
    /// email typed on one step is visible to the others.
    /// </summary>
    public Registration Registration
    {
      get { return registration ?? (registration = new Registration()); }
    }

    internal IValidationWizardController Controller { get; set; }

    public LicenseUiModelResult Result { get; set; }

    /// <summary>
    /// Copies only the listed fields; DateToExpire is left untouched when the license does not
    /// expire, so an earlier value survives.
    /// </summary>
    public void SetLicenseData(LicenseData licenseData)
    {
      License.Header.BuildType = licenseData.BuildType;

      if (licenseData.LicenseExpires)
        License.Data.DateToExpire = licenseData.DateToExpire;
      ErrorMessage = licenseData.ErrorMessage;
      License.Data.IsUpgradeFromPreviousVersion = licenseData.IsUpgradeFromPreviousVersion;
      License.Data.LicenseCount = licenseData.LicenseCount;
      License.Data.LicenseTitle = licenseData.LicenseTitle;
      License.Data.ProductIcon = licenseData.ProductIcon;
      License.Data.ProductLicense = licenseData.ProductLicense;
      License.Data.RequiresOnlineValidation = licenseData.RequiresOnlineValidation;
      License.Data.SerialNumber = licenseData.SerialNumber;
    }

    /// <summary>
    /// Precedence: an explicit InitialStep wins, then InitialErrorMessage, then a pending manual
    /// validation, then Welcome.
    /// </summary>
    internal BaseValidationStep GetInitialStep()
    {
      // A non-step InitialStep (wrong type) is ignored rather than rejected, and the checks below
      // run instead.
      var step = InitialStep as BaseValidationStep;
      if (step != null)
        return step;

      if (!string.IsNullOrWhiteSpace(InitialErrorMessage))
        return new ErrorStep(this, InitialErrorMessage, ErrorStep.DefaultSupportContact);

      // Resume manual validation, if a manual validation is already in progress
      if (!string.IsNullOrWhiteSpace(Settings.GetSetting("ManualValidationInProgress")))
      {
        // ValidateManually is pushed beneath the returned step so that going back from
        // EnterValidationCode lands on it; Controller must be set before this is called.
        Controller.Push(new ValidateManually(this));
        return new EnterValidationCode(this);
      }

      return new Welcome(this);
    }
  }
}
