// Stand-in for the host SDK's sortable observable set: an observable collection that holds an item once and also reports
// a change of one of its items' properties (as a Replace of that item), sorted in place.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Rhino.Runtime.Notifications
{
  public class TrulyObservableOrderedSet<T> : ObservableCollection<T>
  {
    protected override void InsertItem(int index, T item)
    {
      if (Contains(item))
        return;
      base.InsertItem(index, item);
      if (item is INotifyPropertyChanged changing)
        changing.PropertyChanged += ItemPropertyChanged;
    }

    protected override void SetItem(int index, T item)
    {
      if (Contains(item))
        return;
      if (this[index] is INotifyPropertyChanged old)
        old.PropertyChanged -= ItemPropertyChanged;
      base.SetItem(index, item);
      if (item is INotifyPropertyChanged changing)
        changing.PropertyChanged += ItemPropertyChanged;
    }

    protected override void RemoveItem(int index)
    {
      if (this[index] is INotifyPropertyChanged old)
        old.PropertyChanged -= ItemPropertyChanged;
      base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
      foreach (var old in this.OfType<INotifyPropertyChanged>())
        old.PropertyChanged -= ItemPropertyChanged;
      base.ClearItems();
    }

    void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var index = IndexOf((T)sender);
      if (index >= 0)
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, index));
    }

    /// <summary>Puts the items in the order of their keys (stable), moving them within the set.</summary>
    public void Sort<TKey>(Func<T, TKey> keySelector, bool descending)
    {
      var sorted = (descending ? this.OrderByDescending(keySelector) : this.OrderBy(keySelector)).ToList();
      for (var i = 0; i < sorted.Count; i++)
      {
        var from = IndexOf(sorted[i]);
        if (from != i)
          Move(from, i);
      }
    }
  }
}
