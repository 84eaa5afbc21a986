namespace ZooCommon
{
  /// <summary>
  /// Where a licence comes from: a key on this computer, the LAN licence server, or a cloud lease.
  /// </summary>
  public enum LicenseNodeType
  {
    Standalone,
    Network,
    CloudZoo
  }

  /// <summary>
  /// A LAN licence's state on its server, in order: free, in use by a session, taken off the
  /// server for a while.
  /// </summary>
  public enum LicenseStateType
  {
    Available,
    LoanedOut,
    CheckedOut
  }

  /// <summary>
  /// What a licence allows, as kept in the licence file (the product's own capabilities, as far as
  /// a licence carries them).
  /// </summary>
  [System.Flags]
  public enum LicenseCapabilities
  {
    NoCapabilities = 0,
    CanBePurchased = 1,
    CanBeSpecified = 2,
    CanBeEvaluated = 4,
    EvaluationIsExpired = 8,
    SupportsStandalone = 16,
    SupportsZooPerUser = 32,
    SupportsZooPerCore = 64
  }
}
