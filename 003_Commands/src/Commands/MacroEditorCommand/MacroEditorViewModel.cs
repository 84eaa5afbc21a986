/*
 * Holds the macro editor's state: the macro text, the current selection, whether Run and Delete
 * are enabled, and the icons for those buttons. Setting MacroText recomputes the enabled flags and
 * icons, and the bound panel sees these changes through SetProperty notifications. RunMacro cleans
 * up the text, prefers the selection, and sends the result to Rhino, using the toolbar-button path
 * on Windows and RhinoApp.RunMenuScript elsewhere. DeleteMacro resets the text and the button
 * state.
 */
using System.Linq.Expressions;
using Rhino;
using Rhino.Runtime;

using Eto.Drawing;
using Eto.Forms;

using Rhino.UI;

namespace Commands.Commands.MacroEditorCommand
{
	internal class MacroEditorViewModel : ViewModel
	{
		Image m_run_image = GetRunIcon(false);
		Image m_clear_image = GetClearIcon(false);
		/// <summary>
		/// Index 0 holds the disabled icon and index 1 the enabled one. A null slot makes the
		/// getters load the icon from the assembly's resources.
		/// </summary>
		static readonly Eto.Drawing.Icon[] g_run_icons = new Eto.Drawing.Icon[2];
		static readonly Eto.Drawing.Icon[] g_clear_icons = new Eto.Drawing.Icon[2];

		bool m_enable_run;
		bool m_enable_clear;

		string m_macro_text;
		string m_selected_text;

		public void RunMacro()
		{
			var macro_text = SanatizeMacroString(MacroText);
			var selected_text = SanatizeMacroString(SelectedText);
			// Example: with the text "_Line" and the selection "  _Circle ", the command "_Circle"
			// is run. A blank selection falls back to the whole text.
			var run_text = (string.IsNullOrWhiteSpace(selected_text) ? macro_text : selected_text);
			if( string.IsNullOrWhiteSpace(run_text) )
				return;
            if (HostUtils.RunningOnWindows)
                UnsafeNativeMethods.CRhinoUiToolBarManager_OnToolBarButtonClicked(run_text, null);
            else
                RhinoApp.RunMenuScript(run_text);
		}

		/// <summary>
		/// A null input becomes an empty string. The value is trimmed first, then each CR becomes
		/// LF, so "a\r\nb" becomes "a\n\nb".
		/// </summary>
		private string SanatizeMacroString(string str) => str?.Trim().Replace("\r", "\n") ?? string.Empty;

		public void DeleteMacro()
		{
			// If the text is already empty, the MacroText setter changes nothing, so the lines
			// that follow reset the flags and icons explicitly.
			MacroText = string.Empty;
			if(HostUtils.RunningOnWindows)
			{
				RunImage = GetRunIcon(false);
				ClearImage = GetClearIcon(false);
			}
			EnableRun = false;
			EnableClear = false;
		}

		public static Eto.Drawing.Icon IconFromResource(string res) => 
			Eto.Drawing.Icon.FromResource("Commands.Resources." + res, typeof(MacroEditorViewModel).Assembly);
		public static Icon GetRunIcon(bool enabled)
		{
			var i = enabled ? 1 : 0;
			// Outside Windows the same mac icon is used in both states, and only the button's
			// Enabled binding differs.
			var icon = (enabled ? (HostUtils.RunningOnWindows ? "play.png" : "play_mac.png") : (HostUtils.RunningOnWindows ? "play_gray.png" : "play_mac.png"));
			return g_run_icons[i] ?? IconFromResource(icon);
		}

		public static Icon GetClearIcon(bool enabled)
		{
			var i = enabled ? 1 : 0;
			var icon = (enabled ? (HostUtils.RunningOnWindows ? "delete.png" : "delete_mac.png") : (HostUtils.RunningOnWindows ? "delete_gray.png" : "delete_mac.png"));
			return g_clear_icons[i] ?? IconFromResource(icon);
		}

		public bool EnableRun
		{
			get { return m_enable_run; }
			set { SetProperty(value, ref m_enable_run); }
		}
		public bool EnableClear
		{
			get { return m_enable_clear; }
			set { SetProperty(value, ref m_enable_clear); }
		}
		public Image RunImage
		{
			get { return m_run_image; }
			set { SetProperty(value, ref m_run_image); }
		}
		public Image ClearImage
		{
			get { return m_clear_image; }
			set { SetProperty(value, ref m_clear_image); }
		}

		public string MacroText
		{
			// Never returns null, so callers and bindings always get a string.
			get { return m_macro_text ?? string.Empty; }
			set
			{
				// SetProperty returns false when the value is unchanged. In that case the flags
				// and icons are left alone.
				if( !SetProperty(value, ref m_macro_text) )
					return;

				// Whitespace-only text counts as empty, so for "   " both Run and Delete are
				// disabled.
				var has_text = !string.IsNullOrWhiteSpace(m_macro_text);
				EnableRun = EnableClear = has_text;
				RunImage = GetRunIcon(has_text);
				ClearImage = GetClearIcon(has_text);
			}
		}

		public string SelectedText
		{
			get { return m_selected_text ?? string.Empty; }
			set { SetProperty(value, ref m_selected_text); }
		}

	}
}
