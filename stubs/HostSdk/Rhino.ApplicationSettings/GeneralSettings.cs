// Stand-in for the host SDK's general settings, kept in memory.
namespace Rhino.ApplicationSettings
{
  public static class GeneralSettings
  {
    /// <summary>Cylinders and boxes are made as extrusions where the host can.</summary>
    public static bool UseExtrusions { get; set; } = true;
  }
}
