/*
 * Item that also owns an ordered list of sub items, kept in a nested ItemSubItems collection to
 * which most methods here delegate. Adding a sub item links it back to this parent and raises this
 * item's ItemAdded. Deletions made in the nested collection are relayed as this item's
 * ItemDeleted, and marking the nested collection modified also marks this item modified. When
 * parsing, child nodes named RuiSubItemTag become sub items, and writing emits every sub item.
 */
using System;
using System.Collections;
using System.Xml;

namespace Rhino.UI.Generic;

internal abstract class ItemWithSubItems<T1, T2> : Item<T1>, IEnumerable
    where T1 : ItemWithSubItems<T1, T2>, new()
    where T2 : SubItem<T2, T1>, new()
{
    #region events
    public delegate void ItemEventHandler(T1 sender, int index, T2 item);
    public delegate void ModifyItemHandler(T1 sender, T2 old_item, T2 new_item);

    public abstract bool ModifyItem(Guid guidItemToModify, T2 itemToModify);
    #endregion

    #region members
    public ModifyItemHandler ItemModified;
    protected ItemSubItems m_CollectionItems;
    #endregion

    #region construction
    protected ItemWithSubItems() : base()
    {
        m_CollectionItems = new ItemSubItems(this);
    }

    /// <summary>
    /// The copy constructor clones each sub item of the source into a new nested collection owned
    /// by this item.
    /// </summary>
    protected ItemWithSubItems(ItemWithSubItems<T1, T2> cic) : base(cic as T1)
    {
        m_CollectionItems = new ItemSubItems(this, cic.m_CollectionItems);
        m_CollectionItems.m_CollectionItem = this;
    }
    #endregion

    public override void Dispose()
    {
        if (null != m_CollectionItems)
            m_CollectionItems.Dispose();
        m_CollectionItems = null;

        base.Dispose();
    }

    #region IEnumerable
    public IEnumerator GetEnumerator()
    {
        return m_CollectionItems.GetEnumerator();
    }
    #endregion

    #region public interface
    public string NewItemName(string sPrefix)
    {
        return m_CollectionItems.NewItemName(sPrefix);
    }

    public int AddItem(T2 itemToAdd)
    {
        return AddItemAtIndex(itemToAdd, -1);
    }

    public virtual int AddItemAtIndex(T2 itemToAdd, int insertAt)
    {
        // The nested collection clones each added sub item, so the ParentItem and collection links
        // are set on the stored copy. The return value is that copy's index, or -1.
        int rc = m_CollectionItems.AddItemAtIndex(itemToAdd, insertAt);
        if (rc >= 0)
        {
            m_CollectionItems.Item(rc).ParentItem = this as T1;
            m_CollectionItems.Item(rc).m_ItemCollection = m_CollectionItems;
            // During file reading, both this item and the nested collection are reset to
            // unmodified, so loading leaves no change marks.
            if (null != File && File.IsReadingFile)
            {
                IsModified = false;
                m_CollectionItems.IsModified = false;
            }
            if (null != ItemAdded)
                ItemAdded(this as T1, rc, m_CollectionItems.Item(rc));
        }
        return rc;
    }

    public delegate void MoveItemToIndexEventHandler(T1 sender, int iFrom, int iTo);
    public int MoveItemToIndex(int iSourceItem, int iMoveItemTo)
    {
        int rc = m_CollectionItems.MoveItemToIndex(iSourceItem, iMoveItemTo);
        // The event is raised only when the sub item actually moved. A failed move, or a move onto
        // its own index, raises nothing.
        if (rc >= 0 && rc != iSourceItem && null != ItemMovedToIndex)
            ItemMovedToIndex(this as T1, iSourceItem, rc);

        return rc;
    }

    public event MoveItemToIndexEventHandler ItemMovedToIndex;
    public event ItemEventHandler ItemAdded;

    public bool DeleteItem(Guid guid)
    {
        return m_CollectionItems.DeleteItem(guid);
    }

    public event ItemEventHandler ItemDeleted;

    /// <summary>
    /// Deleting a sub item raises ItemDeleted through the nested collection's handler, which
    /// forwards it to this item's event.
    /// </summary>
    public virtual bool DeleteItem(int index)
    {
        return m_CollectionItems.DeleteItem(index);
    }

    public int Count
    {
        get { return m_CollectionItems.Count; }
    }

    public T2 this[int index]
    {
        get { return m_CollectionItems.Item(index); }
    }

    public int IndexOf(T2 item)
    {
        return m_CollectionItems.IndexOf(item);
    }

    public int IndexOf(Guid guid)
    {
        return m_CollectionItems.IndexOf(guid);
    }

    public int IndexOfImportedItem(Guid guidFile, Guid guidItem)
    {
        return m_CollectionItems.IndexOfImportedItem(guidFile, guidItem);
    }

    public int IndexOf(string name)
    {
        return m_CollectionItems.IndexOf(name);
    }

    public T2 ItemFrom(int index)
    {
        return m_CollectionItems.ItemFrom(index);
    }

    public T2 ItemFrom(Guid guid)
    {
        return m_CollectionItems.ItemFrom(guid);
    }

    public T2 ImportedItemFrom(Guid guidFile, Guid guidItem)
    {
        return m_CollectionItems.ImportedItemFrom(guidFile, guidItem);
    }

    public T2 ItemFrom(string name)
    {
        return m_CollectionItems.ItemFrom(name);
    }
    #endregion

    #region sub items
    internal class ItemSubItems : Collection<T2>
    {
        internal ItemWithSubItems<T1, T2> m_CollectionItem;
        /// <summary>
        /// The nested collection uses the file of the parent's own collection, or no file when the
        /// parent is not in a collection yet. That choice governs the file-reading and
        /// modified-flag behaviour inherited from Collection.
        /// </summary>
        public ItemSubItems(ItemWithSubItems<T1, T2> parent) : base(parent.Collection == null ? null : parent.Collection.File)
        {
            m_CollectionItem = parent;
            ItemDeleted += ItemSubItems_ItemDeleted;
        }

        public ItemSubItems(ItemWithSubItems<T1, T2> parent, ItemSubItems src) : base(parent.Collection == null ? null : parent.Collection.File)
        {
            m_CollectionItem = parent;

            // Each source sub item is cloned and added directly, bypassing AddItemAtIndex, so IDs
            // stay as they were in the source and no ItemAdded events are raised. Null items and
            // failed clones are skipped.
            m_items.Clear();
            foreach (T2 cb in src.m_items)
            {
                if (cb != null)
                {
                    T2 newItem = cb.Clone();
                    if (newItem != null)
                    {
                        newItem.ParentItem = parent as T1;
                        newItem.m_ItemCollection = this;
                        m_items.Add(newItem);
                    }
                }
            }

            ItemDeleted += ItemSubItems_ItemDeleted;
        }

        void ItemSubItems_ItemDeleted(Collection<T2> sender, int index, T2 item)
        {
            if (null != m_CollectionItem && null != m_CollectionItem.ItemDeleted)
                m_CollectionItem.ItemDeleted(m_CollectionItem as T1, index, item);
        }

        /// <summary>
        /// Setting true also marks the parent item modified; setting false does not clear the
        /// parent's flag.
        /// </summary>
        public override bool IsModified
        {
            set
            {
                base.IsModified = value;
                if (value)
                    m_CollectionItem.IsModified = true;
            }
        }

        public override bool ModifyItem(Guid guidItemToModify, T2 itemToModify)
        {
            return m_CollectionItem.ModifyItem(guidItemToModify, itemToModify);
        }

        public override string RuiTag
        {
            get { return m_CollectionItem.RuiTag; }
        }

        public override string RuiItemTag
        {
            get { return m_CollectionItem.RuiSubItemTag; }
        }

        public override string DefaultNewNamePrefix
        {
            get { return m_CollectionItem.DefaultNewNamePrefix; }
        }
    }

    #endregion sub items

    #region query

    public abstract string RuiSubItemTag { get; }
    public abstract string DefaultNewNamePrefix { get; }

    #endregion

    #region parsing and writing
    internal override void ParseChildNodes(XmlNode node)
    {
        base.ParseChildNodes(node);
        // Sub item tags are matched case-sensitively here, unlike the ignore-case match Collection
        // uses for top-level items.
        if (String.Equals(node.Name, RuiSubItemTag))
        {
            T2 cb = new T2();
            if (cb.Parse(node))
                m_CollectionItems.AddItem(cb);
        }
    }

    /// <summary>
    /// Only the sub items are written here, each by its own Write, and then this item's modified
    /// flag is cleared.
    /// </summary>
    internal override void WriteItem(XmlWriter writer)
    {
        foreach (T2 cb in m_CollectionItems)
        {
            cb.Write(writer);
        }
        IsModified = false;
    }
    #endregion
}
