// Stand-in for the host SDK's licence status: one licence as the licence client reports it.
using System;

namespace Rhino.PlugIns
{
  /// <summary>
  /// Holds only plain settable values; each date is nullable and stays null unless set.
  /// </summary>
  public class LicenseStatus
  {
    public Guid PluginId { get; set; }

    public Guid ProductId { get; set; }

    public ZooCommon.LicenseBuildType BuildType { get; set; }

    public string LicenseTitle { get; set; }

    public string SerialNumber { get; set; }

    public string RegisteredOwner { get; set; }

    public string RegisteredOrganization { get; set; }

    public LicenseType LicenseType { get; set; }

    public DateTime? ExpirationDate { get; set; }

    public DateTime? CheckOutExpirationDate { get; set; }

    public bool CloudZooLeaseIsValid { get; set; }

    public DateTime? CloudZooLeaseExpiration { get; set; }

    public System.Drawing.Icon ProductIcon { get; set; }
  }
}
