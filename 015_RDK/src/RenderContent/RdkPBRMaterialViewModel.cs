/*
 * Keeps the PBR material panel in step with the selected physically based materials, in both
 * directions. DisplayData reads parameter values from the selection into nullable properties while
 * control events are switched off, so filling the controls does not write back. OnDataChanged and
 * UndoRedoChanged call DisplayData when the selection, an undo step or a relevant parameter
 * changes. Edits go the other way through UpdateDataSource and the WriteParam overloads, which
 * walk ContentSelectionForSetParamsWriter, touch only contents whose type id matches m_type_id,
 * and then Commit. StashParamGroup and RestoreParamGroup save a group's values into a per-material
 * string parameter and later bring them back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Eto.Forms;
using Eto.Drawing;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using RDK.Controls;
using RDK.Utilities;
using Rhino.Render.DataSources;

namespace RDK.RenderContent
{
  using RenderContent = Rhino.Render.RenderContent;

  /// <summary>
  /// Each displayed value is nullable. DisplayData sets Metallic to null when the stored number is
  /// neither 1 nor 0 within three digits. The other properties take whatever GetValue returns,
  /// including null.
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("3B499A7C-9B53-4C1B-84D9-449BEC0ABF42")]
  class RdkPBRMaterialViewModel: RdkSectionViewModel
  {
    #region Variables & Properties

    string m_add_param_group;
    string m_remove_param_group;
    List<string> m_add_param_list;

    Dictionary<string, string> m_file_list;
    bool? m_metallic = null;
    double? m_metallic_numeric_value = null;
    /// <summary>
    /// The *_old fields hold the last value for which a change event was raised. The numeric
    /// setters compare new values against these fields, not against the current value.
    /// </summary>
    double? m_metallic_numeric_value_old = null;
    double? m_roughness = null;
    double? m_roughness_old = null;
    double? m_opacity = null;
    double? m_opacity_old = null;
    double? m_opacity_ior = null;
    double? m_opacity_ior_old = null;
    RenderContentCollection m_render_content_collection = null;
    /// <summary>
    /// Visibility flags for each UI parameter group. DisplayData fills them directly, bypassing the
    /// setters, so loading never writes them back to the contents.
    /// </summary>
    bool? m_show_basic_metal_rough_ui = null;
    bool? m_show_subsurface_ui = null;
    bool? m_show_specularity_ui = null;
    bool? m_show_anisotropy_ui = null;
    bool? m_show_sheen_ui = null;
    bool? m_show_clearcoat_ui = null;
    bool? m_show_opacity_ui = null;
    bool? m_show_emission_ui = null;
    bool? m_show_bump_displacement_ui = null;
    bool? m_show_ambient_ooclusion_ui = null;
    /// <summary>
    /// True only while a DisplayData call started by a selection or undo change is running. The
    /// RenderContentCollection setter raises its change event only during that time.
    /// </summary>
    bool bUpdateSelection;
    bool m_use_default_values = true;

    public bool UseDefaultValues
    {
      get { return m_use_default_values; }
      set { m_use_default_values = value; }
    }

    /// <summary>
    /// Fixed parameter name that WriteParamDefault matches and writes for the emission multiplier
    /// default.
    /// </summary>
    public static string EmissionMultiplierParamName
    {
      get { return "emission-multiplier"; }
    }

    /// <summary>
    /// Fixed parameter name that WriteParamDefault matches and writes for the alpha transparency
    /// default.
    /// </summary>
    public static string AlphTransparencyParamName
    {
      get { return "alpha-transparency"; }
    }

    public RDK.Controls.Menu Menu
    {
      get
      {
        // A new menu tree is built on every read. The result is null when the IOR menu data
        // provider yields nothing of type RdkIORMenuData.
        RdkIORMenuData ior_menus = GetData(ProviderIds.IORMenuData, true, true) as RdkIORMenuData;

        if (ior_menus != null)
        {
          RDK.Controls.Menu main_menu = new RDK.Controls.Menu(null, "", true);
          ior_menus.BuildMenu(main_menu);

          return main_menu;
        }
        return null;
      }
    }

    public RenderContentCollection RenderContentCollection
    {
      get
      {
        return m_render_content_collection;
      }
      set
      {
        // Assigning null when the field is already null does nothing. Any other assignment is
        // stored, but the change event fires only while bUpdateSelection is set, that is, during
        // selection or undo refreshes.
        if (m_render_content_collection == null && value == null)
          return;

        m_render_content_collection = value;
        if (bUpdateSelection)
          OnPropertyChanged("RenderContentCollection");
      }
    }



    public string AddParamGroup
    {
      get { return m_add_param_group; }
      set
      {
        // The base-class flag m_model_to_viewmodel_update is true only while the change event is
        // raised and is reset right after.
        m_model_to_viewmodel_update = true;
        m_add_param_group = value;
        OnPropertyChanged("AddParamGroup");
        m_model_to_viewmodel_update = false;
      }
    }

    public string RemoveParamGroup
    {
      get { return m_remove_param_group; }
      set
      {
        // Same flag bracketing around the change event as AddParamGroup.
        m_model_to_viewmodel_update = true;
        m_remove_param_group = value;
        OnPropertyChanged("RemoveParamGroup");
        m_model_to_viewmodel_update = false;
      }
    }

    public Dictionary<string, string> FileList
    {
      get { return m_file_list; }
      set
      {
        // Only the reference is stored. No change event is raised, so bound controls are not told
        // about a new dictionary.
        if (value != m_file_list)
        {
          m_file_list = value;
        }
      }
    }

    public List<string> AddParamList
    {
      get { return m_add_param_list; }
      set
      {
        // A different list instance raises the event with the same flag bracketing as
        // AddParamGroup. Assigning the same instance does nothing, even if its contents changed.
        if (value != m_add_param_list)
        {
          m_model_to_viewmodel_update = true;
          m_add_param_list = value;
          OnPropertyChanged("AddParamList");
          m_model_to_viewmodel_update = false;
        }
      }
    }

    public bool? ShowBasicMetalRoughUI
    {
      get { return m_show_basic_metal_rough_ui; }
      set
      {
        // A different value is stored, written to every content in the current collection through
        // WriteUIParam (one lookup commit per content), and then announced. Setting null stores
        // null but writes nothing to the contents.
        if (value != m_show_basic_metal_rough_ui)
        {
          m_show_basic_metal_rough_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowBasicMetalRoughUI != null) WriteUIParam(content, UIParamGroup.BasicMetalRough, ShowBasicMetalRoughUI.Value);
          }
          OnPropertyChanged("ShowBasicMetalRoughUI");
        }
      }
    }

    public bool? ShowSubsurfaceUI
    {
      get { return m_show_subsurface_ui; }
      set
      {
        // Same write-through pattern as ShowBasicMetalRoughUI, applied to the subsurface group.
        if (value != m_show_subsurface_ui)
        {
          m_show_subsurface_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowSubsurfaceUI != null) WriteUIParam(content, UIParamGroup.Subsurface, ShowSubsurfaceUI.Value);
          }
          OnPropertyChanged("ShowSubsurfaceUI");
        }
      }
    }

    public bool? ShowSpecularityUI
    {
      get { return m_show_specularity_ui; }
      set
      {
        if (value != m_show_specularity_ui)
        {
          m_show_specularity_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowSpecularityUI != null) WriteUIParam(content, UIParamGroup.Specularity, ShowSpecularityUI.Value);
          }
          OnPropertyChanged("ShowSpecularityUI");
        }
      }
    }

    public bool? ShowAnisotropyUI
    {
      get { return m_show_anisotropy_ui; }
      set
      {
        // Same write-through pattern as ShowBasicMetalRoughUI, applied to the anisotropy group.
        if (value != m_show_anisotropy_ui)
        {
          m_show_anisotropy_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowAnisotropyUI != null) WriteUIParam(content, UIParamGroup.Anisotropy, ShowAnisotropyUI.Value);
          }
          OnPropertyChanged("ShowAnisotropyUI");
        }
      }
    }

    public bool? ShowSheenUI
    {
      get { return m_show_sheen_ui; }
      set
      {
        if (value != m_show_sheen_ui)
        {
          m_show_sheen_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowSheenUI != null) WriteUIParam(content, UIParamGroup.Sheen, ShowSheenUI.Value);
          }
          OnPropertyChanged("ShowSheenUI");
        }
      }
    }

    public bool? ShowClearcoatUI
    {
      get { return m_show_clearcoat_ui; }
      set
      {
        if (value != m_show_clearcoat_ui)
        {
          m_show_clearcoat_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowClearcoatUI != null) WriteUIParam(content, UIParamGroup.Clearcoat, ShowClearcoatUI.Value);
          }
          OnPropertyChanged("ShowClearcoatUI");
        }
      }
    }

    public bool? ShowOpacityUI
    {
      get { return m_show_opacity_ui; }
      set
      {
        // Same write-through pattern as ShowBasicMetalRoughUI, applied to the opacity group.
        if (value != m_show_opacity_ui)
        {
          m_show_opacity_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowOpacityUI != null) WriteUIParam(content, UIParamGroup.Opacity, ShowOpacityUI.Value);
          }
          OnPropertyChanged("ShowOpacityUI");
        }
      }
    }

    public bool? ShowEmissionUI
    {
      get { return m_show_emission_ui; }
      set
      {
        if (value != m_show_emission_ui)
        {
          m_show_emission_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowEmissionUI != null) WriteUIParam(content, UIParamGroup.Emission, ShowEmissionUI.Value);
          }
          OnPropertyChanged("ShowEmissionUI");
        }
      }
    }

    public bool? ShowBumpDisplacementUI
    {
      get { return m_show_bump_displacement_ui; }
      set
      {
        if (value != m_show_bump_displacement_ui)
        {
          m_show_bump_displacement_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowBumpDisplacementUI != null) WriteUIParam(content, UIParamGroup.BumpDisplacement, ShowBumpDisplacementUI.Value);
          }
          OnPropertyChanged("ShowBumpDisplacementUI");
        }
      }
    }

    public bool? ShowAmbientOcclusionUI
    {
      get { return m_show_ambient_ooclusion_ui; }
      set
      {
        // Same write-through pattern as ShowBasicMetalRoughUI, applied to the ambient occlusion
        // group.
        if (value != m_show_ambient_ooclusion_ui)
        {
          m_show_ambient_ooclusion_ui = value;
          foreach (RenderContent content in m_render_content_collection)
          {
            if (ShowAmbientOcclusionUI != null) WriteUIParam(content, UIParamGroup.AmbientOcclusion, ShowAmbientOcclusionUI.Value);
          }
          OnPropertyChanged("ShowAmbientOcclusionUI");
        }
      }
    }

    public bool? Metallic
    {
      get { return m_metallic; }
      set
      {
        // Nullable values are compared directly, so any switch among true, false and null raises
        // the event. UpdateDataSource then writes 1.0 for true, 0.0 for false and nothing for
        // null.
        if (value != m_metallic)
        {
          m_metallic = value;
          OnPropertyChanged("Metallic");
        }
      }
    }

    public double? MetallicNumeric
    {
      get { return m_metallic_numeric_value; }
      set
      {
        // When both the new value and the last raised value are present, the change is dropped if
        // Equals4DigitPrecision reports them equal. For example, with old 0.5, a new 0.5 does
        // nothing, while 0.6 is stored, raised and becomes the new old value. A null on either
        // side always stores and raises.
        if (value != null && m_metallic_numeric_value_old != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_metallic_numeric_value_old))
          {
            m_metallic_numeric_value = value;
            OnPropertyChanged("MetallicNumeric");
            m_metallic_numeric_value_old = m_metallic_numeric_value;
          }
        }
        else
        {
          m_metallic_numeric_value = value;
          OnPropertyChanged("MetallicNumeric");
          m_metallic_numeric_value_old = m_metallic_numeric_value;
        }
      }
    }

    public double? Roughness
    {
      get { return m_roughness; }
      set
      {
        // Same deduplication as MetallicNumeric. Both m_roughness and m_roughness_old change only
        // when an event fires, so small steps that are each judged equal to the last raised value
        // leave the property where it was.
        if (value != null && m_roughness_old != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_roughness_old))
          {
            m_roughness = value;
            OnPropertyChanged("Roughness");
            m_roughness_old = m_roughness;
          }
        }
        else
        {
          m_roughness = value;
          OnPropertyChanged("Roughness");
          m_roughness_old = m_roughness;
        }
      }
    }

    public double? Opacity
    {
      get { return m_opacity; }
      set
      {
        // This value is a percentage, because DisplayData multiplies the stored fraction by 100.
        // The four-digit comparison therefore runs on the percent scale.
        if (value != null && m_opacity_old != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_opacity_old))
          {
            m_opacity = value;
            OnPropertyChanged("Opacity");
            m_opacity_old = m_opacity;
          }
        }
        else
        {
          m_opacity = value;
          OnPropertyChanged("Opacity");
          m_opacity_old = m_opacity;
        }

      }
    }

    public double? OpacityIOR
    {
      get { return m_opacity_ior; }
      set
      {
        // Same deduplication as MetallicNumeric, applied to the raw index-of-refraction value.
        if (value != null && m_opacity_ior_old != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_opacity_ior_old))
          {
            m_opacity_ior = value;
            OnPropertyChanged("OpacityIOR");
            m_opacity_ior_old = m_opacity_ior;
          }
        }
        else
        {
          m_opacity_ior = value;
          OnPropertyChanged("OpacityIOR");
          m_opacity_ior_old = m_opacity_ior;
        }
      }
    }
    #endregion

    #region Methods

    public RdkPBRMaterialViewModel()
    {
      // Fixes the content type this model writes to. Every write loop skips selected contents of
      // any other type.
      m_type_id = ContentUuids.PhysicallyBasedMaterialType;
    }

    public void GetIOR(ushort cmd, ref double dIOR)
    {
      // If no IOR menu data is available, dIOR keeps the value the caller passed in.
      RdkIORMenuData ior_menus = GetData(ProviderIds.IORMenuData, true, true) as RdkIORMenuData;
      if (ior_menus != null)
      {
        ior_menus.GetIORForCmd(cmd, ref dIOR);
      }
    }

    public override void OnDataChanged(object sender, EventInfoArgs args)
    {

      // make sure something changed and some material is selected
      // Update PBR Material panel if PBR Material is selected in the Material Preview
      if (args.DataType == ProviderIds.ContentParam)
      {
        // Among parameter events, only the ParentPreChangeListItem type can trigger a refresh
        // here.
        using (ContentParamEventInfo content_param_info = new ContentParamEventInfo(args.EventInfoPtr))
        {
          if (content_param_info == null) { DisplayData(); return; }

          RenderContent content = content_param_info.Content();

          if (content_param_info.Type() == ContentParamEventInfo.Types.ParentPreChangeListItem)
          {
            //we have to iretare collection because of linked backed mateiral parent item which is need to be updated
            RenderContentCollection collection = RenderContentCollectionReader;

            if ((content != null) && (collection != null))
            {
              // Linear search by Id through the reader collection. The first match refreshes once
              // and stops, and changes to contents outside the collection are ignored.
              foreach (RenderContent CC in collection)
              {
                if (CC.Id.Equals(content.Id))
                {

                  DisplayData();

                  break;
                }
              }
            }
          }
        }
      }

      // Selection and undo changes always refresh, with bUpdateSelection on so that the
      // RenderContentCollection setter raises its event.
      if (args.DataType == ProviderIds.ContentSelection || args.DataType == ProviderIds.Undo)
      {
        bUpdateSelection = true;
        DisplayData();
        bUpdateSelection = false;
      }

    }

    public override void UndoRedoChanged(object sender, RenderPropertyChangedEvent e)
    {
      // Refreshes only when RhinoApp.InvokeRequired is false. A notification that would need
      // marshalling to the UI thread is ignored, not queued.
      if (RhinoApp.InvokeRequired == false)
      {
        bUpdateSelection = true;
        DisplayData();
        bUpdateSelection = false;
      }
    }

    public override void DisplayData()
    {
      // Returns before touching anything when LoadedEarlierInThisBroadcast is true. Control events
      // stay registered in that case.
      if (LoadedEarlierInThisBroadcast())
        return;

      // Turn off control events before updating the controls, because we don't want the changed controls
      //  to update RenderContent.
      UnRegisterControlEvents();

      // An exception from any read ends the load silently. Values already assigned stay, and the
      // finally block still re-registers control events.
      try
      {
        double? metallic = GetValue<double>(ParameterNames.PhysicallyBased.Metallic, false, "", true);
        // Maps the number to the tri-state Metallic value: 1.0 gives true, 0.0 gives false, and
        // anything else, such as 0.4, gives null. When the read itself returns null, Metallic
        // keeps its previous value.
        if (metallic != null)
        {
          if (metallic.Value.Equals3DigitPrecision(1.0))
            Metallic = true;
          else if (metallic.Value.Equals3DigitPrecision(0.0))
            Metallic = false;
          else
            Metallic = null;
        }
        // MetallicNumeric receives the raw number, including null and the intermediate values that
        // Metallic shows as null.
        MetallicNumeric = metallic;

        double? roughness = GetValue<double>(ParameterNames.PhysicallyBased.Roughness, false, "", true);
        if (roughness != null)
          Roughness = (double)roughness;
        else
          Roughness = roughness;

        double? opacity = GetValue<double>(ParameterNames.PhysicallyBased.Opacity, false, "", true);
        // Stored opacity is a fraction shown as a percentage, so 0.25 becomes 25. UpdateDataSource
        // divides by 100 on the way back.
        if (opacity != null)
          Opacity = ((double)opacity) * 100;
        else
          Opacity = opacity;

        double? ior = GetValue<double>(ParameterNames.PhysicallyBased.OpacityIor, false, "", true);
        if (ior != null)
          OpacityIOR = (double)ior;
        else
          OpacityIOR = ior;

        // Assigned to the fields, not the properties, so these loads neither write back through
        // WriteUIParam nor raise change events.
        m_show_basic_metal_rough_ui = GetValue<bool>(UIParamGroup.BasicMetalRough, false, "", true);
        m_show_subsurface_ui = GetValue<bool>(UIParamGroup.Subsurface, false, "", true);
        m_show_specularity_ui = GetValue<bool>(UIParamGroup.Specularity, false, "", true);
        m_show_anisotropy_ui = GetValue<bool>(UIParamGroup.Anisotropy, false, "", true);
        m_show_sheen_ui = GetValue<bool>(UIParamGroup.Sheen, false, "", true);
        m_show_clearcoat_ui = GetValue<bool>(UIParamGroup.Clearcoat, false, "", true);
        m_show_opacity_ui = GetValue<bool>(UIParamGroup.Opacity, false, "", true);
        m_show_emission_ui = GetValue<bool>(UIParamGroup.Emission, false, "", true);
        m_show_bump_displacement_ui = GetValue<bool>(UIParamGroup.BumpDisplacement, false, "", true);
        m_show_ambient_ooclusion_ui = GetValue<bool>(UIParamGroup.AmbientOcclusion, false, "", true);

        // Goes through the property so that a selection or undo refresh raises its event. A null
        // reader leaves the previous collection in place.
        RenderContentCollection collections = RenderContentCollectionSelectionReader;
        if (collections != null)
          RenderContentCollection = collections;
      }
      catch { return; }
      finally
      {
        // Restore control events before returning.
        RegisterControlEvents();
      }
    }

    public double? GetParam(string param)
    {
      // Uses the same GetValue call as DisplayData, so callers get the same nullable result the
      // panel shows.
      return GetValue<double>(param, false, "", true);
    }

    public bool? GetParamBool(string param)
    {
      return GetValue<bool>(param, false, "", true);
    }

    /// <summary>
    /// Stores the current values of the group's parameters on every selected PBR material under the
    /// group's saved-values marker and switches off the child slots of those parameters.
    /// </summary>
    public void StashParamGroup(string group_param, List<string> pbr_params)
    {
      // A group without a saved-values parameter name, or a null list, leaves everything
      // untouched.
      string saved_param = UIParamGroup.SavedFromGroup(group_param);
      if (saved_param == null || pbr_params == null)
        return;

      RenderContentCollection collection = RenderContentCollectionReader;
      if (collection == null)
        return;

      // Serialize first, mutate after, so enumeration never runs
      // against a collection that's being touched.
      Dictionary<Guid, string> stashes = new Dictionary<Guid, string>();
      using (ContentCollectionIterator iterator = collection.Iterator())
      {
        RenderContent content = iterator.First();
        while (content != null)
        {
          // Only PBR contents are stashed. Each Id maps to its whole group serialized into one
          // string, which can be empty.
          if (content.TypeId.Equals(m_type_id))
            stashes[content.Id] = SerializeParamGroup(content, pbr_params);
          content = iterator.Next();
        }
      }
      // With no PBR material selected, there is nothing to store or commit.
      if (stashes.Count < 1)
        return;

      // Writes go to the lookup writer's copies, found by Id, not to the reader contents iterated
      // above.
      RdkContentLookup lookup = RenderContentLookupWriter;
      if (lookup == null)
        return;

      foreach (KeyValuePair<Guid, string> pair in stashes)
      {
        RenderContent content = lookup.LookUpContent(pair.Key);
        if (content != null)
        {
          // Overwrites any earlier stash for this group; nothing is merged.
          content.SetParameter(saved_param, pair.Value);

          // Switch off the child slots of the group's parameters.
          foreach (string param in pbr_params)
          {
            if (content.FindChild(param) != null)
              content.SetChildSlotOn(param, false, RenderContent.ChangeContexts.UI);
          }
        }
      }

      // One commit covers all contents. Control events are off around it, as in WriteUIParam.
      UnRegisterControlEvents();
      Commit(ProviderIds.ContentLookup);
      RegisterControlEvents();
    }

    /// <summary>
    /// Restores the group's parameters from the values stored by StashParamGroup and clears the
    /// saved-values marker. Returns false if nothing was stored.
    /// </summary>
    public bool RestoreParamGroup(string group_param, List<string> pbr_params)
    {
      // Same guards as StashParamGroup, except that here each early exit reports false.
      string saved_param = UIParamGroup.SavedFromGroup(group_param);
      if (saved_param == null || pbr_params == null)
        return false;

      RenderContentCollection collection = RenderContentCollectionReader;
      if (collection == null)
        return false;

      // Collect before mutating (iterator/collection do not survive interleaved writes).
      Dictionary<Guid, string> stashes = new Dictionary<Guid, string>();
      using (ContentCollectionIterator iterator = collection.Iterator())
      {
        RenderContent content = iterator.First();
        while (content != null)
        {
          if (content.TypeId.Equals(m_type_id))
          {
            // Convert.ToString turns a missing parameter into an empty string. Empty markers count
            // as nothing stored, so a marker cleared below, or an empty stash written by
            // StashParamGroup, yields no entry.
            string stash = Convert.ToString(content.GetParameter(saved_param));
            if (!string.IsNullOrEmpty(stash))
              stashes[content.Id] = stash;
          }
          content = iterator.Next();
        }
      }
      // Returns false when no selected PBR material carries a stash, so callers can tell that
      // nothing was restored.
      if (stashes.Count < 1)
        return false;

      RdkContentLookup lookup = RenderContentLookupWriter;
      if (lookup == null)
        return false;

      foreach (KeyValuePair<Guid, string> pair in stashes)
      {
        RenderContent content = lookup.LookUpContent(pair.Key);
        if (content != null)
        {
          // Unknown or malformed entries are skipped; the marker is cleared regardless.
          DeserializeParamGroup(content, pair.Value, pbr_params);
          // Setting the marker to an empty string makes a second restore return false until the
          // group is stashed again.
          content.SetParameter(saved_param, "");
        }
      }

      UnRegisterControlEvents();
      Commit(ProviderIds.ContentLookup);
      RegisterControlEvents();
      return true;
    }

    // Color params are stored as four components; everything else as doubles.
    private static readonly string[] StashColorParams =
    {
      ParameterNames.PhysicallyBased.BaseColor,
      ParameterNames.PhysicallyBased.SubsurfaceScatteringColor,
      ParameterNames.PhysicallyBased.Emission,
      ParameterNames.PhysicallyBased.Bump,
      ParameterNames.PhysicallyBased.ClearcoatBump
    };

    /// <summary>
    /// Serializes the group's params, scalars AND child slot states, into one string: repeated "param=kind:value" entries
    /// separated by ';', kinds c (color: r,g,b,a), d (double, round-trip), o (child enabled 1/0).
    /// A param with neither a value nor a child is omitted.
    /// </summary>
    private static string SerializeParamGroup(RenderContent content, List<string> pbr_params)
    {
      // For a color param "a" with an enabled child slot and a double param "b" of 0.5 without a
      // child, the result is "a=c:1,0.5,0,1;a=o:1;b=d:0.5". A param can produce up to two entries,
      // one for its value and one for its slot.
      StringBuilder sb = new StringBuilder();
      foreach (string param in pbr_params)
      {
        // Membership in StashColorParams, not the stored value's type, decides between color and
        // double. A listed param whose field cannot be read as Color4f writes no value entry.
        if (Array.IndexOf(StashColorParams, param) >= 0)
        {
          if (content.Fields.TryGetValue(param, out Rhino.Display.Color4f color))
            AppendStashEntry(sb, param, 'c', string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
                                                           color.R, color.G, color.B, color.A));
        }
        else
        {
          object scalar = content.GetParameter(param);
          if (scalar != null)
            AppendStashEntry(sb, param, 'd', Convert.ToDouble(scalar).ToString("R", CultureInfo.InvariantCulture));
        }

        // Slot state is recorded only when the content has a child in that slot, so restore never
        // switches on a slot that did not exist.
        if (content.FindChild(param) != null)
          AppendStashEntry(sb, param, 'o', content.ChildSlotOn(param) ? "1" : "0");
      }
      return sb.ToString();
    }

    private static void AppendStashEntry(StringBuilder sb, string pbr_param, char kind, string value)
    {
      // The separator goes only between entries, so a group with nothing to record serializes to
      // an empty string.
      if (sb.Length > 0) sb.Append(';');
      sb.Append(pbr_param).Append('=').Append(kind).Append(':').Append(value);
    }

    /// <summary>
    /// Restores a serialized group from SerializeParamGroup's format. Entries whose param isn't part of this group
    /// or that can't be parsed are skipped.
    /// </summary>
    private static void DeserializeParamGroup(RenderContent content, string stash, List<string> pbr_params)
    {
      CultureInfo inv = CultureInfo.InvariantCulture;
      foreach (string entry in stash.Split(';'))
      {
        int eq = entry.IndexOf('=');
        // Each entry must have the form name=k:value. A value of eq below 1 rejects entries
        // without '=' or with an empty name, and the length check plus entry[eq + 2] == ':'
        // requires one kind character and a colon. For "b=d:0.5", eq is 1, kind is 'd' and value
        // is "0.5".
        if (eq < 1 || entry.Length < eq + 3 || entry[eq + 2] != ':')
          continue;

        string param = entry.Substring(0, eq);
        char kind = entry[eq + 1];
        string value = entry.Substring(eq + 3);
        // Entries for params outside the caller's list are skipped, so restoring with a smaller
        // list restores only the overlap.
        if (!pbr_params.Contains(param))
          continue;

        if (kind == 'c')
        {
          string[] rgba = value.Split(',');
          // A color needs exactly four comma-separated invariant-culture floats. Any parse failure
          // skips the entry and leaves the parameter as it was.
          if (rgba.Length == 4 &&
              float.TryParse(rgba[0], NumberStyles.Float, inv, out float r) &&
              float.TryParse(rgba[1], NumberStyles.Float, inv, out float g) &&
              float.TryParse(rgba[2], NumberStyles.Float, inv, out float b) &&
              float.TryParse(rgba[3], NumberStyles.Float, inv, out float a))
          {
            content.SetParameter(param, new Rhino.Display.Color4f(r, g, b, a));
          }
        }
        else if (kind == 'd')
        {
          if (double.TryParse(value, NumberStyles.Float, inv, out double d))
            content.SetParameter(param, d);
        }
        else if (kind == 'o' && content.FindChild(param) != null)
        {
          // Applied only if the content still has a child in that slot. Only "1" switches the slot
          // on; any other text switches it off.
          content.SetChildSlotOn(param, value.Equals("1"), RenderContent.ChangeContexts.UI);
        }
      }
    }

    public void WriteParamDefault(string param)
    {
      // Compares param against each known PBR name in turn and writes that name's default to every
      // selected PBR material. An unknown name writes nothing. Calls that pass false, true get no
      // unit conversion and an undo record; shorter calls go to whichever overload fits the
      // default's type.
      if (param.Equals(ParameterNames.PhysicallyBased.BaseColor))
        WriteParam(ParameterNames.PhysicallyBased.BaseColor, PBRMaterialDefaultValues.BaseColor);

      if (param.Equals(ParameterNames.PhysicallyBased.Subsurface))
        WriteParam(ParameterNames.PhysicallyBased.Subsurface, PBRMaterialDefaultValues.Subsurface, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
        WriteParam(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, PBRMaterialDefaultValues.SubsurfaceScatteringRadius, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.Metallic))
        WriteParam(ParameterNames.PhysicallyBased.Metallic, PBRMaterialDefaultValues.Metallic, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.Specular))
        WriteParam(ParameterNames.PhysicallyBased.Specular, PBRMaterialDefaultValues.Specular, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.SpecularTint))
        WriteParam(ParameterNames.PhysicallyBased.SpecularTint, PBRMaterialDefaultValues.SpecularTint, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.Roughness))
        WriteParam(ParameterNames.PhysicallyBased.Roughness, PBRMaterialDefaultValues.Roughness, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.Anisotropic))
        WriteParam(ParameterNames.PhysicallyBased.Anisotropic, PBRMaterialDefaultValues.Anisotropic, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation))
        WriteParam(ParameterNames.PhysicallyBased.AnisotropicRotation, PBRMaterialDefaultValues.AnisotropicRotation, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.Sheen))
        WriteParam(ParameterNames.PhysicallyBased.Sheen, PBRMaterialDefaultValues.Sheen, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.SheenTint))
        WriteParam(ParameterNames.PhysicallyBased.SheenTint, PBRMaterialDefaultValues.SheenTint, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.Clearcoat))
        WriteParam(ParameterNames.PhysicallyBased.Clearcoat, PBRMaterialDefaultValues.Clearcoat, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
        WriteParam(ParameterNames.PhysicallyBased.ClearcoatRoughness, PBRMaterialDefaultValues.ClearcoatRoughness, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.OpacityIor))
        WriteParam(ParameterNames.PhysicallyBased.OpacityIor, PBRMaterialDefaultValues.OpacityIor, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.OpacityRoughness))
        WriteParam(ParameterNames.PhysicallyBased.OpacityRoughness, PBRMaterialDefaultValues.OpacityRoughness, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor))
        WriteParam(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, PBRMaterialDefaultValues.SubsurfaceScatteringColor);
      if (param.Equals(ParameterNames.PhysicallyBased.Emission))
        WriteParam(ParameterNames.PhysicallyBased.Emission, PBRMaterialDefaultValues.Emission);
      if (param.Equals(EmissionMultiplierParamName))
        WriteParam(EmissionMultiplierParamName, PBRMaterialDefaultValues.EmissionMultiplier, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion))
        WriteParam(ParameterNames.PhysicallyBased.AmbientOcclusion, PBRMaterialDefaultValues.AmbientOcclusion, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.Bump))
        WriteParam(ParameterNames.PhysicallyBased.Bump, PBRMaterialDefaultValues.Bump);
      if (param.Equals(ParameterNames.PhysicallyBased.Displacement))
        WriteParam(ParameterNames.PhysicallyBased.Displacement, PBRMaterialDefaultValues.Displacement, false, true);
      if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        WriteParam(ParameterNames.PhysicallyBased.ClearcoatBump, PBRMaterialDefaultValues.ClearcoatBump);
      if (param.Equals(AlphTransparencyParamName))
        WriteParam(AlphTransparencyParamName, PBRMaterialDefaultValues.AlphaTransparency);
      if (param.Equals(ParameterNames.PhysicallyBased.Alpha))
        WriteParam(ParameterNames.PhysicallyBased.Alpha, PBRMaterialDefaultValues.Alpha, false, true);

    }

    public void WriteParam(string param, bool value)
    {
      // A null name, or a missing selection writer or iterator, returns before any undo record is
      // opened.
      if (param == null)
        return;

      RenderContentCollection collection = ContentSelectionForSetParamsWriter;
      if (collection == null)
        return;
      ContentCollectionIterator iterator = collection.Iterator();
      if (iterator == null)
        return;

      RenderContent content = iterator.First();
      // One undo record covers the writes to all selected PBR contents and the commit.
      using (NewUndoHelper(string.Format(Rhino.UI.Localization.LocalizeString("PBR Material {0} change", 2265), param)))
      {
        while (content != null)
        {
          // Contents of other types in the selection are left untouched.
          if (content.TypeId.Equals(m_type_id))
            content.SetParameter(param, value);
          content = iterator.Next();
        }
        if (iterator != null)
          iterator.Dispose();

        Commit(ProviderIds.ContentSelectionForSetParams);
      }
    }

    public void WriteParam(string param, Eto.Drawing.Color value)
    {
      RenderContentCollection collection = ContentSelectionForSetParamsWriter;
      ContentCollectionIterator iterator = collection.Iterator();

      RenderContent content = iterator.First();
      using (NewUndoHelper(string.Format(Rhino.UI.Localization.LocalizeString("PBR Material {0} change", 2266), param)))
      {
        while (content != null)
        {
          // The Eto color is converted with RdkUtilities.ConvertToSystemColor before it is stored
          // on each PBR content.
          if (content.TypeId.Equals(m_type_id))
            content.SetParameter(param, RdkUtilities.ConvertToSystemColor(value, false));
          content = iterator.Next();
        }
        if (iterator != null)
          iterator.Dispose();

        Commit(ProviderIds.ContentSelectionForSetParams);
      }
    }

    public void WriteUIParam(RenderContent content, string param, bool value)
    {
      // Each call commits on its own, so a Show*UI setter over n contents performs n commits.
      RdkContentLookup lookUp = RenderContentLookupWriter;
      // The writer's copy of the content is written.
      RenderContent content_lookup = lookUp.LookUpContent(content.Id);
      if (content_lookup != null)
      {
        content_lookup.SetParameter(param, value);

        // Control events are off while committing, as in DisplayData, so the commit does not reach
        // the controls' change handlers.
        UnRegisterControlEvents();
        Commit(ProviderIds.ContentLookup);
        RegisterControlEvents();

      }
    }

    public void WriteParam(string param, double value, bool bConvertMetersToUnits = false, bool undo = true)
    {
      RenderContentCollection collection = ContentSelectionForSetParamsWriter;
      ContentCollectionIterator iterator = collection.Iterator();

      RenderContent content = iterator.First();
      // Apparently, we don't always have an undo record w/undo() events from the UI so
      //  can't create undo records in those cases; just write the parameter.
      using (undo ? NewUndoHelper(string.Format(Rhino.UI.Localization.LocalizeString("PBR Material {0} change", 2267), param)) : null)
      {
        // When undo is false, the using statement holds null, which C# allows and disposes
        // nothing. The writes and the commit then run without an undo record.
        while (content != null)
        {
          if (content.TypeId.Equals(m_type_id))
          {
            // Conversion is done per content, using that content's own document. With
            // bConvertMetersToUnits, a value of 0.01 becomes 10 in a millimeter model (0.01 ×
            // 1000), and a content without a document keeps the raw value.
            double val = value;
            RhinoDoc content_doc = content.DocumentAssoc;
            if (bConvertMetersToUnits && content_doc != null)
              val *= RhinoMath.UnitScale(UnitSystem.Meters, content_doc.ModelUnitSystem);
            content.SetParameter(param, val);
          }
          content = iterator.Next();
        }
        if (iterator != null)
          iterator.Dispose();

        Commit(ProviderIds.ContentSelectionForSetParams);
      }
    }

    protected override void UpdateDataSource(string memberName)
    {
      RenderContentCollection collection = ContentSelectionForSetParamsWriter;
      ContentCollectionIterator iterator = collection.Iterator();

      // Dispatches on the changed property's name. Only Metallic, Roughness, Opacity and
      // OpacityIOR are written, and any other name leads to Discard on the set-params writer.
      if (memberName.ToString().Equals("Metallic"))
      {
        RenderContent content = iterator.First();
        using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("PBR Material metallic change", 2105)))
        {
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              // A null (mixed) Metallic writes nothing to any content, but Commit still runs.
              if (Metallic == true)
                content.SetParameter(ParameterNames.PhysicallyBased.Metallic, 1.0);
              if (Metallic == false)
                content.SetParameter(ParameterNames.PhysicallyBased.Metallic, 0.0);
            }
            content = iterator.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }
        if (iterator != null)
          iterator.Dispose();
      }
      else if (memberName.ToString().Equals("Roughness"))
      {
        // Roughness and Opacity are written without an undo record, unlike Metallic and
        // OpacityIOR.
        RenderContent content = iterator.First();
        while (content != null)
        {
          if (content.TypeId.Equals(m_type_id))
          {
            if (Roughness != null)
              content.SetParameter(ParameterNames.PhysicallyBased.Roughness, (double)Roughness);
          }
          content = iterator.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        if (iterator != null)
          iterator.Dispose();
      }
      else if (memberName.ToString().Equals("Opacity"))
      {
        RenderContent content = iterator.First();
        while (content != null)
        {
          if (content.TypeId.Equals(m_type_id))
          {
            // Converts the percentage back to the stored fraction, so 25 becomes 0.25.
            if (Opacity != null)
              content.SetParameter(ParameterNames.PhysicallyBased.Opacity, (double)Opacity / 100);
          }
          content = iterator.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        if (iterator != null)
          iterator.Dispose();
      }
      else if (memberName.ToString().Equals("OpacityIOR"))
      {
        RenderContent content = iterator.First();
        using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("PBR Material ior change", 2106)))
        {
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              if (OpacityIOR != null)
                content.SetParameter(ParameterNames.PhysicallyBased.OpacityIor, (double)OpacityIOR);
            }
            content = iterator.Next();
          }

          // Here Commit runs inside the undo scope, and the iterator is disposed after that scope
          // closes.
          Commit(ProviderIds.ContentSelectionForSetParams);
        }
        if (iterator != null)
          iterator.Dispose();
      }
      else Discard(ProviderIds.ContentSelectionForSetParams);
    }
    #endregion
  }
}
