// Stand-in for the node editor SDK's name pattern: A, B, … Z, AA, AB, … from a character pool, put through a format mask.
using System.Text;

namespace Grasshopper.Kernel
{
  public class GH_StringPattern : IGH_ParamNameConstructor
  {
    string m_pool;
    int m_maxLength;
    long m_index;

    public GH_StringPattern(string pool) : this(pool, 8) { }

    public GH_StringPattern() : this("A") { }

    /// <summary>How many characters a name may stack.</summary>
    public int StackDepth
    {
      get => m_maxLength;
      set => m_maxLength = value;
    }

    public void SetCharPool(string pool) => m_pool = string.IsNullOrEmpty(pool) ? "A" : pool;

    public GH_StringPattern(string pool, int maxLength)
    {
      m_pool = string.IsNullOrEmpty(pool) ? "A" : pool;
      m_maxLength = maxLength;
      FormatMask = "{0}";
    }

    public string FormatMask { get; set; }

    public void Reset() => m_index = 0;

    /// <summary>The next name: single characters first, then pairs, and so on.</summary>
    public string Next()
    {
      long n = m_index++;
      int b = m_pool.Length;
      var sb = new StringBuilder();
      long i = n;
      int length = 1;
      long block = b;
      while (i >= block && length < m_maxLength)
      {
        i -= block;
        length++;
        block *= b;
      }
      for (int k = 0; k < length; k++)
      {
        sb.Insert(0, m_pool[(int)(i % b)]);
        i /= b;
      }
      return string.Format(string.IsNullOrEmpty(FormatMask) ? "{0}" : FormatMask, sb.ToString());
    }
  }
}
