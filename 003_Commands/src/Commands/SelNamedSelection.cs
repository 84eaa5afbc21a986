/*
 * Selects objects and sub-object components listed in a NamedSelection, which must be assigned to
 * SelectionSetItem before the SelCommand base applies the filters. SelFilter matches whole objects
 * by Id across the standard object groups. SelSubObjectFilter gathers component indices from the
 * sub-object groups for the same Id. The constructor stores itself in Instance.
 */
using System.Collections.Generic;
using System.Linq;
using Commands.ViewModels;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands
{
  [CommandStyle(Style.Hidden | Style.Transparent | Style.DoNotRepeat)]
  public class SelNamedSelection : SelCommand
  {
    public SelNamedSelection()
    {
      Instance = this;
    }

    public NamedSelection SelectionSetItem { get; set; }

    ///<summary>The only instance of the SelNamedSelection command.</summary>
    public static SelNamedSelection Instance { get; private set; }

    public override string EnglishName => "SelNamedSelection";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      TestLights = true;
      return Result.Success;
    }

    /// <summary>
    /// Returns true when any standard object group lists an object with the same Id as rhObj.
    /// </summary>
    protected override bool SelFilter(RhinoObject rhObj)
    {
      return SelectionSetItem.StandardObjectTypes.Select(so => so.Objects.Any(c => c.Id == rhObj.Id)).Any(found => found);
    }

    /// <summary>
    /// Appends matching component indices to the caller's list and returns true whenever the list
    /// is non-empty afterwards, including entries it already held.
    /// </summary>
    protected override bool SelSubObjectFilter(RhinoObject rhObj, List<ComponentIndex> indicesToSelect)
    {
      if (rhObj == null)
        return false;
      foreach (var indices in SelectionSetItem.SubObjects.Select(so => so.SubObjectChildren.Where(c => c.Id == rhObj.Id).Select(c => c.ComponentIndex).ToList()).Where(sub => sub.Any()))
      {
        indicesToSelect.AddRange(indices);
      }
      return indicesToSelect.Count > 0;
    }
  }
}
