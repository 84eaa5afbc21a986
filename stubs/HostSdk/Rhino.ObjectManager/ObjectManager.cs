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
        new ObjectManagerNode { Id = d.Id.ToString(), TypeId = NodeIds.BlockDefinition, Parent = blocks, BlockDefinition = d, EnglishName = d.Name, LocalizedName = d.Name, Commands = BlockCommands(d) }).ToArray();
      node.Children = new[] { objects, blocks };
      return node;
    }

    /// <summary>The ids of the object manager's own node commands, by UnsafeNativeMethods.ObjectManager_Node_CommandIds.</summary>
    internal static readonly System.Guid[] CommandIds =
    {
      new System.Guid("6f0c3e2a-8d41-4b7e-9a35-1c2d5e7f9b01"),
      new System.Guid("a4b7d9e1-2c3f-4e5a-8b6c-7d8e9f0a1b02"),
      new System.Guid("c1d2e3f4-5a6b-4c7d-8e9f-0a1b2c3d4e03"),
    };

    /// <summary>
    /// A block definition's commands: Rename (its name is edited in place: the node's name parameter) and Delete, which
    /// deletes a block no instance places and refuses one in use.
    /// </summary>
    static ObjectManagerNodeCommand[] BlockCommands(DocObjects.InstanceDefinition idef) => new[]
    {
      new ObjectManagerNodeCommand { Id = CommandIds[0], EnglishName = "Rename", LocalizedName = "Rename", MenuOrder = 1 },
      new ObjectManagerNodeCommand
      {
        Id = CommandIds[1], EnglishName = "Delete", LocalizedName = "Delete", MenuOrder = 2, SupportsMultipleSelection = true, IsEnabled = !idef.InUse(1),
        Run = () =>
        {
          if (idef.Document.InstanceDefinitions.Delete(idef))
            return true;
          RhinoApp.WriteLine($"Block \"{idef.Name}\" is in use and is not deleted.");
          return false;
        },
      },
    };

    public static void CleanUp() { }
  }
}
