// Stand-in for the host SDK's kinds of licence.
namespace Rhino.PlugIns
{
  public enum LicenseType
  {
    Standalone,
    Network,
    NetworkLoanedOut,
    NetworkCheckedOut,
    CloudZoo,
  }
}
