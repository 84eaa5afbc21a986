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
