// Stand-in for the update-service client's release stability levels.
namespace TelteRaUpdateClient
{
  public enum StabilityLevel
  {
    Commercial,
    Daily
  }
}
