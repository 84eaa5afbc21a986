// Stand-in for the node editor's wire curve solver; the loader only names it to find the editor's assembly.
namespace Grasshopper.GUI
{
  public static class GH_BezierSolver
  {
  }
}
