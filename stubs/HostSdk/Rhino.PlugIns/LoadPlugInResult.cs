// Stand-in for the host SDK's result of loading a plug-in.
namespace Rhino.PlugIns
{
  public enum LoadPlugInResult
  {
    Success = 0,
    SuccessAlreadyLoaded = 1,
    ErrorUnknown = 2
  }
}
