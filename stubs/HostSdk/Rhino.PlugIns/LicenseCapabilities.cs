// Stand-in for the host SDK's licence capabilities of a product.
namespace Rhino.PlugIns
{
  [System.Flags]
  public enum LicenseCapabilities
  {
    NoCapabilities = 0,
    CanBePurchased = 1,
    CanBeSpecified = 2,
    CanBeEvaluated = 4,
    EvaluationIsExpired = 8,
    SupportsRhinoAccounts = 16,
    SupportsStandalone = 32,
    SupportsZooPerUser = 64,
    SupportsZooPerCore = 128,
    SupportsLicenseDiscovery = 256,
  }
}
