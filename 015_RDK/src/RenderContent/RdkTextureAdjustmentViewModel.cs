/*
 * Holds eleven nullable texture adjustment settings that are read from, and written back to, the
 * render contents in the current collection. DisplayData fills the properties through GetValue,
 * which yields null when the contents disagree, and it makes those assignments with control events
 * unregistered. A property setter that sees a real change calls OnImagePropertyChanged. That
 * method pushes every non-null setting to the image file info writer for the preview, then raises
 * a notification carrying the property name. UpdateDataSource takes a member name and, for the
 * property it matches, writes one parameter to every content in the set-params selection and
 * commits it.
 */
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.UI;
using System.Runtime.InteropServices;
using RDK.Utilities;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System;

namespace RDK.RenderContent
{
    [Guid("5BFA2A52-B8AA-4CBA-976C-770637654F17")]
    class RdkTextureAdjustmentViewModel : RdkSectionViewModel
    {
        /// <summary>
        /// A null in any of these fields means the contents gave no single shared value;
        /// ApplySettingsToImageFileInfo skips null fields, and UpdateDataSource skips null bool
        /// fields.
        /// </summary>
        private bool? m_scale_to_clamp;
        private bool? m_invert;
        private bool? m_clamp;
        private bool? m_grayscale;
        private double? m_min;
        private double? m_max;
        private double? m_gamma;
        private double? m_multiplier;
        private double? m_gain;
        private double? m_saturation;
        private double? m_hue_shift_radians;

        public bool? ScaleToClamp
        {
            get { return m_scale_to_clamp; }
            set
            {
                // Lifted nullable comparison, so changes such as null to true or false to null
                // count as changes and notify, while null to null does not.
                if (value != m_scale_to_clamp)
                {
                    m_scale_to_clamp = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public bool? Invert
        {
            get { return m_invert; }
            set
            {
                if (value != m_invert)
                {
                    m_invert = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public bool? Clamp
        {
            get { return m_clamp; }
            set
            {
                if (value != m_clamp)
                {
                    m_clamp = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public bool? GrayScale
        {
            get { return m_grayscale; }
            set
            {
                if (value != m_grayscale)
                {
                    m_grayscale = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public double? Min
        {
            get { return m_min; }
            set
            {
                // The tolerant helper comparison is used only when both sides hold a value.
                // Otherwise the null case falls to the plain comparison, so null to 0.5 stores and
                // notifies (0.5 != null), and null to null does nothing. Values the helper treats
                // as equal are neither stored nor notified, which keeps the old stored value.
                if (value != null && m_min != null)
                {
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_min.Value))
                    {
                        m_min = value;
                        OnImagePropertyChanged();
                    }
                }
                else if (value != m_min)
                {
                    m_min = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public double? Max
        {
            get { return m_max; }
            set
            {
                if (value != null && m_max != null)
                {
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_max.Value))
                    {
                        m_max = value;
                        OnImagePropertyChanged();
                    }
                }
                else if (value != m_max)
                {
                    m_max = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public double? Gamma
        {
            get { return m_gamma; }
            set
            {
                if (value != null && m_gamma != null)
                {
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_gamma.Value))
                    {
                        m_gamma = value;
                        OnImagePropertyChanged();
                    }
                }
                else if (value != m_gamma)
                {
                    m_gamma = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public double? Multiplier
        {
            get { return m_multiplier; }
            set
            {
                if (value != null && m_multiplier != null)
                {
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_multiplier.Value))
                    {
                        m_multiplier = value;
                        OnImagePropertyChanged();
                    }
                }
                else if (value != m_multiplier)
                {
                    m_multiplier = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public double? Gain
        {
            get { return m_gain; }
            set
            {
                if (value != null && m_gain != null)
                {
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_gain.Value))
                    {
                        m_gain = value;
                        OnImagePropertyChanged();
                    }
                }
                else if (value != m_gain)
                {
                    m_gain = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public double? Saturation
        {
            get { return m_saturation; }
            set
            {
                if (value != null && m_saturation != null)
                {
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_saturation.Value))
                    {
                        m_saturation = value;
                        OnImagePropertyChanged();
                    }
                }
                else if (value != m_saturation)
                {
                    m_saturation = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public double? HueShiftRadians
        {
            get { return m_hue_shift_radians; }
            set
            {
                // Same two-branch pattern as the other double properties: helper comparison when
                // both have values, lifted comparison when either is null.
                if(value != null && m_hue_shift_radians != null)
                {
                    if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_hue_shift_radians.Value))
                    {
                        m_hue_shift_radians = value;
                        OnImagePropertyChanged();
                    }
                }
                else if (value != m_hue_shift_radians)
                {
                    m_hue_shift_radians = value;
                    OnImagePropertyChanged();
                }
            }
        }

        public RdkTextureAdjustmentViewModel() { }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example "Gamma". That name is
        /// the string UpdateDataSource compares against, so renaming a property changes what it
        /// receives.
        /// </summary>
        void OnImagePropertyChanged([CallerMemberName]string memberName = null)
        {
            // The preview image info is updated before the change notification goes out, so a
            // handler of the notification already sees the new preview settings.
            ApplySettingsToImageFileInfo();
            OnPropertyChanged(memberName);
        }

        void ApplySettingsToImageFileInfo()
        {
            // When the GL preview is disabled, nothing is written to the image file info; the
            // property value and its notification are still applied by the caller.
            if(RdkUtilities.EnableGLPreview() == false)
            {
                return;
            }
            // Without a writer there is nowhere to send preview settings, so the method returns
            // before reading the document serial and file name.
            var ifi = ImageFileInfoWriter;
            if (ifi == null)
                return;

            string filename = "";
            // The file name is filled in through the ref argument; docSerial and filename together
            // identify the image whose settings each call below sets.
            uint docSerial = GetDocSerialAndFilename(ref filename);

            // Only settings that hold a value are sent. With a mixed selection (null), the writer
            // keeps whatever value it already had for that setting.
            if (m_clamp != null)
                ifi.SetClamp(docSerial, filename, (bool)m_clamp);
            if (m_scale_to_clamp != null)
                ifi.SetScaleToClamp(docSerial, filename, (bool)m_scale_to_clamp);
            if (m_min != null)
                ifi.SetClampMin(docSerial, filename, (double)m_min);
            if (m_max != null)
                ifi.SetClampMax(docSerial, filename, (double)m_max);
            if (m_invert != null)
                ifi.SetInvert(docSerial, filename, (bool)m_invert);
            if (m_grayscale != null)
                ifi.SetGrayScale(docSerial, filename, (bool)m_grayscale);
            if (m_gamma != null)
                ifi.SetGamma(docSerial, filename, (double)m_gamma);
            if (m_gain != null)
                ifi.SetGain(docSerial, filename, (double)m_gain);
            if (m_hue_shift_radians != null)
                ifi.SetHueShift(docSerial, filename, (double)m_hue_shift_radians);
            if (m_multiplier != null)
                ifi.SetMultiplier(docSerial, filename, (double)m_multiplier);
            if (m_saturation != null)
                ifi.SetSaturation(docSerial, filename, (double)m_saturation);
            // One commit after all the setters, so the image file info provider receives the whole
            // batch of changes at once instead of one commit per setting.
            Commit(DataSource.ProviderIds.ImageFileInfo_V8);
        }

        /// <summary>
        /// Looks at the first content of the collection only: true when that content's top-level
        /// parent is a RenderEnvironment, false otherwise.
        /// </summary>
        public bool ParentIsEnvironment()
        {
            using (var iterator = RenderContentCollectionReader.Iterator())
            {
                var content = iterator.First();
                if (content.TopLevelParent as RenderEnvironment != null)
                    return true;
            }
            return false;
        }

        public override void DisplayData()
        {           
            // The assignments below run with control events unregistered. The property setters
            // still call OnImagePropertyChanged and update the preview.
            UnRegisterControlEvents();
            try
            {
                // GetValue returns null for an empty or mixed collection, so the cast to bool? or
                // double? turns disagreement into an indeterminate property value.
                ScaleToClamp = (bool?)GetValue<bool>("rdk-texture-adjust-scale-to-clamp");
                Invert = (bool?)GetValue<bool>("rdk-texture-adjust-invert");
                Clamp = (bool?)GetValue<bool>("rdk-texture-adjust-clamp");
                GrayScale = (bool?)GetValue<bool>("rdk-texture-adjust-grayscale");
                Min = (double?)GetValue<double>("rdk-texture-adjust-clamp-min");
                Max = (double?)GetValue<double>("rdk-texture-adjust-clamp-max");
                Gamma = (double?)GetValue<double>("rdk-texture-adjust-gamma");
                Multiplier = (double?)GetValue<double>("rdk-texture-adjust-multiplier");
                Gain = (double?)GetValue<double>("rdk-texture-adjust-gain");
                Saturation = (double?)GetValue<double>("rdk-texture-adjust-saturation");
                HueShiftRadians = (double?)GetValue<double>("rdk-texture-adjust-hue-shift");
            }
            catch
            {
            }
            finally
            {                
                // Runs whether or not an assignment threw. An exception in the try block is caught
                // and dropped, so any properties after the failing one keep their previous values.
                RegisterControlEvents();
            }
        }

        /// <summary>
        /// Reads parameter 'type' from every content in the collection, converted according to T,
        /// and returns the single shared value. It returns null if the collection is empty or if at
        /// least two contents differ. The result is dynamic so that callers can cast it straight to
        /// a nullable type.
        /// </summary>
        protected dynamic GetValue<T>(string type)
        {
            List<object> values = new List<object>();
            using (var iterator = RenderContentCollectionReader.Iterator())
            {
                Rhino.Render.RenderContent rc = iterator.First();
                while (rc != null)
                {
                    // The raw parameter passes through Convert; a null value converts to 0 for
                    // numbers, false for bool and an empty string for string, so a missing value
                    // can match a real 0 or false.
                    object value = rc.GetParameter(type);
                    if (typeof(T) == typeof(int))
                        values.Add(Convert.ToInt32(value));
                    else if (typeof(T) == typeof(double))
                        values.Add(Convert.ToDouble(value));
                    else if (typeof(T) == typeof(bool))
                        values.Add(Convert.ToBoolean(value));
                    else if (typeof(T) == typeof(string))
                        values.Add(Convert.ToString(value));
                    else if (typeof(T) == typeof(System.Drawing.Color))
                    {
                        // Colours are read from Fields as Color4f rather than through
                        // GetParameter, then converted to System.Drawing.Color so that values
                        // compare with the other boxed entries.
                        Rhino.Display.Color4f value_;
                        rc.Fields.TryGetValue(type, out value_);
                        values.Add(value_.AsSystemColor());
                    }
                    rc = iterator.Next();
                }
            }
            if (values.Count > 0)
            {
                // Distinct uses the boxed values' Equals. Example: gamma values 2.2, 2.2, 1.0 give
                // two distinct values, Skip(1) leaves one, Any is true, so the result is null.
                // Values 2.2, 2.2, 2.2 leave nothing after Skip(1), so 2.2 is returned.
                if (!values.Distinct().Skip(1).Any())
                    return values[0];
                else
                    return null;
            }
            else
                return null;
        }

        protected override void UpdateDataSource(string memberName)
        {
            // Every branch writes to this set-params collection, not to the collection that
            // DisplayData reads from.
            RenderContentCollection content_selection_or_children = ContentSelectionForSetParamsWriter;

            // The comparisons use the property names supplied through CallerMemberName. Each name
            // is distinct, so at most one of these blocks runs per call.
            if (memberName.ToString().Equals("Clamp"))
            {
                // The iterator is created before the null check, so it is obtained and disposed
                // even when nothing gets written.
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();

                // Wrapping the writes and the commit in one undo helper groups them, so the change
                // made to every content is one undo step.
                using (NewUndoHelper(Localization.LocalizeString("Texture Adjustment clamp changed", 178)))
                {
                    // A null Clamp means a mixed or unknown state; in that case no content is
                    // written and nothing is committed.
                    if (Clamp != null)
                    {
                        while (content_s != null)
                        {
                            content_s.SetParameter("rdk-texture-adjust-clamp", Clamp.Value);
                            content_s = iterator_s.Next();
                        }
                        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                // Disposed after the undo scope has closed, so the iterator lives through the
                // writes and the commit.
                iterator_s.Dispose();
            }

            if (memberName.ToString().Equals("ScaleToClamp"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                using (NewUndoHelper(Localization.LocalizeString("Texture Adjustment Scale To clamp changed", 179)))
                {
                    // Same pattern as Clamp: writes and commit happen only when the value is
                    // known, inside the undo scope.
                    if (ScaleToClamp != null)
                    {
                        while (content_s != null)
                        {
                            content_s.SetParameter("rdk-texture-adjust-scale-to-clamp", ScaleToClamp.Value);
                            content_s = iterator_s.Next();
                        }
                        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                iterator_s.Dispose();
            }

            if (memberName.ToString().Equals("Invert"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                using(NewUndoHelper(Localization.LocalizeString("Texture Adjustment Invert changed", 394))) 
                {
                    // The Invert branch follows the same pattern with its own undo label and
                    // index.
                    if (Invert != null)
                    {
                        while (content_s != null)
                        {
                            content_s.SetParameter("rdk-texture-adjust-invert", Invert.Value);
                            content_s = iterator_s.Next();
                        }
                        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                iterator_s.Dispose();
            }

            if (memberName.ToString().Equals("GrayScale"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                using(NewUndoHelper(Localization.LocalizeString("Texture Adjustment Grayscale changed", 181)))
                {
                    // GrayScale follows the same pattern: no write and no commit while the value
                    // is null.
                    if (GrayScale != null)
                    {
                        while (content_s != null)
                        {
                            content_s.SetParameter("rdk-texture-adjust-grayscale", GrayScale.Value);
                            content_s = iterator_s.Next();
                        }
                        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                    }
                }
                iterator_s.Dispose();
            }
            
            // The double branches from Min to Saturation have no undo helper and no null check;
            // they pass the nullable value to SetParameter as it stands, then commit.
            if (memberName.ToString().Equals("Min"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                while (content_s != null)
                {
                    // Every content in the selection gets the same minimum, even contents that
                    // held a different value before.
                    content_s.SetParameter("rdk-texture-adjust-clamp-min", Min);
                    content_s = iterator_s.Next();
                }
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                iterator_s.Dispose();
            }

            if (memberName.ToString().Equals("Max"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                while (content_s != null)
                {
                    // Max is written to each selected content, then committed once after the loop.
                    content_s.SetParameter("rdk-texture-adjust-clamp-max", Max);
                    content_s = iterator_s.Next();
                }
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                iterator_s.Dispose();
            }

            if (memberName.ToString().Equals("Gamma"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                while (content_s != null)
                {
                    // Gamma uses the same loop-then-commit order; the commit follows all
                    // per-content writes.
                    content_s.SetParameter("rdk-texture-adjust-gamma", Gamma);
                    content_s = iterator_s.Next();
                }
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                iterator_s.Dispose();
            }

            if (memberName.ToString().Equals("Multiplier"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                while (content_s != null)
                {
                    // Multiplier is written to each content, then a single commit follows.
                    content_s.SetParameter("rdk-texture-adjust-multiplier", Multiplier);
                    content_s = iterator_s.Next();
                }
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                iterator_s.Dispose();
            }

            if (memberName.ToString().Equals("Gain"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                while (content_s != null)
                {
                    // Gain is written the same way as Multiplier.
                    content_s.SetParameter("rdk-texture-adjust-gain", Gain);
                    content_s = iterator_s.Next();
                }
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                iterator_s.Dispose();
            }

            if (memberName.ToString().Equals("Saturation"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();
                while (content_s != null)
                {
                    // Saturation is the last double branch without an undo helper.
                    content_s.SetParameter("rdk-texture-adjust-saturation", Saturation);
                    content_s = iterator_s.Next();
                }
                Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                iterator_s.Dispose();
            }

            // Hue shift is the one double setting wrapped in an undo helper; like the other
            // doubles, it writes even when the value is null.
            if (memberName.ToString().Equals("HueShiftRadians"))
            {
                var iterator_s = content_selection_or_children.Iterator();
                Rhino.Render.RenderContent content_s = iterator_s.First();

                using(NewUndoHelper(Localization.LocalizeString("Texture Adjustment Hue Shift changed", 188)))
                {
                    while (content_s != null)
                    {
                        // The value stays in radians, as the property holds it, when written to
                        // the hue-shift parameter.
                        content_s.SetParameter("rdk-texture-adjust-hue-shift", HueShiftRadians);
                        content_s = iterator_s.Next();
                    }
                    Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                }
                iterator_s.Dispose();
            }
        }
    }
}
