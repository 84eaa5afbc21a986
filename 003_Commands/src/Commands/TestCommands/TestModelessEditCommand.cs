/*
 * Runs a modeless editing mode tied to one document: the command shows a floating form for the
 * document unless that document is already in the mode. Showing the form enables a display conduit
 * that writes a status message in viewports. Closing it disables and drops the conduit, redraws
 * every open document and prints the Apply or Cancel result. The form is looked up per document
 * through WindowsFromDocument, and the mode counts as active only while that form holds an enabled
 * conduit.
 */
using Rhino;
using Rhino.Commands;
using System.Linq;
using Eto.Forms;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestModelessEditCommand : Rhino.Commands.Command
    {
        public override string EnglishName => "TestModelessEditCommand";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (doc == null)
                return Result.Failure;
            // Stops a second form from being opened for the same document while the mode is
            // active.
            if (TestModelessModeFloatingForm.InEditMode(doc))
            {
                RhinoApp.WriteLine($"Already in {LocalName} mode");
                return Result.Success;
            }

            // Reuses a form already associated with the document, otherwise creates one for it.
            var floater = TestModelessModeFloatingForm.FromDocument(doc, true);
            floater.Show(doc);
            RhinoApp.WriteLine($"{LocalName} mode started");
            return Result.Success;
        }
    }

    class TestModelessModeFloatingForm : FloatingForm
    {
        /// <summary>
        /// Overlay that draws in every document's viewports once enabled, so it checks which
        /// document each view belongs to.
        /// </summary>
        class MyDisplay : DisplayConduit
        {
            public MyDisplay(uint docSerailNumber)
            {
                // Starts disabled; the owning form turns it on when shown.
                Enabled = false;
                DocumentRuntimeSerialNumber = docSerailNumber;
            }

            uint DocumentRuntimeSerialNumber { get; }

            protected override void DrawOverlay(DrawEventArgs e)
            {
                base.DrawOverlay(e);
                if (e.RhinoDoc.RuntimeSerialNumber == DocumentRuntimeSerialNumber)
                {
                    // Semi-transparent red text centered in the view. Width is halved in floating
                    // point and height in integer arithmetic, so an 801 by 601 view centers the
                    // text at (400.5, 300).
                    e.Display.Draw2dText($"In mode-less edit mode for doc {DocumentRuntimeSerialNumber}",
                        System.Drawing.Color.FromArgb(175, System.Drawing.Color.Red),
                        new Point2d((double) e.Viewport.Bounds.Width / 2, e.Viewport.Bounds.Height / 2), true);
                }
                else
                {
                    // Views of another document show the grey note only when that document has no
                    // modeless form of its own.
                    var ownerOtherViewport = e.RhinoDoc.WindowsFromDocument<TestModelessModeFloatingForm>()?.FirstOrDefault();
                    if (ownerOtherViewport == null)
                    {
                        e.Display.Draw2dText($"In mode-less edit mode for a different document",
                            System.Drawing.Color.FromArgb(175, System.Drawing.Color.LightGray),
                            new Point2d((double) e.Viewport.Bounds.Width / 2, e.Viewport.Bounds.Height / 2),
                            true);            
                    }
                }
            }
        }

        MyDisplay _myDisplay;

        public static bool InEditMode(RhinoDoc doc)
        {
            var form = FromDocument(doc, false);
            // Enable(false) nulls the conduit on close, so a form that still exists but has closed
            // does not count as being in edit mode.
            return form != null && form._myDisplay != null && form._myDisplay.Enabled;
        }

        public static TestModelessModeFloatingForm FromDocument(RhinoDoc doc, bool createIfNotFound)
        {
            if (doc == null)
                return null;
            var form = doc.WindowsFromDocument<TestModelessModeFloatingForm>()?.FirstOrDefault();
            // Creation is opt-in, so InEditMode can query without creating a form.
            if (form == null && createIfNotFound)
                form = new TestModelessModeFloatingForm(doc.RuntimeSerialNumber);
            return form;
        }

        private TestModelessModeFloatingForm(uint docRuntimeSerialNumber)
        {
            DocumentRuntimeSerialNumber = docRuntimeSerialNumber;
            Title = "Test Modeless Edit Command";
            
            // padding around the form
            this.Padding = 0;

            // Create a table layout and add all the controls
            var layout = new RhinoTableLayout(RhinoLayout.PaddingType.Dialog, RhinoLayout.SpacingType.Dialog);

            layout.Rows.Add(new Label
            {
                Text = string.Format("Editing document {0}", docRuntimeSerialNumber)
            });
            layout.Rows.Add(null);

            // Apply and Cancel both close the form; the Result they set is what OnClosed reports.
            layout.Rows.Add(new Button()
            {
                Text = "Apply",
                Command = new Eto.Forms.Command((s, e) =>
                {
                    Result = Result.Success;
                    Close();
                })
            });
            layout.Rows.Add(new Button()
            {
                Text = "Cancel",
                Command = new Eto.Forms.Command((s, e) =>
                {
                    Result = Result.Cancel;
                    Close();
                })
            });
            
            // set our content to the layout
            Content = layout;
        }

        public uint DocumentRuntimeSerialNumber { get; }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            // Turns the overlay on once the form is visible, which makes InEditMode true for this
            // document.
            Enable(true);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            Enable(false);

            var doc = this.GetRhinoDoc();
            // When the document itself is closing, a separate message is printed instead of the
            // result.
            if (doc?.IsClosing == true)
            {
                RhinoApp.WriteLine("Document closed while still in TestModelessEditCommand");
                return;
            }
            
            RhinoApp.WriteLine($"TestModelessEditCommand ended with Result: {Result}");
        }
        
        public Result Result { get; private set; }
        
        /// <summary>
        /// Creates the conduit lazily on enable and discards it on disable. Views are redrawn only
        /// when the enabled state actually changed, and in all open documents because the overlay
        /// draws in every one.
        /// </summary>
        void Enable(bool enable)
        {
            bool refreshViews = false;
            if (enable)
            {
                if (_myDisplay == null)
                    _myDisplay = new MyDisplay(DocumentRuntimeSerialNumber);
                if (!_myDisplay.Enabled)
                {
                    _myDisplay.Enabled = true;
                    refreshViews = true;
                }
            }
            else if (_myDisplay != null)
            {
                _myDisplay.Enabled = false;
                _myDisplay = null;
                refreshViews = true;
            }

            if (refreshViews)
            {
                // Used to change how objects within the document look while the editing
                // tools in mode-less edit mode in this sample.
                foreach (var doc in RhinoDoc.OpenDocuments())
                {
                    doc.Views.Redraw();
                }
            }
        }
    }
}
