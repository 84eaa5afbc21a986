// Stand-in for the node editor's context in which contextual parameters take their values: the host document and
// the step of the player's run they are asked at.
using Rhino;

namespace Grasshopper.Kernel
{
  public class GH_ParameterContext
  {
    public GH_ParameterContext(RhinoDoc doc) { RhinoDoc = doc; }

    public RhinoDoc RhinoDoc { get; }

    /// <summary>Which of the contextual parameters is being asked; an Undo past the first value steps back one.</summary>
    public int SolveIndex { get; set; }
  }
}
