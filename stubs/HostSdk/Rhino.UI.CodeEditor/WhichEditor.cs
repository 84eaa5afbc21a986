// Stand-in for the host SDK's code editor choice: whose editor settings are meant.
namespace Rhino.UI.CodeEditor
{
  public enum WhichEditor
  {
    ScriptEditor,
    PythonEditor
  }
}
