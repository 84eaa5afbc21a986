/*
 * Holds the Make2D command's options as a bindable view model and moves them to and from persisted
 * plug-in settings. FromSettings builds an instance from a PersistentSettings store, filling every
 * option from a fixed string key with a fallback default, and SaveToSettings writes the same keys
 * back. Property setters go through the base class's SetProperty, and some of them also announce
 * changes to the derived properties HiddenAndTangent, IsCPlaneLayout and PreviewBitmap, so a bound
 * preview image and dependent controls refresh. Static lookup tables and GetLayerNames turn enum
 * values into localized display labels and output layer names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eto.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.UI;

namespace Commands.Commands.Make2DCommand
{
    /// <summary>
    /// Every instance comes from FromSettings, because the only constructor is private. Each
    /// persisted option is a property backed by a private field. The properties whose values feed
    /// PreviewBitmap raise extra change notifications when their value really changes.
    /// </summary>
    class Make2DProperties : ViewModel
    {
        /// <summary>
        /// Static field initializers run in the order they appear in the class, so this field is
        /// set before LayoutLabels and OutputPropertiesLabels are built, and their LocalizeString
        /// calls read it. Declaring it below those dictionaries would hand them null instead.
        /// </summary>
        private static readonly Assembly g_assembly = typeof(Make2DProperties).Assembly;
        /// <summary>
        /// Keeps the view array and takes a name from each view's active viewport, giving the list
        /// of names shown for selection.
        /// </summary>
        private Make2DProperties(RhinoView[] inViews)
        {
            // Writes the field directly, so no change notification is raised during construction.
            // ViewIndex is not persisted and always starts at the first name.
            m_view_index = 0;
            Views = inViews;
            List<string> l = new List<string>();

            // Iterates the view array given, so a null array throws here.
            foreach (RhinoView v in Views)
            {
                // Null entries are skipped. Each skipped entry makes ViewsNames shorter than Views
                // and moves the names after it to lower indexes than their views.
                if (v != null)
                    l.Add(v.ActiveViewport.Name);
            }

            // The array is a snapshot. Later changes to the views or their viewport names do not
            // reach ViewsNames.
            ViewsNames = l.ToArray();

        }

        /// <summary>
        /// Creates the model, then fills it from settings. The object initializer runs after the
        /// constructor, so each value goes through its property setter. No handler can be attached
        /// yet, so those setters notify nobody. A missing key yields its default: View layout,
        /// FromInputObjects output, hidden lines and grouping on, the other flags off, layer
        /// "Make2D", PersIndex 0, and Point3d.Unset for every rectangle corner.
        /// </summary>
        public static Make2DProperties FromSettings(PersistentSettings settings, RhinoView[] viewsNames)
        {
            var rc = new Make2DProperties(viewsNames)
            {
                LayoutStyle = settings.GetEnumValue("LayoutStyle", LayoutStyle.View),
                OutputProperties = settings.GetEnumValue("OutputProperties", OutputProperties.FromInputObjects),
                ShowTangents = settings.GetBool("ShowTangents", false),
                CreateHidden = settings.GetBool("CreateHidden", true),
                CreateSceneSilhouette = settings.GetBool("CreateSceneSilhouette", false),
                CreateGroup = settings.GetBool("CreateGroup", true),
                CreateClippingPlaneIntersections = settings.GetBool("CreateClippingPlaneIntersections", false),
                ShowViewRectangle = settings.GetBool("ShowViewRectangle", false),
                LayerName = settings.GetString("LayerName", "Make2D"),
                PersRect00 = settings.GetPoint3d("PersRect00", Point3d.Unset),
                PersRect10 = settings.GetPoint3d("PersRect10", Point3d.Unset),
                PersRect11 = settings.GetPoint3d("PersRect11", Point3d.Unset),
                PersRect01 = settings.GetPoint3d("PersRect01", Point3d.Unset),
                Pers2Rect00 = settings.GetPoint3d("Pers2Rect00", Point3d.Unset),
                Pers2Rect10 = settings.GetPoint3d("Pers2Rect10", Point3d.Unset),
                Pers2Rect11 = settings.GetPoint3d("Pers2Rect11", Point3d.Unset),
                Pers2Rect01 = settings.GetPoint3d("Pers2Rect01", Point3d.Unset),
                PersIndex = settings.GetInteger("PersIndex", 0),
                TopRect00 = settings.GetPoint3d("TopRect00", Point3d.Unset),
                TopRect10 = settings.GetPoint3d("TopRect10", Point3d.Unset),
                TopRect11 = settings.GetPoint3d("TopRect11", Point3d.Unset),
                TopRect01 = settings.GetPoint3d("TopRect01", Point3d.Unset),
                FrontRect00 = settings.GetPoint3d("FrontRect00", Point3d.Unset),
                FrontRect10 = settings.GetPoint3d("FrontRect10", Point3d.Unset),
                FrontRect11 = settings.GetPoint3d("FrontRect11", Point3d.Unset),
                FrontRect01 = settings.GetPoint3d("FrontRect01", Point3d.Unset),
                SideRect00 = settings.GetPoint3d("SideRect00", Point3d.Unset),
                SideRect10 = settings.GetPoint3d("SideRect10", Point3d.Unset),
                SideRect11 = settings.GetPoint3d("SideRect11", Point3d.Unset),
                SideRect01 = settings.GetPoint3d("SideRect01", Point3d.Unset),
                NE00 = settings.GetPoint3d("NE00", Point3d.Unset),
                NE10 = settings.GetPoint3d("NE10", Point3d.Unset),
                NE11 = settings.GetPoint3d("NE11", Point3d.Unset),
                NE01 = settings.GetPoint3d("NE01", Point3d.Unset),
                NW00 = settings.GetPoint3d("NW00", Point3d.Unset),
                NW10 = settings.GetPoint3d("NW10", Point3d.Unset),
                NW11 = settings.GetPoint3d("NW11", Point3d.Unset),
                NW01 = settings.GetPoint3d("NW01", Point3d.Unset),
                SE00 = settings.GetPoint3d("SE00", Point3d.Unset),
                SE10 = settings.GetPoint3d("SE10", Point3d.Unset),
                SE11 = settings.GetPoint3d("SE11", Point3d.Unset),
                SE01 = settings.GetPoint3d("SE01", Point3d.Unset),
                SW00 = settings.GetPoint3d("SW00", Point3d.Unset),
                SW10 = settings.GetPoint3d("SW10", Point3d.Unset),
                SW11 = settings.GetPoint3d("SW11", Point3d.Unset),
                SW01 = settings.GetPoint3d("SW01", Point3d.Unset),
                OddRect00 = settings.GetPoint3d("OddRect00", Point3d.Unset),
                OddRect10 = settings.GetPoint3d("OddRect10", Point3d.Unset),
                OddRect11 = settings.GetPoint3d("OddRect11", Point3d.Unset),
                OddRect01 = settings.GetPoint3d("OddRect01", Point3d.Unset),

                RegisterWithPrevious = settings.GetBool("RegisterWithPrevious", false),
            };

            // Returns the filled model. The caller owns it and can pass it back to SaveToSettings
            // after the user edits it.
            return rc;
        }

        /// <summary>
        /// Writes each persisted property under the same key string FromSettings reads. The keys
        /// must stay identical on both sides: renaming one key makes the next load fall back to the
        /// default for that option. ViewIndex and the view list are not written.
        /// </summary>
        public void SaveToSettings(PersistentSettings settings)
        {
            settings.SetEnumValue("LayoutStyle", LayoutStyle);
            settings.SetEnumValue("OutputProperties", OutputProperties);
            settings.SetBool("ShowTangents", ShowTangents);
            settings.SetBool("CreateHidden", CreateHidden);
            settings.SetBool("CreateSceneSilhouette", CreateSceneSilhouette);
            settings.SetBool("CreateGroup", CreateGroup);
            settings.SetBool("CreateClippingPlaneIntersections", CreateClippingPlaneIntersections);
            settings.SetBool("ShowViewRectangle", ShowViewRectangle);
            settings.SetString("LayerName", LayerName);
            // Corner points are stored as they are, including Point3d.Unset, which FromSettings
            // also uses when a key is absent.
            settings.SetPoint3d("PersRect00", PersRect00);
            settings.SetPoint3d("PersRect10", PersRect10);
            settings.SetPoint3d("PersRect11", PersRect11);
            settings.SetPoint3d("PersRect01", PersRect01);
            settings.SetPoint3d("Pers2Rect00", Pers2Rect00);
            settings.SetPoint3d("Pers2Rect10", Pers2Rect10);
            settings.SetPoint3d("Pers2Rect11", Pers2Rect11);
            settings.SetPoint3d("Pers2Rect01", Pers2Rect01);
            // PersIndex is the only integer option and is stored next to the two perspective
            // corner sets.
            settings.SetInteger("PersIndex", PersIndex);
            settings.SetPoint3d("TopRect00", TopRect00);
            settings.SetPoint3d("TopRect10", TopRect10);
            settings.SetPoint3d("TopRect11", TopRect11);
            settings.SetPoint3d("TopRect01", TopRect01);
            settings.SetPoint3d("FrontRect00", FrontRect00);
            settings.SetPoint3d("FrontRect10", FrontRect10);
            settings.SetPoint3d("FrontRect11", FrontRect11);
            settings.SetPoint3d("FrontRect01", FrontRect01);
            settings.SetPoint3d("SideRect00", SideRect00);
            settings.SetPoint3d("SideRect10", SideRect10);
            settings.SetPoint3d("SideRect11", SideRect11);
            settings.SetPoint3d("SideRect01", SideRect01);
            settings.SetPoint3d("NE00", NE00);
            settings.SetPoint3d("NE10", NE10);
            settings.SetPoint3d("NE11", NE11);
            settings.SetPoint3d("NE01", NE01);
            settings.SetPoint3d("NW00", NW00);
            settings.SetPoint3d("NW10", NW10);
            settings.SetPoint3d("NW11", NW11);
            settings.SetPoint3d("NW01", NW01);
            settings.SetPoint3d("SE00", SE00);
            settings.SetPoint3d("SE10", SE10);
            settings.SetPoint3d("SE11", SE11);
            settings.SetPoint3d("SE01", SE01);
            settings.SetPoint3d("SW00", SW00);
            settings.SetPoint3d("SW10", SW10);
            settings.SetPoint3d("SW11", SW11);
            settings.SetPoint3d("SW01", SW01);
            settings.SetPoint3d("OddRect00", OddRect00);
            settings.SetPoint3d("OddRect10", OddRect10);
            settings.SetPoint3d("OddRect11", OddRect11);
            settings.SetPoint3d("OddRect01", OddRect01);
            // RegisterWithPrevious is written last. Order does not matter to a keyed store, but
            // the sequence matches FromSettings for easy side-by-side checking.
            settings.SetBool("RegisterWithPrevious", RegisterWithPrevious);
        }

        /// <summary>
        /// Private and read only in the constructor, where the names are taken from it.
        /// </summary>
        private RhinoView[] Views { get; set; }

        /// <summary>
        /// Has a public setter, so a caller can replace the list. That raises no notification,
        /// unlike the SetProperty-backed options.
        /// </summary>
        public string[] ViewsNames { get; set; }

        private int m_view_index;
        /// <summary>
        /// Selected position in the name list. Nothing here checks that it lies within ViewsNames.
        /// </summary>
        public int ViewIndex
        {
            get { return m_view_index; }
            set { SetProperty(value, ref m_view_index); }
        }

        private LayoutStyle m_layout_style;
        /// <summary>
        /// Changing the layout affects both IsCPlaneLayout and the preview image, so listeners to
        /// those derived properties are notified as well.
        /// </summary>
        public LayoutStyle LayoutStyle
        {
            get { return m_layout_style; }
            set
            {
                // The extra notifications are sent only when SetProperty returns true. Assigning
                // the current value again triggers nothing.
                if (SetProperty(value, ref m_layout_style))
                {
                    RaisePropertyChanged(nameof(IsCPlaneLayout));
                    RaisePropertyChanged(nameof(PreviewBitmap));
                }
            }
        }

        /// <summary>
        /// Four corners per stored rectangle, suffixed 00, 10, 11 and 01. Every set in this class
        /// uses the same suffix pattern, backed by a field and persisted under the property's own
        /// name.
        /// </summary>
        private Point3d m_top00;
        public Point3d TopRect00
        {
            get { return m_top00; }
            set { SetProperty(value, ref m_top00); }
        }
        private Point3d m_top10;
        public Point3d TopRect10
        {
            get { return m_top10; }
            set { SetProperty(value, ref m_top10); }
        }
        private Point3d m_top11;
        public Point3d TopRect11
        {
            get { return m_top11; }
            set { SetProperty(value, ref m_top11); }
        }
        private Point3d m_top01;
        public Point3d TopRect01
        {
            get { return m_top01; }
            set { SetProperty(value, ref m_top01); }
        }
        /// <summary>
        /// Second stored corner set, with the same get/set and persistence pattern as the one
        /// above.
        /// </summary>
        private Point3d m_f00;
        public Point3d FrontRect00
        {
            get { return m_f00; }
            set { SetProperty(value, ref m_f00); }
        }
        private Point3d m_f10;
        public Point3d FrontRect10
        {
            get { return m_f10; }
            set { SetProperty(value, ref m_f10); }
        }
        private Point3d m_f11;
        public Point3d FrontRect11
        {
            get { return m_f11; }
            set { SetProperty(value, ref m_f11); }
        }
        private Point3d m_f01;
        public Point3d FrontRect01
        {
            get { return m_f01; }
            set { SetProperty(value, ref m_f01); }
        }
        /// <summary>
        /// Third stored corner set.
        /// </summary>
        private Point3d m_s00;
        public Point3d SideRect00
        {
            get { return m_s00; }
            set { SetProperty(value, ref m_s00); }
        }
        private Point3d m_s10;
        public Point3d SideRect10
        {
            get { return m_s10; }
            set { SetProperty(value, ref m_s10); }
        }
        private Point3d m_s11;
        public Point3d SideRect11
        {
            get { return m_s11; }
            set { SetProperty(value, ref m_s11); }
        }
        private Point3d m_s01;
        public Point3d SideRect01
        {
            get { return m_s01; }
            set { SetProperty(value, ref m_s01); }
        }
        /// <summary>
        /// The NE, NW, SE and SW sets use the same four-suffix pattern as the sets above, without
        /// the Rect infix in their names and keys.
        /// </summary>
        private Point3d m_ne00;
        public Point3d NE00
        {
            get { return m_ne00; }
            set { SetProperty(value, ref m_ne00); }
        }
        private Point3d m_ne10;
        public Point3d NE10
        {
            get { return m_ne10; }
            set { SetProperty(value, ref m_ne10); }
        }
        private Point3d m_ne11;
        public Point3d NE11
        {
            get { return m_ne11; }
            set { SetProperty(value, ref m_ne11); }
        }
        private Point3d m_ne01;
        public Point3d NE01
        {
            get { return m_ne01; }
            set { SetProperty(value, ref m_ne01); }
        }
        private Point3d m_nw00;
        public Point3d NW00
        {
            get { return m_nw00; }
            set { SetProperty(value, ref m_nw00); }
        }
        private Point3d m_nw10;
        public Point3d NW10
        {
            get { return m_nw10; }
            set { SetProperty(value, ref m_nw10); }
        }
        private Point3d m_nw11;
        public Point3d NW11
        {
            get { return m_nw11; }
            set { SetProperty(value, ref m_nw11); }
        }
        private Point3d m_nw01;
        public Point3d NW01
        {
            get { return m_nw01; }
            set { SetProperty(value, ref m_nw01); }
        }
        private Point3d m_se00;
        public Point3d SE00
        {
            get { return m_se00; }
            set { SetProperty(value, ref m_se00); }
        }
        private Point3d m_se10;
        public Point3d SE10
        {
            get { return m_se10; }
            set { SetProperty(value, ref m_se10); }
        }
        private Point3d m_se11;
        public Point3d SE11
        {
            get { return m_se11; }
            set { SetProperty(value, ref m_se11); }
        }
        private Point3d m_se01;
        public Point3d SE01
        {
            get { return m_se01; }
            set { SetProperty(value, ref m_se01); }
        }
        private Point3d m_sw00;
        public Point3d SW00
        {
            get { return m_sw00; }
            set { SetProperty(value, ref m_sw00); }
        }
        private Point3d m_sw10;
        public Point3d SW10
        {
            get { return m_sw10; }
            set { SetProperty(value, ref m_sw10); }
        }
        private Point3d m_sw11;
        public Point3d SW11
        {
            get { return m_sw11; }
            set { SetProperty(value, ref m_sw11); }
        }
        private Point3d m_sw01;
        public Point3d SW01
        {
            get { return m_sw01; }
            set { SetProperty(value, ref m_sw01); }
        }
        /// <summary>
        /// Last per-view corner set. Like the others, it defaults to Point3d.Unset when no setting
        /// exists.
        /// </summary>
        private Point3d m_odd00;
        public Point3d OddRect00
        {
            get { return m_odd00; }
            set { SetProperty(value, ref m_odd00); }
        }
        private Point3d m_odd10;
        public Point3d OddRect10
        {
            get { return m_odd10; }
            set { SetProperty(value, ref m_odd10); }
        }
        private Point3d m_odd11;
        public Point3d OddRect11
        {
            get { return m_odd11; }
            set { SetProperty(value, ref m_odd11); }
        }
        private Point3d m_odd01;
        public Point3d OddRect01
        {
            get { return m_odd01; }
            set { SetProperty(value, ref m_odd01); }
        }

        /// <summary>
        /// Persisted integer with default 0. Nothing here constrains its range.
        /// </summary>
        private int m_persindex;
        public int PersIndex
        {
            get { return m_persindex; }
            set { SetProperty(value, ref m_persindex); }
        }

        /// <summary>
        /// First of the two perspective corner sets, saved under the PersRect keys.
        /// </summary>
        private Point3d m_pers00;
        public Point3d PersRect00
        {
            get { return m_pers00; }
            set { SetProperty(value, ref m_pers00); }
        }
        private Point3d m_pers10;
        public Point3d PersRect10
        {
            get { return m_pers10; }
            set { SetProperty(value, ref m_pers10); }
        }
        private Point3d m_pers11;
        public Point3d PersRect11
        {
            get { return m_pers11; }
            set { SetProperty(value, ref m_pers11); }
        }
        private Point3d m_pers01;
        public Point3d PersRect01
        {
            get { return m_pers01; }
            set { SetProperty(value, ref m_pers01); }
        }
        /// <summary>
        /// Second perspective corner set. Its backing fields use an underscore before the corner
        /// suffix, but its keys follow the Pers2Rect pattern.
        /// </summary>
        private Point3d m_pers2_00;
        public Point3d Pers2Rect00
        {
            get { return m_pers2_00; }
            set { SetProperty(value, ref m_pers2_00); }
        }
        private Point3d m_pers2_10;
        public Point3d Pers2Rect10
        {
            get { return m_pers2_10; }
            set { SetProperty(value, ref m_pers2_10); }
        }
        private Point3d m_pers2_11;
        public Point3d Pers2Rect11
        {
            get { return m_pers2_11; }
            set { SetProperty(value, ref m_pers2_11); }
        }
        private Point3d m_pers2_01;
        public Point3d Pers2Rect01
        {
            get { return m_pers2_01; }
            set { SetProperty(value, ref m_pers2_01); }
        }

        /// <summary>
        /// Persisted flag, off by default. Changing it has no dependent properties.
        /// </summary>
        private bool m_register;
        public bool RegisterWithPrevious
        {
            get { return m_register; }
            set { SetProperty(value, ref m_register); }
        }

        private bool m_show_tangents;
        /// <summary>
        /// The tangent setting feeds HiddenAndTangent and the preview choice, so both are
        /// re-announced on a real change.
        /// </summary>
        public bool ShowTangents
        {
            get { return m_show_tangents; }
            set
            {
                if (SetProperty(value, ref m_show_tangents))
                {
                    RaisePropertyChanged(nameof(HiddenAndTangent));
                    RaisePropertyChanged(nameof(PreviewBitmap));
                }
            }
        }
        /// <summary>
        /// Same notification pair as ShowTangents, because HiddenAndTangent needs both flags to be
        /// true.
        /// </summary>
        private bool m_create_hidden;
        public bool CreateHidden
        {
            get { return m_create_hidden; }
            set
            {
                if (SetProperty(value, ref m_create_hidden))
                {
                    RaisePropertyChanged(nameof(HiddenAndTangent));
                    RaisePropertyChanged(nameof(PreviewBitmap));
                }
            }
        }
        private bool m_create_scene_silhouette;
        /// <summary>
        /// The silhouette flag picks between the two image families in PreviewBitmap, so only the
        /// preview is re-announced.
        /// </summary>
        public bool CreateSceneSilhouette
        {
            get { return m_create_scene_silhouette; }
            set
            {
                if (SetProperty(value, ref m_create_scene_silhouette))
                {
                    RaisePropertyChanged(nameof(PreviewBitmap));
                }
            }
        }
        private bool m_create_clipping_plane_intersections;
        /// <summary>
        /// A real change re-announces PreviewBitmap only. No other derived property depends on this
        /// flag.
        /// </summary>
        public bool CreateClippingPlaneIntersections
        {
            get { return m_create_clipping_plane_intersections; }
            set
            {
                if (SetProperty(value, ref m_create_clipping_plane_intersections))
                {
                    RaisePropertyChanged(nameof(PreviewBitmap));
                }
            }
        }
        private bool m_group_output;
        /// <summary>
        /// Plain notifying property with no dependents. It defaults to on when no setting is
        /// stored.
        /// </summary>
        public bool CreateGroup
        {
            get { return m_group_output; }
            set { SetProperty(value, ref m_group_output); }
        }

        /// <summary>
        /// Auto-property with no backing field. Assigning it raises no PropertyChanged event, but
        /// it is still loaded and saved under its own key.
        /// </summary>
        public bool ShowViewRectangle { get; set; }
        /// <summary>
        /// Maps each layout style to a localized label, resolved once when the class is first
        /// initialized. The numbers are resource identifiers passed to LocalizeString with
        /// g_assembly.
        /// </summary>
        public static Dictionary<LayoutStyle, string> LayoutLabels = new Dictionary<LayoutStyle, string>
        {
            { LayoutStyle.View, Localization.LocalizeString("View", g_assembly, 817) },
            { LayoutStyle.CPlane, Localization.LocalizeString("CPlane", g_assembly, 818) },
            { LayoutStyle.Us4View, Localization.LocalizeString("Third angle projection", g_assembly, 819) },
            { LayoutStyle.Eu4View, Localization.LocalizeString("First angle projection", g_assembly, 820) },
        };

        private OutputProperties m_output_properties;
        /// <summary>
        /// Notifying property with no dependents. Changing the output mode does not change the
        /// preview.
        /// </summary>
        public OutputProperties OutputProperties
        {
            get { return m_output_properties; }
            set { SetProperty(value, ref m_output_properties); }
        }

        /// <summary>
        /// Localized labels for the three output modes, built at type initialization like
        /// LayoutLabels.
        /// </summary>
        public static Dictionary<OutputProperties, string> OutputPropertiesLabels = new Dictionary<OutputProperties, string>
        {
            { OutputProperties.FromInputObjects, Localization.LocalizeString("From input objects", g_assembly, 109) },
            { OutputProperties.ByOutputLayers, Localization.LocalizeString("By output layers", g_assembly, 110) },
            { OutputProperties.MaintainSourceLayers, Localization.LocalizeString("Maintain source layers", g_assembly, 111) },
        };

        /// <summary>
        /// Reads the backing fields directly. It is true only when hidden lines and tangents are
        /// both on: for example, CreateHidden true with ShowTangents false gives false. The
        /// ShowTangents and CreateHidden setters announce its change.
        /// </summary>
        public bool HiddenAndTangent
        {
            get
            {
                if (m_create_hidden && m_show_tangents)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// True for the CPlane and View layouts and false for the two projection layouts. Only the
        /// LayoutStyle setter announces its change.
        /// </summary>
        public bool IsCPlaneLayout
        {
            get
            {
                if (LayoutStyle == LayoutStyle.CPlane || LayoutStyle == LayoutStyle.View)
                    return true;

                return false;
            }
        }

        private string m_layer_name;

        /// <summary>
        /// Persisted with "Make2D" as the default. Values are stored without trimming or
        /// validation.
        /// </summary>
        public string LayerName
        {
            get { return m_layer_name; }
            set { SetProperty(value, ref m_layer_name); }
        }

        /// <summary>
        /// Maps a curve output type to a localized name. Names such as "Visible::Curves" contain
        /// the "::" separator. Each case overwrites the initial value. An enum value without a case
        /// falls through, and the method returns that initial value unchanged.
        /// </summary>
        public static string GetLayerNames(HiddenLineCurveOutputType outType)
        {
            string layer = "";
            switch (outType)
            {
                case HiddenLineCurveOutputType.Unknown:
                    layer = Localization.LocalizeString("Unknown", g_assembly, 835);
                    break;
                case HiddenLineCurveOutputType.VisibleLine:
                    layer = Localization.LocalizeString("Visible::Curves", g_assembly, 836);
                    break;
                case HiddenLineCurveOutputType.HiddenLine:
                    layer = Localization.LocalizeString("Hidden::Curves", g_assembly, 837);
                    break;
                case HiddenLineCurveOutputType.VisibleTangent:
                    layer = Localization.LocalizeString("Visible::Tangents", g_assembly, 838);
                    break;
                case HiddenLineCurveOutputType.HiddenTangent:
                    layer = Localization.LocalizeString("Hidden::Tangents", g_assembly, 839);
                    break;
                case HiddenLineCurveOutputType.VisibleCutPlane:
                    layer = Localization.LocalizeString("Visible::ClippingPlaneIntersections", g_assembly, 840);
                    break;
                case HiddenLineCurveOutputType.HiddenCutPlane:
                    layer = Localization.LocalizeString("Hidden::ClippingPlaneIntersections", g_assembly, 841);
                    break;
                case HiddenLineCurveOutputType.VisibleSceneSilhouette:
                    layer = Localization.LocalizeString("Visible::SceneSilhouetteCurves", g_assembly, 842);
                    break;
                case HiddenLineCurveOutputType.Annotation:
                    layer = Localization.LocalizeString("Annotation", g_assembly, 843);
                    break;
                case HiddenLineCurveOutputType.Dot:
                    layer = Localization.LocalizeString("Dots", g_assembly, 844);
                    break;
                case HiddenLineCurveOutputType.Point:
                    // This case calls the LocalizeString overload that takes only the string and
                    // an identifier, with no assembly argument.
                    layer = Localization.LocalizeString("Points", 1119);
                    break;
                case HiddenLineCurveOutputType.Rectangle:
                    layer = Localization.LocalizeString("ViewportRectangle", g_assembly, 112);
                    break;
            }

            // A single exit after the switch, so the uncovered values share the same return path
            // as the labelled ones.
            return layer;
        }

        /// <summary>
        /// Chooses one of the embedded preview images from the layout style and three flags, and
        /// loads it with Icon.FromResource each time the getter runs. The setters of those inputs,
        /// and CreateClippingPlaneIntersections, raise PreviewBitmap notifications so a bound image
        /// control re-reads it.
        /// </summary>
        public Image PreviewBitmap
        {
            get
            {
                // Resources are looked up in the assembly of the instance's runtime type, which
                // here is the class's own assembly.
                var assembly = GetType().Assembly;
                // CPlane shows a single image whatever the flags are. Checks then run View, then
                // Eu4View, and every other layout value falls to the final branch.
                if (LayoutStyle == LayoutStyle.CPlane)
                {
                    return Icon.FromResource("Commands.Resources.make2d_project.png", assembly);
                }
                else if (LayoutStyle == LayoutStyle.View)
                {
                    // Within each projection layout, the silhouette flag first picks the image
                    // family with the trailing "s". Inside a family the order is
                    // hidden-and-tangent, then hidden, then tangent, then plain.
                    if (CreateSceneSilhouette)
                    {
                        // HiddenAndTangent must be tested before CreateHidden, which would also
                        // match. For example, View with silhouette, hidden and tangents on returns
                        // make2d_view_vhts.png. With tangents off, it returns make2d_view_vhs.png.
                        if (HiddenAndTangent)
                            return Icon.FromResource("Commands.Resources.make2d_view_vhts.png", assembly);
                        if (CreateHidden)
                            return Icon.FromResource("Commands.Resources.make2d_view_vhs.png", assembly);
                        if (ShowTangents)
                            return Icon.FromResource("Commands.Resources.make2d_view_vts.png", assembly);

                        return Icon.FromResource("Commands.Resources.make2d_view_vs.png", assembly);
                    }
                    else
                    {
                        // Same priority without silhouettes. With both flags off, the plain
                        // make2d_view_v.png is returned.
                        if (HiddenAndTangent)
                            return Icon.FromResource("Commands.Resources.make2d_view_vht.png", assembly);
                        if (CreateHidden)
                            return Icon.FromResource("Commands.Resources.make2d_view_vh.png", assembly);
                        if (ShowTangents)
                            return Icon.FromResource("Commands.Resources.make2d_view_vt.png", assembly);

                        return Icon.FromResource("Commands.Resources.make2d_view_v.png", assembly);
                    }
                }
                else if (LayoutStyle == LayoutStyle.Eu4View)
                {
                    // Eu4View uses the 1st-angle image set, with the same silhouette split and
                    // flag priority as View.
                    if (CreateSceneSilhouette)
                    {
                        if (HiddenAndTangent)
                            return Icon.FromResource("Commands.Resources.make2d_1st_ths.png", assembly);
                        if (CreateHidden)
                            return Icon.FromResource("Commands.Resources.make2d_1st_hs.png", assembly);
                        if (ShowTangents)
                            return Icon.FromResource("Commands.Resources.make2d_1st_ts.png", assembly);

                        return Icon.FromResource("Commands.Resources.make2d_1st_s.png", assembly);
                    }
                    else
                    {
                        if (HiddenAndTangent)
                            return Icon.FromResource("Commands.Resources.make2d_1st_th.png", assembly);
                        if (CreateHidden)
                            return Icon.FromResource("Commands.Resources.make2d_1st_h.png", assembly);
                        if (ShowTangents)
                            return Icon.FromResource("Commands.Resources.make2d_1st_t.png", assembly);

                        return Icon.FromResource("Commands.Resources.make2d_1st.png", assembly);
                    }
                }
                else
                {
                    // Us4View, and any layout value not matched above, uses the 3rd-angle image
                    // set. Only the file prefix differs from the Eu4View branch.
                    if (CreateSceneSilhouette)
                    {
                        if (HiddenAndTangent)
                            return Icon.FromResource("Commands.Resources.make2d_3rd_ths.png", assembly);
                        if (CreateHidden)
                            return Icon.FromResource("Commands.Resources.make2d_3rd_hs.png", assembly);
                        if (ShowTangents)
                            return Icon.FromResource("Commands.Resources.make2d_3rd_ts.png", assembly);

                        return Icon.FromResource("Commands.Resources.make2d_3rd_s.png", assembly);
                    }
                    else
                    {
                        if (HiddenAndTangent)
                            return Icon.FromResource("Commands.Resources.make2d_3rd_th.png", assembly);
                        if (CreateHidden)
                            return Icon.FromResource("Commands.Resources.make2d_3rd_h.png", assembly);
                        if (ShowTangents)
                            return Icon.FromResource("Commands.Resources.make2d_3rd_t.png", assembly);

                        return Icon.FromResource("Commands.Resources.make2d_3rd.png", assembly);
                    }
                }
            }
        }
    }
}
