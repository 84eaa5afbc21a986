// Stand-in for the host SDK's icon resource names.
namespace Rhino.Resources
{
  public static class ResourceIds
  {
    public const string StartDebuggingIco = "StartDebuggingIco";

    public const string NotificationsDefaultPanelIco = "NotificationsDefaultPanelIco";

    public const string NotificationsInfoPanelIco = "NotificationsInfoPanelIco";

    public const string NotificationsWarningPanelIco = "NotificationsWarningPanelIco";

    public const string NotificationsSeriousPanelIco = "NotificationsSeriousPanelIco";

    public const string NamedSelectionsIco = "NamedSelectionsIco";

    public const string HelpPng = "HelpPng";

    public const string CopyGrayPng = "CopyGrayPng";

    public const string CopyPng = "CopyPng";

    public const string DeleteGrayPng = "DeleteGrayPng";

    public const string DeletePng = "DeletePng";

    public const string ExportPng = "ExportPng";

    public const string GearGrayPng = "GearGrayPng";

    public const string GearWhitePng = "GearWhitePng";

    public const string ImportPng = "ImportPng";

    public const string LayerStateManagerIco = "LayerStateManagerIco";

    public const string LayerstatePng = "LayerstatePng";

    public const string LayoutPng = "LayoutPng";

    public const string NewPng = "NewPng";

    public const string PluginSortDownGrayPng = "PluginSortDownGrayPng";

    public const string PluginSortDownPng = "PluginSortDownPng";

    public const string PluginSortUpGrayPng = "PluginSortUpGrayPng";

    public const string PluginSortUpPng = "PluginSortUpPng";

    public const string PrintPng = "PrintPng";

    public const string RestoreGrayPng = "RestoreGrayPng";

    public const string RestorePng = "RestorePng";

    public const string NamedSelectionsObjectPng = "NamedSelectionsObjectPng";

    public const string StartWithoutDebugingIco = "StartWithoutDebugingIco";

    public const string LicenseDiscovery_anotherKeyPng = "LicenseDiscovery_anotherKeyPng";

    public const string LicenseDiscovery_assignToAccountPng = "LicenseDiscovery_assignToAccountPng";

    public const string LicenseDiscovery_assignToComputerPng = "LicenseDiscovery_assignToComputerPng";

    public const string LicenseDiscovery_emailIconPng = "LicenseDiscovery_emailIconPng";

    public const string LicenseDiscovery_emailPng = "LicenseDiscovery_emailPng";

    public const string LicenseDiscovery_enterAnotherKey2xPng = "LicenseDiscovery_enterAnotherKey2xPng";

    public const string LicenseDiscovery_enterLicenseKeyPng = "LicenseDiscovery_enterLicenseKeyPng";

    public const string LicenseDiscovery_enterPreviousLicenseKeyPng = "LicenseDiscovery_enterPreviousLicenseKeyPng";

    public const string LicenseDiscovery_errorIconPng = "LicenseDiscovery_errorIconPng";

    public const string LicenseDiscovery_genericErrorIconPng = "LicenseDiscovery_genericErrorIconPng";

    public const string LicenseDiscovery_licenseFoundPng = "LicenseDiscovery_licenseFoundPng";

    public const string LicenseDiscovery_licenseInUsePng = "LicenseDiscovery_licenseInUsePng";

    public const string LicenseDiscovery_loginPng = "LicenseDiscovery_loginPng";

    public const string LicenseDiscovery_logoutPng = "LicenseDiscovery_logoutPng";

    public const string LicenseDiscovery_notFoundPng = "LicenseDiscovery_notFoundPng";

    public const string LicenseDiscovery_previousLicenseArrowPng = "LicenseDiscovery_previousLicenseArrowPng";

    public const string LicenseDiscovery_readyToAssignPng = "LicenseDiscovery_readyToAssignPng";

    public const string LicenseDiscovery_readyToMovePng = "LicenseDiscovery_readyToMovePng";

    public const string LicenseDiscovery_readyToValidatePng = "LicenseDiscovery_readyToValidatePng";

    public const string LicenseDiscovery_removeLicenseKeyPng = "LicenseDiscovery_removeLicenseKeyPng";

    public const string LicenseDiscovery_searchingPng = "LicenseDiscovery_searchingPng";

    public const string LicenseDiscovery_sendemailPng = "LicenseDiscovery_sendemailPng";

    public const string LicenseDiscovery_validationSuccessPng = "LicenseDiscovery_validationSuccessPng";

    public const string LicenseDiscovery_wrongEmailPng = "LicenseDiscovery_wrongEmailPng";

    public const string LicenseDiscovery_zooIconPng = "LicenseDiscovery_zooIconPng";

    public const string LicenseDiscovery_zooPng = "LicenseDiscovery_zooPng";

    public const string QuestionPng = "QuestionPng";

    public const string BoxEditIco = "BoxEditIco";

    public const string DraftAngleDarkPng = "DraftAngleDarkPng";

    public const string DraftAnglePng = "DraftAnglePng";

    public const string MeshRepairIco = "MeshRepairIco";

    public const string MoveUVNIco = "MoveUVNIco";

    public const string PointDeviationIco = "PointDeviationIco";

    public const string TextFunctionPng = "TextFunctionPng";
  }
}
