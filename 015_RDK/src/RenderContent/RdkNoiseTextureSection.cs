/*
 * Builds an Eto panel section for editing noise texture settings and keeps it in two-way sync with
 * a view model. InitializeComponents creates the controls and InitializeLayout arranges them. When
 * the user edits a control, its handler writes the value into a ViewModel property. When the view
 * model changes, ViewModelChanged or DisplayData calls the matching Set* method, which detaches
 * every control handler while it writes, so the update is not echoed back. Slider drags are
 * grouped into undo records, and drop-down indices map to fixed type strings in the same order as
 * the items are added.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
	/// <summary>
	/// The attribute gives this section type a fixed GUID that is readable through
	/// typeof(...).GUID, the same way ViewModelId reads the view model's GUID.
	/// </summary>
	[Guid("8A5AE962-8E2F-445C-A8E3-4D4505450C5F")]
	internal class RdkNoiseTextureSection : NoiseTextureSection
	{
		/// <summary>
		/// These strings are the values written to and read from ViewModel.Type. Their order must
		/// match the noise drop-down items (indices 0 to 7) in both OnNoiseTypeSelectedIndexChanged
		/// and SelectNoiseType, so a change here needs the same change in all three places.
		/// </summary>
		internal static string FS_TEX_NOISE_TYPE_PERLIN = "perlin";
		internal static string FS_TEX_NOISE_TYPE_VALUE_NOISE = "valuenoise";
		internal static string FS_TEX_NOISE_TYPE_PERLIN_PLUS_VALUE = "perlin_plus_value";
		internal static string FS_TEX_NOISE_TYPE_SIMPLEX = "simplex";
		internal static string FS_TEX_NOISE_TYPE_SPARSE_CONVOLUTION = "sparseconvolution";
		internal static string FS_TEX_NOISE_TYPE_LATTICE_CONVOLUTION = "latticeconvolution";
		internal static string FS_TEX_NOISE_TYPE_WARDS_HERMITE = "wardshermite";
		internal static string FS_TEX_NOISE_TYPE_AALTONEN = "aaltonen";
		/// <summary>
		/// These are the spectral synthesis values: index 0 of the second drop-down maps to fractal
		/// sum and index 1 to turbulence.
		/// </summary>
		internal static string FS_TEX_NOISE_SPECSYNTH_TYPE_FRACTAL_SUM = "fractalsum";
		internal static string FS_TEX_NOISE_SPECSYNTH_TYPE_TURBULENCE = "turbulence";

		#region Private members

		private Divider m_line1, m_line2, m_line3;
		private Label m_noise_type_text, m_type_text, m_spectral_synthesis_type_text;
		private DropDown m_noise_type_dd, m_spectral_synthesis_type_dd;
		private Label m_settings_text, m_octaves_text, m_frequency_multiplier_text, m_amplitude_multiplier_text;
		private Controls.Slider m_octaves_ud, m_frequency_multiplier_ud, m_amplitude_multiplier_ud;
		private Label m_clamping_text, m_min_text, m_max_text, m_gain_text;
		private Controls.Slider m_min_ud, m_max_ud, m_gain_ud;
		private CheckBox m_scale_to_clamp_cb, m_invert_cb;
		/// <summary>
		/// A single field is shared by all six slider handlers, so an OnBeginChange from one slider
		/// replaces any record created by another.
		/// </summary>
		private InternalRdkViewModel.NewUndoRecord m_noise_undo;

		#endregion

		/// <summary>
		/// Pairs the English caption with its localized form (string id 118).
		/// </summary>
		public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Noise Texture Settings", Localization.LocalizeString("Noise Texture Settings", 118)); } }
		/// <summary>
		/// The section reports a fixed height of 290 regardless of its content.
		/// </summary>
		public override int SectionHeight { get { return 290; } }
		/// <summary>
		/// Ties this section to RdkNoiseTextureViewModel through that type's GUID.
		/// </summary>
		public override Guid ViewModelId { get { return typeof(RdkNoiseTextureViewModel).GUID; } }

		/// <summary>
		/// The controls must exist before InitializeLayout places them in tables. Control events
		/// are not hooked here; RegisterControlEvents does that later.
		/// </summary>
		public RdkNoiseTextureSection()
		{
			InitializeComponents();
			InitializeLayout();

			LoadComplete += OnLoadComplete;
			UnLoad += OnUnLoad;
		}

		private void InitializeComponents()
		{
			// All three dividers share this 10x10 size and are forced to draw horizontally.
			Size size = new Size() { Width = 10, Height = 10 };
			m_line1 = new Divider() { ForceHorizontalLine = true, Size = size };
			m_line2 = new Divider() { ForceHorizontalLine = true, Size = size };
			m_line3 = new Divider() { ForceHorizontalLine = true, Size = size };

			m_noise_type_text = new Label() { Text = Localization.LocalizeString("Noise Type", 119), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_type_text = new Label() { Text = Localization.LocalizeString("Type", 120) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_spectral_synthesis_type_text = new Label() { Text = Localization.LocalizeString("Spectral Synthesis Type", 121) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

			// The order of these items fixes the index-to-string mapping used by
			// OnNoiseTypeSelectedIndexChanged and SelectNoiseType. Inserting an item shifts every
			// later index.
			m_noise_type_dd = new DropDown();
			m_noise_type_dd.Items.Add(Localization.LocalizeString("Perlin", 122));
			m_noise_type_dd.Items.Add(Localization.LocalizeString("Value", 123));
			m_noise_type_dd.Items.Add(Localization.LocalizeString("Perlin+Value", 124));
			m_noise_type_dd.Items.Add(Localization.LocalizeString("Simplex", 125));
			m_noise_type_dd.Items.Add(Localization.LocalizeString("Sparse convolution", 126));
			m_noise_type_dd.Items.Add(Localization.LocalizeString("Lattice convolution", 127));
			m_noise_type_dd.Items.Add(Localization.LocalizeString("Ward's Hermite", 128));
			m_noise_type_dd.Items.Add(Localization.LocalizeString("Aaltonen", 129));

			m_spectral_synthesis_type_dd = new DropDown();
			m_spectral_synthesis_type_dd.Items.Add(Localization.LocalizeString("Fractal sum", 130));
			m_spectral_synthesis_type_dd.Items.Add(Localization.LocalizeString("Turbulence", 131));

			m_settings_text = new Label() { Text = Localization.LocalizeString("Settings", 132) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_octaves_text = new Label() { Text = Localization.LocalizeString("Octaves", 133) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_frequency_multiplier_text = new Label() { Text = Localization.LocalizeString("Frequency multiplier", 134) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_amplitude_multiplier_text = new Label() { Text = Localization.LocalizeString("Amplitude multiplier", 135) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

			// Octaves are whole numbers from 1 to 10, since Decimals is 0.
			m_octaves_ud = new Controls.Slider("NoiseTextureOctavesSlider") { UsePercentageSign = false, MinValue = 1, MaxValue = 10, Decimals = 0 };
			// Frequency and amplitude use identical range settings and show one decimal place.
			m_frequency_multiplier_ud = new Controls.Slider("NoiseTextureFrequencyMultiplierSlider") { UsePercentageSign = false, MinValue = 0, MaxValue = 100, MaxValue2 = 100000, Decimals = 1 };
			m_amplitude_multiplier_ud = new Controls.Slider("NoiseTextureAmplitudeMultiplierSlider") { UsePercentageSign = false, MinValue = 0, MaxValue = 100, MaxValue2 = 100000, Decimals = 1 };

			m_clamping_text = new Label() { Text = Localization.LocalizeString("Clamping", 136), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_min_text = new Label() { Text = Localization.LocalizeString("Min", 137) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_max_text = new Label() { Text = Localization.LocalizeString("Max", 138) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			m_gain_text = new Label() { Text = Localization.LocalizeString("Gain", 141) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

			// Min and max both span -1 to 1 and gain spans 0 to 1. Nothing in this section keeps
			// min below max.
			m_min_ud = new Controls.Slider("NoiseTextureMinSlider") { UsePercentageSign = false, MinValue = -1, MaxValue = 1, Decimals = 1 };
			m_max_ud = new Controls.Slider("NoiseTextureMaxSlider") { UsePercentageSign = false, MinValue = -1, MaxValue = 1, Decimals = 1 };
			m_gain_ud = new Controls.Slider("NoiseTextureGainSlider") { UsePercentageSign = false, MinValue = 0, MaxValue = 1, Decimals = 1 };

			// Three-state mode follows CanVary when the control is built, and CanVaries refreshes
			// it afterwards.
			m_scale_to_clamp_cb = new CheckBox() { Text = Localization.LocalizeString("Scale to clamp", 139), ThreeState = CanVary };
			m_invert_cb = new CheckBox() { Text = Localization.LocalizeString("Invert", 140), ThreeState = CanVary };
		}

		private void InitializeLayout()
		{
			// Each header table pairs a label with a divider line. The trailing null adds an empty
			// row that takes up spare height.
			var noisetype_layout = new TableLayout()
			{
				Rows =
				{
					new TableRow(m_noise_type_text, m_line1),
					null
				}
			};

			// Passing true to TableCell scales both columns, so the labels and drop-downs share
			// the width.
			var variable_layout = new TableLayout()
			{
				Padding = m_table_padding,
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(new TableCell(m_type_text, true), new TableCell(m_noise_type_dd, true)),
					new TableRow(new TableCell(m_spectral_synthesis_type_text, true), new TableCell(m_spectral_synthesis_type_dd, true)),
					null
				}
			};

			var settings_text_layout = new TableLayout()
			{
				Rows =
				{
					new TableRow(m_settings_text, m_line2),
					null
				}
			};

			var settings_layout = new TableLayout()
			{
				Padding = new Padding(5),
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(new TableCell(m_octaves_text, true), new TableCell(m_octaves_ud, true)),
					new TableRow(new TableCell(m_frequency_multiplier_text, true), new TableCell(m_frequency_multiplier_ud, true)),
					new TableRow(new TableCell(m_amplitude_multiplier_text, true), new TableCell(m_amplitude_multiplier_ud, true)),
					null
				}
			};

			var clamping_text_layout = new TableLayout()
			{
				Rows =
				{
					new TableRow(m_clamping_text, m_line3),
					null
				}
			};

			// The right-hand clamping column holds max and gain. The left-hand column (cb) holds
			// min and both check boxes.
			var settings_right = new TableLayout()
			{
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(m_max_text, new TableCell(m_max_ud, true)),
					new TableRow(m_gain_text, m_gain_ud),
					null
				}
			};

			var settings_left = new TableLayout()
			{
				Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(m_min_text, new TableCell(m_min_ud, true)),
					null
				}
			};

			var cb = new TableLayout() { Spacing = new Size(5, 5),
				Rows =
				{
					new TableRow(settings_left),
					new TableRow(m_scale_to_clamp_cb),
					new TableRow(m_invert_cb),
					null
				}
			};

			// Places the left and right clamping columns side by side, with 10 pixels between
			// them.
			var clamp_layout = new TableLayout()
			{
				Padding = new Padding(5),
				Spacing = new Size(10, 5),
				Rows =
				{
					new TableRow(new TableCell(cb, true), new TableCell(settings_right, true)),
					null
				}
			};

			// Stacks the blocks top to bottom: noise type header, drop-downs, settings header,
			// sliders, clamping header, clamping controls.
			var layout = new TableLayout() { Padding = m_table_padding, Spacing = new Size(5, 5),
				Rows =
				{
					noisetype_layout,
					variable_layout,
					settings_text_layout,
					settings_layout,
					clamping_text_layout,
					clamp_layout,
					null
				}
			};

			Content = layout;
		}

		/// <summary>
		/// This handler, like OnUnLoad, is subscribed in the constructor but does nothing.
		/// </summary>
		private void OnLoadComplete(object sender, EventArgs e)
		{
		}

		private void OnUnLoad(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The m_control_hook flag makes this idempotent. The Set* methods call it repeatedly,
		/// sometimes nested, and without the guard each handler could be subscribed more than once
		/// and fire several times per change.
		/// </summary>
		public override void RegisterControlEvents()
		{
			if (!m_control_hook)
			{
				m_noise_type_dd.SelectedIndexChanged += OnNoiseTypeSelectedIndexChanged;
				m_spectral_synthesis_type_dd.SelectedIndexChanged += OnSpectralSynthesisTypeSelectedIndexChanged;

				m_octaves_ud.PropertyChanged += OnOctavesChanged;
				m_frequency_multiplier_ud.PropertyChanged += OnFrequencyChanged;
				m_amplitude_multiplier_ud.PropertyChanged += OnAmplitudeChanged;

				m_min_ud.PropertyChanged += OnMinChanged;
				m_max_ud.PropertyChanged += OnMaxChanged;
				m_gain_ud.PropertyChanged += OnGainChanged;

				m_scale_to_clamp_cb.CheckedChanged += OnScaleToClampChanegd;
				m_invert_cb.CheckedChanged += OnInvertChanged;

				m_control_hook = true;
			}
		}

		/// <summary>
		/// Mirrors RegisterControlEvents; calling it while the handlers are already detached does
		/// nothing.
		/// </summary>
		public override void UnRegisterControlEvents()
		{
			if (m_control_hook)
			{
				m_noise_type_dd.SelectedIndexChanged -= OnNoiseTypeSelectedIndexChanged;
				m_spectral_synthesis_type_dd.SelectedIndexChanged -= OnSpectralSynthesisTypeSelectedIndexChanged;

				m_octaves_ud.PropertyChanged -= OnOctavesChanged;
				m_frequency_multiplier_ud.PropertyChanged -= OnFrequencyChanged;
				m_amplitude_multiplier_ud.PropertyChanged -= OnAmplitudeChanged;

				m_min_ud.PropertyChanged -= OnMinChanged;
				m_max_ud.PropertyChanged -= OnMaxChanged;
				m_gain_ud.PropertyChanged -= OnGainChanged;

				m_scale_to_clamp_cb.CheckedChanged -= OnScaleToClampChanegd;
				m_invert_cb.CheckedChanged -= OnInvertChanged;

				m_control_hook = false;
			}
		}

		/// <summary>
		/// Writes the check box state straight into the view model, without the event priority
		/// switch or undo record that the slider handlers use.
		/// </summary>
		private void OnScaleToClampChanegd(object sender, EventArgs e)
		{
			ViewModel.ScaleToClamp = m_scale_to_clamp_cb.Checked;
		}

		private void OnInvertChanged(object sender, EventArgs e)
		{
			ViewModel.Invert = m_invert_cb.Checked;
		}

		/// <summary>
		/// The slider raises PropertyChanged with three names: "Value", "OnBeginChange" and
		/// "OnEndChanged". ViewPortUpdate sees every one of them first. For example, dragging min
		/// from 0.2 to 0.5 creates the undo record on begin, pushes each intermediate Value into
		/// ViewModel.Min, and disposes the record on end, closing the undo step.
		/// </summary>
		private void OnMinChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Unlike the check box and drop-down handlers, the slider handlers return early when
			// no view model is attached.
			if (ViewModel == null) return;

			ViewPortUpdate(e);
			if (e.PropertyName.CompareTo("Value") == 0)
			{
				// SetEventPriority returns the previous priority. It is restored right after the
				// write so that later events keep the original priority.
				InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.PropertyEvent);
				ViewModel.Min = m_min_ud.Value;
				ViewModel.SetEventPriority(priority);
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_noise_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Noise Texture min clamp changed", 148), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged") && m_noise_undo != null)
			{
				m_noise_undo.Dispose();
			}
		}

		/// <summary>
		/// Same pattern as OnMinChanged, writing ViewModel.Max and labelling the undo step with
		/// string 149.
		/// </summary>
		private void OnMaxChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (ViewModel == null) return;

			ViewPortUpdate(e);
			if (e.PropertyName.CompareTo("Value") == 0)
			{
				InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.PropertyEvent);
				ViewModel.Max = m_max_ud.Value;
				ViewModel.SetEventPriority(priority);
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_noise_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Noise Texture max clamp changed", 149), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged") && m_noise_undo != null)
			{
				m_noise_undo.Dispose();
			}
		}

		/// <summary>
		/// Same pattern as OnMinChanged, writing ViewModel.Gain and labelling the undo step with
		/// string 150.
		/// </summary>
		private void OnGainChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (ViewModel == null) return;

			ViewPortUpdate(e);
			if (e.PropertyName.CompareTo("Value") == 0)
			{
				InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.PropertyEvent);
				ViewModel.Gain = m_gain_ud.Value;
				ViewModel.SetEventPriority(priority);
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_noise_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Noise Texture Gain changed", 150), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged") && m_noise_undo != null)
			{
				m_noise_undo.Dispose();
			}
		}

		/// <summary>
		/// Same pattern as OnMinChanged for octaves (undo label 145). The slider's Decimals of 0
		/// keeps the written value whole.
		/// </summary>
		private void OnOctavesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (ViewModel == null) return;

			ViewPortUpdate(e);
			if (e.PropertyName.CompareTo("Value") == 0)
			{
				InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.PropertyEvent);
				ViewModel.Octaves = m_octaves_ud.Value;
				ViewModel.SetEventPriority(priority);
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_noise_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Noise octaves value changed", 145), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged") && m_noise_undo != null)
			{
				m_noise_undo.Dispose();
			}
		}

		/// <summary>
		/// Same pattern as OnMinChanged, writing ViewModel.Frequency (undo label 146).
		/// </summary>
		private void OnFrequencyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (ViewModel == null) return;

			ViewPortUpdate(e);
			if (e.PropertyName.CompareTo("Value") == 0)
			{
				InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.PropertyEvent);
				ViewModel.Frequency = m_frequency_multiplier_ud.Value;
				ViewModel.SetEventPriority(priority);
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_noise_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Noise Texture Frequency", 146), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged") && m_noise_undo != null)
			{
				m_noise_undo.Dispose();
			}
		}

		/// <summary>
		/// Same pattern as OnMinChanged, writing ViewModel.Amplitude (undo label 147).
		/// </summary>
		private void OnAmplitudeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (ViewModel == null) return;

			ViewPortUpdate(e);
			if (e.PropertyName.CompareTo("Value") == 0)
			{
				InternalRdkViewModel.EventPriority priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.PropertyEvent);
				ViewModel.Amplitude = m_amplitude_multiplier_ud.Value;
				ViewModel.SetEventPriority(priority);
			}
			if (e.PropertyName.Equals("OnBeginChange"))
			{
				m_noise_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Noise Texture Amplitude", 147), ViewModel);
			}
			if (e.PropertyName.Equals("OnEndChanged") && m_noise_undo != null)
			{
				m_noise_undo.Dispose();
			}
		}

		/// <summary>
		/// Any index other than 1, including -1 when nothing is selected, writes fractal sum.
		/// </summary>
		private void OnSpectralSynthesisTypeSelectedIndexChanged(object sender, EventArgs e)
		{
			string type = FS_TEX_NOISE_SPECSYNTH_TYPE_FRACTAL_SUM;
			if (1 == m_spectral_synthesis_type_dd.SelectedIndex) type = FS_TEX_NOISE_SPECSYNTH_TYPE_TURBULENCE;
			ViewModel.SpectralSynthesisType = type;
		}

		/// <summary>
		/// Index 0 and any unmatched index, such as -1, fall through to perlin.
		/// </summary>
		private void OnNoiseTypeSelectedIndexChanged(object sender, EventArgs e)
		{
			string type = FS_TEX_NOISE_TYPE_PERLIN;
			switch (m_noise_type_dd.SelectedIndex)
			{
			case 1: type = FS_TEX_NOISE_TYPE_VALUE_NOISE; break;
			case 2: type = FS_TEX_NOISE_TYPE_PERLIN_PLUS_VALUE; break;
			case 3: type = FS_TEX_NOISE_TYPE_SIMPLEX; break;
			case 4: type = FS_TEX_NOISE_TYPE_SPARSE_CONVOLUTION; break;
			case 5: type = FS_TEX_NOISE_TYPE_LATTICE_CONVOLUTION; break;
			case 6: type = FS_TEX_NOISE_TYPE_WARDS_HERMITE; break;
			case 7: type = FS_TEX_NOISE_TYPE_AALTONEN; break;
			}
			ViewModel.Type = type;
		}

		/// <summary>
		/// After the base handling, DisplayData refreshes every control from the newly active view
		/// model.
		/// </summary>
		public override void OnViewModelActivated(object sender, EventArgs e)
		{
			base.OnViewModelActivated(sender, e);
			DisplayData();
		}

		/// <summary>
		/// A null Min puts the slider into its varies state and leaves its shown value as it was.
		/// Handlers are detached around the write so setting Value does not run OnMinChanged, which
		/// would write back to the view model and call ViewPortUpdate.
		/// </summary>
		private void SetMin()
		{
			UnRegisterControlEvents();
			if (!ViewModel.Min.HasValue)
				m_min_ud.Varies = true;
			else
			{
				m_min_ud.Varies = false;
				m_min_ud.Value = (float)ViewModel.Min;
			}
			RegisterControlEvents();
		}

		/// <summary>
		/// Same as SetMin, for Max and its slider.
		/// </summary>
		private void SetMax()
		{
			UnRegisterControlEvents();
			if (!ViewModel.Max.HasValue)
				m_max_ud.Varies = true;
			else
			{
				m_max_ud.Varies = false;
				m_max_ud.Value = (float)ViewModel.Max;
			}
			RegisterControlEvents();
		}

		/// <summary>
		/// Same as SetMin, for Gain and its slider.
		/// </summary>
		private void SetGain()
		{
			UnRegisterControlEvents();
			if (!ViewModel.Gain.HasValue)
				m_gain_ud.Varies = true;
			else
			{
				m_gain_ud.Varies = false;
				m_gain_ud.Value = (float)ViewModel.Gain;
			}
			RegisterControlEvents();
		}

		/// <summary>
		/// Same as SetMin, for Octaves and its slider.
		/// </summary>
		private void SetOctaves()
		{
			UnRegisterControlEvents();
			if (!ViewModel.Octaves.HasValue)
				m_octaves_ud.Varies = true;
			else
			{
				m_octaves_ud.Varies = false;
				m_octaves_ud.Value = (float)ViewModel.Octaves;
			}
			RegisterControlEvents();
		}

		/// <summary>
		/// Same as SetMin, for Frequency and its slider.
		/// </summary>
		private void SetFrequency()
		{
			UnRegisterControlEvents();
			if (!ViewModel.Frequency.HasValue)
				m_frequency_multiplier_ud.Varies = true;
			else
			{
				m_frequency_multiplier_ud.Varies = false;
				m_frequency_multiplier_ud.Value = (float)ViewModel.Frequency;
			}
			RegisterControlEvents();
		}

		/// <summary>
		/// Same as SetMin, for Amplitude and its slider.
		/// </summary>
		private void SetAmplitude()
		{
			UnRegisterControlEvents();
			if (!ViewModel.Amplitude.HasValue)
				m_amplitude_multiplier_ud.Varies = true;
			else
			{
				m_amplitude_multiplier_ud.Varies = false;
				m_amplitude_multiplier_ud.Value = (float)ViewModel.Amplitude;
			}
			RegisterControlEvents();
		}

		/// <summary>
		/// A null type clears the drop-down selection by setting index -1.
		/// </summary>
		private void SetSpectralSynthesisType()
		{
			UnRegisterControlEvents();
			if (ViewModel.SpectralSynthesisType == null)
				m_spectral_synthesis_type_dd.SelectedIndex = -1;
			else
				SelectSpectralSynthesisType(ViewModel.SpectralSynthesisType);
			RegisterControlEvents();
		}

		/// <summary>
		/// A string matching neither constant also gives index -1, leaving nothing selected.
		/// </summary>
		private void SelectSpectralSynthesisType(string type)
		{
			UnRegisterControlEvents();
			int index = -1;

			if (type == FS_TEX_NOISE_SPECSYNTH_TYPE_FRACTAL_SUM)
				index = 0;
			else if (type == FS_TEX_NOISE_SPECSYNTH_TYPE_TURBULENCE)
				index = 1;

			m_spectral_synthesis_type_dd.SelectedIndex = index;
			RegisterControlEvents();
		}

		/// <summary>
		/// A null type clears the selection. Otherwise SelectNoiseType maps the string to an index.
		/// </summary>
		private void SetNoiseType()
		{
			UnRegisterControlEvents();
			if (ViewModel.Type == null)
				m_noise_type_dd.SelectedIndex = -1;
			else
				SelectNoiseType(ViewModel.Type);
			RegisterControlEvents();
		}

		/// <summary>
		/// When called from SetNoiseType, the handlers are already detached, so this Unregister
		/// does nothing. The Register at the end reattaches them, which makes the outer Register in
		/// SetNoiseType do nothing as well. The index is still set while the handlers are detached.
		/// </summary>
		private void SelectNoiseType(string type)
		{
			UnRegisterControlEvents();
			int index = -1;

			if (type == FS_TEX_NOISE_TYPE_PERLIN) index = 0;
			else if (type == FS_TEX_NOISE_TYPE_VALUE_NOISE) index = 1;
			else if (type == FS_TEX_NOISE_TYPE_PERLIN_PLUS_VALUE) index = 2;
			else if (type == FS_TEX_NOISE_TYPE_SIMPLEX) index = 3;
			else if (type == FS_TEX_NOISE_TYPE_SPARSE_CONVOLUTION) index = 4;
			else if (type == FS_TEX_NOISE_TYPE_LATTICE_CONVOLUTION) index = 5;
			else if (type == FS_TEX_NOISE_TYPE_WARDS_HERMITE) index = 6;
			else if (type == FS_TEX_NOISE_TYPE_AALTONEN) index = 7;

			m_noise_type_dd.SelectedIndex = index;
			RegisterControlEvents();
		}

		/// <summary>
		/// Copies the view model value into the check box while handlers are detached, so
		/// OnScaleToClampChanegd does not fire.
		/// </summary>
		private void SetScaleToClamp()
		{
			UnRegisterControlEvents();
			m_scale_to_clamp_cb.Checked = ViewModel.ScaleToClamp;
			RegisterControlEvents();
		}

		/// <summary>
		/// Same as SetScaleToClamp, for Invert.
		/// </summary>
		private void SetInvert()
		{
			UnRegisterControlEvents();
			m_invert_cb.Checked = ViewModel.Invert;
			RegisterControlEvents();
		}

		/// <summary>
		/// Each known property name refreshes only its own control. Names not listed here reach
		/// only the base handler. The comparison is by string, so the view model's property names
		/// must match these exactly.
		/// </summary>
		public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.ViewModelChanged(sender, e);
			if (e.PropertyName.CompareTo("Type") == 0) SetNoiseType();
			if (e.PropertyName.CompareTo("SpectralSynthesisType") == 0) SetSpectralSynthesisType();
			if (e.PropertyName.CompareTo("Octaves") == 0) SetOctaves();
			if (e.PropertyName.CompareTo("Frequency") == 0) SetFrequency();
			if (e.PropertyName.CompareTo("Amplitude") == 0) SetAmplitude();
			if (e.PropertyName.CompareTo("Min") == 0) SetMin();
			if (e.PropertyName.CompareTo("Max") == 0) SetMax();
			if (e.PropertyName.CompareTo("Gain") == 0) SetGain();
			if (e.PropertyName.CompareTo("ScaleToClamp") == 0) SetScaleToClamp();
			if (e.PropertyName.CompareTo("Invert") == 0) SetInvert();
		}

		/// <summary>
		/// Updates only the two check boxes, reading the CanVary property; the sliders and
		/// drop-downs are not touched here.
		/// </summary>
		public override void CanVaries(bool can)
		{
			m_scale_to_clamp_cb.ThreeState = CanVary;
			m_invert_cb.ThreeState = CanVary;
		}

		/// <summary>
		/// Asks the view model to run its own DisplayData first, then copies every property into
		/// its control. Each Set* detaches the handlers, so this pass writes nothing back to the
		/// view model.
		/// </summary>
		public override void DisplayData()
		{
			ViewModel.DisplayData();
			SetNoiseType();
			SetSpectralSynthesisType();
			SetOctaves();
			SetFrequency();
			SetAmplitude();
			SetMin();
			SetMax();
			SetGain();
			SetScaleToClamp();
			SetInvert();
		}
	}
}
