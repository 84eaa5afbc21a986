// Stand-in for the host SDK's text log: a log that prints on the host's command line.
namespace Rhino.FileIO
{
  public class TextLog
  {
    public static TextLog NewCommandLine() => new TextLog();

    public void Print(string text) => RhinoApp.Write(text);
  }
}
