// Stand-in for the host SDK's history record of a new object: the command, its version and the values it keeps by key.
// This host replays no history (nothing calls a command's ReplayHistory), so a record only holds what it is given.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class HistoryRecord
  {
    internal readonly Dictionary<int, object> Values = new Dictionary<int, object>();

    public HistoryRecord(Commands.Command command, int version)
    {
      Command = command;
      Version = version;
    }

    internal Commands.Command Command { get; }

    internal int Version { get; }

    /// <summary>Keeps the point on the object; false when no object is given.</summary>
    public bool SetPoint3dOnObject(int id, ObjRef objref, Point3d value) => Set(id, objref?.Object() == null ? null : (object)(objref, value));

    public bool SetObjRef(int id, ObjRef value) => Set(id, value);

    public bool SetGuid(int id, Guid value) => Set(id, value);

    public bool SetBool(int id, bool value) => Set(id, value);

    public bool SetInt(int id, int value) => Set(id, value);

    public bool SetDoubles(int id, IEnumerable<double> values) => Set(id, values == null ? null : new List<double>(values).ToArray());

    bool Set(int id, object value)
    {
      if (value == null)
        return false;
      Values[id] = value;
      return true;
    }
  }
}
