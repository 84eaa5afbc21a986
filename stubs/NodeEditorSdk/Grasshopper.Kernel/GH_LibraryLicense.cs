// Stand-in for the node editor SDK's library licence kinds.
namespace Grasshopper.Kernel
{
  public enum GH_LibraryLicense { unset, free, opensource, supplied, commercial, commercial_or_educators, developer }
}
