/*
 * Serializable pair of a license header and a license status, valid only when both parts are
 * valid. IExtensibleDataObject lets unknown data contract members survive a round trip.
 */
using System.Runtime.Serialization;
using Rhino.PlugIns;
using Rhino.Runtime;
using Newtonsoft.Json;

namespace ZooCommon
{
  [DataContract]
  public class ZooAdminStatus : IExtensibleDataObject
  {
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public ZooLicenseHeader LicenseHeader { get; set; }

    [DataMember]
    public ZooLicenseStatus LicenseStatus { get; set; }

    public ZooAdminStatus()
    {
      LicenseHeader = new ZooLicenseHeader();
      LicenseStatus = new ZooLicenseStatus();
      Initialize();
    }

    public void Initialize()
    {
      LicenseHeader.Initialize();
      LicenseStatus.Initialize();
    }

    /// <summary>
    /// Checks the header first and checks the status only if the header passes. Any exception from
    /// either part counts as invalid.
    /// </summary>
    public bool IsValid()
    {
      bool valid = false;
      try
      {
        valid = LicenseHeader.IsValid();
        if (valid)
          valid = LicenseStatus.IsValid();
      }
      catch
      {
        valid = false;
      }
      return valid;
    }
  }
}
