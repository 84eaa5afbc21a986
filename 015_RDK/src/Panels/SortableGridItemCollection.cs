/*
 * Reorders a tree grid collection in place by a key. Each item is moved from its current index to
 * its index in a snapshot of the sorted order. A direction-based sort also reorders each top-level
 * item's direct children, while the comparer overload sorts only top-level items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RDK.Panels
{
  internal class SortableGridItemCollection : ItemTreeGridItemCollection
  {
    public void Sort<TKey>(Func<ObjectManagerItem, TKey> selectorKey, ListSortDirection direction)
    {
      switch (direction)
      {
        case ListSortDirection.Ascending:
          DoSort(Items.OrderBy(selectorKey));
          foreach (var item in Items)
            DoSortChildren(item, item.Children.Cast<ObjectManagerItem>().OrderBy(selectorKey));
          return;
        case ListSortDirection.Descending:
          DoSort(Items.OrderByDescending(selectorKey));
          foreach (var item in Items)
            DoSortChildren(item, item.Children.Cast<ObjectManagerItem>().OrderByDescending(selectorKey));
          return;
      }
    }

    public void Sort<TKey>(Func<ObjectManagerItem, TKey> selectorKey, IComparer<TKey> comparer)
    {
      DoSort(Items.OrderBy(selectorKey, comparer));
    }

    private void DoSortChildren(ObjectManagerItem light, IEnumerable<ObjectManagerItem> sortedElemets)
    {
      var sort_list = sortedElemets.ToList();
      foreach (var selectedItem in sortedElemets)
      {
        var oldIndex = light.Children.IndexOf(selectedItem);
        var newIndex = sort_list.IndexOf(selectedItem);
        light.Children.Move(oldIndex, newIndex);
      }
    }

    private void DoSort(IEnumerable<ObjectManagerItem> sortedElemets)
    {
      var sort_list = sortedElemets.ToList();
      // Example: the list A, B, C with the snapshot C, A, B. C moves from 2 to 0, giving C, A, B,
      // and then A and B already sit at their target indices.
      foreach (var selectedItem in sortedElemets)
      {
        var oldIndex = IndexOf(selectedItem);
        var newIndex = sort_list.IndexOf(selectedItem);

        this.Move(oldIndex, newIndex);
      }
    }
  }
}
