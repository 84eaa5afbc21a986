// Stand-in for the node editor's base of every canvas object.
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
  public abstract class GH_DocumentObject : IGH_DocumentObject
  {
    protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
    {
      Name = name;
      NickName = nickname;
      Description = description;
      Category = category;
      SubCategory = subCategory;
    }

    public string Name { get; set; }
    public string NickName { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
    public string SubCategory { get; set; }

    public abstract Guid ComponentGuid { get; }

    public Guid InstanceGuid { get; } = Guid.NewGuid();

    public virtual GH_Exposure Exposure => GH_Exposure.primary;

    protected virtual Bitmap Icon => null;

    public Bitmap Icon_24x24 => Icon;

    public override string ToString() => $"{Name} ({NickName})";
  }
}
