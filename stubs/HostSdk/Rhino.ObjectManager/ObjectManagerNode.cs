// Stand-in for the host SDK's object manager node: one entry of the object manager's tree (a document, a block
// definition, an object), its children, commands and named parameters. A change is made on the node BeginChange
// returns and kept at EndChange.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.ObjectManager
{
  public class ObjectManagerNode : IDisposable
  {
    readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

    public string Id { get; set; } = "";

    public string FullyQualifiedId => Parent == null ? Id : Parent.FullyQualifiedId + "/" + Id;

    public ObjectManager.NodeIds TypeId { get; set; }

    public string EnglishName { get; set; } = "";

    public string LocalizedName { get; set; } = "";

    public string ToolTip { get; set; } = "";

    public ObjectManagerNode Parent { get; set; }

    public ObjectManagerNode[] Children { get; set; } = new ObjectManagerNode[0];

    public bool IsDragable { get; set; }

    public bool IsSelected { get; set; }

    public IntPtr CppPointer => IntPtr.Zero;

    public UI.ObjectManager.ObjectManagerNodeQuickAccessProperty[] QuickAccessProperties { get; set; } = new UI.ObjectManager.ObjectManagerNodeQuickAccessProperty[0];

    public ObjectManagerNodeCommand[] Commands { get; set; } = new ObjectManagerNodeCommand[0];

    /// <summary>The commands that apply to all of the nodes.</summary>
    public ObjectManagerNodeCommand[] CommandsForNodes(ObjectManagerNode[] nodes) => Commands.Where(c => nodes.Length <= 1 || c.SupportsMultipleSelection).ToArray();

    public bool IsEqual(ObjectManagerNode node) => node != null && node.FullyQualifiedId == FullyQualifiedId;

    /// <summary>The document, object or block definition the node stands for (none for other nodes).</summary>
    public RhinoDoc Document { get; set; }

    public DocObjects.RhinoObject Object { get; set; }

    public DocObjects.InstanceDefinition BlockDefinition { get; set; }

    public RhinoDoc GetDoc() => Document;

    public DocObjects.RhinoObject GetObject() => Object;

    public DocObjects.InstanceDefinition GetBlockDefinition() => BlockDefinition;

    public object GetParameter(string name) => m_parameters.TryGetValue(name, out var value) ? value : null;

    /// <summary>Sets a parameter of the change; a block definition's new name must be one no other block has.</summary>
    public bool SetParameter(string name, object value)
    {
      if (name == NameParameter && BlockDefinition != null)
      {
        var text = (value as string)?.Trim();
        if (BlockDefinition.Document.InstanceDefinitions.Find(text) is DocObjects.InstanceDefinition other && other != BlockDefinition)
        {
          RhinoApp.WriteLine($"The block name \"{text}\" is already used.");
          return false;
        }
      }
      m_parameters[name] = value;
      return true;
    }

    const string NameParameter = "geometry-node-name";

    public ObjectManagerNode BeginChange() => this;

    /// <summary>Keeps the change: a block definition's new name goes to the document's block table.</summary>
    public bool EndChange()
    {
      if (BlockDefinition != null && GetParameter(NameParameter) is string name && name.Trim() != BlockDefinition.Name)
        return BlockDefinition.Document.InstanceDefinitions.Modify(BlockDefinition, name.Trim(), BlockDefinition.Description, false);
      return true;
    }

    /// <summary>The node's image and preview: drawn by the host, which draws nothing here.</summary>
    public System.Drawing.Bitmap Image(System.Drawing.Size size, ObjectManagerImageUsage usage) => null;

    public System.Drawing.Bitmap Preview(System.Drawing.Size size) => null;

    /// <summary>Draws the node's object (or the block's instances) highlighted in the view; the host draws nothing here.</summary>
    public void HighlightInView(Display.DisplayPipeline pipeline, uint depth, Display.DisplayPen pen) { }

    /// <summary>Adds the node's own property sections to the holder; a node the host provides has none here.</summary>
    public void AddUiSections(UI.Controls.EtoCollapsibleSectionHolder holder) { }

    public void Dispose() { }
  }
}
