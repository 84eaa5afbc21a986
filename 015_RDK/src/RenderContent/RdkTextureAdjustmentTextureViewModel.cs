/*
 * Connects the texture adjustment settings panel to the selected render contents in both
 * directions. DisplayData reads each parameter through GetValue from every content in
 * RenderContentCollectionReader. A parameter shows its shared value when all contents agree and
 * null when they differ or nothing is read. When a property changes, UpdateDataSource matches the
 * member name and writes that one parameter to every selected content of the texture adjustment
 * type, inside an undo record, then commits the selection. Control events are unregistered while
 * values are loaded, so filling the properties from the contents does not trigger writes back into
 * them.
 */
using RDK.Utilities;
using Rhino.Render;
using Rhino.UI;
using static Rhino.UI.Controls.DataSource;
using System;
using System.Collections.Generic;
using System.Linq;
using Drawing = System.Drawing;

namespace RDK.RenderContent
{
    /// <summary>
    /// View model for the texture adjustment texture section; each nullable property mirrors one
    /// content parameter, and null stands for a mixed or unread value across the selection.
    /// </summary>
    [System.Runtime.InteropServices.Guid("19C8BA62-68F7-4C06-9A0E-B22F1E55111A")]
    class RdkTextureAdjustmentTextureViewModel : RdkSectionViewModel
    {
        #region Private

        /// <summary>
        /// Backing fields start as null, which the panel treats as mixed until DisplayData assigns
        /// values read from the contents.
        /// </summary>
        private bool? m_scale_to_clamp;
        private bool? m_invert;
        private bool? m_clamp;
        private bool? m_grayscale;
        private bool? m_flip_vertically;
        private bool? m_flip_horizontally;
        private double? m_min;
        private double? m_max;
        private double? m_gamma;
        private double? m_multiplier;
        private double? m_gain;
        private double? m_saturation;
        private double? m_hue_shift_radians;

        #endregion

        #region Bindable properties

        /// <summary>
        /// Boolean setters compare with the lifted != operator, so null to false and false to null
        /// both count as changes, while assigning the same value raises no notification.
        /// </summary>
        public bool? ScaleToClamp
        {
            get => this.m_scale_to_clamp;
            set
            {
                if (value != m_scale_to_clamp)
                {
                    m_scale_to_clamp = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public bool? FlipVertically
        {
            get => this.m_flip_vertically;
            set
            {
                if (value != m_flip_vertically)
                {
                    m_flip_vertically = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public bool? FlipHorizontally
        {
            get => this.m_flip_horizontally;
            set
            {
                if (value != m_flip_horizontally)
                {
                    m_flip_horizontally = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public bool? Invert
        {
            get => this.m_invert;
            set
            {
                if (value != m_invert)
                {
                    m_invert = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public bool? Clamp
        {
            get => this.m_clamp;
            set
            {
                if (value != m_clamp)
                {
                    m_clamp = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public bool? GrayScale
        {
            get => this.m_grayscale;
            set
            {
                if (value != m_grayscale)
                {
                    m_grayscale = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Double setters ignore changes below the tolerance of RdkUtilities.Equals4DigitPrecision,
        /// so an update that only differs by rounding noise raises no notification and causes no
        /// write.
        /// </summary>
        public double? Min
        {
            get => this.m_min;

            set
            {
                // The direct comparison handles the null cases: both null means unchanged, and
                // exactly one null means changed. The tolerance check is used only when both sides
                // hold numbers, because the casts would throw on null.
                if ((!value.HasValue || !this.m_min.HasValue)
              ? value != this.m_min
              : !RdkUtilities.Equals4DigitPrecision((double)value, (double)this.m_min))
                {
                    this.m_min = value;
                    // The name passed here must equal the string UpdateDataSource compares
                    // against, or the change will not be written to any content.
                    this.OnPropertyChanged(nameof(Min));
                }
            }
        }

        public double? Max
        {
            get => this.m_max;

            set
            {
                if ((!value.HasValue || !this.m_max.HasValue)
              ? value != this.m_max
              : !RdkUtilities.Equals4DigitPrecision((double)value, (double)this.m_max))
                {
                    this.m_max = value;
                    this.OnPropertyChanged(nameof(Max));
                }
            }
        }

        public double? Gamma
        {
            get => this.m_gamma;

            set
            {
                if ((!value.HasValue || !this.m_gamma.HasValue)
              ? value != this.m_gamma
              : !RdkUtilities.Equals4DigitPrecision((double)value, (double)this.m_gamma))
                {
                    this.m_gamma = value;
                    this.OnPropertyChanged(nameof(Gamma));
                }
            }
        }

        public double? Multiplier
        {
            get => this.m_multiplier;

            set
            {
                if ((!value.HasValue || !this.m_multiplier.HasValue)
              ? value != this.m_multiplier
              : !RdkUtilities.Equals4DigitPrecision((double)value, (double)this.m_multiplier))
                {
                    this.m_multiplier = value;
                    this.OnPropertyChanged(nameof(Multiplier));
                }
            }
        }

        public double? Gain
        {
            get => this.m_gain;

            set
            {
                if ((!value.HasValue || !this.m_gain.HasValue)
              ? value != this.m_gain
              : !RdkUtilities.Equals4DigitPrecision((double)value, (double)this.m_gain))
                {
                    this.m_gain = value;
                    this.OnPropertyChanged(nameof(Gain));
                }
            }
        }

        public double? Saturation
        {
            get => this.m_saturation;

            set
            {
                if ((!value.HasValue || !this.m_saturation.HasValue)
              ? value != this.m_saturation
              : !RdkUtilities.Equals4DigitPrecision((double)value, (double)this.m_saturation))
                {
                    this.m_saturation = value;
                    this.OnPropertyChanged(nameof(Saturation));
                }
            }
        }

        public double? HueShiftRadians
        {
            get => this.m_hue_shift_radians;

            set
            {
                if ((!value.HasValue || !this.m_hue_shift_radians.HasValue)
              ? value != this.m_hue_shift_radians
              : !RdkUtilities.Equals4DigitPrecision((double)value, (double)this.m_hue_shift_radians))
                {
                    this.m_hue_shift_radians = value;
                    this.OnPropertyChanged(nameof(HueShiftRadians));
                }
            }
        }

        #endregion


        /// <summary>
        /// Sets the inherited type id that UpdateDataSource uses to pick which selected contents
        /// receive parameter writes.
        /// </summary>
        public RdkTextureAdjustmentTextureViewModel()
        {
            this.m_type_id = ContentUuids.TextureAdjustmentTextureType;
        }

        /// <summary>
        /// Refreshes every property from the current selection, so the panel shows either the
        /// common value or a mixed (null) state for each parameter.
        /// </summary>
        public override void DisplayData()
        {
            // Without this, each property assignment below could be handled as a user edit and
            // written back to every content, adding needless undo steps.
            UnRegisterControlEvents();

            try
            {
                // GetValue returns either a boxed value or null, and the 'as' conversion turns
                // these into a nullable with or without a value. If any read throws, the empty
                // catch stops the remaining assignments, so later properties keep their previous
                // values.
                this.ScaleToClamp = GetValue<bool>("scale-to-clamp") as bool?;
                this.Invert = GetValue<bool>("invert") as bool?;
                this.Clamp = GetValue<bool>("clamp") as bool?;
                this.GrayScale = GetValue<bool>("grayscale") as bool?;
                this.Min = GetValue<double>("clamp-min") as double?;
                this.Max = GetValue<double>("clamp-max") as double?;
                this.Gamma = GetValue<double>("gamma") as double?;
                this.Multiplier = GetValue<double>("multiplier") as double?;
                this.Gain = GetValue<double>("gain") as double?;
                this.Saturation = GetValue<double>("saturation") as double?;
                this.HueShiftRadians = GetValue<double>("hue-shift") as double?;
                this.FlipVertically = GetValue<bool>("flip-vertically") as bool?;
                this.FlipHorizontally = GetValue<bool>("flip-horizontally") as bool?;
            }
            catch { }
            finally
            {
                // Re-registering in finally keeps the controls live even when a read above throws.
                RegisterControlEvents();
            }
        }

        /// <summary>
        /// Collects parameter 'type' from each content in the reader, converted to T, and returns
        /// the single shared value or null. For example, gamma values of 1.0, 1.0 and 2.2 give two
        /// distinct values, so the result is null and the panel shows Gamma as mixed. If T is none
        /// of the handled types, nothing is collected and the result is also null.
        /// </summary>
        protected dynamic GetValue<T>(String type)
        {
            var values = new List<object>();

            // Reads from the collection reader of the base section, which is not the selection
            // writer used in UpdateDataSource.
            var contents3 = this.RenderContentCollectionReader;
            using (var iterator = contents3.Iterator())
            {
                var content = iterator.First();
                while (content != null)
                {
                    // A missing parameter is passed to the Convert calls below. Convert turns a
                    // null object into 0, false or an empty string, so a content lacking the
                    // parameter counts as holding that default rather than being skipped.
                    var value = content.GetParameter(type);

                    //look for mixed values
                    if (typeof(T) == typeof(Int32))
                    {
                        values.Add(Convert.ToInt32(value));
                    }
                    else if (typeof(T) == typeof(Double))
                    {
                        values.Add(Convert.ToDouble(value));
                    }
                    else if (typeof(T) == typeof(Boolean))
                    {
                        values.Add(Convert.ToBoolean(value));
                    }
                    else if (typeof(T) == typeof(String))
                    {
                        values.Add(Convert.ToString(value));
                    }
                    else if (typeof(T) == typeof(Drawing.Color))
                    {
                        // Colors are read from the Fields collection rather than through
                        // GetParameter. c4 keeps its default value when TryGetValue finds nothing.
                        Rhino.Display.Color4f c4;
                        content.Fields.TryGetValue(type, out c4);
                        values.Add(c4.AsSystemColor());
                    }

                    content = iterator.Next();
                }
            }

            // Values are boxed objects, so Distinct relies on the boxed types' Equals. Doubles
            // therefore compare exactly here, unlike the tolerance used by the property setters.
            if (values.Count > 0)
            {
                // Skip(1).Any() is true only when there is a second distinct value, which means
                // the contents disagree.
                if (!values.Distinct().Skip(1).Any())
                    return values[0];
                else
                    return null;
            }

            // An empty selection or an unhandled T also yields null, which looks the same as mixed
            // to the caller.
            return null;
        }

        /// <summary>
        /// Writes the one parameter named by memberName to the selection. The names differ, so at
        /// most one branch runs per call, and an unmatched name writes nothing and opens no undo
        /// record.
        /// </summary>
        protected override void UpdateDataSource(String memberName)
        {
            //if anything changes update all selected contents
            var contents = this.ContentSelectionForSetParamsWriter;
            using (var iterator = contents.Iterator())
            {
                // Each branch calls First again to restart iteration from the first selected
                // content.
                if (memberName.ToString().Equals("Clamp"))
                {
                    var content = iterator.First();
                    // The undo helper is disposed at the end of this using block, so the writes
                    // and the Commit below fall inside one undo step.
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment clamp changed", 178)))
                    {
                        // A null Clamp means the selection is mixed, so nothing is written and
                        // nothing is committed, although the undo helper has already been created.
                        if (this.Clamp != null)
                        {
                            while (content != null)
                            {
                                // Contents of other types in the same selection are skipped, so
                                // they keep their own parameters.
                                if (content.TypeId.Equals(this.m_type_id))
                                {
                                    content.SetParameter("clamp", this.Clamp.Value);
                                }
                                content = iterator.Next();
                            }
                            // Commit runs after the loop, so all matching contents are sent
                            // through the ContentSelectionForSetParams provider together.
                            base.Commit(ProviderIds.ContentSelectionForSetParams);
                        }
                    }
                }

                if (memberName.ToString().Equals("ScaleToClamp"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Scale To clamp changed", 179)))
                    {
                        if (this.ScaleToClamp != null)
                        {
                            while (content != null)
                            {
                                if (content.TypeId.Equals(this.m_type_id))
                                {
                                    content.SetParameter("scale-to-clamp", this.ScaleToClamp.Value);
                                }
                                content = iterator.Next();
                            }
                            base.Commit(ProviderIds.ContentSelectionForSetParams);
                        }
                    }
                }

                if (memberName.ToString().Equals("Invert"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Invert changed", 180)))
                    {
                        if (this.Invert != null)
                        {
                            while (content != null)
                            {
                                if (content.TypeId.Equals(this.m_type_id))
                                {
                                    content.SetParameter("invert", this.Invert.Value);
                                }
                                content = iterator.Next();
                            }
                            base.Commit(ProviderIds.ContentSelectionForSetParams);
                        }
                    }
                }

                // Same guarded pattern as Clamp: a mixed (null) GrayScale leaves every content
                // unchanged.
                if (memberName.ToString().Equals("GrayScale"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Grayscale changed", 181)))
                    {
                        if (this.GrayScale != null)
                        {
                            while (content != null)
                            {
                                if (content.TypeId.Equals(this.m_type_id))
                                {
                                    content.SetParameter("grayscale", this.GrayScale.Value);
                                }
                                content = iterator.Next();
                            }
                            base.Commit(ProviderIds.ContentSelectionForSetParams);
                        }
                    }
                }

                // Unlike the Boolean branches, the numeric branches have no null check. They pass
                // the nullable property itself to SetParameter and always commit.
                if (memberName.ToString().Equals("Min"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment min clamp changed", 182)))
                    {
                        while (content != null)
                        {
                            if (content.TypeId.Equals(this.m_type_id))
                            {
                                // The parameter key clamp-min must match the key DisplayData
                                // reads, or edits would not show up on the next refresh.
                                content.SetParameter("clamp-min", this.Min);
                            }
                            content = iterator.Next();
                        }
                        base.Commit(ProviderIds.ContentSelectionForSetParams);
                    }
                }

                if (memberName.ToString().Equals("Max"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment max clamp changed", 183)))
                    {
                        while (content != null)
                        {
                            if (content.TypeId.Equals(this.m_type_id))
                            {
                                content.SetParameter("clamp-max", this.Max);
                            }
                            content = iterator.Next();
                        }
                        base.Commit(ProviderIds.ContentSelectionForSetParams);
                    }
                }

                // Gamma is written under the key gamma, the same key GetValue reads in
                // DisplayData.
                if (memberName.ToString().Equals("Gamma"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment gamma changed", 184)))
                    {
                        while (content != null)
                        {
                            if (content.TypeId.Equals(this.m_type_id))
                            {
                                content.SetParameter("gamma", this.Gamma);
                            }
                            content = iterator.Next();
                        }
                        base.Commit(ProviderIds.ContentSelectionForSetParams);
                    }
                }

                if (memberName.ToString().Equals("Multiplier"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Multiplier changed", 185)))
                    {
                        while (content != null)
                        {
                            if (content.TypeId.Equals(this.m_type_id))
                            {
                                content.SetParameter("multiplier", this.Multiplier);
                            }
                            content = iterator.Next();
                        }
                        base.Commit(ProviderIds.ContentSelectionForSetParams);
                    }
                }

                if (memberName.ToString().Equals("Gain"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Gain changed", 186)))
                    {
                        while (content != null)
                        {
                            if (content.TypeId.Equals(this.m_type_id))
                            {
                                content.SetParameter("gain", this.Gain);
                            }
                            content = iterator.Next();
                        }
                        base.Commit(ProviderIds.ContentSelectionForSetParams);
                    }
                }

                if (memberName.ToString().Equals("Saturation"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Saturation changed", 187)))
                    {
                        while (content != null)
                        {
                            if (content.TypeId.Equals(this.m_type_id))
                            {
                                content.SetParameter("saturation", this.Saturation);
                            }
                            content = iterator.Next();
                        }
                        base.Commit(ProviderIds.ContentSelectionForSetParams);
                    }
                }

                // The property value is stored under the key hue-shift; the value itself is in
                // radians.
                if (memberName.ToString().Equals("HueShiftRadians"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Hue Shift changed", 188)))
                    {
                        while (content != null)
                        {
                            if (content.TypeId.Equals(this.m_type_id))
                            {
                                content.SetParameter("hue-shift", this.HueShiftRadians);
                            }
                            content = iterator.Next();
                        }
                        base.Commit(ProviderIds.ContentSelectionForSetParams);
                    }
                }

                // The flip branches follow the Boolean pattern, skipping both the write and the
                // commit while the flag is mixed.
                if (memberName.ToString().Equals("FlipVertically"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Flip Vertically changed", 1835)))
                    {
                        if (this.FlipVertically != null)
                        {
                            while (content != null)
                            {
                                if (content.TypeId.Equals(this.m_type_id))
                                {
                                    content.SetParameter("flip-vertically", this.FlipVertically.Value);
                                }
                                content = iterator.Next();
                            }
                            base.Commit(ProviderIds.ContentSelectionForSetParams);
                        }
                    }
                }

                // Same flow as FlipVertically, writing the flip-horizontally key to each matching
                // content.
                if (memberName.ToString().Equals("FlipHorizontally"))
                {
                    var content = iterator.First();
                    using (base.NewUndoHelper(Localization.LocalizeString("Texture Adjustment Flip Horizontally changed", 1836)))
                    {
                        if (this.FlipHorizontally != null)
                        {
                            while (content != null)
                            {
                                if (content.TypeId.Equals(this.m_type_id))
                                {
                                    content.SetParameter("flip-horizontally", this.FlipHorizontally.Value);
                                }
                                content = iterator.Next();
                            }
                            // Commit happens only when a non-null value was written, so a mixed
                            // FlipHorizontally leaves the selection as it was.
                            base.Commit(ProviderIds.ContentSelectionForSetParams);
                        }
                    }
                }
            }
        }
    }
}
