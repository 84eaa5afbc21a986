/*
 * Shows a different drop message depending on whether a dragged macro is over a toolbar button, or
 * which button side it will be assigned to. When that state changes while the form is visible, the
 * form's outline is rebuilt and the form is repainted.
 */
using System.Windows.Forms;
using Rhino.UI;

namespace Toolbars
{
	internal partial class MacroBrowserDragForm
	{
		internal enum MouseOverButtonStyle
		{
			not_over_button,
			over_button,
			assign_left,
			assign_right
		}

		public MouseOverButtonStyle MouseOverButton
		{
			get { return m_MouseOverButtonStyle; }
			set
			{
				MouseOverButtonStyle mouse_over_button_style = m_MouseOverButtonStyle;
				m_MouseOverButtonStyle = value;

				// The left and right hint labels show only in the over_button state and stay
				// hidden in the other three.
				this.labelRightMessage.Visible = this.labelLeftMessage.Visible = value == MouseOverButtonStyle.over_button;

				switch (value)
				{
					case MouseOverButtonStyle.assign_left:
						this.labelDropMessage.ForeColor = System.Drawing.Color.DarkRed;
						this.labelDropMessage.Text = Localization.LocalizeString("Assign macro to left button", 147);
						break;

					case MouseOverButtonStyle.assign_right:
						this.labelDropMessage.ForeColor = System.Drawing.Color.DarkRed;
						this.labelDropMessage.Text = Localization.LocalizeString("Assign macro to right button", 171);
						break;

					default:
						this.labelDropMessage.ForeColor = this.labelMacro.ForeColor;
						this.labelDropMessage.Text = Localization.LocalizeString("Drop macro on to toolbar or menu to add", 172);
						break;
				}

				// The old value is compared so the region is only rebuilt and the form repainted
				// on a real change. A hidden form skips this step.
				if (mouse_over_button_style != m_MouseOverButtonStyle
					&& this.Visible)
				{
					this.SetFormClippingRegion();
					this.Refresh();
				}
			}
		}
	}
}
