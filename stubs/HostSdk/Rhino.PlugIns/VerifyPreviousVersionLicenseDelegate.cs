// Stand-in for the host SDK's upgrade verifier of a product: checks a previous version's key for a licence key.
namespace Rhino.PlugIns
{
  public delegate bool VerifyPreviousVersionLicenseDelegate(string license, string previousVersionLicense, out string errorMessage);
}
