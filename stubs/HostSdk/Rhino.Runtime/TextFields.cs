// Stand-in for the host SDK's text fields. A block's attributes are the text objects of its definition whose text is
// the field %<UserText("block", "key", "prompt", "default")>%; an instance keeps each attribute's value as a user string
// under its key.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Rhino.Runtime
{
  public static class TextFields
  {
    public class InstanceAttributeField
    {
      internal InstanceAttributeField(string key, string prompt, string defaultValue)
      {
        Key = key;
        Prompt = prompt;
        DefaultValue = defaultValue;
      }

      public string Key { get; }

      public string Prompt { get; }

      public string DefaultValue { get; }
    }

    /// <summary>The arguments of a field call: quoted strings separated by commas.</summary>
    internal static readonly Regex UserTextField = new Regex("%<\\s*UserText\\s*\\((?<args>(\\s*\"[^\"]*\"\\s*,?)*)\\)\\s*>%");

    internal static List<string> Arguments(Match match)
    {
      var list = new List<string>();
      foreach (Match m in Regex.Matches(match.Groups["args"].Value, "\"([^\"]*)\""))
        list.Add(m.Groups[1].Value);
      return list;
    }

    /// <summary>The attribute fields of the definition's text objects, in the order of its objects.</summary>
    public static InstanceAttributeField[] GetInstanceAttributeFields(DocObjects.InstanceDefinition instanceDefinition)
    {
      var fields = new List<InstanceAttributeField>();
      foreach (var obj in instanceDefinition?.GetObjects() ?? new DocObjects.RhinoObject[0])
      {
        if (!(obj.Geometry is Geometry.TextEntity text))
          continue;
        foreach (Match match in UserTextField.Matches(text.RichText ?? text.PlainText ?? ""))
        {
          var args = Arguments(match);
          if (args.Count >= 2 && args[0] == "block")
            fields.Add(new InstanceAttributeField(args[1], args.Count > 2 ? args[2] : "", args.Count > 3 ? args[3] : ""));
        }
      }
      return fields.ToArray();
    }
  }
}
