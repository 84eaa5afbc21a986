// Stand-in for the host SDK's licence calls: handed on to the licence client the host loaded, with the host's caller
// object; with no licence client loaded every call answers no.
namespace Rhino.PlugIns
{
  public static class LicenseUtils
  {
    /// <summary>The licence client; the host program sets it when it loads one.</summary>
    internal static IZooClientUtilities ZooClient;

    /// <summary>The object the host passes as its caller.</summary>
    internal static readonly object Verify = new object();

    public static LicenseStatus[] GetLicenseStatus() => ZooClient?.GetLicenseStatus(Verify);

    public static bool LoginToCloudZoo() => ZooClient?.LoginToCloudZoo() ?? false;

    public static bool LogoutOfCloudZoo() => ZooClient?.LogoutOfCloudZoo() ?? false;
  }
}
