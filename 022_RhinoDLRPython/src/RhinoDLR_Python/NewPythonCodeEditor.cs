using System;
using System.Collections.Generic;
using Eto.CodeEditor;
using Eto.Drawing;
using Eto.Forms;
using ScriptEditor.Model;

namespace RhinoDLR_Python
{
  /// <summary>
  /// Python editor that offers module names after import or from, and members after a dotted name.
  /// </summary>
  class NewPythonCodeEditor : CodeEditor
  {
    readonly Intellisense _intellisense = new Intellisense(null);
    public NewPythonCodeEditor()
      : base(ProgrammingLanguage.Python, false, null, null)
    {
      this.Text = ScriptDocument.DefaultPythonTemplateText;
      CharAdded += OnCharAdded;
    }

    private void OnCharAdded(object sender, CharAddedEventArgs e)
    {
      // No new list is opened while one is already showing.
      if (AutoCompleteActive)
        return;

      char ch = e.Char;
      switch (ch)
      {
        case ' ':
        case '.': //Of course, anything except chars that can be put in a filename / module name
          string line = GetLineText(CurrentLineNumber);
          if (string.IsNullOrWhiteSpace(line))
            return;
          // split by whitespace
          string[] splits = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
          if (splits == null || splits.Length < 1)
            return;
          string lastword = splits[splits.Length - 1];

          if (ch == ' ')
          {
            // we are concerned about 'import' and 'from' statements
            string first = splits[0];
            if (!string.IsNullOrWhiteSpace(first))
            {
              // A list appears only when the keyword is the line's sole word, e.g. typing "import
              // " but not "import os ".
              if (splits.Length == 1)
              {
                if (first.Equals("import", StringComparison.Ordinal) || first.Equals("from", StringComparison.Ordinal))
                {
                  List<string> options = _intellisense.GetModuleList();

                  options.Sort();

                  const char seperator = ' ';
                  string strOptions = "";
                  foreach (string option in options)
                  {
                    strOptions += option + seperator;
                  }
                  strOptions = strOptions.Trim();

                  AutoCompleteShow(0, strOptions);
                }
              }
            }
          }

          // Requires the word to start with a letter, so numbers such as "1." do not trigger
          // member lookup.
          if (ch == '.' && lastword.EndsWith(".") && char.IsLetter(lastword[0]))
          {
            lastword = lastword.Substring(0, lastword.Length - 1);

            // decide what module we are working on
            // create a code block
            // The code block contains all the lines above this line concatentated
            // Example:
            // Lines:
            // import Rhino.Base as RB
            // print RB
            // 
            // When '.' is pressed, we need to strip off the last word (RB)
            // Evaluate the lines above the current line
            //   import Rhino.Base as RB
            // Evaluate lastword = RB and get a list of members
            List<string> matches;
            List<int> identifierPositions;

            var codeblock = new System.Text.StringBuilder();

            var codelines = Text.Split('\n');

            // Only lines above the cursor are evaluated, so imports and aliases there define what
            // the last word refers to.
            for (int i = 0; i < CurrentLineNumber; i++)
              codeblock.AppendLine(codelines[i].TrimEnd());

            // With no result the keystroke is left as typed and no list appears.
            if (!_intellisense.Evaluate("", codeblock.ToString(), lastword, out matches, out identifierPositions))
              return;
            
            // show list

            matches.Sort();

            const char seperator = ' ';
            string strOptions = "";
            foreach (string option in matches)
            {
              strOptions += option + seperator;
            }
            strOptions = strOptions.Trim();

            AutoCompleteShow(0, strOptions);
          }
          break;
      }
    }
  }
}
