/*
 * Holds the azimuth, altitude, original projection and output projection that the projection
 * changer texture section edits, and keeps them in sync with the selected content. Each property
 * setter stores a new value and raises a property change only when the value really differs; null
 * values and the 4-digit precision helper decide what counts as different. DisplayData pulls the
 * four parameters from the content with control events unregistered. UpdateDataSource pushes one
 * named member back to every selected content of this texture type inside an undo record, then
 * commits.
 */
using Rhino.Render;
using Rhino.UI;
using RDK.Utilities;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
    /// <summary>
    /// Projection changer texture view model.
    /// </summary>
    [Guid("B1A8C3CC-17B9-485F-9BD7-9A6E135295DE")]
    class RdkProjectionChangerTextureViewModel : RdkSectionViewModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RdkProjectionChangerTextureViewModel()
        {
            // Type id used in UpdateDataSource to skip selected contents that are not projection
            // changer textures.
            m_type_id = ContentUuids.ProjectionChangerTextureType;
        }

        /// <summary>
        /// Nullable so that a missing value can be held as null, which the section shows with its
        /// "Varies" text.
        /// </summary>
        double? m_azimuth;
        double? m_altitude;
        /// <summary>
        /// Null means no projection is known; the section then clears the drop down's selection.
        /// </summary>
        string m_original_projection_type;
        string m_output_projection_type;

        /// <summary>
        /// The Original projection type.
        /// </summary>
        public string OriginalProjection
        {
            get { return m_original_projection_type; }
            set
            {
                // When either side is null the string != operator compares them, so null to "x"
                // stores and notifies while null to null does nothing; only two non-null strings
                // reach Equals below.
                if (m_original_projection_type == null || value == null)
                {
                    if (m_original_projection_type != value)
                    {
                        m_original_projection_type = value;
                        OnPropertyChanged(nameof(OriginalProjection));
                    }
                }
                else if (!m_original_projection_type.Equals(value))
                {
                    m_original_projection_type = value;
                    OnPropertyChanged(nameof(OriginalProjection));
                }
            }
        }

        /// <summary>
        /// The Output projection type.
        /// </summary>
        public string OutputProjection
        {
            get { return m_output_projection_type; }
            set
            {
                // Same null handling and change check as OriginalProjection.
                if (m_output_projection_type == null || value == null)
                {
                    if (m_output_projection_type != value)
                    {
                        m_output_projection_type = value;
                        OnPropertyChanged(nameof(OutputProjection));
                    }
                }
                else if (!m_output_projection_type.Equals(value))
                {
                    m_output_projection_type = value;
                    OnPropertyChanged(nameof(OutputProjection));
                }
            }
        }

        /// <summary>
        /// The altitude stored in degrees.
        /// </summary>
        public double? Altitude
        {
            get { return m_altitude; }
            set
            {
                // A null on either side is compared with the nullable != operator, so 30.0 to null
                // notifies but null to null does not.
                if (!value.HasValue || !m_altitude.HasValue)
                {
                    if (m_altitude != value)
                    {
                        m_altitude = value;
                        OnPropertyChanged(nameof(Altitude));
                    }
                }
                else
                {
                    // Two real values are compared through RdkUtilities.Equals4DigitPrecision, so
                    // a new value that helper treats as equal is neither stored nor announced.
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_altitude.Value))
                    {
                        m_altitude = value;
                        OnPropertyChanged(nameof(Altitude));
                    }
                }
            }
        }

        /// <summary>
        /// The azimuth stored in degrees.
        /// </summary>
        public double? Azimuth
        {
            get { return m_azimuth; }
            set
            {
                // Same null handling and precision check as Altitude.
                if (!value.HasValue || !m_azimuth.HasValue)
                {
                    if (m_azimuth != value)
                    {
                        m_azimuth = value;
                        OnPropertyChanged(nameof(Azimuth));
                    }
                }
                else
                {
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_azimuth.Value))
                    {
                        m_azimuth = value;
                        OnPropertyChanged(nameof(Azimuth));
                    }
                }
            }
        }

        /// <summary>
        /// Grabs the data from the query for this section.
        /// </summary>
        public override void DisplayData()
        {
            // Control events stay unregistered while the four properties are reloaded, and the
            // finally block turns them back on even if a read throws.
            UnRegisterControlEvents();

            // Any exception is swallowed, so properties assigned before the failing read keep
            // their new values and the rest keep their old ones.
            try
            {
                // Each read goes through the property setter, so only values that really changed
                // raise a property change.
                Azimuth = this.GetValue<double>("azimuth", false, "", true);
                Altitude = this.GetValue<double>("altitude", false, "", true);

                OriginalProjection = this.GetValue<string>("input-projection", false, "", true);
                OutputProjection = this.GetValue<string>("output-projection", false, "", true);
            }
            catch
            {
            }
            finally
            {
                RegisterControlEvents();
            }
        }

        /// <summary>
        /// Update the data for the texture if this projection changer texture has its own values.
        /// </summary>
        /// <param name="memberName">Name of the parameter to set.</param>
        protected override void UpdateDataSource(string memberName)
        {
            // The selection and its iterator are fetched once and shared by all four branches
            // below; each branch walks the selection from First.
            var collection = ContentSelectionForSetParamsWriter;
            var iterator = collection.Iterator();

            // The four member names differ, so at most one branch runs per call and the iterator
            // is disposed only in that branch.
            if (memberName.ToString().Equals(nameof(Azimuth)))
            {
                var content = iterator.First();

                using (NewUndoHelper(Localization.LocalizeString("Projection changer texture azimuth changed", 2114)))
                {
                    while (content is not null)
                    {
                        // Contents of any other type in the selection are passed over and keep
                        // their parameters.
                        if (content.TypeId.Equals(m_type_id))
                            content.SetParameter("azimuth", Azimuth.Value);

                        content = iterator.Next();
                    }

                    // Commit runs inside the using block, so it happens while the undo helper for
                    // this change is still open.
                    Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                }

                // Disposed after the undo block closes, once this branch's walk over the selection
                // is finished.
                iterator?.Dispose();
            }

            if (memberName.ToString().Equals(nameof(Altitude)))
            {
                var content = iterator.First();

                using (NewUndoHelper(Localization.LocalizeString("Projection changer texture altitude changed", 2115)))
                {
                    while (content is not null)
                    {
                        // Writes the current Altitude to each matching content, using the same
                        // walk as the azimuth branch.
                        if (content.TypeId.Equals(m_type_id))
                            content.SetParameter("altitude", Altitude.Value);

                        content = iterator.Next();
                    }

                    Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                }

                iterator?.Dispose();
            }

            if (memberName.ToString().Equals(nameof(OriginalProjection)))
            {
                var content = iterator.First();

                using (NewUndoHelper(Localization.LocalizeString("Projection changer original projection changed", 2116)))
                {
                    while (content is not null)
                    {
                        // Writes the projection string as it is; a null OriginalProjection is
                        // passed on to SetParameter unchanged.
                        if (content.TypeId.Equals(m_type_id))
                            content.SetParameter("input-projection", OriginalProjection);

                        content = iterator.Next();
                    }

                    Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                }

                iterator?.Dispose();
            }

            if (memberName.ToString().Equals(nameof(OutputProjection)))
            {
                var content = iterator.First();

                using (NewUndoHelper(Localization.LocalizeString("Projection changer output projection changed", 2117)))
                {
                    while (content is not null)
                    {
                        // Same per-content type check and write as the other branches, here for
                        // the output projection.
                        if (content.TypeId.Equals(m_type_id))
                            content.SetParameter("output-projection", OutputProjection);

                        content = iterator.Next();
                    }

                    Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                }

                iterator?.Dispose();
            }
        }
    }
}
