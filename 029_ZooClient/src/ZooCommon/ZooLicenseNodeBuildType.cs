namespace ZooCommon
{
  /// <summary>
  /// Which licences a product asks for by kind; Any takes a licence of any build.
  /// </summary>
  public enum ZooLicenseNodeBuildType
  {
    Any = LicenseBuildType.Unknown,
    Standalone = 1,
    Network = 2,
    Basic = 3,
  }
}
