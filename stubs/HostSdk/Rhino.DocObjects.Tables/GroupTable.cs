// Stand-in for the host SDK's group table: the names of the document's groups, by index.
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class GroupTable
  {
    readonly List<string> m_names = new List<string>();

    internal GroupTable() { }

    public int Count => m_names.Count;

    /// <summary>Adds a group of that name; answers its index.</summary>
    public int Add(string groupName)
    {
      m_names.Add(groupName ?? "");
      return m_names.Count - 1;
    }
  }
}
