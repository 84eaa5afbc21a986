/*
 * Defines a hidden Rhino command whose every run toggles a screen-widget display, and a conduit
 * that draws its line L1 in red after objects are drawn.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace Commands.Commands.Developer
{
    class PGDrawLinesConduit : DisplayConduit
    {
        public Line L1 { get; set; }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e){}

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            e.Display.DrawLine(L1, Color.Red);
        }
    }

    [CommandStyle(Style.Hidden)]
    /// <summary>
    /// Test
    /// </summary>
    public class TestScreenWidgets : Command
    {
        private ScreenWidgetDisplay _widgetDisplay;

        /// <summary>
        /// Test
        /// </summary>
        public override string EnglishName => "TestScreenWidgets";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Only the first run creates the display and adds a box from (0,0,0) to (10,10,10);
            // later runs just toggle.
            if(_widgetDisplay == null)
            {
                _widgetDisplay = new ScreenWidgetDisplay();
                var box = new BoundingBox(0, 0, 0, 10, 10, 10);
                doc.Objects.AddBox(new Box(box));
                doc.Views.Redraw();
            }
            // Inverts the current state, so successive runs switch the widgets on, off, on.
            _widgetDisplay.Enable(!_widgetDisplay.IsEnabled);
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
