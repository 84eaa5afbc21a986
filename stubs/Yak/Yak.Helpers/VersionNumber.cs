// Stand-in for the package client's version numbers: dotted numbers with an optional pre-release tag (1.2.0-beta.1);
// a pre-release comes before its release, tags compare part by part.
using System;
using System.Linq;

namespace Yak.Helpers
{
  public class VersionNumber : IComparable<VersionNumber>
  {
    readonly int[] m_numbers;
    readonly string[] m_tag;

    VersionNumber(int[] numbers, string[] tag)
    {
      m_numbers = numbers;
      m_tag = tag;
    }

    public static bool TryParse(string text, out VersionNumber number)
    {
      number = null;
      if (string.IsNullOrWhiteSpace(text))
        return false;
      var dash = text.IndexOf('-');
      var parts = (dash < 0 ? text : text.Substring(0, dash)).Split('.');
      var numbers = new int[parts.Length];
      for (int i = 0; i < parts.Length; i++)
        if (!int.TryParse(parts[i], out numbers[i]) || numbers[i] < 0)
          return false;
      number = new VersionNumber(numbers, dash < 0 ? new string[0] : text.Substring(dash + 1).Split('.'));
      return true;
    }

    public int CompareTo(VersionNumber other)
    {
      if (other is null)
        return 1;
      for (int i = 0; i < Math.Max(m_numbers.Length, other.m_numbers.Length); i++)
      {
        var c = m_numbers.ElementAtOrDefault(i).CompareTo(other.m_numbers.ElementAtOrDefault(i));
        if (c != 0)
          return c;
      }
      if (m_tag.Length == 0 || other.m_tag.Length == 0)
        return other.m_tag.Length.CompareTo(m_tag.Length);
      for (int i = 0; i < Math.Min(m_tag.Length, other.m_tag.Length); i++)
      {
        var numeric = int.TryParse(m_tag[i], out var a) & int.TryParse(other.m_tag[i], out var b);
        var c = numeric ? a.CompareTo(b) : string.CompareOrdinal(m_tag[i], other.m_tag[i]);
        if (c != 0)
          return c;
      }
      return m_tag.Length.CompareTo(other.m_tag.Length);
    }

    public override string ToString() => string.Join(".", m_numbers) + (m_tag.Length > 0 ? "-" + string.Join(".", m_tag) : "");
  }
}
