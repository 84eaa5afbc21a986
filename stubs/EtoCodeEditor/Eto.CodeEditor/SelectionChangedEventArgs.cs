// Stand-in for Eto.CodeEditor's selection change event data.
namespace Eto.CodeEditor
{
  public class SelectionChangedEventArgs : System.EventArgs
  {
    public SelectionChangedEventArgs(int start, int end, string text)
    {
      SelectionStart = start;
      SelectionEnd = end;
      SelectionText = text;
    }

    public bool SelectionIsEmpty => SelectionEnd <= SelectionStart;

    public int SelectionStart { get; }

    public int SelectionEnd { get; }

    public string SelectionText { get; }
  }
}
