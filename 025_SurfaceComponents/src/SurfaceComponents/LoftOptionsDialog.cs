/*
 * Modal Eto dialog that shows a LoftOptionsUI panel above OK and Cancel buttons. Its result is
 * true from OK and false from Cancel. Callers read the edited options through the UI property
 * after the dialog closes.
 */
using Eto.Forms;
using Rhino.Geometry;
using System;

namespace SurfaceComponents.SurfaceComponents
{

    public class LoftOptionsDialog : Dialog<bool>
    {

        /// <summary>
        /// Created once in the constructor. The same panel is placed in the content and exposed
        /// through UI.
        /// </summary>
        private LoftOptionsUI uiValue;

        public LoftOptionsUI UI
        {
            get
            {
                return uiValue;
            }
        }

        public LoftOptionsDialog() : base()
        {
            Title = "Loft Options";
            uiValue = new LoftOptionsUI();

            var okButton = new Button { Text = "Ok" };
            okButton.Click += this.OK_Click;

            var cancelButton = new Button { Text = "Cancel" };
            cancelButton.Click += this.Cancel_Click;

            // Setting the default and abort buttons ties the Enter and Escape keys to the same
            // Close paths as the buttons.
            DefaultButton = okButton;
            AbortButton = cancelButton;

            var buttonLayout = new StackLayout
            {
                Items = { null, okButton, cancelButton},
                Spacing = 2,
                Orientation = Eto.Forms.Orientation.Horizontal
            };

            Content = new StackLayout
            {
                Padding = 5,
                HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch,
                Items = { UI, buttonLayout }
            };
        }

        private void OK_Click(object sender, EventArgs e)
        {
            this.Ok();
        }

        void Ok()
        {
            Close(true);
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            this.Cancel();
        }

        void Cancel()
        {
            Close(false);
        }
    }
}
