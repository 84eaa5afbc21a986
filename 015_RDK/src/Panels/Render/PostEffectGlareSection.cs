using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.Render.PostEffects;
using RDK.Controls;

namespace RDK.Panels.Render
{
	class PostEffectGlareSection : PostEffectSection
	{
		/// <summary>
		/// String ids used in glare properties.
		/// </summary>
		static readonly string SS_PEP_GLARE = "glare";
		static readonly string SS_PEP_GLARE_GAIN = "gain";
		static readonly string SS_PEP_GLARE_WHITE_POINT_BOUND = "white-point-bound";
		static readonly string SS_PEP_GLARE_AREA_MULTIPLIER = "area-multiplier";


		/// <summary>
		/// Supplies luminance histogram data from the rendering to the histogram control, and
		/// returns an empty array when no controller or histogram reader is available, so the
		/// control can draw with no data.
		/// </summary>
		public class PepHistogramX : PepHistogram
		{
			readonly PostEffectSection m_pep_sec;


			public PepHistogramX(PostEffectSection sec)
			{
				m_pep_sec = sec;
			}

			public override int[] GetHistogram(int width, int height, float fMin, float fMax, bool bPhotometric,
											   bool bUseAlpha, bool bLogarithmic)
			{

				var ctrl = m_pep_sec.Controller();

				if (ctrl == null)
				{
					return new int[]{};
				}

				var histo = m_pep_sec.Controller().RenderingHistogramReader;
				
				if (histo == null)
				{
					return new int[] { };
				}

				// Each boolean option adds its own flag; with all three false the histogram is
				// requested with no flags.
				var flags = RenderingHistogram.HistogramFlags.None;

				if (bPhotometric)
				{
					flags |= RenderingHistogram.HistogramFlags.Photometric;
				}
				if (bUseAlpha)
				{
					flags |= RenderingHistogram.HistogramFlags.UseAlpha;
				}
				if (bLogarithmic)
				{
					flags |= RenderingHistogram.HistogramFlags.Logarithmic;
				}

				return histo.GetHistogram(width, height, fMin, fMax, RenderingHistogram.HistogramType.Luminance,
					flags);
			}
		}


		public PostEffectGlareSection()
		{
			InitializeComponents();
			InitializeLayout();

			LoadComplete += OnLoadComplete;
			UnLoad += OnUnLoad;
		}

		public override LocalizeStringPair Caption
		{
			get
			{
				return new LocalizeStringPair("Glare Properties", Localization.LocalizeString("Glare Properties", 1419));
			}
		}

		/// <summary>
		/// Owner panel will call this property to get this section's definitive height.
		/// </summary>
		public override int SectionHeight
		{
			get
			{
				// The extra 2 pixels are added to the content height to give the owner panel this
				// section's full height.
				return Content.Height + 2;
			}
		}

		/// <summary>
		/// The name of the built-in post effect handles by this panel.
		/// </summary>
		/// <returns>The built-in name.</returns>
		public override string BuiltInName()
		{
			return SS_PEP_GLARE;
		}

		/// <summary>
		/// The post effect type handled by this panel.
		/// </summary>
		/// <returns>The post effect type.</returns>
		public override PostEffectType Type()
		{
			// The glare effect is registered as an early post effect.
			return PostEffectType.Early;
		}

		/// <summary>
		/// UI component (control) creation function.
		/// </summary>
		private void InitializeComponents()
		{
			// The white point bound is limited to 0 to 1 in steps of 0.01, matching its two
			// decimal places.
			m_editWhitePointBound = new NumericUpDownWithUnitParsing(true)
			{
				DecimalPlaces = 2,
				MinValue = 0,
				MaxValue = 1,
				Increment = 0.01,
				ValueUpdateMode = (NumericUpDownWithUnitParsingUpdateMode)8,
				HideAlternateTextWhenValueChanges = true,
				TextAlignment = TextAlignment.Left,
			};

			// Gain has a minimum of 0.01 rather than 0, so it can never be set to zero.
			m_editGain = new NumericUpDownWithUnitParsing(true)
			{
				DecimalPlaces = 2,
				MinValue = 0.01,
				MaxValue = 5,
				Increment = 0.1,
				ValueUpdateMode = (NumericUpDownWithUnitParsingUpdateMode)8,
				HideAlternateTextWhenValueChanges = true,
				TextAlignment = TextAlignment.Left,
			};

			// Glare size ranges from 0.01 to 1.
			m_editAreaMultiplier = new NumericUpDownWithUnitParsing(true)
			{
				DecimalPlaces = 2,
				MinValue = 0.01,
				MaxValue = 1,
				Increment = 0.01,
				ValueUpdateMode = (NumericUpDownWithUnitParsingUpdateMode)8,
				HideAlternateTextWhenValueChanges = true,
				TextAlignment = TextAlignment.Left,
			};

			// A width of -1 leaves the width to the layout while fixing the height at 200.
			m_histogram = new PepHistogramX(this)
			{
				ClientSize = new Size(-1, 200),
				BackgroundColor = SystemColors.ControlBackground,
			};
		}

		/// <summary>
		/// UI component (control) layout code.
		/// </summary>
		private void InitializeLayout()
		{
			var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Horizontal);
			var table = new TableLayout { Spacing = spacing };

			table.Rows.Add(new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("White point bound:", 1425), VerticalAlignment = VerticalAlignment.Top }) , new TableCell(m_editWhitePointBound, true)));
			table.Rows.Add(new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Gain:", 1426), VerticalAlignment = VerticalAlignment.Top }), new TableCell(m_editGain, true)));
			table.Rows.Add(new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Glare size:", 1427), VerticalAlignment = VerticalAlignment.Top }), new TableCell(m_editAreaMultiplier, true)));

			// Empty filler row.
			table.Rows.Add(null);	// Adding null makes a filler row.

			Content = table;
		}

		#region Events

		/// <summary>
		/// When we know the control is loaded and during registered events, it is fine to call OnLoadComplete functions which change control enables.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnLoadComplete(object sender, EventArgs e)
		{
			EnableDisableControls();
			RegisterControlEvents();
		}

		/// <summary>
		/// UnLoad for this panel happens when the panel gets hidden.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnUnLoad(object sender, EventArgs e)
		{
			// Handlers are removed while the panel is hidden so value changes made while it is not
			// shown are not written to the document.
			UnRegisterControlEvents();
		}

		/// <summary>
		/// Register events on all controls on this panel. Use events that communicate user interface actions.
		/// </summary>
		private void RegisterControlEvents()
		{
			// The m_events_enabled guard makes registration idempotent; DisplayData and
			// OnLoadComplete both call this, and without the guard each handler would be attached
			// twice and every edit would be applied twice.
			if (!m_events_enabled)
			{
				m_editGain.ValueChanged += OnChangeAnything;
				m_editAreaMultiplier.ValueChanged += OnChangeAnything;
				m_editWhitePointBound.ValueChanged += OnChangeAnything;

				m_histogram.OnWhitepointChangedEvent += OnWhitepointChangedEvent;

				KeyDown += OnKeyDown;

				m_events_enabled = true;
			}
		}

		/// <summary>
		/// Unregister all events registered in RegisterControlEvents.
		/// </summary>
		private void UnRegisterControlEvents()
		{
			if (m_events_enabled)
			{
				m_editGain.ValueChanged -= OnChangeAnything;
				m_editAreaMultiplier.ValueChanged -= OnChangeAnything;
				m_editWhitePointBound.ValueChanged -= OnChangeAnything;

				m_histogram.OnWhitepointChangedEvent -= OnWhitepointChangedEvent;

				KeyDown -= OnKeyDown;

				m_events_enabled = false;
			}
		}

		/// <summary>
		/// OnChangeAnything handles all events in this panel.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnChangeAnything(object sender, EventArgs e)
		{
			ApplyDataChange();
		}

		/// <summary>
		/// KeyDown event for this panel.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Only F1 is handled; every other key is ignored.
			if (e.Key == Keys.F1)
			{
				OnHelpClick(sender, e);
			}
		}

		/// <summary>
		/// A help display function on the post effect class is accessed via this command.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnHelpClick(object sender, EventArgs e)
		{
			var ctrl = Controller();
			if (ctrl == null)
			{
				return;
			}
			var reader = ctrl.PostEffectsReader;
			if (reader == null)
				return;

			reader.DisplayHelp(PepId());
		}

		private void OnWhitepointChangedEvent(object sender, EventArgs e)
		{
			var ctrl = Controller();
			if (ctrl == null)
			{
				return;
			}
			var writer = ctrl.PostEffectsWriter;
			if (writer == null)
				return;

			// The histogram's white point is written to the same parameter as the white point
			// bound box, so dragging it in the histogram and typing in the box both change one
			// stored value.
			var v = new Variant(m_histogram.WhitePoint());
			// A failed write is discarded so no partial change stays pending on the post effects
			// data source.
			if (writer.SetParameter(PepId(), SS_PEP_GLARE_WHITE_POINT_BOUND, v))
				ctrl.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
			else
				ctrl.Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
		}

		#endregion

		#region Control Data

		/// <summary>
		/// Call this function to read the values out of the settings object into the panel dialog controls.
		/// </summary>
		public override void DisplayData()
		{
			// Read data to panel before display so we can capture control changed events and
			// use them to apply the changes back to the settings.
			base.DisplayData();

			var ctrl = Controller();
			if (ctrl == null)
			{
				return;
			}
			var reader = ctrl.PostEffectsReader;
			if (reader == null)
				return;


			// Detaching handlers first keeps the programmatic Value assignments below from firing
			// OnChangeAnything, which would write the values straight back and commit while they
			// are still being loaded.
			UnRegisterControlEvents();

			var var_photometric = new Variant(false);
			var var_white_point = new Variant(1f);

			// If the white point bound parameter is missing, the histogram keeps its current white
			// point and photometric setting; the photometric value passed here is always false
			// because it is never read from the reader.
			if (reader.GetParameter(PepId(), SS_PEP_GLARE_WHITE_POINT_BOUND, ref var_white_point))
			{
				m_histogram.SetUsePhotometricValues(var_photometric.ToBoolean(null));
				m_histogram.SetWhitePoint((float)var_white_point.ToDouble(null));
			}

			var_photometric.Dispose();

			// One Variant is reused for the three reads; when a parameter is missing, its control
			// keeps its previous value.
			var var = new Variant();

			if (reader.GetParameter(PepId(), SS_PEP_GLARE_AREA_MULTIPLIER, ref var))
			{
				m_editAreaMultiplier.Value = var.ToDouble(null);
			}

			if (reader.GetParameter(PepId(), SS_PEP_GLARE_GAIN, ref var))
			{
				m_editGain.Value = var.ToDouble(null);
			}

			if (reader.GetParameter(PepId(), SS_PEP_GLARE_WHITE_POINT_BOUND, ref var))
			{
				m_editWhitePointBound.Value = var.ToDouble(null);
			}

			// Handlers are reattached only after every control holds the stored value, so later
			// change events come only from the user.
			RegisterControlEvents();
		}

		/// <summary>
		/// EnableDisableControls will recalculate the enable disabled states of all controls on it's given panel.
		/// </summary>
		public override void EnableDisableControls()
		{
			var ctrl = Controller();
			if (ctrl == null)
			{
				return;
			}
			var reader = ctrl.PostEffectsReader;
			if (reader == null)
				return;
		}

		/// <summary>
		/// Apply all changes made to the dialog controls to the settings object.
		/// </summary>
		private void ApplyDataChange()
		{
			var ctrl = Controller();
			if (ctrl == null)
			{
				return;
			}
			var writer = ctrl.PostEffectsWriter;
			if (writer == null)
				return;

			// All three parameters are written on any single change, so the document always gets
			// the full set of values shown in the controls, then one commit applies them together.
			writer.SetParameter(PepId(), SS_PEP_GLARE_WHITE_POINT_BOUND, new Variant(m_editWhitePointBound.Value));
			writer.SetParameter(PepId(), SS_PEP_GLARE_GAIN, new Variant(m_editGain.Value));
			writer.SetParameter(PepId(), SS_PEP_GLARE_AREA_MULTIPLIER, new Variant(m_editAreaMultiplier.Value));

			ctrl.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
		}

		#endregion

		#region UI Controls

		NumericUpDownWithUnitParsing m_editWhitePointBound;
		NumericUpDownWithUnitParsing m_editAreaMultiplier;
		NumericUpDownWithUnitParsing m_editGain;
		PepHistogramX m_histogram;
		bool m_events_enabled;

		#endregion
	}
}
