// Stand-in for the host SDK's group table: the names of the document's groups and their objects' ids, by index.
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class GroupTable
  {
    readonly List<string> m_names = new List<string>();

    /// <summary>The ids of each group's objects, by index.</summary>
    readonly List<List<System.Guid>> m_members = new List<List<System.Guid>>();

    internal GroupTable() { }

    public int Count => m_names.Count;

    /// <summary>Adds a group of that name; answers its index.</summary>
    public int Add(string groupName) => Add(groupName, new System.Guid[0]);

    /// <summary>Adds an unnamed group of the objects; answers its index.</summary>
    public int Add(IEnumerable<System.Guid> objectIds) => Add("", objectIds);

    /// <summary>The name of the group with that index; null when there is none.</summary>
    public string GroupName(int groupIndex) => groupIndex >= 0 && groupIndex < m_names.Count ? m_names[groupIndex] : null;

    int Add(string groupName, IEnumerable<System.Guid> objectIds)
    {
      m_names.Add(groupName ?? "");
      m_members.Add(new List<System.Guid>(objectIds));
      return m_names.Count - 1;
    }
  }
}
