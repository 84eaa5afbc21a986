// Stand-in for the host SDK's licence client interface: the calls the host makes on the licence client it loads.
// Each call that takes verify passes the host's caller object.
namespace Rhino.PlugIns
{
  public interface IZooClientUtilities
  {
    bool Initialize(object verify);

    bool GetLicense(object verify, ZooCommon.ZooClientParameters parameters);

    bool AskUserForLicense(object verify, ZooCommon.ZooClientParameters parameters);

    LicenseStatus[] GetLicenseStatus(object verify);

    bool LoginToCloudZoo();

    bool LogoutOfCloudZoo();
  }
}
