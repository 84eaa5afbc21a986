/*
 * Opens a non-modal Eto form whose lifetime switches a display conduit on and off. Building the
 * form enables the conduit, and closing the form disables it. While enabled, the conduit draws a
 * unit circle at the world origin.
 */
using Eto.Forms;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;

namespace Commands.Commands.Developer
{
    [CommandStyle(Style.ScriptRunner)]
    public class TestEtoFormWithConduit : Rhino.Commands.Command
    {
        public override string EnglishName => "TestEtoFormWithConduit";

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            var form = new ConduitForm();
            form.Show();
            return Result.Success;
        }

        private class TestDisplayConduit : DisplayConduit
        {
            /// <summary>
            /// PreDrawObject runs before each object is drawn, so the same circle is drawn again
            /// for every object in the view.
            /// </summary>
            protected override void PreDrawObject(DrawObjectEventArgs e)
            {
                e.Display.DrawCircle(new Circle(Point3d.Origin, 1.0), System.Drawing.Color.Empty);
            }
        }

        private class ConduitForm : Form
        {
            private TestDisplayConduit m_conduit;
            public ConduitForm()
            {
                m_conduit = new TestDisplayConduit() { Enabled = true };
                // Without this handler the conduit would stay enabled and keep drawing after the
                // form is gone.
                Closed += (sender, e) => m_conduit.Enabled = false;
            }
        }
    }
}
