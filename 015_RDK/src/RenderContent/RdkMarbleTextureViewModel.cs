/*
 * Holds the four numeric marble settings (size, vein width, blur, noise) for the selected contents
 * and writes edits back to them. DisplayData loads each value from the content parameters into the
 * nullable properties. The property setters raise PropertyChanged only on a real change.
 * UpdateDataSource receives the changed member's name, copies that one value onto every selected
 * marble texture, and commits the selection. A null property value is never written to any
 * content.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using Eto.Forms;
using Eto.Drawing;

using Rhino;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Commands;
using Rhino.Collections;

using RDK.Controls;
using RDK.Utilities;

namespace RDK.RenderContent
{
    using RenderContent = Rhino.Render.RenderContent;
    /// <summary>
    /// View model for editing a marble texture.
    /// </summary>
    [Guid("225EBD1F-CFD9-420F-BA50-DC77A6D6EB48")]    
    internal class RdkMarbleTextureViewModel : RdkSectionViewModel
    {

        #region Internal variable

        /// <summary>
        /// Backing fields for the properties below. Null is its own state and is compared exactly;
        /// two non-null values are compared with four-digit tolerance.
        /// </summary>
        double? m_size;
        double? m_vein_width;
        double? m_blur;
        double? m_noise;

        #endregion

        #region Public Properties

        public double? Size
        {
            get
            {
                return m_size;
            }
            set
            {
                // If either side is null, the nullable != operator decides. Going from null to 2.0
                // raises Size, and null to null does not. This path returns early, so .Value is
                // never read on a null.
                if (value == null || m_size == null)
                {
                    if (m_size != value)
                    {
                        m_size = value;
                        OnPropertyChanged("Size");
                    }
                    return;
                }

                // When both values are non-null, a change counts only if
                // RdkUtilities.Equals4DigitPrecision reports them unequal. Otherwise the old
                // stored value is kept and no notification is raised.
                if (RdkUtilities.Equals4DigitPrecision(value.Value, m_size.Value) == false)
                {
                    m_size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Uses the same null-then-tolerance rule as Size, and raises "VeinWidth".
        /// </summary>
        public double? VeinWidth
        {
            get
            {
                return m_vein_width;
            }
            set
            {
                if (value == null || m_vein_width == null)
                {
                    if (m_vein_width != value)
                    {
                        m_vein_width = value;
                        OnPropertyChanged("VeinWidth");
                    }
                    return;
                }

                if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_vein_width.Value))
                {
                    m_vein_width = value;
                    OnPropertyChanged("VeinWidth");
                }

            }
        }

        /// <summary>
        /// Uses the same null-then-tolerance rule as Size, and raises "Blur".
        /// </summary>
        public double? Blur
        {
            get
            {
                return m_blur;
            }
            set
            {
                if (value == null || m_blur == null)
                {
                    if (m_blur != value)
                    {
                        m_blur = value;
                        OnPropertyChanged("Blur");
                    }
                    return;
                }

                if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_blur.Value))
                {
                    m_blur = value;
                    OnPropertyChanged("Blur");
                }

            }
        }
        /// <summary>
        /// Uses the same null-then-tolerance rule as Size, and raises "Noise".
        /// </summary>
        public double? Noise
        {
            get
            {
                return m_noise;
            }
            set
            {
                if (value == null || m_noise == null)
                {
                    if (m_noise != value)
                    {
                        m_noise = value;
                        OnPropertyChanged("Noise");
                    }
                    return;
                }

                if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_noise.Value))
                {
                    m_noise = value;
                    OnPropertyChanged("Noise");
                }

            }
        }
        #endregion

        #region Constructions
        /// <summary>
        /// View model constructor.
        /// </summary>
        public RdkMarbleTextureViewModel()
            : base()
        {
            // UpdateDataSource compares each content's TypeId with this value, so only marble
            // textures in a mixed selection get written.
            m_type_id = ContentUuids.MarbleTextureType;
        }
        #endregion

        #region Override DisplayData function
        /// <summary>
        /// Display the custom property values.
        /// </summary>
        public override void DisplayData()
        {
            // Control events are detached while values are loaded. The finally block reattaches
            // them even if a read throws.
            UnRegisterControlEvents();

            // Any exception from GetValue is swallowed. Properties assigned before the failure
            // keep their new values, and the rest keep their old ones.
            try
            {
                Size = GetValue<Double>("size", false, "", true);
                VeinWidth = GetValue<Double>("vein-width", false, "", true);
                Blur = GetValue<Double>("blur", false, "", true);
                Noise = GetValue<Double>("noise", false, "", true);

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

            // One iterator over the writer collection serves all four branches. Each branch walks
            // it from First and then disposes it.
            RenderContentCollection contents = ContentSelectionForSetParamsWriter;
            ContentCollectionIterator iter = contents.Iterator();
           
            // The branches are separate ifs, but a member name matches at most one of them.
            if (memberName.ToString() == "Size")
            {

                RenderContent content = iter.First();
                while (content != null)
                {
                    // Contents of other types in the selection are skipped without being changed.
                    if (content.TypeId == m_type_id)
                    {
                        // A null Size writes nothing to any content, but the Commit below still
                        // runs.
                        if (Size.HasValue)
                            content.SetParameter("size", Size.Value);
                    }
                    
                    content = iter.Next();
                }

                // Commit runs once, after every matching content has been given the new value.
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);

                if (iter!=null)
                    iter.Dispose();
            }

            if (memberName.ToString() == "VeinWidth")
            {
                // This walk repeats the Size branch for "vein-width".
                RenderContent content = iter.First();
                while (content != null)
                {
                    if (content.TypeId == m_type_id)
                    {
                        if (VeinWidth.HasValue)
                            content.SetParameter("vein-width", VeinWidth.Value);
                    }
                    
                    content = iter.Next();
                }

                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);

                if (iter != null)
                    iter.Dispose();
            }

            if (memberName.ToString() == "Blur")
            {
                // This walk repeats the Size branch for "blur".
                RenderContent content = iter.First();
                while (content != null)
                {
                    if (content.TypeId == m_type_id)
                    {
                        if (Blur.HasValue)
                            content.SetParameter("blur", Blur.Value);
                    }
                    
                    content = iter.Next();
                }

                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);

                if (iter != null)
                    iter.Dispose();
            }

            if (memberName.ToString() == "Noise")
            {
                // This walk repeats the Size branch for "noise".
                RenderContent content = iter.First();
                while (content != null)
                {
                    if (content.TypeId == m_type_id)
                    {
                        if (Noise.HasValue)
                            content.SetParameter("noise", Noise.Value);
                    }
                  
                    content = iter.Next();
                }

                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);

                if (iter != null)
                    iter.Dispose();
            }
        }

        #endregion
    }
}
