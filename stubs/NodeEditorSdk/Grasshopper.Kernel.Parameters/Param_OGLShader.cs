// Stand-in for the node editor SDK's display material parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_OGLShader : GH_PersistentParam<GH_Material>
  {
    public Param_OGLShader() : base("Shader", "Shdr", "Contains a collection of display material values", "Params", "Primitive") { }

    public override Guid ComponentGuid => new Guid("049a13ff-4de1-40cb-a45e-f68c5cbac02b");
  }
}
