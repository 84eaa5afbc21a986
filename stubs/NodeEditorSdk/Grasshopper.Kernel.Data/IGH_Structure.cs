// Stand-in for the node editor's untyped view of a data tree of goo.
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
  public interface IGH_Structure
  {
    IList<GH_Path> Paths { get; }
    int PathCount { get; }
    int DataCount { get; }
    bool IsEmpty { get; }
    IList get_Branch(GH_Path path);
    IList get_Branch(int index);
    GH_Path get_Path(int index);
    IEnumerable<IGH_Goo> AllData(bool skipNulls);
    void EnsurePath(GH_Path path);
    void Clear();
  }
}
