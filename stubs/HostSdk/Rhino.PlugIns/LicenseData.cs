// Stand-in for the host SDK's licence data: what a product's key verifier says a key stands for.
using System;

namespace Rhino.PlugIns
{
  public class LicenseData
  {
    public string ProductLicense { get; set; }

    public string SerialNumber { get; set; }

    public string LicenseTitle { get; set; }

    public int LicenseCount { get; set; } = 1;

    public ZooCommon.LicenseBuildType BuildType { get; set; } = ZooCommon.LicenseBuildType.Release;

    public DateTime? DateToExpire { get; set; }

    public bool LicenseExpires => DateToExpire.HasValue;

    public bool RequiresOnlineValidation { get; set; }

    public bool IsUpgradeFromPreviousVersion { get; set; }

    public System.Drawing.Icon ProductIcon { get; set; }

    public string ErrorMessage { get; set; }

    /// <summary>Key, serial number and title given, a count of at least one, and not expired unless that is ignored.</summary>
    public bool IsValid(bool ignoreExpirationDate)
    {
      return !string.IsNullOrEmpty(ProductLicense) && !string.IsNullOrEmpty(SerialNumber) && !string.IsNullOrEmpty(LicenseTitle) && LicenseCount >= 1
        && (ignoreExpirationDate || !DateToExpire.HasValue || DateToExpire.Value > DateTime.UtcNow);
    }
  }
}
