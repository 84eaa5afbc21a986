// Stand-in for the node editor SDK's referenced assembly of a script: the loaded assembly.
using System.Reflection;

namespace Grasshopper.GUI.Script
{
  public class GH_CustomReference
  {
    public Assembly Assembly { get; set; }
  }
}
