// Stand-in for the host SDK's OBJ write options: what geometry is written, and whether materials are.
namespace Rhino.FileIO
{
  public class FileObjWriteOptions
  {
    public enum GeometryType
    {
      Nurbs = 0,
      Mesh = 1
    }

    public FileObjWriteOptions(FileWriteOptions writeOptions)
    {
      WriteOptions = writeOptions;
    }

    public FileWriteOptions WriteOptions { get; }

    public GeometryType ObjectType { get; set; }

    public bool ExportMaterialDefinitions { get; set; }
  }
}
