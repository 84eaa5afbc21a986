// Stand-in for the host SDK's code editor settings: plain values.
namespace Rhino.UI.CodeEditor
{
  public class EditorConfig
  {
    public bool ReplaceTabsWithSpaces { get; set; }

    public int IndentWidthInChars { get; set; }

    public bool ShowWhitespace { get; set; }

    public bool ShowIndentationGuides { get; set; }

    public Eto.Drawing.Font Font { get; set; }
  }
}
