// Stand-in for the node editor's plain data tree: lists of any values under paths, kept in path order.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
  public class DataTree<T> : IGH_DataTree
  {
    readonly SortedList<GH_Path, List<T>> m_data = new SortedList<GH_Path, List<T>>();

    public DataTree() { }

    public IList<GH_Path> Paths => m_data.Keys.ToList();

    public List<List<T>> Branches => m_data.Values.ToList();

    public int BranchCount => m_data.Count;

    public int DataCount => m_data.Values.Sum(b => b.Count);

    public List<T> AllData() => m_data.Values.SelectMany(b => b).ToList();

    public void EnsurePath(GH_Path path)
    {
      if (!m_data.ContainsKey(path))
        m_data[path] = new List<T>();
    }

    public void EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));

    public void Add(T data) => Add(data, new GH_Path(0));

    public void Add(T data, GH_Path path)
    {
      EnsurePath(path);
      m_data[path].Add(data);
    }

    public void AddRange(IEnumerable<T> data) => AddRange(data, new GH_Path(0));

    public void AddRange(IEnumerable<T> data, GH_Path path)
    {
      EnsurePath(path);
      m_data[path].AddRange(data);
    }

    public List<T> Branch(GH_Path path) => m_data.TryGetValue(path, out var branch) ? branch : null;

    public List<T> Branch(params int[] path) => Branch(new GH_Path(path));

    IList IGH_DataTree.Branch(GH_Path path) => Branch(path);

    public GH_Path Path(int index) => m_data.Keys[index];

    public void Clear() => m_data.Clear();

    public override string ToString() => $"{DataCount} item(s) in {BranchCount} branch(es)";
  }
}
