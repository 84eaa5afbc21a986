/*
 * Edits a glass material's color, clarity and IOR in a material editor section. The color button
 * is bound to the "color" parameter on activation; two sliders and a menu button feed values into
 * the glass view model, and view model changes flow back to the sliders. Slider edits push Value1
 * into the view model, with an undo record opened at drag start and disposed at drag end. Control
 * events are unhooked while sliders are set from code, and the menu button fills the IOR slider
 * from a preset chosen in a context menu.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using RDK;
using RDK.Controls;
using RDK.Utilities;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.InternalRdkViewModel;

namespace RDK.RenderContent
{
	[Guid("390929F8-C8BC-450A-A831-62749955BC24")]
	class RdkGlassMaterialSection : GlassMaterialSection
	{
		RDK.Controls.ColorButton m_color_picker;
		Label m_color_text;
		Label m_polish_text;
		Label m_ior_text;
		Rhino.UI.Controls.Slider m_slider;
		Rhino.UI.Controls.Slider m_ior_slider;
		IORButton m_ior_menu_button;
		RDK.Controls.Menu m_menu;
		/// <summary>
		/// Guards Dispose so a second call returns at once.
		/// </summary>
		bool bDisposed;
		/// <summary>
		/// Undo records opened on a slider's OnBeginChange and disposed on its OnEndChanged.
		/// </summary>
		NewUndoRecord m_ior_undo;
		NewUndoRecord m_frost_undo;

		public override LocalizeStringPair Caption => new LocalizeStringPair("Glass Material", Localization.LocalizeString("Glass Material", 87));

		public override int SectionHeight => Content.Height + (2 * m_table_padding_int_value);

		public RdkGlassMaterialSection()
		{
			InitializeComponents();
			InitializeLayout();

			LoadComplete += OnLoadComplete;
			UnLoad += OnUnLoad;
		}

		protected override void Dispose(bool disposing)
		{
			if (bDisposed)
			{
				return;
			}
			bDisposed = true;

			base.Dispose(disposing);

			if (m_color_picker != null)
			{
				m_color_picker.Dispose();
				m_color_picker = null;
			}
		}

		public override Guid ViewModelId => typeof(RdkGlassMaterialViewModel).GUID;

		void InitializeComponents()
		{
			m_color_text = new Label { Text = Localization.LocalizeString("Color", 817) + ": ", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_polish_text = new Label { Text = Localization.LocalizeString("Clarity", 88) + ": ", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_ior_text = new Label { Text = Localization.LocalizeString("IOR:", 1246), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_color_picker = new RDK.Controls.ColorButton { AllowDrop = true };
			// Clarity slider; its value is the view model's Frost, the stored clarity amount times
			// 100.
			m_slider = new Rhino.UI.Controls.Slider("GlassMaterialSlider", null, true)
			{
				DrawTextOnTop = true,
				Title = Localization.LocalizeString("Clarity", 1875),
				TitleFont = SliderFont,
				AlternateText = Localization.LocalizeString("Varies", 1876),
				NewUIStyle = true
			};

			m_ior_slider = new Rhino.UI.Controls.Slider("GlassMaterialIORSlider", null, false);
			m_ior_slider.SetMinMax(0.01, 5.0);
			m_ior_slider.Decimals = 2;
			m_ior_slider.MultipleValues = false;
			m_ior_slider.AllowValuesToCross = false;
			m_ior_slider.AllowValuesToCrossRange = true;
			m_ior_slider.AllowValuesToCrossMinRange = false;
			m_ior_slider.DrawTextOnTop = true;
			m_ior_slider.Title = Localization.LocalizeString("IOR", 1877);
			m_ior_slider.TitleFont = SliderFont;
			m_ior_slider.AlternateText = Localization.LocalizeString("Varies", 1878);
			m_ior_slider.NewUIStyle = true;
		
			// Small button beside the IOR slider that opens the preset menu on mouse up.
			m_ior_menu_button = new IORButton() { Width = 16, Height = 22 };
		}

		void InitializeLayout()
		{
			var table = new TableLayout
			{
				Spacing = new Size(5, 0),
				Rows =
				{
					new TableRow(new TableCell(m_slider, true), null),
					new TableRow(new TableCell(m_ior_slider, true), new TableCell(m_ior_menu_button, false)),
					null
				}
			};

			var color_table = new TableLayout
			{
				Spacing = new Size(5, 0),
				Rows =
				{
					new TableRow(m_color_text, new TableCell(m_color_picker, true)),
					null
				}
			};

			// The outer table stacks the color row above the two slider rows; only the IOR row has
			// a second cell, for the menu button.
			var layout = new TableLayout
			{
				Padding = m_table_padding,
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(color_table),
					new TableRow(table),
					null
				}
			};

			Content = layout;
		}

		void m_ior_menu_button_clicked(object sender, EventArgs e)
		{
			// A new menu is built from the IOR menu data on each click; null means no such data is
			// available and nothing is shown.
			m_menu = ViewModel.Menu;
			if (m_menu != null)
			{
				ContextMenu = m_menu.ContextMenu;
				// Closed is unsubscribed in OnContextMenuClosed, so handlers do not pile up across
				// clicks.
				ContextMenu.Closed += OnContextMenuClosed;
				ContextMenu.Show();
			}
		}

		public void OnContextMenuClosed(object sender, EventArgs e)
		{
			if (ContextMenu != null)
			{
				ContextMenu.Closed -= OnContextMenuClosed;
				// Without a command the slider is left unchanged.
				if (m_menu.Cmd.HasValue)
				{
					ushort cmd = (ushort)m_menu.Cmd;
					double dValue = 0.0;
					// dValue stays 0.0 if the view model has no IOR menu data.
					ViewModel.GetIOR(cmd, ref dValue);
					// Control events stay registered here, unlike in SetIOR, so if the slider
					// raises a Value1 change, IorValueChanged passes it to the view model.
					m_ior_slider.Value1 = dValue;
				}
				ContextMenu = null;
			}
		}

		void OnLoadComplete(object sender, EventArgs e)
		{

		}

		void OnUnLoad(object sender, EventArgs e)
		{

		}

		public override void HookViewModel()
		{
			base.HookViewModel();

			if (m_color_picker != null)
			{
				m_color_picker.HookListeners();
			}
		}

		public override void UnHookViewModel()
		{
			base.UnHookViewModel();

			if (m_color_picker != null)
			{
				m_color_picker.UnHookListeners();
			}
		}

		public override void RegisterControlEvents()
		{
			// m_control_hook keeps subscriptions single, so repeated Register calls cannot attach
			// handlers twice.
			if (!m_control_hook)
			{
				m_ior_menu_button.MouseUp += m_ior_menu_button_clicked;

				m_slider.PropertyChanged += PercentageValueChanged;
				m_ior_slider.PropertyChanged += IorValueChanged;

				m_control_hook = true;
			}
		}

		public override void UnRegisterControlEvents()
		{
			if (m_control_hook)
			{
				m_ior_menu_button.MouseUp -= m_ior_menu_button_clicked;
				m_slider.PropertyChanged -= PercentageValueChanged;
				m_ior_slider.PropertyChanged -= IorValueChanged;

				m_control_hook = false;
			}
		}

		public override void OnViewModelActivated(object sender, EventArgs e)
		{
			// The controller is set before DisplayData runs, since DisplayData calls
			// m_color_picker.DisplayData.
			m_color_picker.SetController(this, "", "color", false);

			base.OnViewModelActivated(sender, e);

			DisplayData();
			m_color_picker.Invalidate();
		}

		void SetFrost()
		{
			// Unhooked so writing Value1 does not run PercentageValueChanged and push the same
			// value back.
			UnRegisterControlEvents();

			m_slider.Value1 = ViewModel.Frost;

			RegisterControlEvents();
		}

		void SetIOR()
		{
			UnRegisterControlEvents();

			// A null IOR is passed to the slider as null rather than cast, since casting a null
			// nullable would throw.
			if (ViewModel.IOR == null)
			{
				m_ior_slider.Value1 = null;
			}
			else
			{
				m_ior_slider.Value1 = (double)ViewModel.IOR;
			}

			RegisterControlEvents();
		}

		void IorValueChanged(object sender, PropertyChangedEventArgs e)
		{
			if (ViewModel == null)
				return;

			// ViewPortUpdate receives every slider event, including begin and end notifications,
			// before the Value1 check.
			ViewPortUpdate(e);

			if (e.PropertyName.CompareTo("Value1") == 0)
			{
				// Priority is lowered to PRIORITY_NONE just for this assignment, then restored to
				// the value SetEventPriority returned.
				var iEventPriority = ViewModel.SetEventPriority(EventPriority.PRIORITY_NONE);
				ViewModel.IOR = m_ior_slider.Value1;
				ViewModel.SetEventPriority(iEventPriority);
			}

			if (e.PropertyName.Equals("OnBeginChange"))
			{
				// Opened at drag start and disposed at OnEndChanged, bracketing the IOR updates
				// made during the drag.
				m_ior_undo = new NewUndoRecord(Localization.LocalizeString("Glass Material index of refraction change", 1915), ViewModel as IRdkViewModel);
			}

			if (e.PropertyName.Equals("OnEndChanged") && m_ior_undo != null)
			{
				m_ior_undo.Dispose();
			}
		}

		void PercentageValueChanged(object sender, PropertyChangedEventArgs e)
		{
			if (ViewModel == null)
				return;

			ViewPortUpdate(e);

			if (e.PropertyName.CompareTo("Value1") == 0)
			{
				var iEventPriority = ViewModel.SetEventPriority(EventPriority.PRIORITY_NONE);
				ViewModel.Frost = m_slider.Value1;
				ViewModel.SetEventPriority(iEventPriority);
			}

			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_frost_undo = new NewUndoRecord(Localization.LocalizeString("Glass Material frost amount", 1916), ViewModel as IRdkViewModel);
			}

			if (e.PropertyName.Equals("OnEndChanged") && m_frost_undo != null)
			{
				m_frost_undo.Dispose();
			}
		}

		public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
		{
			base.ViewModelChanged(sender, e);

			// Only Frost and IOR drive slider updates; other properties go to the base class only.
			if (e.PropertyName.CompareTo("Frost") == 0)
			{
				SetFrost();
			}
			else if (e.PropertyName.CompareTo("IOR") == 0)
			{
				SetIOR();
			}
		}

		public override void CanVaries(bool can)
		{

		}

		public override void DisplayData()
		{
			// The view model reloads Frost and IOR from the content; SetFrost and SetIOR then show
			// them even when unchanged values raised no event.
			ViewModel.DisplayData();
			
			m_color_picker.DisplayData();

			SetFrost();
			SetIOR();
		}
	}
}
