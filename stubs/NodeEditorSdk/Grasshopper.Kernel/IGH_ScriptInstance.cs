// Stand-in for the node editor SDK's compiled-script contract: what a script component calls on the class it compiled.
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
  public interface IGH_ScriptInstance
  {
    void BeforeRunScript();
    void AfterRunScript();
    Rhino.Geometry.BoundingBox ClippingBox { get; }
    void DrawViewportWires(IGH_PreviewArgs args);
    void DrawViewportMeshes(IGH_PreviewArgs args);
    void InvokeRunScript(IGH_Component owner, object rhinoDocument, int iteration, List<object> inputs, IGH_DataAccess DA);
  }
}
