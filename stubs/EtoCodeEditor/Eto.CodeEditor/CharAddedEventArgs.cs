// Stand-in for Eto.CodeEditor's typed-character event data.
namespace Eto.CodeEditor
{
  public class CharAddedEventArgs : System.EventArgs
  {
    public CharAddedEventArgs(char c) => Char = c;

    public char Char { get; }
  }
}
