/*
 * Holds the serializable body of a license: its checkout string, serial number, title, count,
 * dates, registration details and capabilities, plus a product icon that is not serialized. The
 * constructors call Initialize to set defaults and then Create to copy every field from another
 * instance. IsValid requires the key text fields, a count of at least one and a DateAdded, and the
 * expiry helpers give an answer only for valid data. Equality compares serial number, title and
 * count, ignoring case, while ordering compares serial number, checkout string and count.
 */
namespace ZooCommon
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Runtime.Serialization;

  [DataContractAttribute]
  public class ZooLicenseData : IExtensibleDataObject, IComparable
  {
    ///////////////////////////////////////////////////////////////////////////
    // Private data members

    Icon m_product_icon;

    ///////////////////////////////////////////////////////////////////////////
    // Public data members

    public ExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// License checkout string.
    /// </summary>
    [DataMemberAttribute]
    public string ProductLicense { get; set; }

    /// <summary>
    /// Client serial number.
    /// </summary>
    [DataMemberAttribute]
    public string SerialNumber { get; set; }

    /// <summary>
    /// Flag If the license requires on-line validation for operation.
    /// </summary>
    [DataMemberAttribute]
    public bool RequiresOnlineValidation { get; set; }

    /// <summary>
    /// Text associated with license.
    /// </summary>
    [DataMemberAttribute]
    public string ValidationCode { get; set; }

    /// <summary>
    /// Date and time of installation.
    /// </summary>
    [DataMemberAttribute]
    public DateTime ValidationCodeInstallDate { get; set; }

    /// <summary>
    /// Title of product license is issued for.
    /// </summary>
    [DataMemberAttribute]
    public string LicenseTitle { get; set; }

    /// <summary>
    /// Describes what type of license this is... pp(1), tt(10), free(c) etc.
    /// </summary>
    [DataMemberAttribute]
    public int LicenseCount { get; set; }

    /// <summary>
    /// Defines if we are an upgraded license from a previous version key.
    /// </summary>
    [DataMemberAttribute]
    public bool IsUpgradeFromPreviousVersion { get; set; }

    [DataMemberAttribute]
    public string PreviousVersionLicense { get; set; }

    /// <summary>
    /// If null the license does not expire.
    /// </summary>
    [DataMemberAttribute]
    public DateTime? DateToExpire { get; set; }

    [DataMemberAttribute]
    public string RegisteredOwner { get; set; }

    [DataMemberAttribute]
    public string RegisteredOrganization { get; set; }

    [DataMemberAttribute]
    public string RegisteredEmail { get; set; }

    [DataMemberAttribute]
    public DateTime? DateAdded { get; set; }

    /// <summary>
    /// Initialize sets this to NoCapabilities.
    /// </summary>
    [DataMemberAttribute]
    public LicenseCapabilities Capabilities { get; set; }

    /// <summary>
    /// Defaults to DateTime.MinValue. Initialize does not reset it, so it keeps whatever Create or
    /// deserialization stored there.
    /// </summary>
    [DataMemberAttribute]
    public DateTime OnlineValidationRequiredBefore { get; set; } = DateTime.MinValue;

    [DataMemberAttribute]
    public string TextMask { get; set; }

    /// <summary>
    /// Create copies this list into a new List, so the two instances never share it. A null source
    /// list leaves the existing list in place.
    /// </summary>
    [DataMemberAttribute]
    public List<string> ClusterSerialNumbers { get; set; } = new List<string>();

    /// <summary>
    /// The setter disposes the icon held so far and stores a clone of the new value, so this object
    /// owns its icon and the caller may dispose the one it passed in. Assigning null only releases
    /// the current icon.
    /// </summary>
    public Icon ProductIcon
    {
      get
      {
        return m_product_icon;
      }
      set
      {
        if (m_product_icon != null)
          m_product_icon.Dispose();
        m_product_icon = null;
        if (value != null)
          m_product_icon = (Icon)value.Clone();
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public ZooLicenseData()
    {
      Initialize();
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    public ZooLicenseData(ZooLicenseData src)
    {
      // If src is null, Create copies nothing and returns false, so the object keeps the defaults
      // set by Initialize.
      Initialize();
      Create(src);
    }

    /// <param name="src">ZooLicenseData.</param>
    /// <returns>True is successful, false otherwise.</returns>
    public bool Create(ZooLicenseData src)
    {
      if (null != src)
      {
        Capabilities = src.Capabilities;
        if (null != src.ClusterSerialNumbers)
          ClusterSerialNumbers = new List<string>(src.ClusterSerialNumbers);
        DateAdded = src.DateAdded;
        DateToExpire = src.DateToExpire;
        // ExtensionData is assigned by reference, so both instances share the same extension
        // object.
        ExtensionData = src.ExtensionData;
        IsUpgradeFromPreviousVersion = src.IsUpgradeFromPreviousVersion;
        LicenseCount = src.LicenseCount;
        LicenseTitle = src.LicenseTitle;
        OnlineValidationRequiredBefore = src.OnlineValidationRequiredBefore;
        PreviousVersionLicense = src.PreviousVersionLicense;
        // Goes through the ProductIcon setter, which clones the source's icon instead of sharing
        // it.
        ProductIcon = src.ProductIcon;
        ProductLicense = src.ProductLicense;
        RegisteredEmail = src.RegisteredEmail;
        RegisteredOrganization = src.RegisteredOrganization;
        RegisteredOwner = src.RegisteredOwner;
        RequiresOnlineValidation = src.RequiresOnlineValidation;
        SerialNumber = src.SerialNumber;
        TextMask = src.TextMask;
        ValidationCode = src.ValidationCode;
        ValidationCodeInstallDate = src.ValidationCodeInstallDate;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Resets only the main fields. ValidationCode, its install date, RegisteredEmail, the
    /// online-validation and upgrade fields, and ClusterSerialNumbers keep their current values.
    /// </summary>
    public void Initialize()
    {
      ProductLicense = string.Empty;
      SerialNumber = string.Empty;
      LicenseTitle = string.Empty;
      // A count of 1 meets the lower bound that IsValid checks.
      LicenseCount = 1;
      DateToExpire = null;
      RegisteredOwner = string.Empty;
      RegisteredOrganization = string.Empty;
      DateAdded = null;
      ProductIcon = null;
      Capabilities = LicenseCapabilities.NoCapabilities;
      TextMask = null;
    }

    public bool IsValid()
    {
      // Each test runs only while all earlier ones passed, so the first failing field decides the
      // result. Any exception also yields false.
      bool bValid = false;
      try
      {
        bValid = !string.IsNullOrEmpty(this.ProductLicense);
        if (bValid)
          bValid = !string.IsNullOrEmpty(this.SerialNumber);
        if (bValid)
          bValid = !string.IsNullOrEmpty(this.LicenseTitle);
        if (bValid)
          bValid = (1 <= this.LicenseCount);
        if (bValid)
          bValid = this.DateAdded.HasValue;
      }
      catch
      {
        bValid = false;
      }
      return bValid;
    }

    public bool LicenseExpires()
    {
      return this.DateToExpire.HasValue;
    }

    public bool IsLicenseExpired()
    {
      if (IsValid())
        if (DateToExpire.HasValue)
          return (0 > DateTime.Compare(DateToExpire.Value, DateTime.UtcNow));
      return false;
    }

    public bool DaysToLicenseExpire(ref int remainingDays)
    {
      if (IsValid())
        if (DateToExpire.HasValue)
        {
          // TimeSpan.Days truncates toward zero: 36 hours left gives 1, and an expiry 12 hours ago
          // still gives 0. remainingDays is left untouched when the method returns false.
          TimeSpan ts = DateToExpire.Value - DateTime.UtcNow;
          remainingDays = ts.Days;
          return true;
        }

      return false;
    }

    public override bool Equals(Object obj)
    {
      bool bEqual = (null != obj);
      if (bEqual)
      {
        ZooLicenseData asLicense = (obj as ZooLicenseData);
        bEqual = (null != asLicense);
        if (bEqual)
          bEqual = this.SerialNumber.Equals(asLicense.SerialNumber, StringComparison.OrdinalIgnoreCase);

        if (bEqual)
          bEqual = this.LicenseTitle.Equals(asLicense.LicenseTitle, StringComparison.OrdinalIgnoreCase);

        if (bEqual)
          bEqual = (this.LicenseCount == asLicense.LicenseCount);
      }
      return bEqual;
    }
    public override int GetHashCode()
    {
      int lhash = ProductLicense.GetHashCode();
      int lcount = LicenseCount.GetHashCode();

      return lhash ^ lcount;
    }

    public int CompareTo(object other)
    {
      ZooLicenseData ls = (other as ZooLicenseData);
      if (null == ls)
        return -1;

      int val = 0;
      // Orders by serial number, then checkout string, then count, comparing the strings
      // culture-invariantly. An argument that is not a ZooLicenseData sorts as -1.
      val = string.Compare(SerialNumber, ls.SerialNumber, StringComparison.InvariantCulture);
      if (val != 0)
        return val;
      val = string.Compare(ProductLicense, ls.ProductLicense, StringComparison.InvariantCulture);
      if (val != 0)
        return val;
      val = LicenseCount.CompareTo(ls.LicenseCount);
      if (val != 0)
        return val;

      return 0;
    }

    public override string ToString()
    {
      // The title is the text produced wherever this object is converted to a string.
      return LicenseTitle;
    }
  }
}
