// Stand-in for the node editor's default attributes of a component.
namespace Grasshopper.Kernel.Attributes
{
  public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
  {
    public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }
  }
}
