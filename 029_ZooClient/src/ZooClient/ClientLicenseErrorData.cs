namespace ZooClient
{
  /// <summary>
  /// Defaults to LicenseOk with a null message until an error is recorded.
  /// </summary>
  class ClientLicenseErrorData
  {
    public ClientLicenseError Error { get; set; }

    public string Message { get; set; }

    public ClientLicenseErrorData()
    {
      Error = ClientLicenseError.LicenseOk;
      Message = null;
    }
  }
}
