// Stand-in for the node editor's default attributes of a parameter that stands alone on the canvas.
namespace Grasshopper.Kernel.Attributes
{
  public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
  {
    public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
  }
}
