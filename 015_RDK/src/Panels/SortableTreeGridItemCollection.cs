using System;
using System.ComponentModel;
using System.Linq;
using Eto.Forms;

namespace RDK.Panels
{
  /// <summary>
  /// The rows of the Lights panel's tree grid, which it sorts by the column the user clicks.
  /// </summary>
  public class SortableTreeGridItemCollection : TreeGridItemCollection
  {
    public new LightElement this[int index] => (LightElement)base[index];

    /// <summary>Puts the lights in the order of a key, ascending or descending.</summary>
    public void Sort<TKey>(Func<LightElement, TKey> key, ListSortDirection direction)
    {
      var lights = this.OfType<LightElement>().ToList();
      var sorted = direction == ListSortDirection.Ascending ? lights.OrderBy(key).ToList() : lights.OrderByDescending(key).ToList();
      Clear();
      AddRange(sorted);
    }
  }
}
