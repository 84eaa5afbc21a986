/*
 * Keeps the mask type string for the selected contents. DisplayData reads the "mask-type"
 * parameter into MaskType, and a real change raises PropertyChanged. UpdateDataSource writes
 * MaskType onto every selected mask texture and commits, all inside one undo step.
 */
using System;

using System.Linq;
using System.Runtime.InteropServices;

using Rhino.Render;
using Rhino.UI;
using Rhino.Commands;

using RDK.Controls;
using RDK.Utilities;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    using RenderContent = Rhino.Render.RenderContent;
    [Guid("FFA22AC4-D433-4B90-92FD-228F72DE9E5F")]
    internal class RdkMaskTextureViewModel : RdkSectionViewModel
    {
        #region Private Variables

        string m_mask_type;
        #endregion

        #region Public Properties

        public string MaskType
        {
            get
            {
                return m_mask_type;
            }
            set
            {
                // If either side is null, reference inequality decides. Null to "red" raises a
                // change, and null to null does not.
                if (m_mask_type == null || value == null)
                {
                    if (m_mask_type != value)
                    {
                        m_mask_type = value;
                        OnPropertyChanged("MaskType");
                    }
                    return;
                }

                // string.Equals is ordinal and case-sensitive, so "Red" replacing "red" counts as
                // a change.
                if (!m_mask_type.Equals(value))
                {
                    m_mask_type = value;
                    OnPropertyChanged("MaskType");
                }
            }
        }


        #endregion

        #region Constructions
        /// <summary>
        /// View model constructor.
        /// </summary>
        public RdkMaskTextureViewModel()
            : base()
        {
            // Used in UpdateDataSource to write only to mask textures in the selection.
            m_type_id = ContentUuids.MaskTextureType;
        }
        #endregion

        #region Override DisplayData function
        /// <summary>
        /// Display the custom property values.
        /// </summary>
        public override void DisplayData()
        {
            UnRegisterControlEvents();

            try
            { 
                // A failed read is swallowed, and MaskType keeps its previous value.
                MaskType = GetValue<string>("mask-type", false, "", true);
               
            }
            catch
            {

            }
            finally
            {
                RegisterControlEvents();
            }
        }
        #endregion

        #region Overrding UpdateDataSource function
        protected override void UpdateDataSource(string memberName)
        {

            RenderContentCollection contents = ContentSelectionForSetParamsWriter;
            ContentCollectionIterator iter = contents.Iterator();

            if (memberName.ToString().CompareTo("MaskType") == 0)
            {
                RenderContent content = iter.First();

                // The writes and the commit share one undo record, so a single undo reverts the
                // type on all selected textures.
                using (NewUndoHelper(Localization.LocalizeString("Mask Texture type change",114)))
                {
                    while (content != null)
                    {
                        if (content.TypeId == m_type_id)
                        {
                            // Unlike the numeric view models, a null MaskType is written as well.
                            content.SetParameter("mask-type", MaskType);
                        }

                        content = iter.Next();

                    }

                    Commit(DataSource.ProviderIds.ContentSelectionForSetParams);

                }
                if (iter != null)
                    iter.Dispose();
            }

            
        }
        #endregion

    }
}
