// Stand-in for the node editor's interface of objects that take an init code typed on the canvas.
namespace Grasshopper.Kernel
{
  public interface IGH_InitCodeAware
  {
    void SetInitCode(string code);
  }
}
