/*
 * A view model for the basic and display-attribute material editor sections. DisplayData reads the
 * material's parameters into nullable properties. Percent-style values are multiplied by 100 when
 * read, and each setter raises a change notification only when the value really differs.
 * UpdateDataSource writes one named property back to every selected content of the same type,
 * dividing by 100 where needed, and then commits. The IOR menu and IOR lookups go through the same
 * IOR menu data provider.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI;
using RDK.Utilities;
using Eto.Drawing;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  [Guid("21D5BD85-77E5-4B62-9E0B-EE62154D10AD")]
  class RdkCustomMaterialViewModel : RdkSectionViewModel
  {
    /// <summary>
    /// Builds a new menu from the IOR menu data on every read, so callers get a separate instance
    /// each time. Returns null when the provider gives nothing or gives a different type, because
    /// the `as` cast fails in that case.
    /// </summary>
    public RDK.Controls.Menu Menu
    {
      get
      {
        // Cast to RdkIORMenuData to store BuildMenu results from the MenuDataProvider in a RDK menu.
        var iorData = GetData(DataSource.ProviderIds.IORMenuData, true, true) as Rhino.Render.DataSources.RdkIORMenuData;
        if (iorData != null)
        {
          var menu = new RDK.Controls.Menu(null, "", true);
          iorData.BuildMenu(menu);
          return menu;
        }
        return null;
      }
    }

    /// <summary>
    /// The type id starts as the basic material, so the three *Enabled getters report true and
    /// their setters do nothing until the type id is changed.
    /// </summary>
    public RdkCustomMaterialViewModel()
    {
      m_section_type = string.Empty;
      m_type_id = ContentUuids.BasicMaterialType;
    }

    /// <summary>
    /// Asks the IOR provider for the value that belongs to a menu command and writes it into dIOR.
    /// If the provider is unavailable, dIOR keeps whatever the caller passed in, so callers should
    /// set a default first.
    /// </summary>
    public void GetIOR(UInt16 cmd, ref double dIOR)
    {
      Rhino.Render.DataSources.RdkIORMenuData iorData = GetData(DataSource.ProviderIds.IORMenuData, true, true) as Rhino.Render.DataSources.RdkIORMenuData;      
      if (iorData != null)
      {
        iorData.GetIORForCmd(cmd, ref dIOR);
      }
    }

    /// <summary>
    /// Write-only. GetSettingsSectionValues and GetAdvancedSectionValues do not read it.
    /// </summary>
    public string SectionType { set { m_section_type = value; } }
    /// <summary>
    /// Null is a value of its own: null to true, or true to null, counts as a change and raises a
    /// notification.
    /// </summary>
    public bool? SelfIllumination
    {
      get
      {
        return m_self_illumination;
      }
      set
      {
        if (value != m_self_illumination)
        {
          m_self_illumination = value;
          OnPropertyChanged("SelfIllumination");
        }
      }
    }
    public bool? FresnelReflectivity
    {
      get
      {
        return m_fresnel_reflectivity;
      }
      set
      {
        if (value != m_fresnel_reflectivity)
        {
          m_fresnel_reflectivity = value;
          OnPropertyChanged("FresnelReflectivity");
        }
      }
    }
    public bool? AlphaTransparency
    {
      get
      {
        return m_alpha_transparency;
      }
      set
      {
        if (value != m_alpha_transparency)
        {
          m_alpha_transparency = value;
          OnPropertyChanged("AlphaTransparency");
        }
      }
    }

    public bool DiffuseEnabled
    {
      get
      {
        // Always true for the basic material type. Only used by the 'Display Attribute' material type.
        if (m_type_id == ContentUuids.BasicMaterialType)
          return true; 
        return m_diffuse_enabled;
      }
      set
      {
        if (m_type_id == ContentUuids.BasicMaterialType)
          return;
        if (value != m_diffuse_enabled)
        {
          m_diffuse_enabled = value;
          OnPropertyChanged("DiffuseEnabled");
        }        
      }
    }

    public bool TransparencyEnabled
    {
      get
      {
        // Always true for the basic material type. Only used by the 'Display Attribute' material type.
        if (m_type_id == ContentUuids.BasicMaterialType)
          return true;
        return m_transparency_enabled;
      }
      set
      {
        if (m_type_id == ContentUuids.BasicMaterialType)
          return;
        if (value != m_transparency_enabled)
        {
          m_transparency_enabled = value;
          OnPropertyChanged("TransparencyEnabled");
        }
      }
    }

    public bool ReflectivityEnabled
    {
      get
      {
        // Always true for the basic material type. Only used by the 'Display Attribute' material type.
        if (m_type_id == ContentUuids.BasicMaterialType)
          return true;
        return m_reflectivity_enabled;
      }
      set
      {
        if (m_type_id == ContentUuids.BasicMaterialType)
          return;
        if (value != m_reflectivity_enabled)
        {
          m_reflectivity_enabled = value;
          OnPropertyChanged("ReflectivityEnabled");
        }
      }
    }

    public Color? Diffuse
    {
      get
      {
        return m_diffuse;
      }
      set
      {
        if (value != m_diffuse)
        {
          m_diffuse = value;
          OnPropertyChanged("Diffuse");
        }
      }
    }

    public Color? Specular
    {
      get
      {
        return m_specular;
      }
      set
      {
        if (value != m_specular)
        {
          m_specular = value;
          OnPropertyChanged("Specular");
        }
      }
    }

    /// <summary>
    /// Holds the UI scale of 0 to 100, not the stored 0 to 1 parameter.
    /// </summary>
    public double? Shine
    {
      get
      {
        return m_shine;
      }
      set
      {
        // Equals4DigitsPrecision gets rid of rounding discrepancies.
        if (value != null && m_shine != null)
        {
          if (RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_shine))
            return;
        }
        else if (value == m_shine)
          return;
        m_shine = value;
        OnPropertyChanged("Shine");
      }
    }

    public Color? TransparencyColor
    {
      get
      {
        return m_transparency_color;
      }
      set
      {
        if (value != m_transparency_color)
        {
          m_transparency_color = value;
          OnPropertyChanged("TransparencyColor");
        }
      }
    }

    /// <summary>
    /// UI scale of 0 to 100, converted back to 0 to 1 in UpdateDataSource.
    /// </summary>
    public double? Transparency
    {
      get
      {
        return m_transparency;
      }
      set
      {
        // Equals4DigitsPrecision gets rid of rounding discrepancies.
        if (value != null && m_transparency != null)
        {
          if (RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_transparency))
            return;
        }
        else if (value == m_transparency)
          return;
        m_transparency = value;
        OnPropertyChanged("Transparency");
      }
    }

    public Color? ReflectivityColor
    {
      get
      {
        return m_reflectivity_color;
      }
      set
      {
        if (value != m_reflectivity_color)
        {
          m_reflectivity_color = value;
          OnPropertyChanged("ReflectivityColor");
        }
      }
    }

    /// <summary>
    /// UI scale of 0 to 100, converted back to 0 to 1 in UpdateDataSource.
    /// </summary>
    public double? Reflectivity
    {
      get
      {
        return m_reflectivity;
      }
      set
      {
        // Equals4DigitsPrecision gets rid of rounding discrepancies.
        if (value != null && m_reflectivity != null)
        {
          if (RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_reflectivity))
            return;
        }
        else if (value == m_reflectivity)
          return;
        m_reflectivity = value;
        OnPropertyChanged("Reflectivity");
      }
    }

    public Color? Emission
    {
      get
      {
        return m_emission;
      }
      set
      {
        if (value != m_emission)
        {
          m_emission = value;
          OnPropertyChanged("Emission");
        }
      }
    }

    /// <summary>
    /// UI scale of 0 to 100, written back as polish-amount divided by 100.
    /// </summary>
    public double? ReflectionPolish
    {
      get
      {
        return m_reflection_polish;
      }
      set
      {
        // Equals4DigitsPrecision gets rid of rounding discrepancies.
        if (value != null && m_reflection_polish != null)
        {
          if (RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_reflection_polish))
            return;
        }
        else if (value == m_reflection_polish)
          return;
        m_reflection_polish = value;
        OnPropertyChanged("ReflectionPolish");
      }
    }

    /// <summary>
    /// UI scale of 0 to 100, written back as clarity-amount divided by 100.
    /// </summary>
    public double? TransparentClarity
    {
      get
      {
        return m_transparent_clarity;
      }
      set
      {
        // Equals4DigitsPrecision gets rid of rounding discrepancies.
        if (value != null && m_transparent_clarity != null)
        {
          if (RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_transparent_clarity))
            return;
        }
        else if (value == m_transparent_clarity)
          return;
        m_transparent_clarity = value;
        OnPropertyChanged("TransparentClarity");
      }
    }

    /// <summary>
    /// Unlike the other doubles, it is not scaled, so the stored IOR value and the UI value are the
    /// same number.
    /// </summary>
    public double? IOR
    {
      get
      {
        return m_ior;
      }
      set
      {
        // Equals4DigitsPrecision gets rid of rounding discrepancies.
        if (value != null && m_ior != null)
        {
          if (RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_ior))
            return;
        }
        else if (value == m_ior)
          return;
        m_ior = value;
        OnPropertyChanged("IOR");
      }
    }

    protected void GetSettingsSectionValues()
    {
      // Stored values run from 0 to 1 and the UI shows them as 0 to 100, e.g. a stored shine of
      // 0.5 becomes 50. The divide by 100 in UpdateDataSource undoes this.
      double scale = 100;
      Shine = GetValue<double>("shine") * scale;
      Specular = RDK.Utilities.RdkUtilities.ConvertToEtoColor(GetValue<System.Drawing.Color>("specular"), false);
      Diffuse = RDK.Utilities.RdkUtilities.ConvertToEtoColor(GetValue<System.Drawing.Color>("diffuse"), false);
      scale = 100;
      Transparency = GetValue<double>("transparency") * scale;
      TransparencyColor = RDK.Utilities.RdkUtilities.ConvertToEtoColor(GetValue<System.Drawing.Color>("transparency-color"), false);
      scale = 100;
      Reflectivity = GetValue<double>("reflectivity") * scale;
      ReflectivityColor = RDK.Utilities.RdkUtilities.ConvertToEtoColor(GetValue<System.Drawing.Color>("reflectivity-color"), false);
      IOR = GetValue<double>("ior");
      // Only display-attribute materials have override flags. Each enabled flag is the inverse of
      // its override, e.g. override-color true makes DiffuseEnabled false.
      if (m_type_id == ContentUuids.DisplayAttributeMaterialType)
      {
        DiffuseEnabled = !GetValue<bool>("override-color");
        TransparencyEnabled = !GetValue<bool>("override-transparency");
        ReflectivityEnabled = !GetValue<bool>("override-reflectivity");
      }
    }

    /// <summary>
    /// Loads the advanced-section parameters. The booleans and the emission color are copied
    /// straight across; polish and clarity are scaled by 100 as in the settings section.
    /// </summary>
    protected void GetAdvancedSectionValues()
    {
      SelfIllumination = GetValue<bool>("disable-lighting");
      FresnelReflectivity = GetValue<bool>("fresnel-enabled");
      AlphaTransparency = GetValue<bool>("alpha-transparency");
      Emission = RDK.Utilities.RdkUtilities.ConvertToEtoColor(GetValue<System.Drawing.Color>("emission"), false);
      double scale = 100;
      ReflectionPolish = GetValue<double>("polish-amount") * scale;
      scale = 100;
      TransparentClarity = GetValue<double>("clarity-amount") * scale;
    }
    
    public override void DisplayData()
    {
      // Returns early when the data was already loaded in this same broadcast, so a second call
      // does not read the parameters again.
      if (LoadedEarlierInThisBroadcast())
      {
        return;
      }

      // Properties are assigned while control events are unregistered. The finally block registers
      // them again even if a read throws.
      UnRegisterControlEvents();
      try
      {
        GetSettingsSectionValues();
        GetAdvancedSectionValues();
      }
      catch (Exception)
      { }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// memberName must be non-null because ToString is called on it. It is compared exactly and
    /// case-sensitively against each property name. The iterator is taken once and disposed inside
    /// the matching branch.
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      var content_iterator = ContentSelectionForSetParamsWriter;
      Rhino.Render.ContentCollectionIterator it = content_iterator.Iterator();
      // Shine must hold a value here, since reading Value on an empty nullable throws. 50 in the
      // UI is written as 0.5.
      if (memberName.ToString().CompareTo("Shine") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();        
        while (rc != null)
        {
          // Contents of other types in the selection are skipped, so a mixed selection updates
          // only materials whose type matches this view model's type id.
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("shine", (double)Shine.Value / 100.0); // Scale to between 0 and 1.
          rc = it.Next();
        }
        // Commit is called once after the loop, not once per content, so all writes go through in
        // one call.
        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        it?.Dispose(); // Garbage collection
      }
      
      if (memberName.ToString().CompareTo("Transparency") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();        
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("transparency", (double)Transparency.Value / 100.0); // Scale to between 0 and 1.
          rc = it.Next();
        }
        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        it?.Dispose(); // Garbage collection
      }
      if (memberName.ToString().CompareTo("Reflectivity") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();        
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("reflectivity", (double)Reflectivity.Value / 100.0); // Scale to between 0 and 1.
          rc = it.Next();
        }
        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        it?.Dispose(); // Garbage collection
      }
      // IOR, SelfIllumination, FresnelReflectivity and AlphaTransparency writes are wrapped in a
      // named undo step; the scaled values above are not.
      if (memberName.ToString().CompareTo("IOR") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();        
        using (NewUndoHelper(Localization.LocalizeString("IOR changed", 368)))
        {
          // When IOR is null no parameter is set, but Commit still runs inside the undo scope.
          if (IOR != null)
          {            
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
                rc.SetParameter("ior", IOR.Value);
              rc = it.Next();
            }
          }            
          Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        it?.Dispose(); // Garbage collection
      }
      if (memberName.ToString().CompareTo("SelfIllumination") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();
        using (NewUndoHelper(Localization.LocalizeString("Self Illumination changed", 369)))
        {
          // A null flag writes nothing. Only a definite true or false goes to disable-lighting.
          if (SelfIllumination != null)
          {
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
                rc.SetParameter("disable-lighting", SelfIllumination.Value);
              rc = it.Next();
            }
          }
          Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        it?.Dispose(); // Garbage collection
      }
      if (memberName.ToString().CompareTo("FresnelReflectivity") == 0)
      {
        // Here the iterator's first content is fetched inside the undo scope. The write loop is
        // the same as in the other boolean branches.
        using (NewUndoHelper(Localization.LocalizeString("Fresnel Reflectivity changed", 370)))
        {
          Rhino.Render.RenderContent rc = it.First();
          if (FresnelReflectivity != null)
          {
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
                rc.SetParameter("fresnel-enabled", FresnelReflectivity.Value);
              rc = it.Next();
            }
          }
          Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        it?.Dispose(); // Garbage collection
      }
      if (memberName.ToString().CompareTo("AlphaTransparency") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();
        using (NewUndoHelper(Localization.LocalizeString("Alpha Transparency changed", 371)))
        {
          if (AlphaTransparency != null)
          {
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
                rc.SetParameter("alpha-transparency", AlphaTransparency.Value);
              rc = it.Next();
            }
          }
          Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        it?.Dispose(); // Garbage collection
      }
      // ReflectionPolish must hold a value here; 25 in the UI is written as 0.25.
      if (memberName.ToString().CompareTo("ReflectionPolish") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();        
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("polish-amount", (double)ReflectionPolish.Value / 100.0); // Scale to between 0 and 1.
          rc = it.Next();
        }
        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        it?.Dispose(); // Garbage collection
      }
      // TransparentClarity must hold a value here; 80 in the UI is written as 0.8.
      if (memberName.ToString().CompareTo("TransparentClarity") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();        
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("clarity-amount", (double)TransparentClarity.Value / 100.0); // Scale to between 0 and 1.
          rc = it.Next();
        }
        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        it?.Dispose(); // Garbage collection
      }
    }
    /// <summary>
    /// The backing fields start null until DisplayData loads them. Doubles for percentages hold the
    /// 0 to 100 UI scale.
    /// </summary>
    private System.Nullable<double> m_shine;
    private System.Nullable<Color> m_specular;
    private System.Nullable<Color> m_diffuse;
    private System.Nullable<double> m_transparency;
    private System.Nullable<Color> m_transparency_color;
    private System.Nullable<double> m_reflectivity;
    private System.Nullable<Color> m_reflectivity_color;
    private System.Nullable<double> m_ior;
    private System.Nullable<bool> m_self_illumination;
    private System.Nullable<bool> m_fresnel_reflectivity;
    private System.Nullable<bool> m_alpha_transparency;
    private System.Nullable<double> m_reflection_polish;
    private System.Nullable<double> m_transparent_clarity;
    private System.Nullable<Color> m_emission;    

    // Misc.
    private string m_section_type;
    /// <summary>
    /// These start true and are only used for display-attribute materials; for basic materials the
    /// getters return true without reading them.
    /// </summary>
    private bool m_diffuse_enabled = true;
    private bool m_transparency_enabled = true;
    private bool m_reflectivity_enabled = true;
  }
}
