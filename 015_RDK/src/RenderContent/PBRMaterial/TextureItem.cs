/*
 * Shows one texture file as an Eto row: a drop-down of physically based material parameter names
 * beside a numeric stepper. The constructor stores the file path and document, then builds the
 * layout, fills the list and hooks its selection event. Only after that does it preselect a
 * parameter guessed from the file name, so this first pick also goes through ParamIndexChanged.
 * Each selection change turns the border green for a real parameter, or red for Unset or no
 * selection. It shows the stepper only for Displacement and raises PropertyChanged with the name
 * "ParamIndexChanged".
 */
using Eto.Forms;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace RDK.RenderContent.PBRMaterial
{
internal class TextureItem : Panel, INotifyPropertyChanged
{

    private string m_filename_with_path;
    private DropDown m_param_dd;
    /// <summary>
    /// True while ParamIndexChanged is attached to the drop-down; RegisterControls and
    /// UnregisterControls check it, so the handler is never added or removed twice.
    /// </summary>
    private bool m_control_hook;
    private Rhino.UI.Controls.PanelWithBorder m_border;
    /// <summary>
    /// A new Guid per instance, exposed by Uuid, so two items for the same file can still be told
    /// apart.
    /// </summary>
    private Guid m_uuid;
    private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_stepper;
    private Rhino.RhinoDoc m_doc;

    public event PropertyChangedEventHandler PropertyChanged;
    public int SelectedIndex => m_param_dd.SelectedIndex;
    public double Value => m_stepper.Value;
    public DropDown Control => m_param_dd;
    public Guid Uuid => m_uuid;

    /// <summary>
    /// Index 0 is the Unset entry, so it maps to an empty string instead of its key "Unset"; any
    /// other selection returns its key, which is a PhysicallyBased parameter name.
    /// </summary>
    public string ParamName
    {
        get
        {
            if (m_param_dd.SelectedIndex == 0)
                return "";

            return m_param_dd.SelectedKey;
        }
    }

    public string FileNameWithPath => m_filename_with_path;

    public TextureItem(string filename_with_path, Rhino.RhinoDoc doc)
    {
      m_uuid = Guid.NewGuid();
      m_filename_with_path = filename_with_path;
      m_doc = doc;
      InitializeLayout();
    }

    private void InitializeLayout()
    {
      // Without a document the stepper stays a whole-number field with value 1.0 and minimum 0.
      m_stepper = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true);
      m_stepper.DecimalPlaces = 0;
      m_stepper.Increment = 1.0;
      m_stepper.MinValue = 0.0;
      m_stepper.Value = 1.0;
      m_stepper.EscKeyDeletesValue = false;

      if(m_doc != null)
      {
        var mode = Rhino.UI.DistanceDisplayMode.Decimal;
        // The document's distance display setting comes back as an integer: 2 selects FeetInches,
        // 1 selects Fractional, and any other value selects Decimal.
        var display_mode = UnsafeNativeMethods.CRhinoDocProperties_GetDistanceDisplayMode(m_doc.RuntimeSerialNumber, false);

        switch (display_mode)
        {
          case 2:
            mode = Rhino.UI.DistanceDisplayMode.FeetInches;
          break;
          case 1:
            mode = Rhino.UI.DistanceDisplayMode.Fractional;
          break;
          default:
            mode = Rhino.UI.DistanceDisplayMode.Decimal;
          break;
        }

        m_stepper.SetFormatUnitSystem(m_doc);
          // In feet-inches and fractional modes the stepper formats values with the distance
          // display mode; in decimal mode it uses the document's model precision as its decimal
          // places.
          if (mode == Rhino.UI.DistanceDisplayMode.FeetInches || mode == Rhino.UI.DistanceDisplayMode.Fractional)
          {
            m_stepper.UseDistanceDisplayMode = true;
          }
          else
          {
              m_stepper.DecimalPlaces = m_doc.ModelDistanceDisplayPrecision;
          }
        var units = m_doc.ModelUnits;
        double meters_scale = units.Size(Rhino.LengthUnit.Meters);
        // The starting value is 0.1 divided by meters_scale and then by 100, so with meters_scale
        // 1 it is 0.1 / 1 / 100 = 0.001.
        var value = 0.1 / meters_scale / 100.0;
        m_stepper.Value = value;
      }

      m_param_dd = new DropDown();
      m_border = new Rhino.UI.Controls.PanelWithBorder();
      m_border.BorderColor = Eto.Drawing.Colors.Green;
      m_border.Content = m_param_dd;
      // The bordered drop-down stretches to fill the row while the stepper keeps its own width,
      // and the trailing null row takes the remaining height.
      Content = new TableLayout()
      {
        Spacing = new Eto.Drawing.Size(1,1),
        Rows =
        {
          new TableRow(new TableCell(m_border, true), new TableCell(m_stepper, false)),
          null
        }
      };
      // Items must exist before a key can be selected, and the handler must be registered before
      // TryToFindCorrectTexture, so the preselection sets the border and stepper state.
      FillDropDown();
      RegisterControls();
      TryToFindCorrectTexture();
    }

    private void TryToFindCorrectTexture()
    {
      var file_name = System.IO.Path.GetFileNameWithoutExtension(m_filename_with_path);
      // GuessPBRParamName gets the file name without folder or extension. A non-empty result is
      // selected by key; an empty one selects the Unset entry at index 0.
      var param_name = AddParamCommand.GuessPBRParamName(file_name);

      if (!param_name.Equals(string.Empty))
      {
        m_param_dd.SelectedKey = param_name;
        return;
      }

      m_param_dd.SelectedIndex = 0;
    }

    private void RegisterControls()
    {
      if (!m_control_hook)
      {
        m_param_dd.SelectedIndexChanged += ParamIndexChanged;
        m_control_hook = true;
      }
    }

    private void UnregisterControls()
    {
      if (m_control_hook)
      {
        m_param_dd.SelectedIndexChanged -= ParamIndexChanged;
        m_control_hook = false;
      }
    }

    private void FillDropDown()
    {
      // Unset must stay first, because ParamName and ParamIndexChanged treat index 0 as no
      // parameter. Every other entry shows the localized long name and uses the PhysicallyBased
      // parameter name as its key. That key is what ParamName returns and what the file-name guess
      // selects.
      m_param_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Unset...", 1727), "Unset");
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.BaseColor), Rhino.Render.ParameterNames.PhysicallyBased.BaseColor);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Metallic), Rhino.Render.ParameterNames.PhysicallyBased.Metallic);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Roughness), Rhino.Render.ParameterNames.PhysicallyBased.Roughness);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Subsurface), Rhino.Render.ParameterNames.PhysicallyBased.Subsurface);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.SubsurfaceScatteringColor), Rhino.Render.ParameterNames.PhysicallyBased.SubsurfaceScatteringColor);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius), Rhino.Render.ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Specular), Rhino.Render.ParameterNames.PhysicallyBased.Specular);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.SpecularTint), Rhino.Render.ParameterNames.PhysicallyBased.SpecularTint);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Anisotropic), Rhino.Render.ParameterNames.PhysicallyBased.Anisotropic);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.AnisotropicRotation), Rhino.Render.ParameterNames.PhysicallyBased.AnisotropicRotation);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Sheen), Rhino.Render.ParameterNames.PhysicallyBased.Sheen);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.SheenTint), Rhino.Render.ParameterNames.PhysicallyBased.SheenTint);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Clearcoat), Rhino.Render.ParameterNames.PhysicallyBased.Clearcoat);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatBump), Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatBump);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatRoughness), Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatRoughness);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Opacity), Rhino.Render.ParameterNames.PhysicallyBased.Opacity);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.OpacityIor), Rhino.Render.ParameterNames.PhysicallyBased.OpacityIor);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.OpacityRoughness), Rhino.Render.ParameterNames.PhysicallyBased.OpacityRoughness);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Alpha), Rhino.Render.ParameterNames.PhysicallyBased.Alpha);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Emission), Rhino.Render.ParameterNames.PhysicallyBased.Emission);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Bump), Rhino.Render.ParameterNames.PhysicallyBased.Bump);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.Displacement), Rhino.Render.ParameterNames.PhysicallyBased.Displacement);
      m_param_dd.Items.Add(RdkPBRMaterialSection.GetLocalizedParamNameLong(Rhino.Render.ParameterNames.PhysicallyBased.AmbientOcclusion), Rhino.Render.ParameterNames.PhysicallyBased.AmbientOcclusion);
    }

    private void ParamIndexChanged(object sender, EventArgs e)
    {
      // Index 0 (Unset) and -1 (nothing selected) both give a red border.
      if (m_param_dd.SelectedIndex > 0)
      {
        m_border.BorderColor = Eto.Drawing.Colors.Green;
      }
      else
      {
        m_border.BorderColor = Eto.Drawing.Colors.Red;
      }

      // Only the Displacement parameter shows the stepper; every other choice hides it.
      if(m_param_dd.SelectedKey.Equals(Rhino.Render.ParameterNames.PhysicallyBased.Displacement))
        m_stepper.Visible = true;
      else
        m_stepper.Visible = false;


      // The name is passed explicitly, so listeners receive "ParamIndexChanged" instead of the
      // caller name the attribute would fill in.
      OnPropertyChanged("ParamIndexChanged");
    }

    protected void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
