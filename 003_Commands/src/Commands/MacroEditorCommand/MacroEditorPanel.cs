/*
 * Builds the dockable macro editor panel: a row of Run, Delete and Help buttons above a text area,
 * all bound to a single static MacroEditorViewModel. Button enabled states and images come from
 * the view model through data-context bindings. The macro text and the current selection flow from
 * the text area into the view model, and Run asks the view model to execute them. The panel
 * implements Rhino's IPanel callbacks so it can take keyboard focus when it is shown.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;

namespace Commands.Commands.MacroEditorCommand
{
  using UI = Rhino.UI;
	[System.Runtime.InteropServices.Guid("52606b82-9bc4-493a-b2b4-d2073d995529")]
	public class MacroEditorPanel : Panel, UI.IPanel
	{
		/// <summary>
		/// The view model is static and created lazily, so every panel instance shares the same
		/// macro text and state, and the text survives when the panel is closed and reopened.
		/// </summary>
		static MacroEditorViewModel g_view_model;
		static MacroEditorViewModel ViewModel => g_view_model ?? (g_view_model = new MacroEditorViewModel());

		private readonly TextArea m_macro_text_area;

		public static Guid PanelId => typeof(MacroEditorPanel).GUID;

		public MacroEditorPanel()
		{
			DataContext = ViewModel;
			var row = new RhinoButtonRow();

			var btn = NewImageButton(UI.Localization.LocalizeString("Run", 650));
			// AsyncInvoke runs the macro after the click handler returns, not inside the button
			// event.
			btn.Click += (sender, e) => Eto.Forms.Application.Instance.AsyncInvoke(() => ViewModel.RunMacro());
			// Run is enabled only while the view model reports non-blank text, and its image
			// switches between the enabled and disabled icons.
			btn.BindDataContext(c => c.Enabled, (MacroEditorViewModel m) => m.EnableRun);
			btn.BindDataContext(c => c.Image, (MacroEditorViewModel m) => m.RunImage);
			row.AddButton(btn);

			var btn_delete = NewImageButton(UI.Localization.LocalizeString("Delete", 651));
			btn_delete.Click += (sender, e) => ViewModel.DeleteMacro();
			btn_delete.BindDataContext(c => c.Enabled, (MacroEditorViewModel m) => m.EnableClear);
			btn_delete.BindDataContext(c => c.Image, (MacroEditorViewModel m) => m.ClearImage);
			row.AddButton(btn_delete);

			if( Platform.IsMac )
			{

				// On macOS the Help button uses the native "mac-help" style, and its height is
				// copied from the Delete button so the row lines up.
				var btn_help = new Eto.Forms.Button
				{
					Style = "mac-help",
					ToolTip = UI.Localization.LocalizeString("Help", 652)
				};
				btn_help.Height = btn_delete.Height;
				btn_help.Click += (sender, e) => Eto.Forms.Application.Instance.AsyncInvoke(() => OnClickHelp());
				row.AddButton(btn_help);
			}
			else
			{
				var btn_help = row.AddButton(Rhino.Resources.ResourceIds.HelpPng, UI.Localization.LocalizeString("Help", 652));
				btn_help.Click += (sender, e) => Eto.Forms.Application.Instance.AsyncInvoke(() => OnClickHelp());
			}

			m_macro_text_area = new TextArea
			{
				Wrap = false,
			};
			if (Platform.IsMac)
			{
				// On macOS a monospaced font keeps macro text aligned.
				m_macro_text_area.Font = new Font("Menlo", 12, FontStyle.None, FontDecoration.None);
			}
			
			// The binding carries edits into MacroText and carries resets, such as DeleteMacro,
			// back into the text area.
			m_macro_text_area.BindDataContext(c => c.Text, (MacroEditorViewModel m) => m.MacroText);
			// The selection is pushed to the view model so that Run can execute only the selected
			// part of the macro.
			m_macro_text_area.SelectionChanged += (object sender, EventArgs args) =>
			{
				ViewModel.SelectedText = m_macro_text_area.SelectedText;
			};
			Content = new RhinoPanelTableLayout
			{
				Rows = { (TableRow)row, m_macro_text_area }
			};
			m_macro_text_area.Focus();
		}

		private Button NewImageButton(string toolTipText) => new Button
		{
			ImagePosition = ButtonImagePosition.Overlay,
			Size = new Size(45, 30),
			ToolTip = toolTipText,
		};

		static void OnClickHelp() => UI.RhinoHelp.Show("information/rhinoscripting.htm");
		/// <summary>
		/// Focus goes to the text area only when the panel is actually shown, not for other show
		/// reasons.
		/// </summary>
		public void PanelShown(uint documentSerialNumber, UI.ShowPanelReason reason)
		{
			if( reason == UI.ShowPanelReason.Show )
				m_macro_text_area.Focus();
		}

		public void PanelHidden(uint documentSerialNumber, UI.ShowPanelReason reason){ }
		public void PanelClosing(uint documentSerialNumber, bool onCloseDocument){ }
	}
}
