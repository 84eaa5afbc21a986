// Stand-in for the host SDK's notes of a model file.
namespace Rhino.FileIO
{
  public class File3dmNotes
  {
    public string Notes { get; set; }

    public bool IsVisible { get; set; }
  }
}
