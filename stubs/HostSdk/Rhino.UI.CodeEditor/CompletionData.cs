// Stand-in for the host SDK's code completion item.
namespace Rhino.UI.CodeEditor
{
  public class CompletionData
  {
    public string Name { get; set; }
  }
}
