// Stand-in for the host SDK's text log: a log that gathers its text (ToString), or one that prints on the host's
// command line.
namespace Rhino.FileIO
{
  public class TextLog
  {
    readonly System.Text.StringBuilder m_text = new System.Text.StringBuilder();
    bool m_commandLine;

    public static TextLog NewCommandLine() => new TextLog { m_commandLine = true };

    /// <summary>The indent of nested lines (kept; the lines are printed as given).</summary>
    public int IndentSize { get; set; }

    public void Print(string text)
    {
      if (m_commandLine)
        RhinoApp.Write(text);
      else
        m_text.Append(text);
    }

    public override string ToString() => m_text.ToString();
  }
}
