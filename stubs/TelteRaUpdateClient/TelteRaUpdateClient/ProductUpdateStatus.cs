// Stand-in for the update-service client's answer: whether an update is ready and where its installer is.
namespace TelteRaUpdateClient
{
  public class ProductUpdateStatus
  {
    public bool IsUpdateAvailable { get; set; }

    public string InstallerPath { get; set; }

    public override string ToString() => $"IsUpdateAvailable={IsUpdateAvailable} InstallerPath={InstallerPath}";
  }
}
