// Stand-in for Eto.CodeEditor's language choice.
namespace Eto.CodeEditor
{
  public enum ProgrammingLanguage
  {
    Python,
    CSharp
  }
}
