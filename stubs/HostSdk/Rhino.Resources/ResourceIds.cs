// Stand-in for the host SDK's icon resource names.
namespace Rhino.Resources
{
  public static class ResourceIds
  {
    public const string StartDebuggingIco = "StartDebuggingIco";

    public const string StartWithoutDebugingIco = "StartWithoutDebugingIco";
  }
}
