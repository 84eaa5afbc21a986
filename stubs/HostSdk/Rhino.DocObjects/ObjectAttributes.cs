// Stand-in for the host SDK's object attributes.
namespace Rhino.DocObjects
{
  public class ObjectAttributes
  {
    public string Name { get; set; }

    public int LayerIndex { get; set; }

    /// <summary>The object's own linetype; -1 is Continuous.</summary>
    public int LinetypeIndex { get; set; } = -1;

    public System.Guid ObjectId { get; set; }

    public ObjectMode Mode { get; set; }

    public bool Visible => Mode != ObjectMode.Hidden;

    public Custom.UserDataList UserData { get; private set; } = new Custom.UserDataList();

    public bool HasUserData => UserData.Count > 0;

    /// <summary>A copy, with copies of the user data.</summary>
    public ObjectColorSource ColorSource { get; set; }

    public System.Drawing.Color ObjectColor { get; set; } = System.Drawing.Color.Black;

    /// <summary>The colour the object draws with: its own, or its layer's (material and parent colours are the layer's here).</summary>
    public System.Drawing.Color DrawColor(RhinoDoc document) =>
      ColorSource == ObjectColorSource.ColorFromObject ? ObjectColor : document?.Layers.FindIndex(LayerIndex)?.Color ?? System.Drawing.Color.Black;

    public void Dispose() { }

    System.Collections.Specialized.NameValueCollection m_userStrings = new System.Collections.Specialized.NameValueCollection();

    /// <summary>The value kept under the key, or null.</summary>
    public string GetUserString(string key) => key == null ? null : m_userStrings[key];

    /// <summary>Keeps the value under the key; a null value removes the key. False for an empty key.</summary>
    public bool SetUserString(string key, string value)
    {
      if (string.IsNullOrEmpty(key))
        return false;
      if (value == null)
        m_userStrings.Remove(key);
      else
        m_userStrings[key] = value;
      return true;
    }

    /// <summary>A copy of every key and value.</summary>
    public System.Collections.Specialized.NameValueCollection GetUserStrings() => new System.Collections.Specialized.NameValueCollection(m_userStrings);

    /// <summary>The object's place in the draw order; 0 draws in the default order.</summary>
    public int DisplayOrder { get; set; }

    int[] m_groups = new int[0];

    /// <summary>Puts the object in the group with that index (once).</summary>
    public void AddToGroup(int groupIndex)
    {
      if (groupIndex >= 0 && System.Array.IndexOf(m_groups, groupIndex) < 0)
        m_groups = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(m_groups, groupIndex));
    }

    /// <summary>The indices of the object's groups; null when it is in none.</summary>
    public int[] GetGroupList() => m_groups.Length == 0 ? null : (int[])m_groups.Clone();

    public void RemoveFromAllGroups() => m_groups = new int[0];

    public ObjectAttributes Duplicate()
    {
      var copy = (ObjectAttributes)MemberwiseClone();
      copy.m_userStrings = new System.Collections.Specialized.NameValueCollection(m_userStrings);
      copy.UserData = new Custom.UserDataList();
      UserData.CopyTo(copy.UserData);
      return copy;
    }

    /// <summary>Attributes carry nothing placed in space here, so moving them changes nothing.</summary>
    public bool Transform(Geometry.Transform xform) => true;

    public ObjectMaterialSource MaterialSource { get; set; }

    /// <summary>The index of the object's material in the document's material table (-1: none); used when the source is the object.</summary>
    public int MaterialIndex { get; set; } = -1;
  }
}
