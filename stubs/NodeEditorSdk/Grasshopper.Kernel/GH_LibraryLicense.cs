// Stand-in for the node editor's library licence kinds.
namespace Grasshopper.Kernel
{
  public enum GH_LibraryLicense
  {
    unset,
    commercial_or_educators,
  }
}
