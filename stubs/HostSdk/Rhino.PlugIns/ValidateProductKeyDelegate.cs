// Stand-in for the host SDK's key verifier of a product: checks a licence key (and its validation code) and
// describes the licence it stands for.
namespace Rhino.PlugIns
{
  public delegate ValidateResult ValidateProductKeyDelegate(string licenseKey, string validationCode, System.DateTime validationCodeInstallDate, bool gracePeriodExpired, out LicenseData licenseData);
}
