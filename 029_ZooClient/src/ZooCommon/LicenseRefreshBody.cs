namespace ZooCommon
{
  /// <summary>
  /// What the refresh request tells the validation service about this installation's licence.
  /// </summary>
  public class LicenseRefreshBody
  {
    public string ClientName { get; set; }
    public string ClientVersion { get; set; }
    public string SerialNumber { get; set; }
    public string DeviceName { get; set; }
    public string Email { get; set; }
    public string ValidationCode { get; set; }
    public string DeviceId { get; set; }
    public string ProductId { get; set; }
    public string UserId { get; set; }
  }
}
