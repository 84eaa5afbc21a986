/*
 * Identifies a license by plugin, license and product ids, build type and instance number, and is
 * serialized alongside the license data. ProductTitle is not a data member, so it is lost when the
 * header is serialized. Building from ids creates a new LicenseId with instance 0, while the copy
 * path resets to defaults and then copies every field. Equality can optionally ignore the
 * instance. The header also names files: the server name joins LicenseId and instance, and the
 * client name is just the ProductId.
 */
namespace ZooCommon
{
  using System;
  using System.Globalization;
  using System.Runtime.Serialization;

  [DataContractAttribute]
  public class ZooLicenseHeader : System.Runtime.Serialization.IExtensibleDataObject, IComparable
  {
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMemberAttribute]
    public Guid PluginId { get; set; }

    [DataMemberAttribute]
    public Guid LicenseId { get; set; }

    [DataMemberAttribute]
    public Guid ProductId { get; set; }

    [DataMemberAttribute]
    public LicenseBuildType BuildType { get; set; }

    [DataMemberAttribute]
    public int LicenseInstance { get; set; }

    public string ProductTitle { get; set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    public ZooLicenseHeader()
    {
      Initialize();
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public ZooLicenseHeader(Guid pluginId, Guid productId, LicenseBuildType licenseBuildType)
    {
      Initialize();

      PluginId = pluginId;
      // Each header built this way gets a new random LicenseId, so two calls with the same
      // arguments produce different licenses.
      LicenseId = Guid.NewGuid();
      ProductId = productId;
      BuildType = licenseBuildType;
      LicenseInstance = 0;
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    public ZooLicenseHeader(ZooLicenseHeader src)
    {
      Initialize();
      Create(src);
    }

    /// <param name="src">ZooLicenseHeader.</param>
    /// <returns>True is successful, false otherwise.</returns>
    public bool Create(ZooLicenseHeader src)
    {
      if (null != src)
      {
        PluginId = src.PluginId;
        LicenseId = src.LicenseId;
        ProductId = src.ProductId;
        BuildType = src.BuildType;
        LicenseInstance = src.LicenseInstance;
        ProductTitle = src.ProductTitle;
        return true;
      }
      return false;
    }

    public void Initialize()
    {
      PluginId = Guid.Empty;
      LicenseId = Guid.Empty;
      ProductId = Guid.Empty;
      BuildType = LicenseBuildType.Release;
      LicenseInstance = 0;
      ProductTitle = string.Empty;
    }

    /// <summary>
    /// Valid needs all three ids to be non-empty, a BuildType that is a defined enum member, and a
    /// non-negative instance. A header from the parameterless constructor fails because its ids are
    /// Guid.Empty.
    /// </summary>
    public bool IsValid()
    {
      try
      {
        if (this.PluginId.Equals(Guid.Empty)) return false;
        if (this.LicenseId.Equals(Guid.Empty)) return false;
        if (this.ProductId.Equals(Guid.Empty)) return false;
        // Enum.IsDefined rejects integer values cast to LicenseBuildType that name no member.
        if (!Enum.IsDefined(typeof(LicenseBuildType), this.BuildType)) return false;
        if (this.LicenseInstance < 0) return false;
      }
      catch
      {
        return false;
      }
      return true;
    }

    public override bool Equals(Object obj)
    {
      return Equals(obj, false);
    }

    /// <summary>
    /// With ignoreInstance set to true, the instance comparison is skipped, so instance 0 and
    /// instance 3 of the same license compare equal.
    /// </summary>
    public bool Equals(Object obj, bool ignoreInstance)
    {
      if (null == obj)
        return false;

      ZooLicenseHeader asHeader = (obj as ZooLicenseHeader);
      if (null == asHeader)
        return false;

      if (!this.PluginId.Equals(asHeader.PluginId))
        return false;
      if (!this.LicenseId.Equals(asHeader.LicenseId))
        return false;
      if (!this.ProductId.Equals(asHeader.ProductId))
        return false;
      if (!this.BuildType.Equals(asHeader.BuildType))
        return false;
      if (ignoreInstance)
        return true;
      if (this.LicenseInstance != asHeader.LicenseInstance)
        return false;

      return true;
    }

    public override int GetHashCode()
    {
      int lid = LicenseId.GetHashCode();
      int linst = LicenseInstance.GetHashCode();

      // Hashes only LicenseId and LicenseInstance. Headers that are equal when the instance counts
      // share both values, so they hash alike.
      return lid ^ linst;
    }

    public int CompareTo(object other)
    {
      ZooLicenseHeader lh = (other as ZooLicenseHeader);
      if (null == lh)
        return -1;

      int val = 0;
      // Orders by product, then license id, then instance, then build type, using Guid.CompareTo
      // for the ids.
      val = ProductId.CompareTo(lh.ProductId);
      if (val != 0)
        return val;
      val = LicenseId.CompareTo(lh.LicenseId);
      if (val != 0)
        return val;
      val = LicenseInstance.CompareTo(lh.LicenseInstance);
      if (val != 0)
        return val;
      val = BuildType.CompareTo(lh.BuildType);
      if (val != 0)
        return val;

      return 0;
    }

    public override string ToString()
    {
      return ServerFileName();
    }

    public string ServerFileName()
    {
      // Instance 2 of a license gives the license Guid followed by "-2". The invariant culture
      // keeps the number free of locale formatting.
      return LicenseId.ToString() + "-" + LicenseInstance.ToString(CultureInfo.InvariantCulture);
    }

    public string ClientFileName()
    {
      // Only ProductId is used, so every license for one product maps to the same client file
      // name.
      return ProductId.ToString();
    }

    public bool IsRelease()
    {
      if (BuildType == LicenseBuildType.Release)
        return true;
      return false;
    }

    public bool IsEvaluation()
    {
      if (BuildType == LicenseBuildType.Evaluation)
        return true;
      return false;
    }

    public bool IsBeta()
    {
      if (BuildType == LicenseBuildType.Beta)
        return true;
      return false;
    }

    public int BuildTypeValue
    {
      get
      {
        return (int)BuildType;
      }
    }

    public string BuildTypeString
    {
      get
      {
        // Any value outside the three known build types reads as "Undefined".
        string btype;
        switch (BuildType)
        {
          case LicenseBuildType.Release:
            btype = "Release";
            break;
          case LicenseBuildType.Evaluation:
            btype = "Evaluation";
            break;
          case LicenseBuildType.Beta:
            btype = "Beta";
            break;
          default:
            btype = "Undefined";
            break;
        }

        return btype;
      }
    }
  }
}
