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

    protected IGH_Attributes m_attributes;

    public IGH_Attributes Attributes
    {
      get => m_attributes;
      set => m_attributes = value;
    }

    /// <summary>Makes the object's canvas attributes.</summary>
    public virtual void CreateAttributes() { }

    public override string ToString() => $"{Name} ({NickName})";

    /// <summary>Adds an item to a context menu: its text, click handler, and whether it is enabled and checked.</summary>
    public static System.Windows.Forms.ToolStripMenuItem Menu_AppendItem(System.Windows.Forms.ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
    {
      var item = new System.Windows.Forms.ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
      if (click != null)
        item.Click += click;
      menu.Items.Add(item);
      return item;
    }

    /// <summary>Writes the object's own items into a saved definition.</summary>
    public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) => true;

    /// <summary>Reads the object's own items back from a saved definition.</summary>
    public virtual bool Read(GH_IO.Serialization.GH_IReader reader) => true;
  }
}
