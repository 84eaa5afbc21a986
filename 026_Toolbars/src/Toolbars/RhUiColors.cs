/*
 * Maps each toolbar drawing role, such as tabs, buttons and their hot and pressed states, to a
 * colour from Rhino's AppearanceSettings paint colors. Each getter reads the current setting on
 * every access and caches nothing, so changes to the application's colours show on the next paint.
 * Several properties return another property instead of a paint color of their own, so one setting
 * can drive more than one role.
 */
using System.Drawing;
using Rhino.ApplicationSettings;

namespace Toolbars
{
    static class RhUiColors
    {
        public static Color ControlCollectionStartGradient
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.NormalStart);
            }
        }
        public static Color ControlCollectionEndGradient
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.NormalEnd);
            }
        }
        public static Color TabStartGradient
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.HotStart);
            }
        }
        /// <summary>
        /// Returns the start colour, so inactive tabs get a flat fill instead of a gradient.
        /// </summary>
        public static Color TabEndGradient
        {
            get
            {
                return TabStartGradient;
            }
        }
        public static Color TabActiveStartGradient
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.NormalEnd);
            }
        }
        /// <summary>
        /// Resolves to NormalStart through TabBackground, so the active tab runs from NormalEnd to
        /// NormalStart, the reverse of the control collection gradient.
        /// </summary>
        public static Color TabActiveEndGradient
        {
            get
            {
                return TabBackground;
            }
        }
        public static Color TabEdge
        {
            get { return AppearanceSettings.GetPaintColor(PaintColor.NormalBorder); }
        }
        public static Color TabHighlight
        {
            get
            {
                // Alpha 90 of 255 makes the highlight about 35 percent opaque over whatever lies
                // beneath it.
                return Color.FromArgb(90, TabActiveStartGradient);
            }
        }
        public static Color TabText
        {
            get { return AppearanceSettings.GetPaintColor(PaintColor.TextEnabled); }
        }
        public static Color TabBackground
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.NormalStart);
            }
        }
        public static Color ButtonStartGradient
        {
            get
            {
                return ControlCollectionStartGradient;
            }
        }
        /// <summary>
        /// Start and end both resolve to NormalStart, so an idle button is a solid fill matching
        /// the collection's start colour.
        /// </summary>
        public static Color ButtonEndGradient
        {
            get
            {
                return ControlCollectionStartGradient;
            }
        }
        /// <summary>
        /// Uses the same NormalBorder setting as TabEdge, so tabs and idle buttons share one
        /// outline colour.
        /// </summary>
        public static Color ButtonEdge
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.NormalBorder);
            }
        }
        public static Color ButtonHotStartGradient
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlStart);
            }
        }
        public static Color ButtonHotEndGradient
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlEnd);
            }
        }
        public static Color ButtonHotEdge
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlBorder);
            }
        }
        public static Color ButtonPressedStartGradient
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.PressedStart);
            }
        }
        public static Color ButtonPressedEndGradient
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.PressedEnd);
            }
        }
        public static Color ButtonPressedEdge
        {
            get
            {
                return AppearanceSettings.GetPaintColor(PaintColor.PressedBorder);
            }
        }
        /// <summary>
        /// The caption takes the tab edge colour, so it tracks the NormalBorder setting.
        /// </summary>
        public static Color FloatingToolBarCaption
        {
            get { return TabEdge; }
        }
    }
}
