/*
 * A settings-section view model that mirrors ten parameters of resample-texture render contents as
 * nullable properties. DisplayData reads each parameter from the current content selection by its
 * string key and assigns the matching property; control events are unregistered during that pass
 * and re-registered afterwards. UpdateDataSource works in the other direction: it takes the name
 * of one changed property and writes that single value to every selected content whose TypeId
 * equals m_type_id, then commits the selection. A null property value means nothing is written for
 * that parameter.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System.Runtime.InteropServices;
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace RDK.RenderContent
{
    /// <summary>
    /// Each property setter calls OnPropertyChanged only when the new value differs from the stored
    /// one, so assigning an unchanged value (for example on a repeated DisplayData pass) raises no
    /// notification.
    /// </summary>
    [Guid("87783614-5792-445D-A58D-F06A59D66811")]
    class RdkResampleTextureViewModel : RdkSectionViewModel
    {
        /// <summary>
        /// The backing fields are nullable so they can hold null as well as a value;
        /// UpdateDataSource checks for null before writing any of them to the contents.
        /// </summary>
        private int? m_u_division_count;
        private int? m_v_division_count;
        private int? m_min_sample_set_count;
        private int? m_max_sample_set_count;
        private bool? m_interpolate;
        private bool? m_blur_on;
        private bool? m_blur_u_tiled;
        private bool? m_blur_v_tiled;
        private double? m_blur_radius;
        /// <summary>
        /// Plain string field; null is its unset state, and the BlurType branch of UpdateDataSource
        /// checks for it.
        /// </summary>
        private string m_blur_type;
        /// <summary>
        /// String != compares by value, so assigning an equal string held in a different instance
        /// raises no notification.
        /// </summary>
        public string BlurType
        {
            get
            {
                return m_blur_type;
            }
            set
            {
                if (value != m_blur_type)
                {
                    m_blur_type = value;
                    OnPropertyChanged(nameof(BlurType));
                }
            }
        }

        /// <summary>
        /// The lifted != on bool? treats null, false and true as three distinct values, so going
        /// from null to false still notifies.
        /// </summary>
        public bool? Interpolate
        {
            get
            {
                return m_interpolate;
            }
            set
            {
                if (value != m_interpolate)
                { m_interpolate = value; OnPropertyChanged(nameof(Interpolate)); }
            }
        }
        public bool? BlurOn
        {
            get
            {
                return m_blur_on;
            }
            set
            {
                if (value != m_blur_on)
                { m_blur_on = value; OnPropertyChanged(nameof(BlurOn)); }
            }
        }
        public bool? BlurUTiled
        {
            get
            {
                return m_blur_u_tiled;
            }
            set
            {
                if (value != m_blur_u_tiled)
                { m_blur_u_tiled = value; OnPropertyChanged(nameof(BlurUTiled)); }
            }
        }
        public bool? BlurVTiled
        {
            get
            {
                return m_blur_v_tiled;
            }
            set
            {
                if (value != m_blur_v_tiled)
                { m_blur_v_tiled = value; OnPropertyChanged(nameof(BlurVTiled)); }
            }
        }
        /// <summary>
        /// Unlike the other numeric properties, the radius is not compared exactly once both the
        /// old and new values are present.
        /// </summary>
        public double? BlurRadius
        {
            get
            {

                return m_blur_radius;
            }
            set
            {
                // If either side is null, the lifted != decides: null to 2.5 notifies, and null to
                // null does not.
                if (value == null || m_blur_radius == null)
                {
                    if (value != m_blur_radius)
                    { m_blur_radius = value; OnPropertyChanged(nameof(BlurRadius)); }
                }
                else
                {
                    // When both values are present, any new value that Equals4DigitPrecision
                    // reports as equal is dropped: the old stored radius stays and no notification
                    // is raised, so UpdateDataSource never sees that value.
                    if (!(Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_blur_radius)))
                    {
                        m_blur_radius = value;
                        OnPropertyChanged(nameof(BlurRadius));
                    }
                }
            }
        }
        /// <summary>
        /// The lifted != means a change to or from null notifies, while assigning the same number
        /// twice (say 8 then 8) does not.
        /// </summary>
        public int? U_DivisionCount
        {
            get
            {
                return m_u_division_count;
            }
            set
            {
                if (value == null || m_u_division_count == null)
                {
                    if (value != m_u_division_count)
                    { m_u_division_count = value; OnPropertyChanged(nameof(U_DivisionCount)); }
                }
                else
                {
                    if (value != m_u_division_count)
                    {
                        m_u_division_count = value;
                        OnPropertyChanged(nameof(U_DivisionCount));
                    }
                }

            }
        }
        public int? V_DivisionCount
        {
            get
            {
                return m_v_division_count;
            }
            set
            {
                if (value == null || m_v_division_count == null)
                {
                    if (value != m_v_division_count)
                    { m_v_division_count = value; OnPropertyChanged(nameof(V_DivisionCount)); }
                }
                else
                {
                    if (value != m_v_division_count)
                    {
                        m_v_division_count = value;
                        OnPropertyChanged(nameof(V_DivisionCount));
                    }
                }

            }
        }
        public int? MinSampleSetCount
        {
            get
            {
                return m_min_sample_set_count;
            }
            set
            {
                if (value == null || m_min_sample_set_count == null)
                {
                    if (value != m_min_sample_set_count)
                    { m_min_sample_set_count = value; OnPropertyChanged(nameof(MinSampleSetCount)); }
                }
                else
                {
                    if (value != m_min_sample_set_count)
                    {
                        m_min_sample_set_count = value;
                        OnPropertyChanged(nameof(MinSampleSetCount));
                    }
                }

            }
        }
        public int? MaxSampleSetCount
        {
            get
            {
                return m_max_sample_set_count;
            }
            set
            {
                if (value == null || m_max_sample_set_count == null)
                {
                    if (value != m_max_sample_set_count)
                    { m_max_sample_set_count = value; OnPropertyChanged(nameof(MaxSampleSetCount)); }
                }
                else
                {
                    if (value != m_max_sample_set_count)
                    {
                        m_max_sample_set_count = value;
                        OnPropertyChanged(nameof(MaxSampleSetCount));
                    }
                }

            }
        }
        /// <summary>
        /// m_type_id is the filter UpdateDataSource uses, so only contents of the resample texture
        /// type receive parameter writes.
        /// </summary>
        public RdkResampleTextureViewModel() : base()
        {
            m_type_id = ContentUuids.ResampleTextureType;
        }
        /// <summary>
        /// The assignments below run between UnRegisterControlEvents and RegisterControlEvents, and
        /// the finally block re-registers even when a read throws.
        /// </summary>
        public override void DisplayData()
        {
            UnRegisterControlEvents();
            try
            {
                // Each string key here is the same key UpdateDataSource writes, so changing one
                // means changing both places. The GetValue results are cast to the nullable
                // property types.
                U_DivisionCount = (int?)GetValue<Int32>("u-division-count", false, "", true);
                V_DivisionCount = (int?)GetValue<Int32>("v-division-count", false, "", true);
                MinSampleSetCount = (int?)GetValue<Int32>("min-sample-set-count", false, "", true);
                MaxSampleSetCount = (int?)GetValue<Int32>("max-sample-set-count", false, "", true);
                Interpolate = (bool?)GetValue<bool>("interpolate", false, "", true);
                BlurOn = (bool?)GetValue<bool>("blur-on", false, "", true);
                BlurUTiled = (bool?)GetValue<bool>("blur-u-tiled", false, "", true);
                BlurVTiled = (bool?)GetValue<bool>("blur-v-tiled", false, "", true);
                BlurRadius = (double?)GetValue<double>("blur-radius", false, "", true);
                BlurType = (string)GetValue<string>("blur-type", false, "", true);
            }
            catch
            {
                // A failing read ends the pass without rethrowing; properties assigned before the
                // failure keep their new values and later ones keep their old values, and the
                // finally block still runs.
                return;
            }
            finally
            {
                RegisterControlEvents();
            }
        }
        /// <summary>
        /// memberName is matched against string literals equal to the nameof values passed to
        /// OnPropertyChanged, so renaming a property requires updating its literal here. At most
        /// one branch runs, and each branch returns.
        /// </summary>
        protected override void UpdateDataSource(string memberName)
        {
            // The writer collection and its iterator are obtained before any branch is chosen;
            // each branch walks this single iterator from First.
            RenderContentCollection rcc = ContentSelectionForSetParamsWriter;
            ContentCollectionIterator iter = rcc.Iterator();
            if (memberName.ToString().Equals("U_DivisionCount"))
            {
                Rhino.Render.RenderContent rc = iter.First();
                // The using scope spans the parameter writes and the Commit, and disposes the undo
                // helper before the iterator is disposed.
                using (NewUndoHelper(Localization.LocalizeString("U division count change", 2118)))
                {
                    
                    // With a null count nothing is written and nothing is committed, but the
                    // branch still disposes the iterator and returns.
                    if (U_DivisionCount != null)
                    {                       
                        while (rc != null)
                        {
                            // Contents of other types in the selection are skipped. With two
                            // resample textures and one other texture selected, SetParameter is
                            // called twice.
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("u-division-count", U_DivisionCount.Value);
                            }
                            // Next is called for every content, matching or not; the loop ends
                            // when it returns null.
                            rc = iter.Next();
                        }
                        // Commit runs once after all the writes, not once per content.
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                // The iterator is disposed outside the undo scope, after that scope has closed.
                iter?.Dispose();
                return;
            }
            if (memberName.ToString().Equals("V_DivisionCount"))
            {
                // Same pattern as the U branch, writing the V count under its own undo label.
                Rhino.Render.RenderContent rc = iter.First();
                using (NewUndoHelper(Localization.LocalizeString("V division count change", 2119)))
                {

                    if (V_DivisionCount != null)
                    {
                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("v-division-count", V_DivisionCount.Value);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                iter?.Dispose();
                return;
            }
            // No NewUndoHelper scope surrounds these writes and the commit, so the loop and Commit
            // run directly.
            if (memberName.ToString().Equals("MinSampleSetCount"))
            {
                Rhino.Render.RenderContent rc = iter.First();
               
                    if (MinSampleSetCount != null)
                    {
                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("min-sample-set-count", MinSampleSetCount.Value);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                
                iter?.Dispose();
                return;
            }
            // Same as the minimum branch: the writes and commit happen without an undo helper
            // scope.
            if (memberName.ToString().Equals("MaxSampleSetCount"))
            {
                Rhino.Render.RenderContent rc = iter.First();
                
                    if (MaxSampleSetCount != null)
                    {
                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("max-sample-set-count", MaxSampleSetCount.Value);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                
                iter?.Dispose();
                return;
            }
            // Interpolate.Value is passed as a bool, so this parameter is written with the bool
            // overload of SetParameter.
            if (memberName.ToString().Equals("Interpolate")) //bool
            {
                Rhino.Render.RenderContent rc = iter.First();
                using (NewUndoHelper(Localization.LocalizeString("Interpolate change", 2120)))
                {

                    if (Interpolate != null)
                    {

                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("interpolate", Interpolate.Value);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                iter?.Dispose();
                return;
            }
            // The blur switch is written with the same filter-and-commit loop under its own undo
            // label.
            if (memberName.ToString().Equals("BlurOn")) //bool
            {
                Rhino.Render.RenderContent rc = iter.First();
                using (NewUndoHelper(Localization.LocalizeString("Blur On change", 2121)))
                {

                    if (BlurOn != null)
                    {

                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("blur-on", BlurOn.Value);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                iter?.Dispose();
                return;
            }
            // The U tiling flag follows the same bool pattern as BlurOn.
            if (memberName.ToString().Equals("BlurUTiled")) //bool
            {
                Rhino.Render.RenderContent rc = iter.First();
                using (NewUndoHelper(Localization.LocalizeString("Blur U tiled change", 2122)))
                {

                    if (BlurUTiled != null)
                    {

                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("blur-u-tiled", BlurUTiled.Value);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                iter?.Dispose();
                return;
            }
            // The V tiling flag is written separately from the U flag, so each change produces its
            // own commit.
            if (memberName.ToString().Equals("BlurVTiled")) //bool
            {
                Rhino.Render.RenderContent rc = iter.First();
                using (NewUndoHelper(Localization.LocalizeString("Blur V tiled change", 2123)))
                {

                    if (BlurVTiled != null)
                    {

                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("blur-v-tiled", BlurVTiled.Value);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                iter?.Dispose();
                return;
            }
            // The value written is the stored radius, which is the last value that passed the
            // precision check in the setter.
            if (memberName.ToString().Equals("BlurRadius"))
            {
                Rhino.Render.RenderContent rc = iter.First();
              
                    // No undo helper scope surrounds the radius writes, so the loop and Commit run
                    // directly, as in the sample-count branches.
                    if (BlurRadius != null)
                    {

                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                              rc.SetParameter("blur-radius", BlurRadius.Value);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                
                iter?.Dispose();
                return;
            }
            // The string is passed to SetParameter as is; the guard below is a reference null
            // check rather than a HasValue check.
            if (memberName.ToString().Equals("BlurType")) 
            {
                Rhino.Render.RenderContent rc = iter.First();
                using (NewUndoHelper(Localization.LocalizeString("Blur type change", 2124)))
                {

                    if (BlurType != null)
                    {

                        while (rc != null)
                        {
                            if (rc.TypeId.Equals(m_type_id))
                            {
                                rc.SetParameter("blur-type", BlurType);
                            }
                            rc = iter.Next();
                        }
                        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                // If memberName matches none of the branches, the method reaches its end without
                // writing or committing anything.
                iter?.Dispose();
                return;
            }
        }

    }
}
