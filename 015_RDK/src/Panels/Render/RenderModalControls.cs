/*
 * Supplies a thin vertical separator control for toolbars and a hidden test command,
 * TestRenderPanel, whose RunCommand returns success and does nothing else. The command class also
 * nests a borderless test dialog and a splitter test form that resizes itself once, two seconds
 * after it is created.
 */
using System;
using Eto.Forms;

#pragma warning disable CA1416 // cross-platform warning
namespace RDK.Panels.Render
{
    internal class ToolBarSeparator : Drawable
    {
        public ToolBarSeparator()
        {
            // Five units wide, leaving room for the line drawn at x = 3.
            Width = 5;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var clr = Eto.Drawing.SystemColors.DisabledText;
            // The line is inset 4 units at the top and bottom, so at a height of 24 it runs from y
            // = 4 to y = 20.
            e.Graphics.DrawLine(clr, new Eto.Drawing.PointF(3, 4), new Eto.Drawing.PointF(3, Height - 4));
        }
    }

    /// <summary>
    /// A fixed GUID gives the command class a stable identity.
    /// </summary>
    [System.Runtime.InteropServices.Guid("09124525-0013-4F0B-9B96-CA3ED5AF60FC")]
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
    public class RenderPanelTestCommand : Rhino.Commands.Command
    {
        public RenderPanelTestCommand()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static RenderPanelTestCommand Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "TestRenderPanel"; }
        }

        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            return Rhino.Commands.Result.Success;
        }

        
        public class TestDlg : Eto.Forms.Dialog<bool>
        {
            public TestDlg()
            {
                WindowState=WindowState.Normal;
                Title = Rhino.UI.Localization.LocalizeString("Named View Properties", 1342);
                Resizable = true;
                // Starts with Result false, so closing without setting it yields false.
                Result = false;
                WindowStyle = WindowStyle.None;
                // A single row holding one label, padded and spaced with the Rhino layout
                // defaults.
                var panel = new global::Eto.Forms.TableLayout
                {
                    Padding = Rhino.UI.Controls.RhinoLayout.Padding(),
                    Spacing = Rhino.UI.Controls.RhinoLayout.Spacing()
                };

                panel.Rows.Add(new Eto.Forms.TableRow(new global::Eto.Forms.TableCell(new Eto.Forms.Label { Text = "View name" }, false)));

              Content = panel;
            }
        }


        private class RenderPanelSplitterTest : Form
        {
            private Splitter m_splitter;
            private UITimer m_timer;

            public RenderPanelSplitterTest()
            {
                Owner = Rhino.UI.RhinoEtoApp.MainWindow;
                InitializeComponents();
                InitializeLayout();
            }

            private void InitializeComponents()
            {
                // Panel1 starts at 200 by 200 and Panel2 at zero size; the splitter places its
                // divider at a quarter of its extent.
                var panel1 = new Panel
                {
                  BackgroundColor = Eto.Drawing.Colors.Blue,
                  Size = new Eto.Drawing.Size(200, 200)
                };
                var panel2 = new Panel
                {
                  BackgroundColor = Eto.Drawing.Colors.Green,
                  Size = new Eto.Drawing.Size(0, 0)
                };

                // Panel2 cannot shrink below one splitter width.
                m_splitter = new Splitter
                {
                    Orientation = Orientation.Horizontal,
                    SplitterWidth = Rhino.UI.Controls.RhinoLayout.SplitterWidth,
                    FixedPanel = SplitterFixedPanel.None,
                    Panel2MinimumSize = Rhino.UI.Controls.RhinoLayout.SplitterWidth,
                    RelativePosition = 0.25,
                    Panel1 = panel1,
                    Panel2 = panel2
                };

                // Fires after two seconds, and OnTimer stops it, so the resize happens only once.
                m_timer = new UITimer {Interval = 2.0};
                m_timer.Elapsed += OnTimer;
                m_timer.Start();
            }

            private void InitializeLayout()
            {
                var layout = new TableLayout();

                layout.Rows.Add(new TableRow(m_splitter) {ScaleHeight = true});

                Content = layout;
            }

            private void OnTimer(object sender, EventArgs e)
            {
                m_timer.Stop();
                // Resizes the second panel and sets the form's client area to 800 by 800 to
                // exercise the splitter under a size change.
                m_splitter.Panel2.Size = new Eto.Drawing.Size(100, 800);
                ClientSize = new Eto.Drawing.Size(800, 800);
            }
        }
    }
}
#pragma warning restore CA1416
