// The Lights panel's view model: the rows of the document it shows (its sun, then its lights, grouped by their
// groups where the panel shows groups) and what the panel does to them, made in the document's light table.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

namespace RDK.Panels
{
  /// <summary>
  /// Holds the document by runtime serial number and looks it up on each use. After the document
  /// closes, Doc is null and most members return without acting. Rows are LightElement items in
  /// Collection, and DisplayData rebuilds them from the document. The Set and Enable methods go
  /// through Modify, which writes each light back to the light table and refreshes its row.
  /// </summary>
  internal class RdkLightsViewModel
  {
    /// <summary>
    /// The size a caller edits through SetSizeLights. Radius is accepted as a value there but
    /// changes nothing.
    /// </summary>
    public enum SizeKind
    {
      Length,
      Width,
      Radius,
    }

    readonly uint m_doc_serial_number;
    /// <summary>
    /// Keeps HookListeners and UnHookListeners from adding or removing the handlers twice.
    /// </summary>
    bool m_hooked;

    public RdkLightsViewModel(Rhino.RhinoDoc doc)
    {
      m_doc_serial_number = doc?.RuntimeSerialNumber ?? 0;
      // The handlers are static RhinoDoc events, which keep this object reachable and called until
      // UnHookListeners runs through Dispose or RhinoDocClosed.
      HookListeners();
    }

    RhinoDoc Doc => RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);

    Rhino.Render.Sun Sun => Doc?.Lights.Sun;

    public SortableTreeGridItemCollection Collection { get; set; } = new SortableTreeGridItemCollection();

    public event EventHandler<global::RDK.Panels.LightModifiedEventArgs> OnLightItemModified;

    public event EventHandler<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged;

    void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    public bool SelectionToViewport { get; set; }

    public bool ShowGroups { get; set; }

    public bool ShowLightsOnLayersOff { get; set; }

    #region The document's lights

    /// <summary>The document's light objects (those not deleted), in the order added.</summary>
    IEnumerable<LightObject> LightObjects() => Doc?.Objects.OfType<LightObject>().Where(o => o.LightGeometry != null) ?? Enumerable.Empty<LightObject>();

    /// <summary>
    /// Rows carry the light's id from LightGeometry.Id. This maps that id back to its object by
    /// scanning every light object, and gives null when none matches.
    /// </summary>
    LightObject ObjectOf(Guid lightId) => LightObjects().FirstOrDefault(o => o.LightGeometry.Id == lightId);

    Light LightOf(Guid lightId) => Doc?.Lights.FindId(lightId);

    /// <summary>Changes the light of the row in the document and shows its new values in the row.</summary>
    void Modify(LightElement element, Action<Light> change)
    {
      // A null row, or a light no longer in the table, leaves everything as it was and raises no
      // event.
      var light = element == null ? null : LightOf(element.Id);
      if (light == null)
        return;
      change(light);
      // The changed light is written back to the table before the row is refilled from the object,
      // so the row shows what the document now holds.
      Doc.Lights.Modify(element.Id, light);
      Fill(element, ObjectOf(element.Id));
      OnLightItemModified?.Invoke(this, new LightModifiedEventArgs { LightItem = element });
    }

    void Modify(List<LightElement> elements, Action<Light> change)
    {
      // A list holding a group row changes each light of that group once, even one also selected
      // on its own, because Leaves drops duplicates.
      foreach (var element in Leaves(elements))
        Modify(element, change);
      // No property of this class has that name; it only tells PropertyChanged listeners that the
      // selected lights' values changed.
      OnPropertyChanged("SetSelectedLightsValuesToUI");
      Doc?.Views.Redraw();
    }

    /// <summary>The lights of the rows: a group's row stands for its lights; the sun's row is no light of the table.</summary>
    static IEnumerable<LightElement> Leaves(IEnumerable<LightElement> elements) =>
      (elements ?? Enumerable.Empty<LightElement>()).Where(e => e != null).SelectMany(e => e.Expandable ? e.Children.ToList() : new List<LightElement> { e })
        .Where(e => !e.IsSun && !e.IsSkyLight).Distinct();

    /// <summary>
    /// Camera and world variants share a name, and any style not listed, such as a point light,
    /// shows as Point.
    /// </summary>
    static string TypeName(LightStyle style)
    {
      switch (style)
      {
        case LightStyle.WorldSpot:
        case LightStyle.CameraSpot: return Localization.LocalizeString("Spot", 68);
        case LightStyle.WorldDirectional:
        case LightStyle.CameraDirectional: return Localization.LocalizeString("Directional", 65);
        case LightStyle.WorldLinear: return Localization.LocalizeString("Linear", 66);
        case LightStyle.WorldRectangular: return Localization.LocalizeString("Rectangular", 69);
        default: return Localization.LocalizeString("Point", 67);
      }
    }

    /// <summary>
    /// Indexed by LightsPanel.FallOffIndex; unlike the other row texts, these names are assigned
    /// without localization.
    /// </summary>
    static readonly string[] g_falloffs = { "Constant", "Linear", "Inverse Squared" };

    /// <summary>Puts the light's values into its row.</summary>
    void Fill(LightElement element, LightObject obj)
    {
      var light = obj?.LightGeometry;
      if (light == null)
        return;
      var doc = Doc;
      // When the layer lookup fails, the row shows no layer name and counts as on.
      var layer = doc.Layers.FindIndex(obj.Attributes.LayerIndex);
      element.CancelEdit = true;
      // A light with no name shows the placeholder the panel clears when its name is edited.
      element.Name = string.IsNullOrEmpty(obj.Attributes.Name) ? Localization.LocalizeString("Unnamed", 35) : obj.Attributes.Name;
      element.CancelEdit = false;
      element.Id = light.Id;
      element.HasRhinoObject = true;
      element.Enabled = light.IsEnabled;
      element.OnOffText = light.IsEnabled ? Localization.LocalizeString("On", 37) : Localization.LocalizeString("Off", 38);
      element.ColorValue = Eto.Drawing.Color.FromArgb(light.Diffuse.ToArgb());
      element.Intensity = light.Intensity;
      element.ShadowIntensity = light.ShadowIntensity;
      // Values a light type lacks are null; a point light, for example, has no hot spot, width or
      // length.
      element.HotSpot = light.IsSpotLight ? light.HotSpot : (double?)null;
      element.TypeText = TypeName(light.LightStyle);
      var falloff = LightsPanel.FallOffIndex(light.AttenuationVector);
      // A negative index shows an empty cell, and 0 to 2 pick Constant, Linear or Inverse Squared.
      element.FallOff = falloff < 0 ? "" : g_falloffs[falloff];
      // Width and Length are the lengths of the light's edge vectors, so a Width vector of (0, 2,
      // 0) shows 2.
      element.Width = light.LightStyle == LightStyle.WorldRectangular ? light.Width.Length : (double?)null;
      element.Length = light.LightStyle == LightStyle.WorldRectangular || light.LightStyle == LightStyle.WorldLinear ? light.Length.Length : (double?)null;
      // No light type here has a radius, matching IsRadiusTypeLight.
      element.Radius = null;
      element.Layer = layer?.Name ?? "";
      element.LayerOn = layer?.IsVisible ?? true;
      // Any value above 0 from IsSelected(false), that is selected or selected persistently, marks
      // the row.
      element.Selected = obj.IsSelected(false) > 0;
    }

    LightElement NewElement(LightObject obj)
    {
      var element = new LightElement();
      Fill(element, obj);
      // Only rows made here pass the user's edits on. The sun and group rows built in DisplayData
      // have no handler.
      element.PropertyChanged += OnElementChanged;
      return element;
    }

    /// <summary>A user's edit of a row (its name, colour or intensity in the grid) goes to its light.</summary>
    void OnElementChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!(sender is LightElement element) || element.IsSun || element.IsSkyLight || element.Expandable)
        return;
      switch (e.PropertyName)
      {
        case nameof(LightElement.Name):
          var obj = ObjectOf(element.Id);
          // A blank name is refused and the object keeps its old name, while the row keeps the
          // typed text.
          if (obj == null || !CheckLightName(element, element.Name))
            return;
          obj.Attributes.Name = element.Name;
          Doc.Objects.ModifyAttributes(obj, obj.Attributes, true);
          break;
        case nameof(LightElement.ColorValue):
          // Colour and intensity edits take the same Modify path as edits over several rows, so
          // the row is refilled and the views redrawn.
          SetColorLights(new List<LightElement> { element }, element.ColorValue);
          break;
        // Only IntensityText triggers the change, using the parsed Intensity. A row whose
        // Intensity has no value changes nothing.
        case nameof(LightElement.IntensityText):
          if (element.Intensity.HasValue)
            SetIntensityLights(new List<LightElement> { element }, element.Intensity.Value, e.PropertyName);
          break;
      }
    }

    /// <summary>Builds the rows again from the document: the sun, then each light (in its group's row where groups show).</summary>
    public void DisplayData()
    {
      var doc = Doc;
      var collection = new SortableTreeGridItemCollection();
      // With no document, the panel gets an empty collection, without even the sun row.
      if (doc != null)
      {
        collection.Add(new LightElement
        {
          IsSun = true,
          Name = Localization.LocalizeString("Sun", 1562),
          Enabled = SunOn,
          OnOffText = SunOn ? Localization.LocalizeString("On", 37) : Localization.LocalizeString("Off", 38),
          ColorValue = GetSunColor(),
          Intensity = SunIntensity,
          TypeText = Localization.LocalizeString("Sun", 1562),
        });
        var groups = new Dictionary<int, LightElement>();
        foreach (var obj in LightObjects())
        {
          var layer = doc.Layers.FindIndex(obj.Attributes.LayerIndex);
          // Lights on hidden layers are left out unless ShowLightsOnLayersOff is set, and a light
          // whose layer cannot be found is kept.
          if (!ShowLightsOnLayersOff && layer != null && !layer.IsVisible)
            continue;
          var element = NewElement(obj);
          // Only the first entry of an object's group list counts, so a light whose list is [4, 7]
          // goes under group 4's row.
          var group = ShowGroups ? obj.Attributes.GetGroupList()?.First() : null;
          if (group == null)
          {
            collection.Add(element);
            continue;
          }
          // There is one group row per group index. It is created when its first member is met and
          // takes that member's place in the order.
          if (!groups.TryGetValue(group.Value, out var row))
          {
            // The group row takes its name from the document, and a group without a name gets an
            // empty row name.
            row = new LightElement(true) { Name = doc.Groups.GroupName(group.Value) ?? "" };
            groups.Add(group.Value, row);
            collection.Add(row);
          }
          element.Group = row.Name;
          row.Children.Add(element);
        }
      }
      // The collection is replaced, not edited, so the grid sees one Collection change and all
      // earlier rows drop out.
      Collection = collection;
      OnPropertyChanged(nameof(Collection));
      // The sun's controls show the document's sun.
      foreach (var name in new[] { nameof(SunOn), nameof(SunManualControlOn), nameof(SunIntensity), nameof(SunAzimuth), nameof(SunAltitude), nameof(DateTimeValue) })
        OnPropertyChanged(name);
    }

    public void HookListeners()
    {
      if (m_hooked)
        return;
      m_hooked = true;
      // Adding, deleting or undeleting any object in any open document calls OnObjectChanged,
      // which filters by type and document.
      RhinoDoc.AddRhinoObject += OnObjectChanged;
      RhinoDoc.DeleteRhinoObject += OnObjectChanged;
      RhinoDoc.UndeleteRhinoObject += OnObjectChanged;
    }

    public void UnHookListeners()
    {
      if (!m_hooked)
        return;
      m_hooked = false;
      RhinoDoc.AddRhinoObject -= OnObjectChanged;
      RhinoDoc.DeleteRhinoObject -= OnObjectChanged;
      RhinoDoc.UndeleteRhinoObject -= OnObjectChanged;
    }

    /// <summary>A light added to or deleted from the document shows in the rows.</summary>
    void OnObjectChanged(object sender, RhinoObjectEventArgs e)
    {
      // Every light added or deleted rebuilds all rows. Deleting ten lights through DeleteLights
      // rebuilds ten times here and once more there.
      if (e.TheObject is LightObject && e.TheObject.Document?.RuntimeSerialNumber == m_doc_serial_number)
        DisplayData();
    }

    public void Dispose() => UnHookListeners();

    public void RhinoDocClosed() => UnHookListeners();

    /// <summary>
    /// Only emptiness is tested, so any non-blank text is accepted, even a name another light
    /// already uses.
    /// </summary>
    public bool CheckLightName(Eto.Forms.GridItem light_gelement, string name) => !string.IsNullOrWhiteSpace(name);

    /// <summary>
    /// A row that is not a LightElement becomes null in the list, and Leaves drops it.
    /// </summary>
    public void DeleteLight(Eto.Forms.GridItem light_gelement) => DeleteLights(new List<LightElement> { light_gelement as LightElement });

    public void DeleteLights(List<LightElement> data)
    {
      var doc = Doc;
      if (doc == null)
        return;
      // ToList takes the rows before deleting, because each delete rebuilds Collection through the
      // object events.
      foreach (var element in Leaves(data).ToList())
      {
        var obj = ObjectOf(element.Id);
        // The delete is quiet and ignores modes, so locked or hidden lights are deleted too.
        if (obj != null)
          doc.Objects.Delete(obj, true, true);
      }
      DisplayData();
      doc.Views.Redraw();
    }

    public void EnableLights(List<LightElement> light_gelements, bool enable) => Modify(light_gelements, light => light.IsEnabled = enable);

    /// <summary>
    /// A value that is not a bool turns the lights on.
    /// </summary>
    public void EnableLights(List<LightElement> light_gelements, object enable) => EnableLights(light_gelements, enable as bool? ?? true);

    public void SetColorLights(List<LightElement> light_gelements, Eto.Drawing.Color value) =>
      Modify(light_gelements, light => light.Diffuse = System.Drawing.Color.FromArgb(value.ToArgb()));

    public void SetIntensityLights(List<LightElement> light_gelements, double value, string propertyName) => Modify(light_gelements, light => light.Intensity = value);

    public void SetIntensityLights(List<LightElement> light_gelements, object value, string propertyName) => SetIntensityLights(light_gelements, Convert.ToDouble(value), propertyName);

    public void SetShadowIntensityLights(List<LightElement> light_gelements, double value, string propertyName) => Modify(light_gelements, light => light.ShadowIntensity = value);

    public void SetShadowIntensityLights(List<LightElement> light_gelements, object value, string propertyName) => SetShadowIntensityLights(light_gelements, Convert.ToDouble(value), propertyName);

    /// <summary>A spot light's hardness is the part of its cone at full strength.</summary>
    public void SetSpotlightHardnessLights(List<LightElement> light_gelements, double value, string propertyName) =>
      Modify(light_gelements.Where(LightIsSpotlight).ToList(), light => light.HotSpot = value);

    public void SetSpotlightHardnessLights(List<LightElement> light_gelements, object value, string propertyName) => SetSpotlightHardnessLights(light_gelements, Convert.ToDouble(value), propertyName);

    /// <summary>Falloff index as in LightsPanel.FallOffIndex: constant, linear, inverse squared.</summary>
    public void SetFallOffLights(List<LightElement> light_gelements, int selectedIndex)
    {
      // Only indexes 0 to 2 are handled, and each sets one component of the attenuation vector;
      // for example, 2 gives (0, 0, 1), inverse squared.
      if (selectedIndex < 0 || selectedIndex > 2)
        return;
      Modify(light_gelements, light => light.AttenuationVector = new Vector3d(selectedIndex == 0 ? 1 : 0, selectedIndex == 1 ? 1 : 0, selectedIndex == 2 ? 1 : 0));
    }

    /// <summary>The width and length of rectangular and linear lights (their edges keep their directions); no light here has a radius.</summary>
    public void SetSizeLights(List<LightElement> light_gelements, object size_kind, object value, string propertyName)
    {
      var size = Convert.ToDouble(value);
      // Radius, an unknown kind, or a size of 0 or less changes nothing.
      if (!(size_kind is SizeKind kind) || kind == SizeKind.Radius || size <= 0)
        return;
      Modify(light_gelements, light =>
      {
        var edge = kind == SizeKind.Width ? light.Width : light.Length;
        // The edge keeps its direction and only its length changes, so a Width of (0, 4, 0) set to
        // 2 becomes (0, 2, 0). A zero edge, as a point light has, cannot be unitized and is left
        // alone.
        if (!edge.Unitize())
          return;
        if (kind == SizeKind.Width)
          light.Width = edge * size;
        else
          light.Length = edge * size;
      });
    }

    /// <summary>
    /// Zero stands for a row that is not a LightElement or whose light is gone.
    /// </summary>
    public Rhino.Geometry.Vector3d GetLightFallOff(Eto.Forms.GridItem light_gelement) =>
      light_gelement is LightElement element ? LightOf(element.Id)?.AttenuationVector ?? Vector3d.Zero : Vector3d.Zero;

    public bool IsRadiusTypeLight(Guid id) => false;

    public bool IsDirectionalLight(Guid id)
    {
      var style = LightOf(id)?.LightStyle;
      // A missing light gives a null style, which matches neither case and yields false.
      return style == LightStyle.WorldDirectional || style == LightStyle.CameraDirectional;
    }

    public bool LightIsSpotlight(Eto.Forms.GridItem element) => element is LightElement light && (LightOf(light.Id)?.IsSpotLight ?? false);

    public void SelectLights(List<Guid> ids) => SelectLightsInstant(ids);

    /// <summary>Selects the lights of those ids in the document (and no other object).</summary>
    public void SelectLightsInstant(List<Guid> ids)
    {
      var doc = Doc;
      if (doc == null)
        return;
      // Unselecting everything first makes the selection exactly these lights. The ids are light
      // ids, mapped to object ids for Select.
      doc.Objects.UnselectAll();
      doc.Objects.Select(LightObjects().Where(o => ids.Contains(o.LightGeometry.Id)).Select(o => o.Id), true);
      doc.Views.Redraw();
    }

    /// <summary>Puts the lights in a new group of the document, or takes them out of their groups.</summary>
    public void GroupLights(List<LightElement> light_gelements, bool add_to_group)
    {
      var doc = Doc;
      var objects = Leaves(light_gelements).Select(e => ObjectOf(e.Id)).Where(o => o != null).ToList();
      // With no document, or no lights among the rows, the call returns before DisplayData.
      if (doc == null || objects.Count == 0)
        return;
      if (add_to_group)
      {
        var group = doc.Groups.Add(objects.Select(o => o.Id));
        foreach (var obj in objects)
          obj.Attributes.AddToGroup(group);
      }
      else
        foreach (var obj in objects)
          obj.Attributes.RemoveFromAllGroups();
      DisplayData();
    }

    /// <summary>No light is isolated any more.</summary>
    public void UnSoloAll(List<LightElement> light_gelements)
    {
      // Unlike Leaves, this takes sun and skylight rows as well and does not consult the document.
      foreach (var element in light_gelements.SelectMany(e => e.Expandable ? e.Children.ToList() : new List<LightElement> { e }))
        element.Solo = false;
    }

    /// <summary>The lights' properties show in the host's properties for the selected objects: the lights are selected.</summary>
    public void ShowLightsProperties(List<LightElement> properties_lights) => SelectLightsInstant(Leaves(properties_lights).Select(e => e.Id).ToList());

    #endregion

    #region The sun and the skylight

    public bool SunOn
    {
      get => Sun?.Enabled ?? false;
      // With no sun, the setter does nothing and the getter reports false.
      set { if (Sun != null) Sun.Enabled = value; }
    }

    public void SetSunOnOff()
    {
      // Toggling rebuilds the rows so the sun row's on/off text follows.
      SunOn = !SunOn;
      OnPropertyChanged(nameof(SunOn));
      DisplayData();
    }

    public bool? SunManualControlOn
    {
      get => Sun?.ManualControlOn;
      // A null value leaves manual control as it was.
      set { if (Sun != null && value.HasValue) Sun.ManualControlOn = value.Value; }
    }

    public void SetSunManualControlOn(bool value)
    {
      SunManualControlOn = value;
      OnPropertyChanged(nameof(SunManualControlOn));
      // Switching manual control changes what the sun's position follows, so both angle properties
      // are raised again.
      SunPositionChanged();
    }

    public double SunIntensity
    {
      get => Sun?.Intensity ?? 0;
      set { if (Sun != null) Sun.Intensity = value; }
    }

    public void SetSunIntensity(object value, string propertyName)
    {
      SunIntensity = Convert.ToDouble(value);
      OnPropertyChanged(nameof(SunIntensity));
    }

    public float SunAzimuth
    {
      // The sun's angles are doubles that these float properties round, so 123.456789012 reads as
      // about 123.45679.
      get => (float)(Sun?.Azimuth ?? 0);
      set { if (Sun != null) Sun.Azimuth = value; }
    }

    public float SunAltitude
    {
      get => (float)(Sun?.Altitude ?? 0);
      set { if (Sun != null) Sun.Altitude = value; }
    }

    public void SetSunAzimuth(float angle)
    {
      SunAzimuth = angle;
      OnPropertyChanged(nameof(SunAzimuth));
    }

    public void SetSunAltitude(float angle)
    {
      SunAltitude = angle;
      OnPropertyChanged(nameof(SunAltitude));
    }

    public DateTime DateTimeValue
    {
      // Without a sun, the current local time is shown, and setting the time does nothing.
      get => Sun?.GetDateTime(DateTimeKind.Local) ?? DateTime.Now;
      set => Sun?.SetDateTime(value, DateTimeKind.Local);
    }

    public void SetSunDateTime(DateTime dateTime)
    {
      DateTimeValue = dateTime;
      OnPropertyChanged(nameof(DateTimeValue));
      SunPositionChanged();
    }

    public void SetSunDateTime(object dateTime)
    {
      if (dateTime is DateTime time)
        SetSunDateTime(time);
    }

    public void SetLocationTimeZone(double lat, double lon, double timezone)
    {
      if (Sun == null)
        return;
      Sun.Latitude = lat;
      Sun.Longitude = lon;
      Sun.TimeZone = timezone;
      SunPositionChanged();
    }

    /// <summary>Where the sun stands follows its date, time and place (or the hand-set angles).</summary>
    void SunPositionChanged()
    {
      OnPropertyChanged(nameof(SunAzimuth));
      OnPropertyChanged(nameof(SunAltitude));
    }

    /// <summary>The sun's colour at its altitude.</summary>
    public Eto.Drawing.Color GetSunColor() => Eto.Drawing.Color.FromArgb(Rhino.Render.Sun.ColorFromAltitude(SunAltitude).ToArgb());

    /// <summary>The document has no skylight here (its environments are the host's native side): none to show or change.</summary>
    public bool? SkylightOn { get; set; }

    /// <summary>
    /// Like SkylightOn, these are plain auto-properties whose values reach no document, and the
    /// three setter methods below do nothing.
    /// </summary>
    public double SkylightIntensity { get; set; }

    public double? SkylightRotation { get; set; }

    public void SetSkylightOnOff() { }

    public void SetSkylightIntensity(object value, string propertyName) { }

    public void SetSkylightRotation(double value) { }

    #endregion
  }
}
