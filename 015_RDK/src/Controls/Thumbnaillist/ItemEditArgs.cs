/*
 * Event data naming the single item being edited, set once in the constructor.
 */
namespace RDK.Controls.Thumbnaillist {
    using System;

    internal class ItemEditArgs: EventArgs {
        #region constructors

        public ItemEditArgs(Item item) {
            Item = item;
        }

        #endregion

        #region properties

        public Item Item { get; private set; }

        #endregion
    }
}
