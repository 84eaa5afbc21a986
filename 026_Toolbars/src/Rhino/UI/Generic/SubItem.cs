/*
 * Item that also keeps a reference to a parent item of another Item type. File resolves through
 * the parent first and falls back to the collection, so an item without a collection still reaches
 * its parent's file and the read-time suppression of the modified flag.
 */
using Toolbars;

namespace Rhino.UI.Generic
{
  internal abstract class SubItem<T, T2> : Item<T> where T : SubItem<T, T2>, new() where T2 : Item<T2>, new()
  {
    #region members
    private T2 m_parent_item = default(T2);
    #endregion

    #region ctor
    protected SubItem()
    {
    }
    protected SubItem(T src)
      : base(src)
    {
      m_parent_item = (src == null) ? default(T2) : src.m_parent_item;
    }
    #endregion

    #region dtor
    public override void Dispose()
    {
      m_parent_item = default(T2);
      base.Dispose();
    }
    #endregion

    public override RuiFile File
    {
      get
      {
        if (null != ParentItem)
          return ParentItem.File;
        return base.File;
      }
    }

    public T2 ParentItem
    {
      get { return m_parent_item; }
      set { m_parent_item = value; }
    }
  }
}
