// Stand-in for the node editor SDK's object description: name, nickname, description, category, subcategory.
namespace Grasshopper.Kernel
{
  public class GH_InstanceDescription : IGH_InstanceDescription
  {
    public GH_InstanceDescription() { }

    public GH_InstanceDescription(string name, string nickname, string description, string category, string subcategory)
    {
      Name = name;
      NickName = nickname;
      Description = description;
      Category = category;
      SubCategory = subcategory;
    }

    public string Name { get; set; }
    public string NickName { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
    public string SubCategory { get; set; }
  }
}
