/*
 * Two empty collection types over ObjectManagerItem that inherit Eto's DataStoreCollection and
 * declare the tree-grid store interfaces, so either can serve as a tree grid's data store.
 */
using System.Collections.Generic;

namespace RDK.Panels
{
  internal class ItemCollection : Eto.Forms.DataStoreCollection<ObjectManagerItem>, Eto.Forms.ITreeGridStore<ObjectManagerItem>, Eto.Forms.IDataStore<ObjectManagerItem>
  {
    public ItemCollection() { }
    public ItemCollection(IEnumerable<ObjectManagerItem> items) : base(items) { }
  }

  internal class ItemTreeGridItemCollection : Eto.Forms.DataStoreCollection<ObjectManagerItem>, Eto.Forms.ITreeGridStore<ObjectManagerItem>, Eto.Forms.IDataStore<ObjectManagerItem>
  {
    public ItemTreeGridItemCollection() { }
    public ItemTreeGridItemCollection(IEnumerable<ObjectManagerItem> items) : base(items) { }
  }
}
