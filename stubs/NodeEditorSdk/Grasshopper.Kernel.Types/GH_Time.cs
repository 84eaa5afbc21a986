// Stand-in for the node editor SDK's time goo: a DateTime.
using System;
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
  public class GH_Time : GH_Goo<DateTime>
  {
    public GH_Time() { }
    public GH_Time(DateTime value) : base(value) { }
    public GH_Time(GH_Time other) : base(other.m_value) { }

    public override bool IsValid => true;
    public override string TypeName => "Time";
    public override string TypeDescription => "A date and time";
    public override IGH_Goo Duplicate() => new GH_Time(m_value);
    public override string ToString() => m_value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    public override bool CastFrom(object source)
    {
      DateTime t;
      if (!GH_Convert.TryTime(source, out t))
        return false;
      m_value = t;
      return true;
    }
  }
}
