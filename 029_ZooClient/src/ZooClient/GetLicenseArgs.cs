using System;
using Rhino.PlugIns;

namespace ZooClient
{
  /// <summary>
  /// Plain property bag. The constructor leaves every property at its default, so callers must set
  /// each value they rely on.
  /// </summary>
  class GetLicenseArgs
  {
    public string ProductPath { get; set; }
    public Guid ProductId { get; set; }
    public int ProductBuildType { get; set; }
    public string ProductTitle { get; set; }
    public LicenseCapabilities LicenseCapabilities { get; set; }
    public string TextMask { get; set; }
    public ValidateProductKeyDelegate ValidateDelegate { get; set; }

    public GetLicenseArgs()
    {
    }
  }
}
