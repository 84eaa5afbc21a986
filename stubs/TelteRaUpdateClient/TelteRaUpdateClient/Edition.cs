// Stand-in for the update-service client's product editions.
namespace TelteRaUpdateClient
{
  public enum Edition
  {
    Invalid,
    Commercial
  }
}
