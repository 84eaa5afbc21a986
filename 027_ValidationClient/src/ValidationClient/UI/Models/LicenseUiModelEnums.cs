namespace ValidationClient.UI.Models
{
  /// <summary>
  /// How the licence wizard ended. The names the licence manager acts on stand for the same
  /// outcomes as the ones the wizard's steps set.
  /// </summary>
  public enum LicenseUiModelResult
  {
    Undefined,
    None = Undefined,
    /// <summary>A key was entered: a licence of this computer, validated next.</summary>
    Standalone,
    UseDiscovery = Standalone,
    /// <summary>A cloud licence of the user's account.</summary>
    CloudZoo,
    UseCloudZoo = CloudZoo,
    /// <summary>A licence of the LAN licence server, found automatically.</summary>
    ZooAutoDetect,
    UseLanZoo = ZooAutoDetect,
    Network = ZooAutoDetect,
    /// <summary>A licence of the LAN licence server the user named.</summary>
    ZooManualDetect,
    UseZooLan = ZooManualDetect,
    ZooServer = ZooManualDetect,
    /// <summary>The key stays, without its validation.</summary>
    StandaloneRemoveValidation,
    UseRhinoHubPackage = StandaloneRemoveValidation,
    /// <summary>The licence is removed and the user signed out.</summary>
    RemoveAndLogout,
    ReloadLicense = RemoveAndLogout,
    /// <summary>The change of key was abandoned: the existing licence stays.</summary>
    AbortManualKeyChange,
    ReplaceExistingLicense = AbortManualKeyChange,
  }

  /// <summary>
  /// Error codes of the validation service, and the client's own for a reply it can't use.
  /// </summary>
  public enum ValidationStatus
  {
    InvalidResponse = 900,
    ProductUpgradeRequired = 901,
    InvalidUserName = 902,
    EvaluationEmailNeeded = 903,
    EvaluationCodeNotFound = 904,
    ServerEvaluationCodeApiDisabled = 905,
    RhinoLicensedToOtherDevice = 906,
    RhinoRequiresZooAdminLogin = 907,
    RhinoLicensedToOtherDeviceCanUse = 908,
  }

  /// <summary>
  /// How the LAN licence server is found: the Set Zoo Server page lists each member as a choice.
  /// </summary>
  public enum ZooDetectionMethod
  {
    Automatic,
    Manual,
  }

  /// <summary>
  /// True when the LAN licence server of that name answers.
  /// </summary>
  public delegate bool CanPingZooServerDelegate(string hostName);
}
