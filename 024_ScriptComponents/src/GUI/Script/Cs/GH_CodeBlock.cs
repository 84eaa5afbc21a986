/*
 * Holds an ordered list of source lines with one ReadOnly flag that covers every line in the
 * block. ToString joins the lines with the platform newline, so a block built from "a" and "b"
 * prints as two lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GUI.Script.Cs
{
  public class GH_CodeBlock
    {
    #region properties
    private List<string> m_lines=new List<string>();

    public bool ReadOnly { get; set; }
    public IEnumerable<string> Lines{ get { return m_lines; } }

    public void AddLine(string line)
    {
      m_lines.Add(line);
    }
    public void AddLines(IEnumerable<string> lines)
    {
      m_lines.AddRange(lines);
    }
    #endregion

    #region constructors
    public GH_CodeBlock() { }
    public GH_CodeBlock(string line, bool @readonly)
    {
      m_lines.Add(line);
      ReadOnly=@readonly;
    }
    public GH_CodeBlock(IEnumerable<string> lines, bool @readonly)
    {
      m_lines.AddRange(lines);
      m_lines.TrimExcess();
      ReadOnly=@readonly;
    }
    #endregion

    public override string ToString()
    {
      return String.Join(Environment.NewLine,Lines);
    }
  }
}
