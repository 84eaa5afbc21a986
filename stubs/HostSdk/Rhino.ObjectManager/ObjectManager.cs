// Stand-in for the host SDK's object manager: the tree of nodes (documents, their objects and block definitions) its
// panels show. The tree is the host's native one, which is not here: there are no head nodes.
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

    public static ObjectManagerNode[] HeadNodes => new ObjectManagerNode[0];

    public static void CleanUp() { }
  }
}
