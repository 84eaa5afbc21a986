// Stand-in for the host SDK's object manager: the tree of nodes its panels show: a node per open document, holding
// an objects node (the document's block instances) and a block definitions node (the document's blocks).
using System.Linq;

namespace Rhino.ObjectManager
{
  public class ObjectManager
  {
    public enum NodeIds
    {
      Document,
      Objects,
      BlockDefinitions,
      BlockDefinition,
      BlockInstance,
      SimilarBlockInstances,
    }

    /// <summary>The documents' nodes, made from their tables as they are now.</summary>
    public static ObjectManagerNode[] HeadNodes => RhinoDoc.OpenDocuments().Select(DocumentNode).ToArray();

    static ObjectManagerNode DocumentNode(RhinoDoc doc)
    {
      var node = new ObjectManagerNode { Id = doc.RuntimeSerialNumber.ToString(), TypeId = NodeIds.Document, Document = doc, EnglishName = doc.Name ?? "", LocalizedName = doc.Name ?? "" };
      var objects = new ObjectManagerNode { Id = "objects", TypeId = NodeIds.Objects, Parent = node, EnglishName = "Objects", LocalizedName = "Objects" };
      objects.Children = doc.Objects.OfType<DocObjects.InstanceObject>().Select(o =>
        new ObjectManagerNode { Id = o.Id.ToString(), TypeId = NodeIds.BlockInstance, Parent = objects, Object = o, EnglishName = o.InstanceDefinition?.Name ?? "", LocalizedName = o.InstanceDefinition?.Name ?? "" }).ToArray();
      var blocks = new ObjectManagerNode { Id = "block-definitions", TypeId = NodeIds.BlockDefinitions, Parent = node, EnglishName = "Block Definitions", LocalizedName = "Block Definitions" };
      blocks.Children = doc.InstanceDefinitions.Select(d =>
        new ObjectManagerNode { Id = d.Id.ToString(), TypeId = NodeIds.BlockDefinition, Parent = blocks, BlockDefinition = d, EnglishName = d.Name, LocalizedName = d.Name }).ToArray();
      node.Children = new[] { objects, blocks };
      return node;
    }

    public static void CleanUp() { }
  }
}
