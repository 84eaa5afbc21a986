// Stand-in for the node editor's numbered naming scheme: a format with one placeholder, counted from a start.
namespace Grasshopper.Kernel
{
  public class GH_IncrementalParamNameConstructor : IGH_ParamNameConstructor
  {
    private readonly string m_format;
    private readonly int m_start;

    public GH_IncrementalParamNameConstructor(string format, int start)
    {
      m_format = format;
      m_start = start;
    }
  }
}
