// Stand-in for the host SDK's kinds of file dialog.
namespace Rhino.Input
{
  public enum GetFileNameMode
  {
    Open = 0,
    OpenTemplate = 1,
    OpenImage = 2,
    OpenRhinoOnly = 3,
    Import = 4,
    Export = 5,
    Save = 6,
    SaveSmall = 7,
    SaveTemplate = 8,
    SaveImage = 9,
    Attach = 10,
    LoadPlugIn = 15
  }
}
