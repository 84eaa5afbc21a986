// Stand-in for the host SDK's list of curve intersection events, in curve parameter order.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Intersect
{
  public class CurveIntersections : IEnumerable<IntersectionEvent>
  {
    readonly List<IntersectionEvent> m_events;

    internal CurveIntersections(List<IntersectionEvent> events) { m_events = events; }

    public int Count => m_events.Count;

    public IntersectionEvent this[int index] => m_events[index];

    public IEnumerator<IntersectionEvent> GetEnumerator() => m_events.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
