// Stand-in for the host SDK's list of user data on an object's attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Custom
{
  public class UserDataList : IEnumerable<UserData>
  {
    readonly List<UserData> m_items = new List<UserData>();

    internal UserDataList() { }

    public int Count => m_items.Count;

    /// <summary>Adds the data; one item of each type at most.</summary>
    public bool Add(UserData userdata)
    {
      if (userdata == null || m_items.Contains(userdata) || Find(userdata.GetType()) != null)
        return false;
      m_items.Add(userdata);
      return true;
    }

    public bool Remove(UserData userdata) => m_items.Remove(userdata);

    public UserData Find(Type userdataType) => m_items.FirstOrDefault(u => u.GetType() == userdataType);

    /// <summary>Copies each item into <paramref name="other"/>: a new instance of its type, filled by its OnDuplicate.</summary>
    internal void CopyTo(UserDataList other)
    {
      foreach (var item in m_items)
      {
        var copy = (UserData)Activator.CreateInstance(item.GetType(), true);
        copy.DuplicateFrom(item);
        other.Add(copy);
      }
    }

    public IEnumerator<UserData> GetEnumerator() => m_items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
