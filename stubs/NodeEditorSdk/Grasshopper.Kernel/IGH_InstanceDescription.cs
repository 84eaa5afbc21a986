// Stand-in for the node editor SDK's interface of an object description: name, nickname, description, category,
// subcategory.
namespace Grasshopper.Kernel
{
  public interface IGH_InstanceDescription
  {
    string Name { get; set; }
    string NickName { get; set; }
    string Description { get; set; }
    string Category { get; set; }
    string SubCategory { get; set; }
  }
}
