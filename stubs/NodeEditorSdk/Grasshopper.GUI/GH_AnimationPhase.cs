// Stand-in for the node editor SDK's animation phases.
namespace Grasshopper.GUI
{
  public enum GH_AnimationPhase { Stopped, Running }
}
