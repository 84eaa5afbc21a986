// Stand-in for the host SDK's names of the length units, as the annotation style page lists them (the units the host
// knows, in their order, each with its plural name).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.UI.Annotations
{
  public class UnitSystemNamesDict : Dictionary<UnitSystem, string>
  {
    public UnitSystemNamesDict()
    {
      foreach (var units in Enum.GetValues(typeof(UnitSystem)).Cast<UnitSystem>().Where(u => u != UnitSystem.None).OrderBy(u => (int)u))
        this[units] = Localization.UnitSystemName(units, true, false, false);
    }
  }
}
