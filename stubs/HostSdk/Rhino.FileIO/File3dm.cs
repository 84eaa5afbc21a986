// Stand-in for the host SDK's model file: its tables in memory. Writing and reading the host's own model format is
// the host's work, so Write answers as a failed write and reading a file's styles as a file that could not be read.
namespace Rhino.FileIO
{
  public class File3dm
  {
    public File3dmLayerTable AllLayers { get; } = new File3dmLayerTable();

    public File3dmObjectTable Objects { get; } = new File3dmObjectTable();

    public File3dmNotes Notes { get; } = new File3dmNotes();

    public bool Write(string path, File3dmWriteOptions options) => false;

    /// <summary>The annotation styles of a model file; null: model files are not read here.</summary>
    public static DocObjects.DimensionStyle[] ReadDimensionStyles(string path) => null;

    /// <summary>The preview image saved in a model file: reading the host's model format is the host's work, so none.</summary>
    public static System.Drawing.Bitmap ReadPreviewImage(string path) => null;
  }
}
