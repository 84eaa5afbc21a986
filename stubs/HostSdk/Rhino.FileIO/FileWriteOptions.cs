// Stand-in for the host SDK's options the host hands to a file export.
namespace Rhino.FileIO
{
  public class FileWriteOptions
  {
    public bool SuppressDialogBoxes { get; set; }
    public bool WriteSelectedObjectsOnly { get; set; }

    public RhinoDoc RhinoDoc { get; set; }

    public bool WriteGeometryOnly { get; set; }
  }
}
