/*
 * Pairs a reference file path with a loaded Assembly. Both are plain read-write fields, set
 * through the two-argument constructor or the properties; the parameterless constructor leaves
 * both null.
 */
using System.Reflection;
using System.IO;

namespace GUI.Script.Cs
{
  public class GH_CustomReference
    {
    private string m_path;
    private Assembly m_assembly;

    #region constructors
    public GH_CustomReference() { }
    public GH_CustomReference(string path, Assembly assembly)
    {
      m_path=path;
      m_assembly=assembly;
    }
    #endregion

    #region properties
    public string Path
    {
      get { return m_path; }
      set { m_path=value; }
    }
    public Assembly Assembly
    {
      get { return m_assembly; }
      set { m_assembly=value; }
    }
    #endregion
    }
}
