// Stand-in for the package client's manifest reader: manifest.yml, "key: value" lines; a key followed by "- item" lines
// holds those items, joined by ", ". A package's manifest gives at least its name and version.
using System.Collections.Generic;
using System.IO;

namespace Yak
{
  static class Manifest
  {
    internal const string FileName = "manifest.yml";

    internal static Dictionary<string, string> Read(TextReader reader)
    {
      var values = new Dictionary<string, string>();
      string key = null;
      for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
      {
        var text = line.Trim();
        if (text.StartsWith("- ") && key != null)
          values[key] = (values[key].Length > 0 ? values[key] + ", " : "") + text.Substring(2).Trim();
        else if (!line.StartsWith(" ") && text.IndexOf(':') > 0)
        {
          key = text.Substring(0, text.IndexOf(':')).Trim();
          values[key] = text.Substring(text.IndexOf(':') + 1).Trim().Trim('"', '\'');
        }
      }
      return values;
    }
  }
}
