using System;
using Eto.Forms;

namespace RDK.Controls
{
	/// <summary>
	/// A tree grid view that forwards key presses and adds keyboard handling for editing and selection.
	/// </summary>
	internal class CustomGridView : TreeGridView
	{

		public CustomGridView() : base()
		{
			// This style forwards key presses so the handling below sees them.
			Style = @"forward-keypress-events";
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{

			base.OnKeyDown(e);

			/////////////////////////////////////////////////////////////////////
			// Set keyboard handling behaviors
			if (e.Key == Keys.Enter)
			{ // Enter begins editing.

				// Row 0 is excluded, so Enter never starts editing the first row.
				if (SelectedRow > 0)
				{

					BeginEdit(SelectedRow, 0);

					e.Handled = true;
				}
			}

			else if (e.Key == Keys.Down || e.Key == Keys.Up || e.Key == Keys.Right || e.Key == Keys.Left)
			{

				// Arrow keys with no selection select the first row, if any, so keyboard
				// navigation has a starting point.
				if (SelectedRow < 0 && DataStore.Count > 0)
				{
					SelectedRow = 0;

					Focus();

					e.Handled = true;
				}
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
		}


	}
}
