// Stand-in for the host SDK's history replay: what a command's ReplayHistory reads back from its record. This host
// replays no history, so none is ever made.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class ReplayHistoryData
  {
    readonly HistoryRecord m_record;

    internal ReplayHistoryData(RhinoDoc doc, HistoryRecord record, ReplayHistoryResult[] results)
    {
      Document = doc;
      m_record = record;
      Results = results;
    }

    public RhinoDoc Document { get; }

    public int HistoryVersion => m_record.Version;

    public ReplayHistoryResult[] Results { get; }

    /// <summary>The object reference kept under the id; null for none.</summary>
    public ObjRef GetRhinoObjRef(int id) => m_record.Values.TryGetValue(id, out var kept) ? kept as ObjRef : null;

    public bool TryGetBool(int id, out bool value)
    {
      value = m_record.Values.TryGetValue(id, out var kept) && kept is bool b && b;
      return kept is bool;
    }

    public bool TryGetInt(int id, out int value)
    {
      value = m_record.Values.TryGetValue(id, out var kept) && kept is int i ? i : 0;
      return kept is int;
    }

    public bool TryGetDoubles(int id, out double[] values)
    {
      values = m_record.Values.TryGetValue(id, out var kept) ? kept as double[] : null;
      return values != null;
    }

    public bool TryGetPoint3dOnObject(int id, out Point3d value)
    {
      value = m_record.Values.TryGetValue(id, out var kept) && kept is ValueTuple<ObjRef, Point3d> pair ? pair.Item2 : Point3d.Unset;
      return value.IsValid;
    }

    public bool TryGetGuid(int id, out Guid value)
    {
      value = m_record.Values.TryGetValue(id, out var kept) && kept is Guid guid ? guid : Guid.Empty;
      return kept is Guid;
    }
  }
}
