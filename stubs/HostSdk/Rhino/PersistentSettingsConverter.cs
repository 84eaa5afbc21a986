// Stand-in for the host SDK's settings text converter: settings are kept as text in the settings files, and the advanced
// settings grid shows and edits them as that text. Numbers are invariant, colours "A,R,G,B", points "x,y,z", enums their
// integer value, string lists <list><value>..</value></list> and string dictionaries <dict><entry key="..">..</entry></dict>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Rhino
{
  public static class PersistentSettingsConverter
  {
    public static bool TryParseDouble(string value, out double result) =>
      double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);

    public static string ToString(double value) => value.ToString("R", CultureInfo.InvariantCulture);

    public static string ToString(string[] value) =>
      new XElement("list", (value ?? new string[0]).Select(v => new XElement("value", v ?? string.Empty))).ToString(SaveOptions.DisableFormatting);

    public static string ToString(KeyValuePair<string, string>[] value) =>
      new XElement("dict", (value ?? new KeyValuePair<string, string>[0]).Select(kv => new XElement("entry", new XAttribute("key", kv.Key ?? string.Empty), kv.Value ?? string.Empty)))
        .ToString(SaveOptions.DisableFormatting);

    static XElement Parse(string value, string root)
    {
      if (string.IsNullOrWhiteSpace(value) || !value.TrimStart().StartsWith("<" + root, StringComparison.Ordinal))
        return null;
      try
      {
        var element = XElement.Parse(value);
        return element.Name.LocalName == root ? element : null;
      }
      catch (System.Xml.XmlException)
      {
        return null;
      }
    }

    public static bool IsStringList(string value) => Parse(value, "list") != null;

    public static bool IsStringDictionary(string value) => Parse(value, "dict") != null;

    public static bool TryParseStringList(string value, out string[] result)
    {
      result = Parse(value, "list")?.Elements("value").Select(e => e.Value).ToArray();
      return result != null;
    }

    public static bool TryParseStringDictionary(string value, out KeyValuePair<string, string>[] result)
    {
      result = Parse(value, "dict")?.Elements("entry").Select(e => new KeyValuePair<string, string>((string)e.Attribute("key") ?? string.Empty, e.Value)).ToArray();
      return result != null;
    }

    /// <summary>An enum setting's text (its integer value, or a member's name) as the member's name.</summary>
    public static bool TryParseEnum(Type enumType, string value, out string name)
    {
      name = null;
      if (enumType == null || !enumType.IsEnum || string.IsNullOrWhiteSpace(value))
        return false;
      object member;
      if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
        member = Enum.ToObject(enumType, number);
      else if (Enum.GetNames(enumType).Contains(value.Trim()))
        member = Enum.Parse(enumType, value.Trim());
      else
        return false;
      name = Enum.GetName(enumType, member);
      return name != null;
    }

    /// <summary>A member's name (or integer text) as the enum's integer value.</summary>
    public static bool TryParseEnum(Type enumType, string name, out int value)
    {
      value = 0;
      if (!TryParseEnum(enumType, name, out string member))
        return false;
      value = Convert.ToInt32(Enum.Parse(enumType, member), CultureInfo.InvariantCulture);
      return true;
    }

    /// <summary>A kept value as its settings text.</summary>
    internal static string ToString(object value)
    {
      switch (value)
      {
        case null: return string.Empty;
        case string text: return text;
        case bool b: return b.ToString(CultureInfo.InvariantCulture);
        case double d: return ToString(d);
        case float f: return f.ToString("R", CultureInfo.InvariantCulture);
        case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        case System.Drawing.Color c: return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", c.A, c.R, c.G, c.B);
        case Geometry.Point3d p: return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", ToString(p.X), ToString(p.Y), ToString(p.Z));
        case string[] list: return ToString(list);
        case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
        default: return value.ToString();
      }
    }

    /// <summary>Settings text as a value of the type a setting is read with.</summary>
    internal static bool TryParse(string text, Type type, out object value)
    {
      value = null;
      var ok = false;
      if (type == typeof(bool) && bool.TryParse(text?.Trim(), out var b)) { value = b; ok = true; }
      else if (type == typeof(double) && TryParseDouble(text, out var d)) { value = d; ok = true; }
      else if (type.IsEnum && TryParseEnum(type, text, out int e)) { value = Enum.ToObject(type, e); ok = true; }
      else if (type == typeof(string[]) && TryParseStringList(text, out var list)) { value = list; ok = true; }
      else if (type == typeof(System.Drawing.Color) || type == typeof(Geometry.Point3d))
      {
        var parts = (text ?? string.Empty).Split(',');
        var numbers = new double[parts.Length];
        ok = parts.Length == (type == typeof(System.Drawing.Color) ? 4 : 3) && parts.Select((p, i) => TryParseDouble(p, out numbers[i])).All(x => x);
        if (ok)
          value = type == typeof(System.Drawing.Color)
            ? (object)System.Drawing.Color.FromArgb((int)numbers[0], (int)numbers[1], (int)numbers[2], (int)numbers[3])
            : new Geometry.Point3d(numbers[0], numbers[1], numbers[2]);
      }
      else if (typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
      {
        try
        {
          value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
          ok = true;
        }
        catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
        {
        }
      }
      return ok;
    }
  }
}
