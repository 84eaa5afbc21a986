// Stand-in for the node editor's untyped view of a plain data tree.
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
  public interface IGH_DataTree
  {
    IList<GH_Path> Paths { get; }
    IList Branch(GH_Path path);
  }
}
