using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Rhino.Runtime;
using MIROZO.WinForms;
using Toolbars;
using ToolBar = Toolbars.ToolBar;
using System.Linq;

namespace Rhino.UI.Controls
{
	internal sealed class ToolBarPopUpUserControl : UserControl
	{
		private System.ComponentModel.IContainer components = null;

		public ToolBarPopUpUserControl(Control poppedUpFrom, ToolBarItem floatToTop)
		{
			// Only a single-button item is kept for FloatToTop; any other link style is ignored.
			if (floatToTop != null && floatToTop.LinkStyle == Toolbars.ToolBarItem.eLinkStyle.SingleButton)
				m_float_to_top = floatToTop;

			m_PoppedUpFromControl = poppedUpFrom;
			this.SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer, true);

      InitializeComponent();
      // Every live popup registers itself so a click in any of them can close the whole chain.
      m_open_controls.Add(this);
    }

		//when the popup is created from a group, this will be null, otherwise
		//the child toolbars get closed first and we don't get our closed event.
		void PopUp_GotFocus(object sender, EventArgs e)
		{
			// When the cascading tool bar or chevron menu is displayed, this popup's
			// m_PopUp is actually no longer visible and instead we have a popup menu. We don't
			// want the popup menu to be closed and so we don't ever call base.GotFocus because it
			// should still be there.

			if (m_PoppedUp != null && m_PoppedUp.m_PoppedUpFromControl == this.m_ToolBarControl)
				m_PoppedUp.m_PoppedUpFromControl = null;
		}

		void ToolBarControl_ShowCascadeOrChevronMenu(ToolBarControl sender, object menu, bool bShowing, ToolBar cascadeToolBar)
		{
			//We need to turn off auto close if this is a cascade menu, but turn it back on
			//if it is a chevron menu.	This opens against a control so we get the call.

			if (this.ToolStripDropDown != null)
			{
				// A showing cascade or chevron menu must not dismiss this drop-down by auto-close;
				// when the menu hides, this drop-down is closed outright.
				if (bShowing)
					this.ToolStripDropDown.AutoClose = false;
				else
					this.ToolStripDropDown.Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			if (m_PopUp != null)
			{
				// The handlers are added in LoadToolBar together with m_PopUp, so a non-null
				// m_PopUp means they are attached.
				this.m_ToolBarControl.ToolBarItemClicked -= ToolBarControl_ToolBarItemClicked;
				m_ToolBarControl.ShowCascadeOrChevronMenu -= ToolBarControl_ShowCascadeOrChevronMenu;
			}
			m_open_controls.Remove(this);
			base.Dispose(disposing);
		}

    static readonly List<ToolBarPopUpUserControl> m_open_controls = new List<ToolBarPopUpUserControl>();
    private Size m_InitialSize = Size.Empty;
		private ToolBarPopUpUserControl()
		{
			InitializeComponent();
		}

		public void LoadToolBar(Toolbars.ToolBar tb)
		{
			if (m_PopUp == null)
			{
        BackColor = RhUiColors.FloatingToolBarCaption;

				//Our base font is the one of the controls owner.	We aren't 'in' this control when we create this
				//  but we need to know what its default font is so we can reset it later.
				m_ToolBarControl = new Toolbars.ToolBarControl();
				Font font = m_ToolBarControl.Font;
				if(font!=null)
				{
					m_ToolBarControlFontFamily = font.FontFamily;
					m_ToolBarControlFontSize = font.Size;
				}

				this.m_ToolBarControl.EmbeddedToolBar = tb;
				this.m_ToolBarControl.BorderStyle			 = BorderStyle.None;

				// Resolves the group this toolbar would become when torn off; it may be null,
				// which disables tear-off in TearOff.
				this.m_TearOffToolBar = tb.File.ToolBarGroups.TearOffToolBar(ToolBar.ID);

				//zero all the pushed states since this just opened.

				// For some reason having the windows native toolbar tooltips show up over top
				// of a cascaded toolbar popup window makes its toolbar items not update
				// their push button states, so we zero them
				for (int i = 0; i < tb.Count; i++)
				{
					ToolBarItem item = tb[i];
					if (item != null)
						item.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
				}

				//force the toolbar to use the largest of the remaining extents to size
				//our multiline....
				this.SuspendLayout();
				int width = -1;
				bool bUseWidth = false;
				if (m_TearOffToolBar != null && m_TearOffToolBar.DockBar != null)
				{
					// The floating width of the torn-off dock bar, less both sizing borders,
					// becomes the wrap width; zero or less falls back to the toolbar's own layout.
					width = m_TearOffToolBar.DockBar.SizeFloating.Width - (SystemInformation.SizingBorderWidth * 2);
					bUseWidth = (width > 0);
				}

				//get width and layout details
				Size calcSize	= m_ToolBarControl.CalculateSizeToContent(bUseWidth, width);
				// Caption height scaled for DPI, e.g. 12 at a scale of 1.5 gives 18.
				int nCaptionHeight = (int)Math.Round(ToolBarGroupDockBarControl.PopUpCaptionHeight * Toolbars.RhInteropServices.DpiScale);

				//calculate our size
				m_InitialSize		= calcSize;
				// The control is calculated size plus caption plus 2 rows and 4 columns of border,
				// e.g. 100x40 content with an 18 caption gives 104x60.
				m_InitialSize.Height += nCaptionHeight;
				m_InitialSize.Height += 2;	//bounding CRect

				m_InitialSize.Width += 4;//bounding CRect

				m_ToolBarControl.Location= new Point(2, nCaptionHeight);
				// The toolbar sits below the caption strip, which is left free as the tear-off
				// handle.
				m_ToolBarControl.Size		= new System.Drawing.Size(InitialSize.Width-2, InitialSize.Height-(nCaptionHeight+1));

				//add child so the dockbar has a handle to parent things to then worry about settings
				m_ToolBarControl.Visible = true;
				this.Controls.Add(m_ToolBarControl);
				this.ResumeLayout(false);
				//set size
				this.Size = InitialSize;
				SetToolBarControlSize();

				//save some event pointers
				m_ToolBarControl.ToolBarItemClicked += ToolBarControl_ToolBarItemClicked;
				m_ToolBarControl.ShowCascadeOrChevronMenu += ToolBarControl_ShowCascadeOrChevronMenu;

				//now finish wiring up so our autosize operations don't screw us up
				m_PopUp = new PopupUserControl(this, false);
				m_PopUp.DropShadowEnabled = false;
				m_PopUp.Closed += PopUp_Closed;
				m_PopUp.GotFocus += PopUp_GotFocus;

				this.m_ToolBarControl.RecalcLayout(false);
			}
		}

		void ToolBarControl_ToolBarItemClicked(ToolBarControl sender, ToolBarItem item, MouseButtons button)
		{
			try
			{
        //Need to unwind all menus, including parents.

        //Extract all the popups into a local array before clearing the list
        var toArray = m_open_controls.ToArray();
        // The shared list is emptied before any Close runs, so Closed handlers and Dispose that
        // fire during the loop never find this popup still listed; closing walks a snapshot, and
        // each PopUp_Closed then closes its own parent.
        m_open_controls.Clear(); //We need to clear it here so that the dispose of these windows does not then clear out the actual window that the
                               //user used to unwind the whole kit and kaboodle. 
        //close them all. The PopUp_Close event will unwind their parent if they have one.
        foreach (var menu in toArray)
          menu.ToolStripDropDown.Close();
			}
			catch (Exception ex)
			{
				HostUtils.ExceptionReport(ex);
			}
		}

		ToolBarPopUpUserControl PoppedUpParent
		{
			get
			{
				ToolBarPopUpUserControl parent = null;

				if (m_PoppedUpFromControl != null)
					for (Control c = m_PoppedUpFromControl.Parent; c != null && parent == null; parent = c as ToolBarPopUpUserControl, c = c.Parent)
					{
					}

				// It's a "little problem" if we don't at least check for a disposed control
				// which may happen as a result of posting CloseMenusA in ToolBarControl.cs

				if (parent != null)
				{
					// A parent whose control or drop-down has already been disposed is treated as
					// absent, so callers never touch a dead window.
					if (parent.IsDisposed || parent.m_PopUp == null || parent.m_PopUp.IsDisposed)
						parent = null;
				}

				return parent;
			}
		}

		ToolBarGroupPopUpUserControl PoppedUpGroupParent
		{
			get
			{
				ToolBarGroupPopUpUserControl parent = null;

				if (m_PoppedUpFromControl != null)
					for (Control c = m_PoppedUpFromControl.Parent; c != null && parent == null; parent = c as ToolBarGroupPopUpUserControl, c = c.Parent)
					{
					}

				// It's a "little problem" if we don't at least check for a disposed control
				// which may happen as a result of posting CloseMenusA in ToolBarControl.cs

				if (parent != null)
				{
					if (parent.IsDisposed || parent.m_PopUp == null || parent.m_PopUp.IsDisposed)
						parent = null;
				}

				return parent;
			}
		}

		public void ShowToolBar(Point ptScreen)
		{
			if (ToolStripDropDown != null)
			{
				//if visible, we want to be sure to turn off autoclose for group and parents
				//if there is 'another level'

				{
					if (m_PoppedUpFromControl != null)
					{
						ToolBarPopUpUserControl popUpParent = PoppedUpParent;

						if (popUpParent != null)
						{
							// While a child is shown, the parent's drop-down must not auto-close
							// when focus moves into the child; the chain is closed explicitly by
							// PopUp_Closed instead.
							if (popUpParent.m_PopUp.AutoClose)
								popUpParent.m_PopUp.AutoClose = false;

							// Records this popup as the parent's open child so PopUp_GotFocus can
							// detach it.
							popUpParent.m_PoppedUp = this;
						}
						else
						{
							ToolBarGroupPopUpUserControl popUp = PoppedUpGroupParent;
							if (popUp != null && popUp.m_PopUp.AutoClose)
								popUp.m_PopUp.AutoClose = false;
						}
					}

					// Restores the font saved in LoadToolBar, so a font taken over from the host
					// control does not change the toolbar's layout.
					if (m_ToolBarControlFontFamily != null && m_ToolBarControlFontSize != 0)
						m_ToolBarControl.Font = new System.Drawing.Font(m_ToolBarControlFontFamily,m_ToolBarControlFontSize );

					ToolStripDropDown.Show(ptScreen);

					// If the pop-up was launched via a mouse down and non-handled event, we're
					// going to go ahead and start tracking the mouse for the popup here

					Keys key = Keys.None;
					Toolbars.RhInteropServices.KeyStateInfo ksi = Toolbars.RhInteropServices.GetKeyState(Keys.LButton);
					if (ksi.IsPressed)
						key = Keys.LButton;
					else if ((ksi = Toolbars.RhInteropServices.GetKeyState(Keys.RButton)).IsPressed)
						key = Keys.RButton;
					else if ((ksi = Toolbars.RhInteropServices.GetKeyState(Keys.MButton)).IsPressed)
						key = Keys.MButton;

					// If a mouse button is still down from the click that opened the popup, the
					// toolbar control tracks that press itself and the focus and capture steps
					// below are skipped.
					if (key != Keys.None)
					{
						// The state is read again so the release is not missed between the first
						// check and this one.
						ksi = Toolbars.RhInteropServices.GetKeyState(key);
						if (ksi.IsPressed)
						{
							if (this.ToolBarControl != null)
							{
								// We keep getting into a state where a top-level toolbar
								// group has an open popup control and it keeps capturing the mouse input and
								// we can't open other top-level tool bars, so we're going to add this here.

								if (m_PoppedUpFromControl != null && m_PoppedUpFromControl.Capture)
									m_PoppedUpFromControl.Capture = false;

								this.ToolBarControl.OnPopUpGroupWithMouseDown(key);
								return;
							}
						}
					}

					// Select so it grabs focus. We have to call focus for both the panel and
					// the toolbar control (it doesn't seem to be parenting properly?) in order to get the
					// panel itself to have focus.

					this.Focus();
					this.Select();

					ToolBarControl tbc = this.ToolBarControl;
					if (tbc != null)
					{
						tbc.Focus();
						tbc.Select();
						tbc.Capture = true;
					}
				}
			}
		}

		void PopUp_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			//if we have the next thing open (should handle cascading toolbars),
			//close it here
			ToolBarPopUpUserControl p = PoppedUpParent;
			if (p != null && p.m_PopUp.Visible)
				p.m_PopUp.Close();

			ToolBarGroupPopUpUserControl groupPopUp = PoppedUpGroupParent;
			if (groupPopUp != null && groupPopUp.m_PopUp.Visible)
				groupPopUp.m_PopUp.Close();

			Toolbars.ToolBarControl tbc = this.m_PoppedUpFromControl as Toolbars.ToolBarControl;
			if (tbc != null)
			{
				//zero the sticky that cascaded the toolbar now we're done
				Toolbars.ToolBarItem item = (tbc.EmbeddedToolBar == null ? null : tbc.EmbeddedToolBar.ItemFrom(tbc.m_iCascadeToolBarPoppedUp));
				if (item != null)
				{
					item.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
					tbc.Refresh();
				}
				// -1 marks that no cascade item is popped up from this toolbar control any more;
				// it is reset even when no item was found.
				tbc.m_iCascadeToolBarPoppedUp = -1;
	}
		}

		void SetToolBarControlSize()
		{
			if (ToolBarControl != null)
			{
				//client rect margin
				ToolBarControl.Width = ClientRectangle.Width-4;
				// Keeps the 2-pixel margin at right and bottom to match the sizes set in
				// LoadToolBar.
				ToolBarControl.Height = ClientRectangle.Height - ToolBarControl.Location.Y-2;
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			SetToolBarControlSize();
		}

		public void TearOff(Point ptScreen, bool bDragFloater)
		{
			//dont pass in our client hit point, pass in caption hit point
			Point ptFloat = this.PointToScreen(this.Location);
			ptFloat.Y -= System.Windows.Forms.SystemInformation.CaptionHeight + System.Windows.Forms.SystemInformation.SizingBorderWidth;
			ptFloat.X -= System.Windows.Forms.SystemInformation.HorizontalResizeBorderThickness;

			//now turn off topmost/autoclose
			ToolBarGroupDockBar dockBar = (null == m_TearOffToolBar ? null : m_TearOffToolBar.DockBar);

			//we get called by our contained toolbarcontrol when it wants to start tracking
			ToolStripDropDown.Close();

			//make sure we aren't captured
			if (this.Capture)
				this.Capture = false;

			// if we're null, we've become closed somehow and we'll just skip this all

			if (dockBar != null)
			{
				dockBar.Float(ptFloat);
				dockBar.Show();

				if (bDragFloater)
				{
					dockBar.StartDrag(ptScreen);
					// After starting the drag, focus returns to the main window rather than
					// staying with the closed popup.
					Rhino.RhinoApp.SetFocusToMainWindow();
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// the tear off handle is the top area above the tool bar control, so
			// if we are clicking on auto tear-offs then we would click on that area and this should
			// tear off this control.

			if (e.Button == MouseButtons.Left)
			{
				// A left press above the toolbar control lands on the caption strip and starts a
				// tear-off with dragging.
				if (e.Y < this.ToolBarControl.Location.Y)
					TearOff(this.PointToScreen(e.Location), true);
			}
		}

		ToolBarControl m_ToolBarControl = null;
		ToolBarGroup m_TearOffToolBar = null;
		PopupUserControl m_PopUp = null;
		private readonly ToolBarItem m_float_to_top;
		Control m_PoppedUpFromControl = null;
		ToolBarPopUpUserControl m_PoppedUp = null;

		FontFamily m_ToolBarControlFontFamily = null;
		float m_ToolBarControlFontSize = 0;

		ToolBar ToolBar { get { return ToolBarControl.EmbeddedToolBar; } }

    public Size InitialSize { get { return m_InitialSize; } }

		public ToolStripDropDown ToolStripDropDown { get { return m_PopUp; } }

		public ToolBarControl ToolBarControl { get { return m_ToolBarControl; } }

		public ToolBarItem FloatToTop { get { return m_float_to_top; } }

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ToolBarPopUpUserControl";
			this.ResumeLayout(false);
		}
	}
}
