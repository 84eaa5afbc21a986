// Stand-in for the package client's distribution: one file (or folder) of a version, for a platform ("any", "win", "mac").
namespace Yak
{
  public class Distribution
  {
    internal Distribution(string path, string platform)
    {
      Path = path;
      Platform = platform;
    }

    /// <summary>The .yak file or package folder.</summary>
    internal string Path { get; }

    public string Platform { get; }

    /// <summary>Whether it installs here: a distribution for any platform, or (when not strict) for every platform.</summary>
    public bool IsCompatible(bool strict) => !strict || Platform == "any" || Platform == ThisPlatform;

    static string ThisPlatform => System.Environment.OSVersion.Platform == System.PlatformID.Win32NT ? "win"
      : System.IO.Directory.Exists("/System/Library") ? "mac" : "linux";
  }
}
