/*
 * Holds the state a thumbnail grid is built from: an observable collection of thumbnail data, a
 * separate item list, the thumbnail size and the display mode, all supplied at construction.
 */
namespace RDK.Controls.Thumbnaillist {
    using RDK.Controls.ThumbnailUI;

    internal class GridLayout: Eto.Forms.TableLayout {
        #region constructors

        /// <summary>
        /// Both collections are stored by reference, so later changes the caller makes to them are
        /// seen here.
        /// </summary>
        public GridLayout(System.Collections.ObjectModel.ObservableCollection<InternalThumbData> collection, IRhRdkThumbnailList_Modes m, Eto.Drawing.Size size, System.Collections.ArrayList list) {
            m_collection_items = list;
            m_collection = collection;
            m_thumbnail_size = size;
            m_mode = m;
        }

        #endregion

        #region properties

        public IRhRdkThumbnailList_Modes Mode {
            get {
                return m_mode;
            }
            // Assigning the current mode again leaves the field unchanged.
            set {
                if (value != m_mode) {
                    m_mode = value;
                }
            }
        }

        #endregion

        #region fields

        private IRhRdkThumbnailList_Modes m_mode;
        private Eto.Drawing.Size m_thumbnail_size;
        private System.Collections.ObjectModel.ObservableCollection<InternalThumbData> m_collection;
        private System.Collections.ArrayList m_collection_items;

        #endregion
    }
}
