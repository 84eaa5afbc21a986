/*
 * Holds the cell count and font thickness for the selected grid texture contents as nullable
 * doubles, where null means no single value. Each setter raises a change notification only when
 * the value really changes. DisplayData reads both parameters from the content, and
 * UpdateDataSource writes a changed property to every selected content of the grid texture type
 * and then commits.
 */
using System;

using Rhino.UI;
using Rhino.Render;

using RDK.Utilities;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    [System.Runtime.InteropServices.Guid("D4A4557B-3548-4D10-BA2C-DD458AA3A36A")]
    class RdkGridTextureViewModel : RdkSectionViewModel
    {
        private double? m_cells = null;

        public double? Cells
        {
            get
            {
                return m_cells;
            }
            set
            {
                // When either side is null, plain nullable comparison decides: null to 5 notifies,
                // null to null does not. Two numbers notify only if
                // RdkUtilities.Equals4DigitPrecision finds them different.
                if(value == null || m_cells == null)
                {
                    if (value != m_cells)
                    {
                        m_cells = value;
                        OnPropertyChanged(nameof(Cells));
                    }
                }
                else if(!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_cells))
                {
                    m_cells = value;
                    OnPropertyChanged(nameof(Cells));
                }
            }
        }

        private double? m_font_thickness = null;

        public double? FontThickness
        {
            get
            {
                return m_font_thickness;
            }
            set
            {
                // Same change test as Cells, applied to font thickness.
                if (value == null || m_font_thickness == null)
                {
                    if (value != m_font_thickness)
                    {
                        m_font_thickness = value;
                        OnPropertyChanged(nameof(FontThickness));
                    }
                }
                else if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_font_thickness))
                {
                    m_font_thickness = value;
                    OnPropertyChanged(nameof(FontThickness));
                }
            }
        }

        public RdkGridTextureViewModel() : base()
        {
            // The grid texture type id lets UpdateDataSource skip selected contents of other
            // types.
            m_type_id = ContentUuids.GridTextureType;
        }
        /// <summary>
        /// This will update data from the render content and set the
        /// value for this view model.
        /// </summary>
        public override void DisplayData()
        {
            // Events stay unhooked while the setters below raise notifications, and the finally
            // block rehooks them even when reading throws.
            UnRegisterControlEvents();

            try
            {
                // The integer parameter is widened to the double? property. A thrown read is
                // swallowed, leaving the earlier values in place.
                Cells = (int?)GetValue<int>("cells", false, "", true);
                FontThickness = GetValue<double>("font-thickness", false, "", true);
            }
            catch
            {
            }
            finally
            {
                RegisterControlEvents();
            }
        }

        protected override void UpdateDataSource(String memberName)
        {
            // The iterator walks the content selection meant for parameter writes and is disposed
            // in whichever branch handles the member.
            RenderContentCollection selected_content = ContentSelectionForSetParamsWriter;
            ContentCollectionIterator it = selected_content.Iterator();
            // We need to modify nested content from here rather than the GOM so that we don't lose a rendercontent's components to ourself(see OnChange())
            if (memberName.ToString().Equals(nameof(Cells)))
            {
                for(Rhino.Render.RenderContent rc = it.First(); rc != null; rc = it.Next())
                {
                    // Only contents of the grid texture type are changed; a null value writes
                    // nothing, so a varies state does not overwrite per-content values.
                    if (rc.TypeId.Equals(m_type_id)) 
                    {
                        // The cast truncates toward zero, so a Cells value of 12.7 is stored as
                        // 12.
                        if (Cells != null) rc.SetParameter("cells", (int)Cells);
                    }
                }
                // The commit runs once after all matching contents are updated, not once per
                // content.
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                it?.Dispose();
            }
            if (memberName.ToString().Equals(nameof(FontThickness)))
            {
                for (Rhino.Render.RenderContent rc = it.First(); rc != null; rc = it.Next())
                {
                    if (rc.TypeId.Equals(m_type_id))
                    {
                        if (FontThickness != null) rc.SetParameter("font-thickness", (double)FontThickness);
                    }
                }
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                it?.Dispose();
            }
        }
    }
}
