// Stand-in for the host SDK's OBJ read options.
namespace Rhino.FileIO
{
  public class FileObjReadOptions
  {
    /// <summary>What OBJ groups become; the order is the one the import's option list uses.</summary>
    public enum UseObjGsAs
    {
      IgnoreObjGroups = 0,
      ObjGroupsAsLayers = 1,
      ObjGroupsAsGroups = 2,
      ObjGroupsAsObjects = 3
    }

    public FileObjReadOptions(FileReadOptions readOptions) { ReadOptions = readOptions; }

    public FileReadOptions ReadOptions { get; }
    public UseObjGsAs UseObjGroupsAs { get; set; } = UseObjGsAs.ObjGroupsAsObjects;
    public bool UseObjObjects { get; set; }
    public bool MapYtoZ { get; set; }
    public bool MorphTargetOnly { get; set; }
    public bool ReverseGroupOrder { get; set; }
    public bool IgnoreTextures { get; set; }
    public bool DisplayColorFromObjMaterial { get; set; }
    public bool Split32BitTextures { get; set; }
  }
}
