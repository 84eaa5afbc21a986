// Stand-in for the node editor SDK's code blocks helper: splitting text into lines.
using System;
using System.Collections.Generic;

namespace Grasshopper.GUI.Script
{
  public class GH_CodeBlocks
  {
    /// <summary>The text's pieces between separators (an empty text gives one empty piece).</summary>
    public static List<string> StringSplit(string separator, string text)
      => new List<string>((text ?? string.Empty).Split(new[] { separator }, StringSplitOptions.None));
  }
}
