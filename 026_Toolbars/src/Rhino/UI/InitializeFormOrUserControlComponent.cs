/*
 * Restores and saves a form's window position using the plugin's persistent settings, and
 * localizes forms and user controls when they load. AttachToForm stores the settings root and the
 * form, then hooks Load, FormClosing and Activated, so it must run before the form loads for the
 * restore to happen. Both Load and FormClosing use one child entry, found under a
 * "window-positions" child and keyed by the form's type name. Load reads that entry and
 * FormClosing writes it. The user-control constructor only hooks localization and never saves
 * positions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Rhino.PlugIns;
using Rhino.UI;

using RhinoWindows.Forms;

using RhinoWindows.WindowsLocalization;
using Command = Rhino.Commands.Command;

namespace Rhino.UI
{
	/// <summary>
	/// A utility class to handle UI system and form work
	/// </summary>
	sealed class InitializeFormOrUserControlComponent
	{
		/// <summary>
		/// Stays null when no plugin is given, and then Load and FormClosing neither read nor write
		/// positions.
		/// </summary>
		private Rhino.PersistentSettings Settings { get; set; }

		public void AttachToForm(Form form, PlugIn plugin)
		{
			if (plugin != null)
				Settings = plugin.WindowPositionSettings;
			FormUtilities.Initialize(form);

			m_form = form;
			if (m_form!=null)
			{
				// Turned on by every attach; setting it false afterwards disables both the restore
				// on Load and the save on FormClosing.
				SaveFormLocationAndSize = true;
				m_form.Load += Form_Load;
				m_form.FormClosing += Form_FormClosing;
				m_form.Activated += Form_Activated;
			}
		}

		public void AttachToForm(Form form, Command command)
		{
			if (command != null && command.PlugIn!=null)
				Settings = command.PlugIn.WindowPositionSettings;
			m_form = form;
			if (m_form != null)
			{
				SaveFormLocationAndSize = true;
				m_form.Load += Form_Load;
				m_form.FormClosing += Form_FormClosing;
				m_form.Activated += Form_Activated;
			}
		}

		Form m_form;
		public bool SaveFormLocationAndSize { get; set; }
		/// <summary>
		/// Uses the runtime type name, so every instance of one form class shares a single saved
		/// entry.
		/// </summary>
		static private string SettingsNamePrefix(Form form)
		{
			return form.GetType().Name;
		}

		void Form_Load(object sender, EventArgs e)
		{
			if (m_form == null)
				return;

			// Outside Rhino nothing happens here, not even localization.
			if (!Runtime.HostUtils.RunningInRhino)
				return;

			m_form.LocalizeForm();

			Rhino.PersistentSettings window_settings = null;
			if (SaveFormLocationAndSize && Settings != null)
			{
				Rhino.PersistentSettings parent = Settings.AddChild("window-positions");
				if (parent != null)
				{
					parent.HiddenFromUserInterface = true;

					string key = SettingsNamePrefix(m_form);
					// A form that has never been closed has no entry yet, so window_settings stays
					// null and the designer position is kept.
					parent.TryGetChild(key, out window_settings);
				}
			}

			if (window_settings != null)
			{
				window_settings.HiddenFromUserInterface = true;

				System.Drawing.Point location = window_settings.GetPoint("Location", m_form.Location);

				// Location is restored only inside this check, so forms that are not sizable keep
				// their default position even when a location was saved.
				if (m_form.FormBorderStyle == FormBorderStyle.Sizable
				  || m_form.FormBorderStyle == FormBorderStyle.SizableToolWindow
					)
				{
					int width = window_settings.GetInteger("Width", m_form.Width);
					int height = window_settings.GetInteger("Height", m_form.Height);
					// Saved sizes of 20 pixels or less in either dimension are ignored.
					if (width > 20 && height > 20)
					{
						if (width != m_form.Width || height != m_form.Height)
						{
							// Only change a form's size if the font for saved size is the
							// same as the current font size.
							string font_name;
							int font_height;
							// For example, a size saved with font height 13 is not applied when
							// the form now has height 16, because the saved pixels would be too
							// small for the larger text.
							if ( window_settings.TryGetString("FontName", out font_name)
								  && window_settings.TryGetInteger("FontHeight", out font_height)
								  && m_form.Font.Name.Equals(font_name, StringComparison.Ordinal)
								  && m_form.Font.Height == font_height )
							{
								m_form.Width = width;
								m_form.Height = height;
							}
						}
					}

					// Uses the saved width and height even when the font check rejected them. A
					// saved location of (-5000, 0) on a single monitor fails the containment test.
					Rectangle r = new Rectangle(location.X, location.Y, width, height);
					if (Screen.FromRectangle(r).WorkingArea.Contains(r))
					{
						m_form.StartPosition = FormStartPosition.Manual;
						m_form.Location = r.Location;
					}
					else if (m_form.StartPosition == FormStartPosition.Manual)
					{
						// Drops a Manual start position whose saved rectangle is off-screen, so
						// the form is not left at its designer coordinates.
						m_form.StartPosition = FormStartPosition.WindowsDefaultLocation;
					}
				}
			}
		}

		void Form_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (SaveFormLocationAndSize)
			{
				if (m_form != null)
				{
					if (Settings != null)
					{
						Rhino.PersistentSettings parent = Settings.AddChild("window-positions");
						if (null == parent)
							return;

						parent.HiddenFromUserInterface = true;

						var key = SettingsNamePrefix(m_form);
						Rhino.PersistentSettings s = parent.AddChild(key);
						if (null == s)
							return;

						s.HiddenFromUserInterface = true;

						// Location is always written. Size and font are written only for sizable
						// forms, which matches what Form_Load reads back.
						s.SetPoint("Location", m_form.Location);
						if (m_form.FormBorderStyle == FormBorderStyle.Sizable
							|| m_form.FormBorderStyle == FormBorderStyle.SizableToolWindow
						  )
						{
							s.SetInteger("Width", m_form.Width);
							s.SetInteger("Height", m_form.Height);

							// Font name and height are stored next to the size so Form_Load can
							// reject the size after a font change.
							s.SetString("FontName", m_form.Font.Name);
							s.SetInteger("FontHeight", m_form.Font.Height);
						}
					}
				}
			}
		}

		void Form_Activated(object sender, EventArgs e)
		{
			if (m_form != null)
				m_form.BringToFront();
		}

		#region Constructors
		/// <summary>
		/// Does nothing; AttachToForm supplies the form later.
		/// </summary>
		public InitializeFormOrUserControlComponent(){}
		readonly UserControl m_user_control;
		/// <summary>
		/// Only localizes the control on Load, with no position saving.
		/// </summary>
		public InitializeFormOrUserControlComponent(UserControl attachedUserControl)
		{
			m_user_control = attachedUserControl;
			if (m_user_control != null)
			{
				m_user_control.Load += (sender, e) =>	//when control is loaded, localise it in case this function is not called from a form.
					m_user_control.LocalizeControl();
			}
		}

		#endregion
	}
}
