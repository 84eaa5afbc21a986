// Stand-in for the update-service client's platforms.
namespace TelteRaUpdateClient
{
  public enum Platform
  {
    Win32,
    Win64
  }
}
