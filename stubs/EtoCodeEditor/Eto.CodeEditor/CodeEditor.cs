// Stand-in for Eto.CodeEditor's code editor control: a panel that draws nothing (headless) and keeps its text,
// caret, selection, breakpoints and display settings; searching and replacing work on the text.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;

namespace Eto.CodeEditor
{
  public class CodeEditor : Panel
  {
    readonly SortedSet<int> m_breakpoints = new SortedSet<int>();
    readonly List<Tuple<int, int>> m_highlights = new List<Tuple<int, int>>();

    public CodeEditor(ProgrammingLanguage language, bool darkMode)
    {
      Language = language;
    }

    public CodeEditor(ProgrammingLanguage language, bool darkMode, object fontName, object fontSize) : this(language, darkMode) { }

    public ProgrammingLanguage Language { get; }

    public string Text { get; set; } = "";

    public Eto.Drawing.Font Font { get; set; }

    public bool ReplaceTabsWithSpaces { get; set; }

    public int TabWidth { get; set; } = 4;

    public bool IsWhitespaceVisible { get; private set; }

    public void ShowWhitespace() => IsWhitespaceVisible = true;

    public void HideWhitespace() => IsWhitespaceVisible = false;

    public bool AreIndentationGuidesVisible { get; private set; }

    public void ShowIndentationGuides() => AreIndentationGuidesVisible = true;

    public void HideIndentationGuides() => AreIndentationGuidesVisible = false;

    public bool IsBreakpointsMarginVisible { get; set; }

    public bool IsFoldingMarginVisible { get; set; }

    public event EventHandler<CharAddedEventArgs> CharAdded;

    public event EventHandler<BreakpointsChangedEventArgs> BreakpointsChanged;

    public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

    /// <summary>Zero-based line numbers with a breakpoint.</summary>
    public IEnumerable<int> Breakpoints => m_breakpoints;

    public void ClearBreakpoints()
    {
      m_breakpoints.Clear();
      BreakpointsChanged?.Invoke(this, new BreakpointsChangedEventArgs());
    }

    /// <summary>The line the run stopped on; -1 when it does not stop.</summary>
    public int BreakLine { get; private set; } = -1;

    public void BreakOnLine(int lineNumber) => BreakLine = lineNumber;

    public void ClearBreak() => BreakLine = -1;

    /// <summary>The caret, as an index into the text.</summary>
    public int CurrentPosition { get; set; }

    string[] Lines => Text.Split('\n');

    public int CurrentLineNumber => Text.Substring(0, Math.Min(CurrentPosition, Text.Length)).Count(c => c == '\n');

    public int CurrentPositionInLine
    {
      get
      {
        var before = Text.Substring(0, Math.Min(CurrentPosition, Text.Length));
        return before.Length - (before.LastIndexOf('\n') + 1);
      }
    }

    public string GetLineText(int line)
    {
      var lines = Lines;
      return line >= 0 && line < lines.Length ? lines[line] : "";
    }

    /// <summary>The completion list last shown (words split by blanks); null when none is showing.</summary>
    public string AutoCompleteList { get; private set; }

    public bool AutoCompleteActive => AutoCompleteList != null;

    public void AutoCompleteShow(int lenEntered, string list) => AutoCompleteList = list;

    public void SelectRange(int start, int length)
    {
      CurrentPosition = start + length;
      SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(start, start + length, Text.Substring(start, length)));
    }

    /// <summary>Start indexes of every hit of the text (whole words only when asked); hits are kept highlighted when asked.</summary>
    public IList<int> SearchInAll(string text, bool matchCase, bool wholeWord, bool highlight)
    {
      var hits = new List<int>();
      if (string.IsNullOrEmpty(text))
        return hits;
      var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
      for (int i = Text.IndexOf(text, comparison); i >= 0; i = Text.IndexOf(text, i + 1, comparison))
      {
        if (wholeWord && (i > 0 && IsWordChar(Text[i - 1]) || i + text.Length < Text.Length && IsWordChar(Text[i + text.Length])))
          continue;
        hits.Add(i);
        if (highlight)
          m_highlights.Add(Tuple.Create(i, text.Length));
      }
      return hits;
    }

    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';

    /// <summary>Start index and text of every match of the regular expression.</summary>
    public IList<Tuple<int, string>> SearchInAll(string pattern, bool matchCase, bool highlight)
    {
      var options = matchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase;
      var hits = System.Text.RegularExpressions.Regex.Matches(Text, pattern, options).Cast<System.Text.RegularExpressions.Match>()
        .Select(m => Tuple.Create(m.Index, m.Value)).ToList();
      if (highlight)
        m_highlights.AddRange(hits.Select(h => Tuple.Create(h.Item1, h.Item2.Length)));
      return hits;
    }

    public void ClearHighlights() => m_highlights.Clear();

    /// <summary>The call-tip signatures last given; a call tip is showing while there are some.</summary>
    public IList<string> CallTipSignatures { get; private set; }

    public bool CallTipIsActive => CallTipSignatures != null && CallTipSignatures.Count > 0;

    public void ResetCallTipsAndSignatures(IEnumerable<string> signatures) => CallTipSignatures = signatures?.ToList();

    /// <summary>A closing parenthesis closes the call tip; other keys leave it.</summary>
    public void KeyPressedInCallTips(char key)
    {
      if (key == ')')
        CallTipSignatures = null;
    }

    /// <summary>Replaces the text from start to end (exclusive).</summary>
    public void ReplaceTarget(string text, int start, int end) => Text = Text.Substring(0, start) + text + Text.Substring(end);
  }
}
