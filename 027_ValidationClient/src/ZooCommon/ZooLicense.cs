namespace ZooCommon
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Runtime.Serialization;

  /// <summary>
  /// A licence as the client keeps it: the header naming product and build, the data the product's
  /// verifier filled in, where it comes from, and for a LAN licence its state on the server. Licence
  /// files hold it as DataContract XML, encrypted or clear (ZooLicenseHelper).
  /// </summary>
  [DataContract]
  public class ZooLicense : IExtensibleDataObject
  {
    /// <summary>
    /// Raised after a licence file was written.
    /// </summary>
    public static event EventHandler LicenseWriteSuccess;

    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public ZooLicenseHeader Header { get; set; }

    [DataMember]
    public ZooLicenseData Data { get; set; }

    [DataMember]
    public ZooLicenseStatus Status { get; set; }

    [DataMember]
    public LicenseNodeType NodeType { get; set; }

    /// <summary>
    /// The computer the licence is installed on.
    /// </summary>
    [DataMember]
    public string Owner { get; set; }

    public ZooLicense()
    {
      Initialize();
    }

    public ZooLicense(ZooLicense src)
    {
      Initialize();
      Create(src);
    }

    public bool Create(ZooLicense src)
    {
      if (null == src)
        return false;
      Header = new ZooLicenseHeader(src.Header);
      Data = new ZooLicenseData(src.Data);
      Status = new ZooLicenseStatus(src.Status);
      NodeType = src.NodeType;
      Owner = src.Owner;
      ExtensionData = src.ExtensionData;
      return true;
    }

    public void Initialize()
    {
      Header = new ZooLicenseHeader();
      Data = new ZooLicenseData();
      Status = new ZooLicenseStatus();
      NodeType = LicenseNodeType.Standalone;
      Owner = string.Empty;
    }

    /// <summary>
    /// The header must name plug-in, licence and product; a key or LAN licence also needs complete
    /// data, while a cloud licence's data only describes its lease.
    /// </summary>
    public bool IsValid()
    {
      return null != Header && null != Data && null != Status && Header.IsValid() && Status.IsValid()
        && (NodeType == LicenseNodeType.CloudZoo || Data.IsValid());
    }

    public static bool IsNotValid(ZooLicense license)
    {
      return null == license || !license.IsValid();
    }

    public bool IsStandalone() => NodeType == LicenseNodeType.Standalone;

    public bool IsCloudZoo() => NodeType == LicenseNodeType.CloudZoo;

    /// <summary>
    /// A LAN licence not yet in use here.
    /// </summary>
    public bool IsNetwork() => NodeType == LicenseNodeType.Network && Status.StateType == LicenseStateType.Available;

    public bool IsNetworkLoanedOut() => NodeType == LicenseNodeType.Network && Status.StateType == LicenseStateType.LoanedOut;

    public bool IsNetworkCheckedOut() => NodeType == LicenseNodeType.Network && Status.StateType == LicenseStateType.CheckedOut;

    /// <summary>
    /// True once a licence that must be validated online has no validation code and its grace
    /// period ended before now.
    /// </summary>
    public bool IsLicenseValidationGracePeriodExpired(DateTime now)
    {
      return Data.RequiresOnlineValidation && string.IsNullOrEmpty(Data.ValidationCode) && Data.OnlineValidationRequiredBefore < now;
    }

    public string Product => Data.LicenseTitle;

    public string SerialNo => Data.SerialNumber;

    public string Type => NodeType.ToString();

    public string Computer => Status.Sessions?.FirstOrDefault()?.ComputerName ?? string.Empty;

    public string User => Status.Sessions?.FirstOrDefault()?.UserName ?? string.Empty;

    /// <summary>
    /// Writes the licence file of this computer, encrypted with its key: a checked-out LAN licence
    /// to its check-out file, any other to the licence file.
    /// </summary>
    public bool Write()
    {
      var filename = IsNetworkCheckedOut() ? ZooClientSettings.LicenseCheckoutPath(Header) : ZooClientSettings.LicensePath(Header, false, true);
      if (!ZooLicenseHelper.WriteEncryptedFile(this, filename, false))
        return false;
      LicenseWriteSuccess?.Invoke(this, EventArgs.Empty);
      return true;
    }

    /// <summary>
    /// Reads a licence file encrypted with the user's (bUser) or this computer's key, or a clear one;
    /// null when it holds no valid licence.
    /// </summary>
    public static ZooLicense ReadFile(string filename, bool bUser)
    {
      return ZooLicenseHelper.ReadEncryptedFile(filename, bUser) ?? ZooLicenseHelper.ReadClearFile(filename);
    }

    public static bool FileExists(string filename)
    {
      return !string.IsNullOrEmpty(filename) && File.Exists(filename);
    }

    public static bool Delete(string filename)
    {
      try
      {
        if (!FileExists(filename))
          return false;
        File.Delete(filename);
        return true;
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        Log.Message("ZooLicense::Delete failed: ", e.Message);
        return false;
      }
    }
  }
}
