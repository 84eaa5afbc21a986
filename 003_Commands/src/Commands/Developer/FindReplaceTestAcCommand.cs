/*
 * RunCommand loads a fixed three-line script into text and resets selection and position to empty
 * and zero. The private helpers read and update that same state. findInAll returns match start
 * indices, and selectRange copies a substring and moves the caret past it.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using System.Text.RegularExpressions;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.TestCommand)]
  public class FindReplaceTestAcCommand : Command
  {
    string text;
    string selection;
    int position;

    public override string EnglishName => "TestFindReplaceAc";

    private IList<int> findInAll(string st, bool mc = false, bool mw = false, bool highlight = false)
    {
      if(!string.IsNullOrEmpty(st))
      {
        // st is used as a regex pattern, so characters keep their regex meaning. For example,
        // "rs." also matches "rs" followed by any character. Only each match's start index is
        // kept.
        return Regex.Matches(text, st).Cast<Match>().Select(m => m.Index).ToList();
      }
      return new List<int>();
    }

    private void selectRange(int start, int length)
    {
      // start + length must stay within text or Substring throws. The caret moves to the end of
      // the range, so start 7 and length 4 give position 11.
      selection = text.Substring(start, length);
      position = start + length;
      MessageBox.Show(text, $"selection:{selection}, start:{start}, len:{length}, pos:{position}");
    }

    private int caretPosition()
    {
      return position;
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      text = "import rhinoscriptsyntax as rs\nrs.AddCircle((0,0,0), 3.0)\nrs.AddCircle((10,10,10), 3.0)";
      selection = "";
      position = 0;

      return Result.Success;
    }
  }
}
