/*
 * Ordered list of items owned by one RUI file. It supports lookup by index, ID, name or import
 * source; insertion that clones items and keeps their IDs unique; moving; deletion; and XML
 * reading and writing. Adding, moving and deleting raise ItemAdded, ItemMovedToIndex and
 * ItemDeleted after the list has changed. The modified flag is pushed up to the owning file, but
 * the collection's own flag is left alone while the file is being read, so loading does not leave
 * items marked as changed. Subclasses supply the XML tags, the default name prefix and ModifyItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Rhino.UI.Generic;

internal abstract class Collection<T> : IEnumerable, IDisposable where T : Item<T>, new()
{
    #region events
    public delegate void ItemEventHandler(Collection<T> sender, int index, T item);
    public delegate void ModifyItemHandler(Collection<T> sender, T oldItem, T newItem);

    public ModifyItemHandler ItemModified;

    public abstract bool ModifyItem(Guid guidItemToModify, T itemToModify);
    #endregion

    protected List<T> m_items = new List<T>();
    Toolbars.RuiFile m_file;

    protected Collection(Toolbars.RuiFile file)
    {
        m_file = file;
    }

    public virtual void Dispose()
    {
        if (null != m_items)
            m_items.Clear();
        m_items = null;
        m_file = null;
    }

    #region IEnumerable
    public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    #endregion

    /// <summary>
    /// Builds a sorted copy by sorting a list of indexes by TextString and then picking items in
    /// that order. The comparison ignores case under the current culture. The stored list keeps its
    /// own order.
    /// </summary>
    public List<T> GetSortedList()
    {
        if (m_items.Count < 0)
            return null;

        List<int> indexArray = new List<int>(m_items.Count);
        for (int i = 0; i < m_items.Count; i++)
            indexArray.Add(i);

        indexArray.Sort(SortIndexes);
        List<T> rc = new List<T>(m_items.Count);
        for (int i = 0; i < m_items.Count; i++)
            rc.Add(m_items[indexArray[i]]);

        return rc;
    }

    /// <summary>
    /// Searches by ID in a list such as the one GetSortedList returns. An empty ID or a null list
    /// gives -1.
    /// </summary>
    public static int SortedIndexFrom(Guid guid, List<T> list)
    {
        if (Guid.Empty != guid && null != list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].ID == guid)
                    return i;
            }
        }
        return -1;
    }

    private int SortIndexes(int a, int b)
    {
        if (a < 0 && b < 0)
            return 0;
        if (a < 0)
            return -1;
        if (b < 0)
            return 1;
        return String.Compare(m_items[a].TextString, m_items[b].TextString, StringComparison.CurrentCultureIgnoreCase);
    }

    #region public interface
    public int AddItem(T itemToAdd)
    {
        return AddItem(itemToAdd, true);
    }

    private int AddItem(T itemToAdd, bool clone)
    {
        return AddItemAtIndex(itemToAdd, -1, clone);
    }

    public int AddItemAtIndex(T itemToAdd, int insertAt)
    {
        return AddItemAtIndex(itemToAdd, insertAt, true);
    }

    /// <summary>
    /// With clone true, the collection stores a copy, so later changes to the caller's object do
    /// not reach it. An empty or already used ID is replaced by CreateID, so no two items here
    /// share an ID. An insertAt below 0, or at or past Count, appends the item. The return value is
    /// the item's final index, or -1 when the item or its clone is null.
    /// </summary>
    private int AddItemAtIndex(T itemToAdd, int insertAt, bool clone)
    {
        if (null != itemToAdd)
        {
            T new_item = clone ? itemToAdd.Clone() : itemToAdd;
            if (null != new_item)
            {
                new_item.m_ItemCollection = this;
                new_item.IsModified = false;
                if (Guid.Empty == new_item.ID || null != ItemFrom(new_item.ID))
                    new_item.CreateID();
                int rc = m_items.Count;
                if (insertAt < 0 || insertAt >= m_items.Count)
                    m_items.Add(new_item);
                else
                {
                    m_items.Insert(insertAt, new_item);
                    rc = insertAt;
                }

                if (null != File)
                {
                    // Items added while the file is being read leave the collection unmodified.
                    if (File.IsReadingFile)
                        IsModified = false;
                }
                if (null != ItemAdded)
                    ItemAdded(this, rc, new_item);
                return rc;
            }
        }
        return -1;
    }

    public delegate void MoveItemToIndexEventHandler(Collection<T> sender, int iFrom, int iTo);
    public int MoveItemToIndex(int iSourceItem, int iMoveItemTo)
    {
        int rc = -1;
        if (iSourceItem >= 0 && iSourceItem < Count)
        {
            T m = m_items[iSourceItem];
            rc = iMoveItemTo;
            if (iSourceItem == iMoveItemTo)
                return iSourceItem;
            // A target below 0, or at or past the last index, moves the item to the end. For
            // example, with 5 items, moving item 1 to 3 removes it and then inserts it at 3 in the
            // 4-item list, so it ends at index 3; moving item 1 to 4 appends it at index 4. Moving
            // an item onto its own index returns at once without raising the event. An invalid
            // source index returns -1.
            if (iMoveItemTo < 0 || iMoveItemTo >= Count - 1)
            {
                m_items.RemoveAt(iSourceItem);
                m_items.Add(m);
                rc = m_items.Count - 1;
            }
            else
            {
                m_items.RemoveAt(iSourceItem);
                if (rc >= m_items.Count)
                {
                    m_items.Add(m);
                    rc = m_items.Count - 1;
                }
                else
                    m_items.Insert(rc, m);
            }

            if (null != ItemMovedToIndex)
                ItemMovedToIndex(this, iSourceItem, rc);
        }
        return rc;
    }

    public event MoveItemToIndexEventHandler ItemMovedToIndex;
    public event ItemEventHandler ItemAdded;

    public bool DeleteItem(Guid guid)
    {
        return DeleteItem(IndexOf(guid));
    }

    public virtual bool DeleteItem(int index)
    {
        if (index >= 0 && index < m_items.Count)
        {
            T item = m_items[index];
            m_items.RemoveAt(index);
            // Handlers see the removed item before it is disposed. Its bitmap, if it has one, is
            // then removed from the file's bitmap collection as well.
            if (null != ItemDeleted)
                ItemDeleted(this, index, item);
            Guid guid = item.BitmapId;
            item.Dispose();
            if (Guid.Empty != guid && null != File)
                File.Bitmaps.DeleteItem(guid);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }
        return false;
    }

    public event ItemEventHandler ItemDeleted;

    #region query
    private bool m_is_modified;
    public virtual bool IsModified
    {
        get { return m_is_modified; }
        set
        {
            // Setting true always marks the file modified, even during reading. The collection's
            // own flag changes only when there is no file or the file is not being read, so during
            // loading it keeps its earlier value.
            if (null != File && value)
                m_file.IsModified = value;

            if (null == File || !File.IsReadingFile)
                m_is_modified = value;
        }
    }

    public abstract string DefaultNewNamePrefix { get; }
    public string NewItemName(string prefix)
    {
        // When no item has the prefix as its name, the prefix itself is returned. Otherwise a
        // trailing space-separated number is dropped and two-digit suffixes are tried from 00
        // upward. For example, if "Macro 03" is taken, the base becomes "Macro", and the first
        // free name among "Macro 00", "Macro 01" and so on is returned.
        prefix = String.IsNullOrEmpty(prefix) ? DefaultNewNamePrefix : prefix;
        prefix = prefix.Trim();
        if (null == ItemFrom(prefix))
            return prefix;

        int space = prefix.LastIndexOf(' ');
        int i;
        if (space >= 0 && Int32.TryParse(prefix.Substring(space).Trim(), out i))
            prefix = prefix.Substring(0, space).TrimEnd();

        for (i = 0; true; i++)
        {
            string name = String.Format("{0} {1:d2}", prefix, i);
            if (null == ItemFrom(name))
                return name;
        }
    }

    public T Item(int index) { return m_items[index]; }
    public Toolbars.RuiFile File
    {
        get { return m_file; }
    }

    public int Count
    {
        get { return m_items.Count; }
    }

    public int IndexOf(T item)
    {
        for (int i = 0; i < m_items.Count; i++)
            if (item == m_items[i])
                return i;

        return -1;
    }

    public int IndexOf(Guid guid)
    {
        if (Guid.Empty != guid)
        {
            for (int i = 0; i < m_items.Count; i++)
                if (null != m_items[i] && guid == m_items[i].ID)
                    return i;
        }

        return -1;
    }

    public int IndexOfImportedItem(Guid guidFile, Guid guidItem)
    {
        if (Guid.Empty != guidFile && Guid.Empty != guidItem)
        {
            for (int i = 0; i < m_items.Count; i++)
                if (null != m_items[i] && guidFile == m_items[i].ImportedFromFile && guidItem == m_items[i].ImportedFromItem)
                    return i;
        }

        return -1;
    }

    /// <summary>
    /// The name is compared, ignoring case, first against TextString and then against the item's
    /// locale text for 1033, so a match on either string counts. The first matching item wins.
    /// </summary>
    public int IndexOf(string name)
    {
        if (!String.IsNullOrEmpty(name))
        {
            for (int i = 0; i < m_items.Count; i++)
            {
                T item = m_items[i];
                if (null != item)
                {
                    if (String.Compare(name, item.TextString, StringComparison.OrdinalIgnoreCase) == 0)
                        return i;

                    string txt = null == item ? string.Empty : item.Text.LocaleText(1033, false);
                    if (!String.IsNullOrWhiteSpace(txt) && txt.Equals(name, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }
        }
        return -1;
    }

    public T ItemFrom(int index)
    {
        if (index >= 0 && index < m_items.Count)
            return m_items[index];
        return null;
    }

    public T ItemFrom(Guid guid)
    {
        return ItemFrom(IndexOf(guid));
    }

    public T ItemFrom(string name)
    {
        return ItemFrom(IndexOf(name));
    }

    public T ImportedItemFrom(Guid guidFile, Guid guidItem)
    {
        return ItemFrom(IndexOfImportedItem(guidFile, guidItem));
    }
    #endregion query
    #endregion public interface

    #region parsing and writing
    public abstract string RuiTag { get; }
    public abstract string RuiItemTag { get; }

    public void Parse(XmlNode node)
    {
        if (null != node)
        {
            XML.NodeIterator.IterateSiblings(node.FirstChild, ParseChildNodes);
        }
    }

    private void ParseChildNodes(XmlNode node)
    {
        // Only child elements named RuiItemTag, compared ignoring case, become items. Other
        // siblings are skipped, and a node whose Parse fails is dropped.
        if (!String.IsNullOrEmpty(node.Name) && String.Compare(node.Name, RuiItemTag, StringComparison.OrdinalIgnoreCase) == 0)
        {
            T i = new T();
            if (i.Parse(node))
                AddItem(i, true);
        }
    }
    /// <summary>
    /// Writes one RuiTag element holding every item in list order, then clears the modified flag.
    /// It always returns true.
    /// </summary>
    internal bool Write(XmlWriter writer)
    {
        writer.WriteStartElement(RuiTag);
        for (int i = 0, c = Count; i < c; i++)
        {
            T item = m_items[i];
            item.Write(writer);
        }
        writer.WriteEndElement();

        IsModified = false;
        return true;
    }
    #endregion
}
