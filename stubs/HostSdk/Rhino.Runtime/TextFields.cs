// Stand-in for the host SDK's text fields. A block's attributes are the text objects of its definition whose text is
// the field %<UserText("block", "key", "prompt", "default")>%; an instance keeps each attribute's value as a user string
// under its key. Text shows the fields this host evaluates: CurveLength and Area of a document object by its id (in the
// current annotation style's decimal places); other fields show as written.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
  
    static readonly Regex g_measure = new Regex("%<\\s*(?<name>CurveLength|Area)\\s*\\(\\s*\"(?<id>[0-9a-fA-F-]{36})[^\"]*\"\\s*\\)\\s*>%");

    /// <summary>The text with its CurveLength and Area fields replaced by their values; "####" where the object is gone.</summary>
    internal static string Evaluate(string text)
    {
      if (string.IsNullOrEmpty(text) || text.IndexOf("%<", System.StringComparison.Ordinal) < 0)
        return text;
      return g_measure.Replace(text, match =>
      {
        var doc = RhinoDoc.ActiveDoc;
        var geometry = doc?.Objects.FindId(new System.Guid(match.Groups["id"].Value))?.Geometry;
        double? value = match.Groups["name"].Value == "CurveLength" ? (geometry as Geometry.Curve)?.GetLength() : Area(geometry);
        return value == null ? "####" : value.Value.ToString("F" + (doc.DimStyles.Current?.LengthResolution ?? 2), CultureInfo.InvariantCulture);
      });
    }

    /// <summary>The area a closed curve (circle, planar polyline), a hatch's outer boundary or a mesh encloses; null for other geometry.</summary>
    static double? Area(Geometry.GeometryBase geometry)
    {
      if (geometry is Geometry.Mesh mesh)
        return Geometry.AreaMassProperties.Compute(mesh)?.Area;
      var curve = geometry as Geometry.Curve ?? (geometry as Geometry.Hatch)?.Get3dCurves(true).FirstOrDefault();
      if (curve == null || !curve.IsClosed)
        return null;
      if (curve is Geometry.ArcCurve arc)
        return System.Math.PI * arc.Arc.Radius * arc.Arc.Radius;
      if (!curve.TryGetPolyline(out var polyline) || !curve.TryGetPlane(out var plane))
        return null;
      // The shoelace sum over the polygon's corners in its own plane.
      double twice = 0;
      for (int i = 0; i + 1 < polyline.Count; i++)
      {
        plane.ClosestParameter(polyline[i], out var x0, out var y0);
        plane.ClosestParameter(polyline[i + 1], out var x1, out var y1);
        twice += x0 * y1 - x1 * y0;
      }
      return System.Math.Abs(twice) / 2;
    }
  }
}
