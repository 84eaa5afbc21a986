// Stand-in for the package client's package: a name, and the version installed (for installed packages).
namespace Yak
{
  public class Package
  {
    public string Name { get; set; }

    public string Version { get; set; }

    /// <summary>A folder repository counts no downloads.</summary>
    public int DownloadCount { get; set; }
  }
}
