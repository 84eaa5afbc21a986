// Stand-in for the host SDK's licence request: what the host tells its licence client about the product that
// asks for a licence, with the product's own key verifiers.
using System;
using Rhino.PlugIns;

namespace ZooCommon
{
  public class ZooClientParameters
  {
    /// <summary>Capabilities a product reports beyond those of its licence.</summary>
    public static class PlugInCapabilities
    {
      /// <summary>The product's licence can be found by the user's e-mail.</summary>
      public const LicenseCapabilities Discoverability = LicenseCapabilities.SupportsLicenseDiscovery;
    }

    public Guid LicenseGuid { get; set; }

    public Guid ProductGuid { get; set; }

    public string ProductTitle { get; set; }

    public string ProductPath { get; set; }

    public int ProductBuildType { get; set; }

    public LicenseCapabilities Capabilities { get; set; }

    public string LicenseEntryTextMask { get; set; }

    public OnLeaseChangedDelegate OnLeaseChanged { get; set; }

    public ValidateProductKeyDelegate VerifyLicenseKey { get; set; }

    public VerifyPreviousVersionLicenseDelegate VerifyPreviousVersionLicense { get; set; }
  }
}
