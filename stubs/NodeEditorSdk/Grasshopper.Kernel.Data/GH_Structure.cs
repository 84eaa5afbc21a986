// Stand-in for the node editor's data tree of goo: branches of items, each under a path, kept in path order.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
  public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
  {
    readonly SortedList<GH_Path, List<T>> m_data = new SortedList<GH_Path, List<T>>();

    public GH_Structure() { }

    /// <summary>A copy of other; deep copies duplicate each item.</summary>
    public GH_Structure(GH_Structure<T> other, bool shallowCopy)
    {
      foreach (var pair in other.m_data)
        m_data[new GH_Path(pair.Key)] = pair.Value.Select(item => shallowCopy || item == null ? item : (T)item.Duplicate()).ToList();
    }

    public IList<GH_Path> Paths => m_data.Keys.ToList();

    public IList<List<T>> Branches => m_data.Values.ToList();

    public int PathCount => m_data.Count;

    public int DataCount => m_data.Values.Sum(b => b.Count);

    public bool IsEmpty => DataCount == 0;

    public List<T> EnsurePath(GH_Path path)
    {
      if (!m_data.TryGetValue(path, out var branch))
        m_data[path] = branch = new List<T>();
      return branch;
    }

    void IGH_Structure.EnsurePath(GH_Path path) => EnsurePath(path);

    public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));

    public void Append(T data) => Append(data, new GH_Path(0));

    public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);

    public void AppendRange(IEnumerable<T> data) => AppendRange(data, new GH_Path(0));

    public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

    public List<T> get_Branch(GH_Path path) => m_data.TryGetValue(path, out var branch) ? branch : null;

    public List<T> get_Branch(int index) => m_data.Values[index];

    IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);

    IList IGH_Structure.get_Branch(int index) => get_Branch(index);

    public GH_Path get_Path(int index) => m_data.Keys[index];

    public T get_DataItem(GH_Path path, int index)
    {
      var branch = get_Branch(path);
      return branch != null && index >= 0 && index < branch.Count ? branch[index] : default;
    }

    /// <summary>The index-th item counting through all branches in path order.</summary>
    public T get_DataItem(int index) => AllData(false).ElementAtOrDefault(index);

    /// <summary>Every item, branch by branch in path order.</summary>
    public IEnumerator<T> GetEnumerator() => AllData(false).GetEnumerator();

    public IEnumerable<T> AllData(bool skipNulls) => m_data.Values.SelectMany(b => b).Where(item => !skipNulls || item != null);

    IEnumerable<IGH_Goo> IGH_Structure.AllData(bool skipNulls) => AllData(skipNulls).Cast<IGH_Goo>();

    public void Clear() => m_data.Clear();

    public bool PathExists(GH_Path path) => m_data.ContainsKey(path);

    public bool RemovePath(GH_Path path) => m_data.Remove(path);

    public List<T> get_DataList(GH_Path path) => get_Branch(path);

    public List<T> get_DataList(int index) => get_Branch(index);

    /// <summary>The first item of the tree (the first non-null one when skipNulls).</summary>
    public T FirstItem(bool skipNulls) => AllData(skipNulls).FirstOrDefault();

    public T get_FirstItem(bool skipNulls) => FirstItem(skipNulls);

    /// <summary>All items of all branches, in path order.</summary>
    public List<T> FlattenData() => AllData(false).ToList();

    /// <summary>Inserts an item at an index of a branch (made when missing), filling a gap with nulls.</summary>
    public void Insert(T data, GH_Path path, int index)
    {
      var branch = EnsurePath(path);
      while (branch.Count < index)
        branch.Add(default);
      branch.Insert(index, data);
    }

    /// <summary>Appends every branch of another tree to the branch of the same path.</summary>
    public void MergeStructure(GH_Structure<T> other)
    {
      foreach (var path in other.Paths)
        EnsurePath(path).AddRange(other.get_Branch(path));
    }

    /// <summary>A copy with each item duplicated.</summary>
    public GH_Structure<T> Duplicate() => new GH_Structure<T>(this, false);

    public override string ToString() => $"{DataCount} item(s) in {PathCount} branch(es)";
  }
}
