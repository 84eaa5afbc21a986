// Stand-in for the node editor's parameter interface: a typed slot of a component holding a data tree of goo.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel
{
  public interface IGH_Param : IGH_ActiveObject
  {
    GH_ParamAccess Access { get; set; }
    bool Optional { get; set; }
    /// <summary>Whether a user may rename the parameter.</summary>
    bool MutableNickName { get; set; }
    IList<IGH_Param> Sources { get; }
    /// <summary>The parameters this one feeds.</summary>
    IList<IGH_Param> Recipients { get; }
    void AddSource(IGH_Param source);
    void RemoveSource(IGH_Param source);
    void ReplaceSource(IGH_Param oldSource, IGH_Param newSource);
    GH_DataMapping DataMapping { get; set; }
    bool Locked { get; set; }
    int SourceCount { get; }
    Type Type { get; }
    string TypeName { get; }
    IGH_Structure VolatileData { get; }
    int VolatileDataCount { get; }
    /// <summary>Casts data to the parameter's goo type and puts it into the branch at path (at the end for a negative index).</summary>
    void AddVolatileData(GH_Path path, int index, object data);
    void ClearData();
    /// <summary>Fills an empty parameter from its persistent data.</summary>
    void CollectData();
  }
}
