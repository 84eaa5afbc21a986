// Stand-in for the node editor SDK's code blocks: a script's lines in runs that the user may or may not edit,
// and splitting text into lines.
using System;
using System.Collections.Generic;

namespace Grasshopper.GUI.Script
{
  public class GH_CodeBlocks
  {
    readonly List<KeyValuePair<bool, List<string>>> m_blocks = new List<KeyValuePair<bool, List<string>>>();

    /// <summary>Appends a line; a line with the other flag than the last one starts a new block.</summary>
    public void Add(string line, bool editable)
    {
      if (m_blocks.Count == 0 || m_blocks[m_blocks.Count - 1].Key != editable)
        m_blocks.Add(new KeyValuePair<bool, List<string>>(editable, new List<string>()));
      m_blocks[m_blocks.Count - 1].Value.Add(line);
    }

    /// <summary>The lines of the index-th editable block; null past the last.</summary>
    public List<string> GetMutableCodeBlock(int index)
    {
      foreach (var block in m_blocks)
        if (block.Key && index-- == 0)
          return block.Value;
      return null;
    }

    /// <summary>The text's pieces between separators (an empty text gives one empty piece).</summary>
    public static List<string> StringSplit(string separator, string text)
      => new List<string>((text ?? string.Empty).Split(new[] { separator }, StringSplitOptions.None));
  }
}
