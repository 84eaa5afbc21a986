// Stand-in for Eto.CodeEditor's breakpoint change event data.
namespace Eto.CodeEditor
{
  public class BreakpointsChangedEventArgs : System.EventArgs
  {
  }
}
