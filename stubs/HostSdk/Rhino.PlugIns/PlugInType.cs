// Stand-in for the host SDK's kinds of plug-in.
namespace Rhino.PlugIns
{
  public enum PlugInType
  {
    None = 0,
    Render = 1,
    FileImport = 2,
    FileExport = 4,
    Digitizer = 8,
    Utility = 16,
    DisplayPipeline = 32,
    DisplayEngine = 64
  }
}
