/*
 * Event data for dragging a thumbnail list item: the item, the kind of drag and a floating-point
 * position, all fixed at construction by private setters.
 */
namespace RDK.Controls.Thumbnaillist {
    using System;
    using Eto.Drawing;

    internal class ItemDragEventArgs: EventArgs {
        #region constructors

        public ItemDragEventArgs(Item item, ItemDragType type, PointF point) {
            this.Item = item;
            this.Type = type;
            this.Point = point;
        }

        #endregion

        #region properties

        public PointF Point { get; private set; }

        public Item Item { get; private set; }

        public ItemDragType Type { get; private set; }

        #endregion
    }
}
