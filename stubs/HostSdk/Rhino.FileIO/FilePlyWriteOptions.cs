// Stand-in for the host SDK's PLY write options.
namespace Rhino.FileIO
{
  public class FilePlyWriteOptions
  {
    public FilePlyWriteOptions(FileWriteOptions writeOptions) { WriteOptions = writeOptions; }

    public FileWriteOptions WriteOptions { get; }
    public bool ExportDoubles { get; set; }
    public bool ExportASCII { get; set; } = true;
    public bool ExportNormals { get; set; }
    public bool ExportColors { get; set; }
    public bool ExportMaterial { get; set; }
  }
}
