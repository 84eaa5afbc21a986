// Stand-in for the package client's installed event: the package, its version, where it went and whether it replaced one.
namespace Yak
{
  public class PackageInstalledEventArgs : System.EventArgs
  {
    public PackageInstalledEventArgs(string name, string version, string path, bool isUpdate)
    {
      Name = name;
      Version = version;
      Path = path;
      IsUpdate = isUpdate;
    }

    public string Name { get; }

    public string Version { get; }

    /// <summary>The folder the version was installed into.</summary>
    public string Path { get; }

    /// <summary>True when another version of the package was installed before.</summary>
    public bool IsUpdate { get; }
  }
}
