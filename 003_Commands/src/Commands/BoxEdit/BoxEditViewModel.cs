/*
 * Tracks the objects selected in one Rhino document, measures their bounding box, and turns the
 * size, scale, position and rotation values typed into a panel into transforms. Document events
 * (select, deselect, hide, delete, command start and end, view and property changes) first gather
 * object ids in m_cache, then merge them into m_list or remove them from it, and then call
 * UpdatePanelControls. That method finds the box corners and pivot with CalculateBoundingBox and
 * refills the twelve numeric view models. When a property whose name contains "value" changes,
 * Apply runs CalculateTransform, which builds one group transform (Xform) or, in local mode, one
 * transform per object. TransformObjects loads those transforms into ApplyBoxEditCommand.Instance
 * and runs that command. Settings are read from the document's string table first and from the
 * plug-in's "BoxEdit" settings second, and m_in_update_panel_controls stops Apply from running
 * while the panel is being refilled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Command = Rhino.Commands.Command;
namespace Commands.Commands.BoxEdit
{
  /// <summary>
  /// Subscribes to static Rhino events in its constructor through HookEvents, so those events keep
  /// a reference to the instance until UnHookEvents detaches the handlers; every document handler
  /// checks DocumentRuntimeSerialNumber before acting, and the handlers that test selection
  /// arguments also skip changes made while a command runs.
  /// </summary>
  class BoxEditViewModel : ViewModel
  {
    /// <summary>
    /// Starts as millimetres and is replaced by the document's model unit system in the constructor
    /// when the document exists, and again by OnDocumentPropertiesChanged when the document's
    /// display unit system changes.
    /// </summary>
    public UnitSystem UnitSystem { get; set; } = UnitSystem.Millimeters;
    readonly BoxEditViewDraw _drawConduit;
    bool _enableUI;
    bool _eventsHooked;
    /// <summary>
    /// Used only when the document cannot be found at construction time; otherwise it is replaced
    /// by the document's distance display precision.
    /// </summary>
    int _maximumDecimalPlaces = 5;
    /// <summary>
    /// The four lock flags are read once from the plug-in's "BoxEdit" settings and written back by
    /// their setters, so they apply to every document; while a lock is on, the other two fields of
    /// that group follow the axis chosen by UniformConstraint.
    /// </summary>
    bool m_size_lock = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool("SizeLock", false);
    bool m_scale_lock = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool("ScaleLock", false);
    bool m_position_lock = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool("PositionLock", false);
    bool m_rotation_lock = CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool("RotationLock", false);
    /// <summary>
    /// True while UpdatePanelControls is filling the fields, so Apply does not build a transform
    /// from values that are only partly updated; the InUpdatePanelControls scope sets and clears
    /// it.
    /// </summary>
    bool m_in_update_panel_controls;
    /// <summary>
    /// Plane.Unset means that no gumball plane was available on the last call to
    /// UpdateGumBallPlane, and UseGumBallPivot treats it as "no gumball pivot".
    /// </summary>
    Plane m_gumball_plane = Plane.Unset;
    /// <summary>
    /// The objects being edited; the first m_sorted_count entries are sorted by Uuid for binary
    /// search, and later entries stay in the order they were appended until SortHelper runs.
    /// </summary>
    readonly List<BoxEditObject> m_list = new List<BoxEditObject>();
    /// <summary>
    /// Ids collected during a single event handler; AddCachedObjects or RemoveCachedObjects then
    /// uses them and always empties the list.
    /// </summary>
    readonly List<Guid> m_cache = new List<Guid>();

    /// <summary>
    /// Nine points for the whole selection: indexes 0 to 7 are the box corners from
    /// CalculateBoundingBox (0 is the minimum corner, 1, 3 and 4 end its X, Y and Z edges, and 6 is
    /// the opposite corner), and index 8 is the pivot from CalculatePivotPoint.
    /// </summary>
    public Point3dList Points = new Point3dList(9);

    /// <summary>
    /// Fixes the document by its runtime serial number, so Document returns null after that
    /// document closes. The constructor also subscribes to events and sends matching property
    /// changes to Apply.
    /// </summary>
    public BoxEditViewModel(uint documentSerialNumber)
    {
      DocumentRuntimeSerialNumber = documentSerialNumber;
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
      if (null != doc)
      {
        // Copies the document's display precision and unit system so the fields start with the
        // document's formatting; the field defaults stay when the document is not found.
        _maximumDecimalPlaces = doc.DistanceDisplayPrecision;
        UnitSystem = doc.ModelUnitSystem;
      }

      _drawConduit = new BoxEditViewDraw(this, false);
      // Sets the field directly instead of going through AllowDraw, so EnableDraw is not called
      // and no redraw is requested while the object is still being built.
      m_allow_draw = false;
      // HookEvents also clears the cached properties and disables the user interface, so the panel
      // stays inactive until something is selected.
      HookEvents();

      PropertyChanged += (s, e) =>
      {
        // The match ignores case and can appear anywhere in the name, so a name such as "Value"
        // starts Apply, while "UnitSystem", "LocalMode" or "MaximumDecimalPlaces" does not.
        if (e.PropertyName.IndexOf("value", StringComparison.OrdinalIgnoreCase) >= 0)
          Apply(s, e);
      };
    }

    #region cached properties
    /// <summary>
    /// Each nullable cache holds null until its property is read for the first time; after that the
    /// getter returns the cached value and does not parse the stored string again.
    /// </summary>
    bool? _cacheLocalMode;
    bool? _cacheShowBBox;
    int? _cacheCPlaneMode;
    int? _cachePivotMode;
    int? _cacheUniformConstraint;
    double? _cacheSizeIncrement;
    double? _cacheScaleIncrement;
    double? _cachePositionIncrement;
    /// <summary>
    /// Resets every cache to null so that the next read of each property loads it again from the
    /// document strings or the plug-in settings; it runs when events are hooked or unhooked, when
    /// application settings change and when document properties change.
    /// </summary>
    void ClearCachedProperties()
    {
      _cacheLocalMode = null;
      _cacheShowBBox = null;
      _cacheCPlaneMode = null;
      _cachePivotMode = null;
      _cacheUniformConstraint = null;
      _cacheSizeIncrement = null;
      _cacheScaleIncrement = null;
      _cachePositionIncrement = null;
    }

    public bool LocalMode
    {
      get
      {
        // A read that finds no stored value returns false from GetBoolProperty and caches that, so
        // a missing setting behaves as group mode.
        if (!_cacheLocalMode.HasValue)
          _cacheLocalMode = GetBoolProperty("LocalMode");
        return _cacheLocalMode.Value;
      }
      set
      {
        // Skips the write when the cache already holds the same value, so setting the same value
        // twice does not save it twice or raise a second change notification.
        if (_cacheLocalMode.HasValue && _cacheLocalMode.Value == value)
          return;
        _cacheLocalMode = value;
        SetBoolProperty("LocalMode", value);
      }
    }

    public bool ShowBbox
    {
      get
      {
        if (!_cacheShowBBox.HasValue)
          _cacheShowBBox = GetBoolProperty("ShowBbox");
        return _cacheShowBBox.Value;
      }
      set
      {
        if (_cacheShowBBox.HasValue && _cacheShowBBox.Value == value)
          return;

        _cacheShowBBox = value;
        // Drawing is turned off while the setting is saved and turned back on afterwards, so the
        // conduit is enabled again (when there are objects) and the views redraw with the new box
        // setting; this always ends with drawing allowed, whatever it was before.
        AllowDraw = false;
        SetBoolProperty("ShowBbox", value);
        AllowDraw = true;
      }
    }

    /// <summary>
    /// Value 0 measures and reports in world coordinates; value 1 uses the construction plane of
    /// the active view in CalculateBoundingBox, CalculateMoveTransform and LocalPos.
    /// </summary>
    public int CPlaneMode
    {
      get
      {
        if (!_cacheCPlaneMode.HasValue)
          _cacheCPlaneMode = GetIntProperty("CPlaneMode");
        return _cacheCPlaneMode.Value;
      }
      set
      {
        if (_cacheCPlaneMode.HasValue && _cacheCPlaneMode.Value == value)
          return;

        _cacheCPlaneMode = value;
        SetIntProperty("CPlaneMode", value);
        // Besides saving through SetIntProperty, the mode is also written to the plug-in's
        // settings, and UpdateControls then refreshes the panel so the box is measured in the new
        // coordinate system.
        CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetInteger("CPlaneMode", value);
        UpdateControls();
      }
    }

    /// <summary>
    /// Holds a value of EPivotMode: CalculatePivotPoint uses the block insertion point for 2 and
    /// the gumball origin for 1, and otherwise the per-axis grid in m_pivot.
    /// </summary>
    public int PivotMode
    {
      get
      {
        if (!_cachePivotMode.HasValue)
          _cachePivotMode = GetIntProperty("PivotMode");
        return _cachePivotMode.Value;
      }
      set
      {
        if (_cachePivotMode.HasValue && _cachePivotMode.Value == value)
          return;
        _cachePivotMode = value;
        AllowDraw = false;
        SetIntProperty("PivotMode", value);
        AllowDraw = true;
      }
    }

    /// <summary>
    /// Chooses the axis (0 for X, 1 for Y, 2 for Z) whose field drives the other two in each locked
    /// group; the setter immediately re-evaluates which fields are enabled.
    /// </summary>
    public int UniformConstraint
    {
      get
      {
        if (!_cacheUniformConstraint.HasValue)
          _cacheUniformConstraint = GetIntProperty("UniformConstraint");
        return _cacheUniformConstraint.Value;
      }
      set
      {
        if (_cacheUniformConstraint.HasValue && _cacheUniformConstraint.Value == value)
          return;
        _cacheUniformConstraint = value;
        SetIntProperty("UniformConstraint", value);
        // Passing true makes each locked group also call UpdateControls, so the panel values are
        // refilled for the new driving axis.
        OnUniformConstraintChange(true);
      }
    }

    public double SizeIncrement
    {
      get
      {
        // When neither the document nor the plug-in settings hold a value, the increment is 1.0.
        if (!_cacheSizeIncrement.HasValue)
          _cacheSizeIncrement = GetSetting("SizeIncrement", 1.0);
        return _cacheSizeIncrement.Value;
      }
      set
      {
        // A new value that differs from the cached one by no more than this tolerance counts as
        // unchanged and is not saved.
        if (_cacheSizeIncrement.HasValue && RhinoMath.EpsilonEquals(_cacheSizeIncrement.Value, value, 2.2204460492503131e-16))
          return;
        _cacheSizeIncrement = value;
        SetDoubleProperty("SizeIncrement", value, 1.0);
      }
    }

    public double ScaleIncrement
    {
      get
      {
        // When neither the document nor the plug-in settings hold a value, the scale increment is
        // 0.1.
        if (!_cacheScaleIncrement.HasValue)
          _cacheScaleIncrement = GetSetting("ScaleIncrement", .1);
        return _cacheScaleIncrement.Value;
      }
      set
      {
        if (_cacheScaleIncrement.HasValue && RhinoMath.EpsilonEquals(_cacheScaleIncrement.Value, value, 2.2204460492503131e-16))
          return;
        _cacheScaleIncrement = value;
        SetDoubleProperty("ScaleIncrement", value, .1);
      }
    }
    public double PositionIncrement
    {
      get
      {
        if (!_cachePositionIncrement.HasValue)
          _cachePositionIncrement = GetSetting("PositionIncrement", 1.0);
        return _cachePositionIncrement.Value;
      }
      set
      {
        if (_cachePositionIncrement.HasValue && RhinoMath.EpsilonEquals(_cachePositionIncrement.Value, value, 2.2204460492503131e-16))
          return;
        _cachePositionIncrement = value;
        SetDoubleProperty("PositionIncrement", value, 1.0);
      }
    }
    #endregion

    /// <summary>
    /// Every document event handler compares the event's document with this number, so an instance
    /// reacts only to its own document.
    /// </summary>
    public uint DocumentRuntimeSerialNumber { get; }

    /// <summary>
    /// Follows the document's distance display precision; OnDocumentPropertiesChanged updates it
    /// when the document's properties change.
    /// </summary>
    public int MaximumDecimalPlaces
    {
      get { return _maximumDecimalPlaces; }
      set { SetProperty(value, ref _maximumDecimalPlaces); }
    }

    /// <summary>
    /// UpdatePanelControls returns at once while this is false, so handlers that must refresh a
    /// disabled panel (such as OnSelectObjects) set it to true first.
    /// </summary>
    public bool EnableUserInterface
    {
      get { return _enableUI; }
      set { SetProperty(value, ref _enableUI); }
    }

    bool m_enable_pivots;
    public bool EnablePivots
    {
      get { return m_enable_pivots; }
      set { SetProperty(value, ref m_enable_pivots); }
    }

    bool m_local_enable;
    public bool EnableLocal
    {
      get { return m_local_enable; }
      set { SetProperty(value, ref m_local_enable); }
    }

    /// <summary>
    /// Does nothing while ApplyBoxEditCommand is running from this panel, so that command's start
    /// and end cannot change the panel's enabled state.
    /// </summary>
    void EnableControls(bool bEnable)
    {
      if (ApplyingBoxEditCommand)
        return;
      EnableUserInterface = bEnable;
    }

    public DistanceDisplayMode DistanceDisplayMode { get; set; }

    /// <summary>
    /// MdBbox has the implicit value 0; PivotMode stores these values as plain ints, and the code
    /// compares them by casting.
    /// </summary>
    public enum EPivotMode
    {
      MdBbox, // bbox center
      MdGumball = 1, // gumball
      MdBlockInsertionPoint = 2 // blockInsertionPoint
    }

    #region Document Settings
    // settings saved in document user data as key/values that can be different for each opened document
    static string SettingsSection => $".{CommandsPlugIn.Instance.Id}";

    /// <summary>
    /// Formats with the invariant culture, so 1.5 is stored as "1.5" in every locale, and a bool is
    /// stored as "True" or "False", which bool.TryParse reads back; when no document is found,
    /// nothing is saved.
    /// </summary>
    public void SaveSetting<T>(string key, T value)
    {
      RhinoDoc doc = Document;
      // ReSharper disable once PossibleNullReferenceException
      doc?.Strings.SetString(SettingsSection, key, string.Format(CultureInfo.InvariantCulture, "{0}", value));
    }

    /// <summary>
    /// Looks in the document first; a missing or blank entry falls back to the plug-in setting of
    /// the same key, while an entry that cannot be parsed returns defaultValue, not the plug-in
    /// value.
    /// </summary>
    public bool GetSetting(string key, bool defaultValue)
    {
      RhinoDoc doc = Document;
      string stringValue = doc?.Strings.GetValue(SettingsSection, key);

      if (string.IsNullOrWhiteSpace(stringValue))
      {
        // could not read doc setting, get setting from app default key value
        return CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetBool(key ?? "", defaultValue);
      }

      return bool.TryParse(stringValue, out bool value) ? value : defaultValue;
    }

    /// <summary>
    /// Follows the same order as the bool overload; for example, a stored "2" returns 2, a missing
    /// entry returns the plug-in setting or defaultValue, and "abc" returns defaultValue.
    /// </summary>
    public int GetSetting(string key, int defaultValue)
    {
      RhinoDoc doc = Document;
      string stringValue = doc?.Strings.GetValue(SettingsSection, key);

      if (string.IsNullOrWhiteSpace(stringValue))
      {
        // could not read doc setting, get setting from app default key value
        return CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetInteger(key ?? "", defaultValue);
      }
      return int.TryParse(stringValue, out int value) ? value : defaultValue;
    }

    /// <summary>
    /// Follows the same order as the bool overload; for example, a stored "0.1" returns 0.1 even in
    /// a locale whose decimal separator is a comma.
    /// </summary>
    public double GetSetting(string key, double defaultValue)
    {
      RhinoDoc doc = Document;
      string stringValue = doc?.Strings.GetValue(SettingsSection, key);

      if (string.IsNullOrWhiteSpace(stringValue))
      {
        // could not read doc setting, get setting from app default key value
        return CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").GetDouble(key ?? "", defaultValue);
      }

      // Doubles are parsed with the invariant culture because SaveSetting writes them with the
      // invariant culture.
      return double.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
    }
    #endregion

    #region Events
    /// <summary>
    /// The _eventsHooked guard keeps a second call from subscribing again, which would make every
    /// handler run twice for each event.
    /// </summary>
    internal void HookEvents()
    {
      if (_eventsHooked)
        return;

      ClearCachedProperties();

      // New/Open RhinoDoc
      RhinoDoc.NewDocument += OnNewDocument;
      RhinoDoc.EndOpenDocument += OnEndOpenDocument;
      RhinoDoc.CloseDocument += OnCloseDocument;
      Command.BeginCommand += OnBeginCommand;
      Command.EndCommand += OnEndCommand;

      // Selecting/Deselecting Objects
      RhinoDoc.SelectObjects += OnSelectObjects;
      RhinoDoc.DeselectObjects += OnDeselectObjects;
      RhinoDoc.DeselectAllObjects += OnDeselectAllObjects;
      RhinoDoc.ModifyObjectAttributes += OnModifyObjectAttributes;
      RhinoDoc.DocumentPropertiesChanged += OnDocumentPropertiesChanged;

      // Setting Views
      Rhino.Display.RhinoView.SetActive += OnSetActiveView;
      RhinoDoc.DeleteRhinoObject += OnDeleteObject;
      RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
      EnableControls(false);
      _eventsHooked = true;
    }

    /// <summary>
    /// Application settings can change the fallback values, so the caches are dropped and every
    /// cached property is read again on its next use.
    /// </summary>
    private void OnAppSettingsChanged(object sender, EventArgs e)
    {
      ClearCachedProperties();
    }

    /// <summary>
    /// Mirrors HookEvents; after this call, a later HookEvents can subscribe again.
    /// </summary>
    internal void UnHookEvents()
    {
      if (!_eventsHooked)
        return;

      ClearCachedProperties();

      // New/Open RhinoDoc
      RhinoDoc.NewDocument -= OnNewDocument;
      RhinoDoc.EndOpenDocument -= OnEndOpenDocument;
      RhinoDoc.CloseDocument -= OnCloseDocument;
      Command.BeginCommand -= OnBeginCommand;
      Command.EndCommand -= OnEndCommand;

      // Selecting/Deselecting Objects
      RhinoDoc.SelectObjects -= OnSelectObjects;
      RhinoDoc.DeselectObjects -= OnDeselectObjects;
      RhinoDoc.DeselectAllObjects -= OnDeselectAllObjects;
      RhinoDoc.ModifyObjectAttributes -= OnModifyObjectAttributes;
      RhinoDoc.DocumentPropertiesChanged -= OnDocumentPropertiesChanged;

      // Setting Views
      Rhino.Display.RhinoView.SetActive -= OnSetActiveView;
      RhinoDoc.DeleteRhinoObject -= OnDeleteObject;

      RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;

      _eventsHooked = false;
    }

    /// <summary>
    /// Nearly every refresh path checks this first, so a hidden panel does no box or field work.
    /// </summary>
    public bool IsPanelValidAndOpen()
    {
      return Panels.IsPanelVisible(BoxEditPanel.PanelId, true);
    }

    /// <summary>
    /// Refreshes the panel and then disables it, so a new document starts with nothing editable
    /// until a selection event enables the interface again.
    /// </summary>
    public void OnNewDocument(object sender, DocumentEventArgs args)
    {
      if (IsPanelValidAndOpen())
      {
        UpdatePanelControls();
        EnableControls(false);
      }
    }

    /// <summary>
    /// Handled the same way as a new document: refresh and then disable until a selection arrives.
    /// </summary>
    public void OnEndOpenDocument(object sender, DocumentEventArgs args)
    {
      if (IsPanelValidAndOpen())
      {
        UpdatePanelControls();
        EnableControls(false);
      }
    }

    /// <summary>
    /// Clears the list and the sorted prefix count together, which keeps m_sorted_count no greater
    /// than m_list.Count as SearchHelper requires.
    /// </summary>
    public void OnCloseDocument(object sender, DocumentEventArgs args)
    {
      m_list.Clear();
      m_sorted_count = 0;
      UpdatePanelControls();
    }

    /// <summary>
    /// Set by the code that runs ApplyBoxEditCommand; while it is true, EnableControls and
    /// OnBeginCommand leave the panel as it is.
    /// </summary>
    public bool ApplyingBoxEditCommand { get; set; }

    /// <summary>
    /// Refreshes the fields and then disables the panel while any other command runs, because
    /// selection events are ignored during commands and the shown values could go stale.
    /// </summary>
    void OnBeginCommand(object sender, CommandEventArgs args)
    {
      if (ApplyingBoxEditCommand)
        return;
      UpdatePanelControls();
      EnableControls(false);
    }

    /// <summary>
    /// Waits for the next idle moment instead of refreshing at once, so the refresh sees the
    /// document after the command's changes.
    /// </summary>
    void OnEndCommand(object sender, CommandEventArgs args)
    {
      RhinoApp.Idle += RhinoAppOnIdle;
    }

    /// <summary>
    /// Enables the panel and rebuilds the object list from the document's current selection,
    /// because selection changes made during the command were ignored; the handler then
    /// unsubscribes so it runs once for each EndCommand.
    /// </summary>
    void RhinoAppOnIdle(object sender, EventArgs e)
    {
      EnableControls(true);
      UpdatePanelControls(true);
      RhinoApp.Idle -= RhinoAppOnIdle;
    }

    /// <summary>
    /// Selection changes are accepted only outside commands, only for this document, and only when
    /// no undo record is being written.
    /// </summary>
    bool ObjectSelectionEventArgsAreValid(RhinoObjectSelectionEventArgs args)
    {
      return !Command.InCommand() && IsValidArgsDocument(args.Document) && !args.Document.UndoRecordingIsActive;
    }

    /// <summary>
    /// The ids are merged through m_cache, and then UpdatePanelControls(true) rebuilds the list
    /// from the document's selection; EnableUserInterface is set first because that refresh does
    /// nothing while the interface is disabled.
    /// </summary>
    void OnSelectObjects(object sender, RhinoObjectSelectionEventArgs args)
    {
      if (!ObjectSelectionEventArgsAreValid(args))
        return;

      foreach (RhinoObject obj in args.RhinoObjects)
      {
        if (null != obj)
          CacheObject(obj.Id);
      }
      EnableUserInterface = true;
      AddCachedObjects();
      UpdatePanelControls(true);
    }

    /// <summary>
    /// Removes the deselected objects from the list and refreshes without reading the selection
    /// again, so the remaining objects keep their entries.
    /// </summary>
    void OnDeselectObjects(object sender, RhinoObjectSelectionEventArgs args)
    {
      if (!ObjectSelectionEventArgsAreValid(args))
        return;

      foreach (RhinoObject obj in args.RhinoObjects)
      {
        if (null != obj)
          CacheObject(obj.Id);
      }
      RemoveCachedObjects();
      UpdatePanelControls();
    }

    bool IsValidArgsDocument(RhinoDoc doc)
    {
      return null != doc && doc.RuntimeSerialNumber == DocumentRuntimeSerialNumber;
    }

    /// <summary>
    /// Empties the list and disables the panel; this is also skipped during commands, and the idle
    /// refresh after the command rebuilds the list instead.
    /// </summary>
    void OnDeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs args)
    {
      if (Command.InCommand() || !IsValidArgsDocument(args.Document))
        return;

      m_list.Clear();
      m_sorted_count = 0;
      UpdatePanelControls();
      EnableControls(false);
    }

    void OnModifyObjectAttributes(object sender, RhinoModifyObjectAttributesEventArgs args)
    {
      if (Command.InCommand() || !IsValidArgsDocument(args.Document))
        return;
      // Only a change that leaves the object hidden matters here: hidden objects are dropped from
      // the list, and every other attribute change is ignored.
      if (!args.RhinoObject.IsHidden)
        return;

      CacheObject(args.RhinoObject.Id);
      RemoveCachedObjects();
      UpdatePanelControls();
    }

    /// <summary>
    /// Clears the caches before the document and panel checks, so a property change in any document
    /// makes every cached setting load again.
    /// </summary>
    void OnDocumentPropertiesChanged(object sender, DocumentEventArgs args)
    {
      ClearCachedProperties();
      if (!IsValidArgsDocument(args.Document) || !IsPanelValidAndOpen())
        return;

      MaximumDecimalPlaces = Document.DistanceDisplayPrecision;
      NumericUpDownWithUnitParsing.GetFormatUnitSystem(Document, out UnitSystem unitSystem, out DistanceDisplayMode displayMode);
      // The numeric controls are notified only when the unit system or distance display mode
      // really changes; drawing is turned off first, and the property name "UnitSystem" does not
      // start Apply.
      if (unitSystem != UnitSystem || displayMode != DistanceDisplayMode)
      {
        AllowDraw = false;
        UnitSystem = unitSystem;
        DistanceDisplayMode = displayMode;
        RaisePropertyChanged(nameof(UnitSystem));
      }
    }

    /// <summary>
    /// A change of active view matters because construction plane mode measures the box in the
    /// active view's plane.
    /// </summary>
    void OnSetActiveView(object sender, ViewEventArgs args)
    {
      if (Command.InCommand() || null == args.View || !IsValidArgsDocument(args.View.Document))
        return;
      UpdatePanelControls();
    }

    /// <summary>
    /// Removing an id that is not in the list does nothing, because SearchHelper returns -1 for it,
    /// so deletions in other documents leave this list unchanged.
    /// </summary>
    void OnDeleteObject(object sender, RhinoObjectEventArgs args)
    {
      CacheObject(args.ObjectId);
      RemoveCachedObjects();
      UpdatePanelControls();
    }

    /// <summary>
    /// Skips ids that are already in the list and appends the new objects to the unsorted tail,
    /// leaving m_sorted_count as it was, so later lookups find them by linear scan until the next
    /// sort.
    /// </summary>
    void AddCachedObjects()
    {
      List<BoxEditObject> newObjects = new List<BoxEditObject>();
      foreach (Guid uuid in m_cache)
      {
        if (null == FindObject(uuid))
          newObjects.Add(new BoxEditObject(uuid));
      }
      m_cache.Clear();
      m_list.AddRange(newObjects);
    }

    void RemoveCachedObjects()
    {
      foreach (Guid uuid in m_cache)
        RemoveObject(uuid);
      m_cache.Clear();
    }

    /// <summary>
    /// Removing an entry keeps the rest of the list in order, so the sorted prefix shrinks by one
    /// only when the removed index lies inside it; with 10 entries and 6 sorted, removing index 3
    /// leaves 5 sorted, while removing index 8 leaves 6.
    /// </summary>
    void RemoveObject(Guid objectUuid)
    {
      int index = SearchHelper(objectUuid);
      if (index >= 0 && index < m_list.Count)
      {
        m_list.RemoveAt(index);
        if (index < m_sorted_count)
          m_sorted_count--;
      }
    }

    /// <summary>
    /// Drops every override of relative display in all twelve fields, so UseRelativeValue again
    /// follows each field's own flag, and then refreshes the delta prefixes.
    /// </summary>
    void ResetKeyedInText()
    {
      foreach (var x in NumericControls)
        x.Value.OverrideUseRelative = false;
      UpdateDeltaString();
    }

    /// <summary>
    /// Clears the list before checking the document, so the list ends up empty when no document is
    /// found; the filter also includes selected lights, phantoms and objects with selected
    /// subobjects.
    /// </summary>
    public void FindSelectedObjects()
    {
      m_list.Clear();
      m_sorted_count = 0;
      ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings
      {
        SelectedObjectsFilter = true,
        ActiveObjects = true,
        NormalObjects = true,
        IncludeLights = true,
        IncludePhantoms = true,
        SubObjectSelected = true
      };
      RhinoDoc doc = Document;
      if (null == doc)
        return;

      foreach (RhinoObject obj in doc.Objects.GetObjectList(settings))
      {
        if (null != obj)
          m_list.Add(new BoxEditObject(obj.Id));
      }
    }

    #region Gumball Management

    // updates the current gumball plane
    private void UpdateGumBallPlane()
    {
      RhinoDoc doc = Document;
      Plane plane;
      if (null != doc && doc.GetGumballPlane(out plane))
        m_gumball_plane = plane;
      else
        m_gumball_plane = Plane.Unset;
    }

    // returns the active gumball as the pivot if enabled
    bool UseGumBallPivot(out Point3d pivot)
    {
      pivot = Point3d.Unset;
      if (EPivotMode.MdGumball == (EPivotMode)PivotMode)
      {
        if (Plane.Unset != m_gumball_plane)
        {
          pivot = m_gumball_plane.Origin;
          return true;
        }
      }
      return false;
    }
    #endregion

    #endregion

    /// <summary>
    /// Looks the document up by serial number on every access and returns null after it closes, so
    /// callers that use the result without a null check need an open document.
    /// </summary>
    public RhinoDoc Document
    {
      get
      {
        RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerialNumber);

        return doc;
      }
    }

    bool m_allow_draw;
    /// <summary>
    /// Write-only: stores the flag that CalculateTransform tests and enables or disables the
    /// conduit through EnableDraw right away.
    /// </summary>
    public bool AllowDraw
    {
      set
      {
        m_allow_draw = value;
        EnableDraw(m_allow_draw);
      }
    }

    /// <summary>
    /// A change from any of the three scale fields selects the scale calculation, and any other
    /// change selects the size calculation; m_do_size keeps that choice for the CalculateTransform
    /// call at the end of CalculateBoundingBox.
    /// </summary>
    internal void Apply(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (m_in_update_panel_controls)
        return;

      bool bscale = (sender == ScaleXViewModel) || (sender == ScaleYViewModel) || (sender == ScaleZViewModel);
      m_do_size = !bscale;
      // CalculateTransform writes linked values back into the fields, and that can raise more
      // value changes; this flag keeps those changes from starting another calculation inside the
      // running one.
      if (!m_in_transform_calculation)
        CalculateTransform(m_do_size);

      UpdateDeltaString();
    }

    /// <summary>
    /// Turning off a conduit that is already off returns without a redraw; otherwise the conduit is
    /// turned on only when there is at least one object, and the views redraw in every remaining
    /// case.
    /// </summary>
    public void EnableDraw(bool bEnable)
    {
      if (!_drawConduit.Enabled && !bEnable)
        return;

      if (_drawConduit.Enabled != bEnable)
        _drawConduit.Enabled = bEnable && m_list.Count > 0;

      RhinoDoc doc = Document;
      // ReSharper disable once PossibleNullReferenceException
      doc?.Views?.Redraw();
    }

    /// <summary>
    /// The uniform constraint selector is enabled only while at least one of the four locks is on,
    /// because it has no effect otherwise.
    /// </summary>
    internal void UpdateControls()
    {
      if (SizeLock || ScaleLock || PositionLock || RotationLock)
        EnableUniformConstraint = true;
      else
        EnableUniformConstraint = false;

      UpdatePanelControls();
    }

    /// <summary>
    /// Compares with the stored setting rather than the cache, and saves to both the document and
    /// the plug-in settings only on a real change, raising a notification named after the property.
    /// </summary>
    void SetDoubleProperty([CallerMemberName]string property = null, double value = 0.0, double defaultValue = 0.0)
    {
      double oldValue = GetSetting(property, defaultValue);
      if (oldValue != value)
      {
        SaveSetting(property, value);
        CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetDouble(property ?? "", value);
        RaisePropertyChanged(property);
      }
    }

    #region Collapse/Scale ViewModels
    BoxEditNumericUpDownViewModel m_size_x_view_model;
    /// <summary>
    /// Each field view model is created on first access with this instance as its owner, and later
    /// accesses return the same object; the Apply sender test relies on that identity.
    /// </summary>
    public BoxEditNumericUpDownViewModel SizeXViewModel => m_size_x_view_model ?? (m_size_x_view_model = new BoxEditNumericUpDownViewModel(this));

    BoxEditNumericUpDownViewModel m_size_y_view_model;
    public BoxEditNumericUpDownViewModel SizeYViewModel => m_size_y_view_model ?? (m_size_y_view_model = new BoxEditNumericUpDownViewModel(this));

    BoxEditNumericUpDownViewModel m_size_z_view_model;
    public BoxEditNumericUpDownViewModel SizeZViewModel => m_size_z_view_model ?? (m_size_z_view_model = new BoxEditNumericUpDownViewModel(this));

    public bool SizeLock
    {
      get { return m_size_lock; }
      set
      {
        // The setting is saved and the enabled fields are recomputed only when SetProperty reports
        // a change.
        if (SetProperty(value, ref m_size_lock))
        {
          CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool("SizeLock", m_size_lock);
          OnSizeLockChange(true);
        }
      }
    }

    /// <summary>
    /// Recomputes which fields are enabled for the current locks and constraint without refreshing
    /// the panel values.
    /// </summary>
    public void UpdateEnabledStates()
    {
      OnUniformConstraintChange(false);
    }

    /// <summary>
    /// For example, with SizeLock on and UniformConstraint 1, only the Y size field stays editable,
    /// and CalculateSizeTransform fills X and Z from it; a constraint outside 0 to 2 leaves the
    /// enabled flags as they were.
    /// </summary>
    void OnSizeLockChange(bool callUpdateControls)
    {
      if (SizeLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            SizeXViewModel.Enabled = true;
            SizeYViewModel.Enabled = false;
            SizeZViewModel.Enabled = false;
            break;
          case 1: // y
            SizeXViewModel.Enabled = false;
            SizeYViewModel.Enabled = true;
            SizeZViewModel.Enabled = false;
            break;
          case 2: // z
            SizeXViewModel.Enabled = false;
            SizeYViewModel.Enabled = false;
            SizeZViewModel.Enabled = true;
            break;
        }
      }
      else
      {
        SizeXViewModel.Enabled = true;
        SizeYViewModel.Enabled = true;
        SizeZViewModel.Enabled = true;
      }
      if (callUpdateControls)
        UpdateControls();

    }

    BoxEditNumericUpDownViewModel m_scale_x_view_model;
    public BoxEditNumericUpDownViewModel ScaleXViewModel => m_scale_x_view_model ?? (m_scale_x_view_model = new BoxEditNumericUpDownViewModel(this));

    BoxEditNumericUpDownViewModel m_scale_y_view_model;
    public BoxEditNumericUpDownViewModel ScaleYViewModel => m_scale_y_view_model ?? (m_scale_y_view_model = new BoxEditNumericUpDownViewModel(this));

    BoxEditNumericUpDownViewModel m_scale_z_view_model;
    public BoxEditNumericUpDownViewModel ScaleZViewModel => m_scale_z_view_model ?? (m_scale_z_view_model = new BoxEditNumericUpDownViewModel(this));

    /// <summary>
    /// Persists the scale lock in the plug-in's settings and re-evaluates which scale fields are
    /// editable.
    /// </summary>
    public bool ScaleLock
    {
      get { return m_scale_lock; }
      set
      {
        if (SetProperty(value, ref m_scale_lock))
        {
          CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool("ScaleLock", m_scale_lock);
          OnScaleLockChange(true);
        }
      }
    }

    /// <summary>
    /// Works like OnSizeLockChange for the three scale fields: while locked, only the axis chosen
    /// by UniformConstraint can be edited.
    /// </summary>
    void OnScaleLockChange(bool callUpdateControls)
    {
      if (ScaleLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            ScaleXViewModel.Enabled = true;
            ScaleYViewModel.Enabled = false;
            ScaleZViewModel.Enabled = false;
            break;
          case 1: // y
            ScaleXViewModel.Enabled = false;
            ScaleYViewModel.Enabled = true;
            ScaleZViewModel.Enabled = false;
            break;
          case 2: // z
            ScaleXViewModel.Enabled = false;
            ScaleYViewModel.Enabled = false;
            ScaleZViewModel.Enabled = true;
            break;
        }
      }
      else
      {
        ScaleXViewModel.Enabled = true;
        ScaleYViewModel.Enabled = true;
        ScaleZViewModel.Enabled = true;
      }
      if (callUpdateControls)
        UpdateControls();
    }

    BoxEditNumericUpDownViewModel m_position_x_view_model;
    public BoxEditNumericUpDownViewModel PositionXViewModel => m_position_x_view_model ?? (m_position_x_view_model = new BoxEditNumericUpDownViewModel(this));

    BoxEditNumericUpDownViewModel m_position_y_view_model;
    public BoxEditNumericUpDownViewModel PositionYViewModel => m_position_y_view_model ?? (m_position_y_view_model = new BoxEditNumericUpDownViewModel(this));

    BoxEditNumericUpDownViewModel m_position_z_view_model;
    public BoxEditNumericUpDownViewModel PositionZViewModel => m_position_z_view_model ?? (m_position_z_view_model = new BoxEditNumericUpDownViewModel(this));

    /// <summary>
    /// Persists the position lock in the plug-in's settings and re-evaluates which position fields
    /// are editable.
    /// </summary>
    public bool PositionLock
    {
      get { return m_position_lock; }
      set
      {
        if (SetProperty(value, ref m_position_lock))
        {
          CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool("PositionLock", m_position_lock);
          OnPositionLockChange(true);
        }
      }
    }

    /// <summary>
    /// Works like OnSizeLockChange for the position fields; CalculateMoveTransform then applies the
    /// driving axis's offset to the other two.
    /// </summary>
    void OnPositionLockChange(bool callUpdateControls)
    {
      if (PositionLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            PositionXViewModel.Enabled = true;
            PositionYViewModel.Enabled = false;
            PositionZViewModel.Enabled = false;
            break;
          case 1: // y
            PositionXViewModel.Enabled = false;
            PositionYViewModel.Enabled = true;
            PositionZViewModel.Enabled = false;
            break;
          case 2: // z
            PositionXViewModel.Enabled = false;
            PositionYViewModel.Enabled = false;
            PositionZViewModel.Enabled = true;
            break;
        }
      }
      else
      {
        PositionXViewModel.Enabled = true;
        PositionYViewModel.Enabled = true;
        PositionZViewModel.Enabled = true;
      }
      if (callUpdateControls)
        UpdateControls();
    }

    const double _default_rotation_increment = 5.0;
    /// <summary>
    /// Unlike the other increments, this one is not cached: each get reads the setting again, with
    /// 5.0 as the value when nothing is stored.
    /// </summary>
    public double RotationIncrement
    {
      get { return GetSetting("RotationIncrement", _default_rotation_increment); }
      set { SetDoubleProperty("RotationIncrement", value, _default_rotation_increment); }
    }

    BoxEditNumericUpDownViewModel m_rotation_x_view_model;
    public BoxEditNumericUpDownViewModel RotationXViewModel => m_rotation_x_view_model ?? (m_rotation_x_view_model = new BoxEditNumericUpDownViewModel(this));

    BoxEditNumericUpDownViewModel m_rotation_y_view_model;
    public BoxEditNumericUpDownViewModel RotationYViewModel => m_rotation_y_view_model ?? (m_rotation_y_view_model = new BoxEditNumericUpDownViewModel(this));

    BoxEditNumericUpDownViewModel m_rotation_z_view_model;
    public BoxEditNumericUpDownViewModel RotationZViewModel => m_rotation_z_view_model ?? (m_rotation_z_view_model = new BoxEditNumericUpDownViewModel(this));

    /// <summary>
    /// Persists the rotation lock in the plug-in's settings and re-evaluates which rotation fields
    /// are editable.
    /// </summary>
    public bool RotationLock
    {
      get { return m_rotation_lock; }
      set
      {
        if (SetProperty(value, ref m_rotation_lock))
        {
          CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool("RotationLock", m_rotation_lock);
          OnRotationLockChange(true);
        }
      }
    }

    /// <summary>
    /// Works like OnSizeLockChange for the rotation fields; CalculateRotateTransform copies the
    /// driving angle to the other two axes.
    /// </summary>
    void OnRotationLockChange(bool callUpdateControls)
    {
      if (RotationLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            RotationXViewModel.Enabled = true;
            RotationYViewModel.Enabled = false;
            RotationZViewModel.Enabled = false;
            break;
          case 1: // y
            RotationXViewModel.Enabled = false;
            RotationYViewModel.Enabled = true;
            RotationZViewModel.Enabled = false;
            break;
          case 2: // z
            RotationXViewModel.Enabled = false;
            RotationYViewModel.Enabled = false;
            RotationZViewModel.Enabled = true;
            break;
        }
      }
      else
      {
        RotationXViewModel.Enabled = true;
        RotationYViewModel.Enabled = true;
        RotationZViewModel.Enabled = true;
      }
      if (callUpdateControls)
        UpdateControls();
    }

    /// <summary>
    /// Returns 0 when the setting is missing or unreadable, which for PivotMode means MdBbox and
    /// for CPlaneMode means world coordinates.
    /// </summary>
    int GetIntProperty(string property)
    {
      return GetSetting(property, 0);
    }

    /// <summary>
    /// Restores the previous draw permission afterwards, unlike ShowBbox and PivotMode, which
    /// always end with drawing allowed; the return value tells SetPivot whether anything was
    /// stored.
    /// </summary>
    bool SetIntProperty(string property, int value)
    {
      bool m_allow_draw_bak = m_allow_draw;
      AllowDraw = false;
      bool bReturn = false;
      int oldValue = GetSetting(property, 0);
      if (oldValue != value)
      {
        bReturn = true;
        SaveSetting(property, value);
        CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetInteger(property ?? "", value);
        RaisePropertyChanged(property);
      }
      AllowDraw = m_allow_draw_bak;
      return bReturn;
    }

    /// <summary>
    /// One grid choice per axis: 0 selects the minimum coordinate of the box, 2 the maximum, and
    /// any other value the midpoint, as CalculatePivotPoint reads it.
    /// </summary>
    int[] m_pivot = new int[3];
    /// <summary>
    /// The caller's member name ("PivotX", "PivotY" or "PivotZ") becomes the settings key, and each
    /// read also refreshes that axis's entry in m_pivot.
    /// </summary>
    int GetPivot(int index, [CallerMemberName]string propertyName = null)
    {
      m_pivot[index] = GetIntProperty(propertyName);
      return m_pivot[index];
    }

    /// <summary>
    /// Stores the raw value and, only when it differs from the stored setting, clamps all three
    /// axes into 0 to 2 and refreshes the panel; for example, setting PivotX to 5 stores 5 and
    /// leaves m_pivot[0] at 2.
    /// </summary>
    void SetPivot(int index, int value, [CallerMemberName]string propertyName = null)
    {
      m_pivot[index] = value;
      if (SetIntProperty(propertyName, m_pivot[index]))
      {
        SetPivotLocation(m_pivot[0], m_pivot[1], m_pivot[2]);
        UpdateControls();
      }
    }
    public int PivotX
    {
      get { return GetPivot(0); }
      set { SetPivot(0, value); }
    }

    public int PivotY
    {
      get { return GetPivot(1); }
      set { SetPivot(1, value); }
    }

    public int PivotZ
    {
      get { return GetPivot(2); }
      set { SetPivot(2, value); }
    }

    /// <summary>
    /// The transform for the whole selection when local mode is off; in local mode each
    /// BoxEditObject carries its own Xform instead.
    /// </summary>
    public Transform Xform { get; set; }

    bool m_enable_uniform_constraint;
    public bool EnableUniformConstraint
    {
      get { return m_enable_uniform_constraint; }
      set { SetProperty(value, ref m_enable_uniform_constraint); }
    }

    /// <summary>
    /// Only the groups whose lock is on are re-evaluated, because unlocked groups keep all three
    /// fields enabled.
    /// </summary>
    void OnUniformConstraintChange(bool callUpdateControls)
    {
      if (SizeLock)
        OnSizeLockChange(callUpdateControls);
      if (ScaleLock)
        OnScaleLockChange(callUpdateControls);
      if (PositionLock)
        OnPositionLockChange(callUpdateControls);
      if (RotationLock)
        OnRotationLockChange(callUpdateControls);
    }

    /// <summary>
    /// Restores the previous draw permission after saving, and raises a notification only when the
    /// stored value really changes.
    /// </summary>
    void SetBoolProperty(string property, bool value)
    {
      bool m_allow_draw_bak = m_allow_draw;
      AllowDraw = false;
      bool oldValue = GetSetting(property, false);
      if (oldValue != value)
      {
        SaveSetting(property, value);
        CommandsPlugIn.Instance.Settings.AddChild("BoxEdit").SetBool(property ?? "", value);
        RaisePropertyChanged(property);
      }
      AllowDraw = m_allow_draw_bak;
    }

    bool GetBoolProperty(string property)
    {
      return GetSetting(property, false);
    }

    /// <summary>
    /// Not cached: every read goes to the document strings or plug-in settings, with false as the
    /// default.
    /// </summary>
    public bool CopyObjects
    {
      get { return GetBoolProperty("CopyObjects"); }
      set { SetBoolProperty("CopyObjects", value); }
    }

    public bool SelectCopiedObjects
    {
      get { return GetBoolProperty("SelectCopiedObjects"); }
      set { SetBoolProperty("SelectCopiedObjects", value); }
    }
    #endregion

    #region Properties
    /// <summary>
    /// WorldXY, or the active view's construction plane in construction plane mode;
    /// CalculateBoundingBox sets it before any box is measured.
    /// </summary>
    Plane m_plane;
    public Plane CPlane
    {
      get { return m_plane; }
    }
    #endregion

    /// <summary>
    /// Leaves nine origin points and an identity transform so that code reading Points[0] to
    /// Points[8] still works when nothing is selected.
    /// </summary>
    private void Initialize()
    {
      Xform = Transform.Identity;
      Points.Clear();
      for (int i = 0; i < 9; i++)
        Points.Add(Point3d.Origin);
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later additions, removals and sorting.
    /// </summary>
    public List<BoxEditObject> GetObjects()
    {
      return m_list;
    }

    public int ObjectCount()
    {
      return m_list.Count;
    }

    /// <summary>
    /// In local mode, each object with a valid, non-identity transform is queued with its own
    /// transform, and the command runs only when at least one object is queued; in group mode,
    /// false is returned when there are no objects or when Xform is invalid or the identity.
    /// </summary>
    public bool TransformObjects(bool bCopy, bool bSelectCopy)
    {
      if (GetLocalMode())
      {
        ApplyBoxEditCommand.Instance.Objects.Clear();
        ApplyBoxEditCommand.Instance.Xforms.Clear();
        ApplyBoxEditCommand.Instance.Xform = Transform.Identity;
        ApplyBoxEditCommand.Instance.BLocal = true;
        ApplyBoxEditCommand.Instance.BCopy = bCopy;
        ApplyBoxEditCommand.Instance.BSelectCopy = bSelectCopy;

        foreach (BoxEditObject obj in m_list)
        {
          if (null != obj)
          {
            if (obj.Xform.IsValid)
            {
              if (!obj.Xform.IsIdentity)
              {
                ApplyBoxEditCommand.Instance.Objects.Add(obj.Uuid);
                ApplyBoxEditCommand.Instance.Xforms.Add(obj.Xform);
              }
            }
          }
        }
        if (0 < ApplyBoxEditCommand.Instance.Objects.Count)
        {
          RhinoApp.ExecuteCommand(Document, $"_{ApplyBoxEditCommand.Instance.EnglishName}");
        }

        // The command instance is shared, so its lists and flags are reset after the run to keep a
        // later run from reusing these objects or transforms.
        ApplyBoxEditCommand.Instance.Objects.Clear();
        ApplyBoxEditCommand.Instance.Xforms.Clear();
        ApplyBoxEditCommand.Instance.Xform = Transform.Identity;
        ApplyBoxEditCommand.Instance.BLocal = true;
        ApplyBoxEditCommand.Instance.BCopy = false;
        ApplyBoxEditCommand.Instance.BSelectCopy = false;
      }
      else
      {
        if (ObjectCount() < 1)
          return false;
        if (!Xform.IsValid || Xform.IsIdentity)
          return false;

        ApplyBoxEditCommand.Instance.Objects.Clear();
        foreach (BoxEditObject obj in m_list)
          ApplyBoxEditCommand.Instance.Objects.Add(obj.Uuid);
        ApplyBoxEditCommand.Instance.Xforms.Clear();
        ApplyBoxEditCommand.Instance.Xform = Xform;
        ApplyBoxEditCommand.Instance.BLocal = false;
        ApplyBoxEditCommand.Instance.BCopy = bCopy;
        ApplyBoxEditCommand.Instance.BSelectCopy = bSelectCopy;

        RhinoApp.ExecuteCommand(Document, $"_{ApplyBoxEditCommand.Instance.EnglishName}");

        ApplyBoxEditCommand.Instance.Objects.Clear();
        ApplyBoxEditCommand.Instance.Xforms.Clear();
        ApplyBoxEditCommand.Instance.Xform = Transform.Identity;
        ApplyBoxEditCommand.Instance.BLocal = true;
        ApplyBoxEditCommand.Instance.BCopy = false;
        ApplyBoxEditCommand.Instance.BSelectCopy = false;
      }

      return true;
    }

    /// <summary>
    /// Counts how many of the three edges from corner 0 are shorter than SqrtEpsilon and returns
    /// that count, or -1 when fewer than eight corners are given. Only when exactly one edge is
    /// degenerate does rect receive the four corners of the flat face: zero X extent gives corners
    /// 0, 4, 7, 3, zero Y gives 0, 1, 5, 4, and zero Z gives 0, 1, 2, 3.
    /// </summary>
    public static int ClassifyBox(Point3dList corners, out Point3dList rect)
    {
      rect = new Point3dList(4);

      // Validate corners
      if (8 > corners.Count)
        return -1;

      int shared_edge = 0;
      bool xy = false;
      bool yz = false;
      bool xz = false;
      if (Rhino.RhinoMath.SqrtEpsilon > corners[0].DistanceTo(corners[1]))
      {
        shared_edge++;
        xy = true;
      }
      if (Rhino.RhinoMath.SqrtEpsilon > corners[0].DistanceTo(corners[3]))
      {
        shared_edge++;
        yz = true;
      }
      if (Rhino.RhinoMath.SqrtEpsilon > corners[0].DistanceTo(corners[4]))
      {
        shared_edge++;
        xz = true;
      }

      if (1 != shared_edge)
        return shared_edge;

      rect.Add(corners[0]);
      if (xy)
      {
        rect.Add(corners[4]);
        rect.Add(corners[7]);
        rect.Add(corners[3]);
      }
      else if (yz)
      {
        rect.Add(corners[1]);
        rect.Add(corners[5]);
        rect.Add(corners[4]);
      }
      else if (xz)
      {
        rect.Add(corners[1]);
        rect.Add(corners[2]);
        rect.Add(corners[3]);
      }

      return shared_edge;
    }

    /// <summary>
    /// Modified ON_GetTightBoundingBox() to return bboxes in a cPlane
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    bool GetTightBoundingBox(List<RhinoObject> objects, ref BoundingBox tightBbox, bool bGrowBox, bool bUseCPlane)
    {
      if (null == objects)
        throw new ArgumentNullException(nameof(objects));

      // A request to grow an invalid box starts a new one instead, so the first object's box
      // replaces the invalid input.
      if (bGrowBox && !tightBbox.IsValid)
        bGrowBox = false;

      if (!bGrowBox)
      {
        tightBbox.Min = Point3d.Origin;
        tightBbox.Max = Point3d.Origin;
      }

      // Return a bbox in the active construction plane
      Transform xform = Transform.Identity;
      if (bUseCPlane)
      {
        xform = Transform.ChangeBasis(Plane.WorldXY, m_plane);
      }

      foreach (RhinoObject obj in objects)
      {
        if (null == obj)
          continue;

        if (bGrowBox)
        {
          tightBbox.Union(obj.Geometry.GetBoundingBox(xform));
        }
        else
        {
          tightBbox = obj.Geometry.GetBoundingBox(xform);
          bGrowBox = true;
        }
      }

      return bGrowBox;
    }

    /// <summary>
    /// A single object always takes the group path, even with LocalMode on, because a per-object
    /// result would match the group result.
    /// </summary>
    public bool GetLocalMode()
    {
      return (LocalMode && 1 < m_list.Count);
    }

    /// <summary>
    /// Clears only the transform or transforms that the current mode uses.
    /// </summary>
    public void ResetXform()
    {
      if (GetLocalMode())
      {
        foreach (BoxEditObject obj in m_list)
          obj.Xform = Transform.Identity;
      }
      else
        Xform = Transform.Identity;
    }

    /// <summary>
    /// Uses one tenth of the model's absolute tolerance, or 0.0001 when no document is found.
    /// </summary>
    public double Tolerance()
    {
      RhinoDoc doc = Document;
      double absTol = null == doc ? 0.001 : doc.ModelAbsoluteTolerance;
      return absTol * 0.1;
    }

    /// <summary>
    /// Returns the edge length from corner 0 to the given corner when every object agrees within
    /// Tolerance, and UnsetValue when they differ or the list is empty; for example, X lengths of
    /// 10 and 10.00005 with a tolerance of 0.0001 give 10, while 10 and 12 give UnsetValue.
    /// </summary>
    private double LocalDim(int index)
    {
      if (0 == m_list.Count)
        return RhinoMath.UnsetValue;

      double testTol = Tolerance();
      double x = m_list[0].Points[0].DistanceTo(m_list[0].Points[index]);

      for (int i = 1; m_list.Count > i; i++)
      {
        double y = m_list[i].Points[0].DistanceTo(m_list[i].Points[index]);
        if (Math.Abs(x - y) > testTol)
          return RhinoMath.UnsetValue;
      }

      return x;
    }

    public double LocalDimX() { return LocalDim(1); }
    public double LocalDimY() { return LocalDim(3); }
    public double LocalDimZ() { return LocalDim(4); }

    public double GlobalDimX() { return Points[0].DistanceTo(Points[1]); }
    public double GlobalDimY() { return Points[0].DistanceTo(Points[3]); }
    public double GlobalDimZ() { return Points[0].DistanceTo(Points[4]); }

    /// <summary>
    /// Points are stored in world coordinates, so for any mode other than 0, the pivot is converted
    /// into construction plane coordinates before being shown.
    /// </summary>
    public Point3d GlobalPos()
    {
      Point3d pos = Points[8];
      if (0 == CPlaneMode)
        return pos; // world

      Transform xform = Transform.ChangeBasis(Plane.WorldXY, CPlane);
      pos.Transform(xform);

      return pos;
    }

    /// <summary>
    /// Keeps each coordinate that every object's pivot shares within ZeroTolerance and sets the
    /// others to UnsetValue; for example, pivots (1,2,3) and (1,5,3) give (1, Unset, 3). The loop
    /// stops early once all three coordinates are unset.
    /// </summary>
    public Point3d LocalPos()
    {
      if (0 == m_list.Count)
        return Point3d.Unset;

      Transform xform = Transform.ChangeBasis(Plane.WorldXY, CPlane);
      Point3d pos = m_list[0].Points[8];
      if (1 == CPlaneMode)
        pos.Transform(xform);

      for (int i = 1; m_list.Count > i; i++)
      {
        Point3d other = m_list[i].Points[8];
        if (1 == CPlaneMode)
          other.Transform(xform);

        if (Math.Abs(pos.X - other.X) > RhinoMath.ZeroTolerance)
          pos.X = RhinoMath.UnsetValue;
        if (Math.Abs(pos.Y - other.Y) > RhinoMath.ZeroTolerance)
          pos.Y = RhinoMath.UnsetValue;
        if (Math.Abs(pos.Z - other.Z) > RhinoMath.ZeroTolerance)
          pos.Z = RhinoMath.UnsetValue;

        if (RhinoMath.UnsetValue == pos.X && RhinoMath.UnsetValue == pos.Y && RhinoMath.UnsetValue == pos.Z)
          break;
      }

      return pos;
    }

    /// <summary>
    /// the pivot point is the express point that the scale transform and rotate transform should be applied against
    /// </summary>
    Point3d CalculatePivotPoint(Point3dList points, Point blockInsertionPoint)
    {
      Point3d pivotPoint;
      // Set if mode = BlockInsertionPoint
      if (null != blockInsertionPoint && EPivotMode.MdBlockInsertionPoint == (EPivotMode)PivotMode)
      {
        pivotPoint = blockInsertionPoint.Location;
        return pivotPoint;
      }

      // Then is the gumball, return gumball plane origin if active
      if (UseGumBallPivot(out pivotPoint))
        return pivotPoint;

      // Return one of 27 possible pivot points along x, y, or z axis of the box
      pivotPoint = Point3d.Origin;
      if (0 == m_pivot[0])
        pivotPoint.X = points[0].X;
      else if (2 == m_pivot[0])
        pivotPoint.X = points[6].X;
      else
        pivotPoint.X = (points[0].X + points[6].X) / 2;

      if (0 == m_pivot[1])
        pivotPoint.Y = points[0].Y;
      else if (2 == m_pivot[1])
        pivotPoint.Y = points[6].Y;
      else
        pivotPoint.Y = (points[0].Y + points[6].Y) / 2.0;

      if (0 == m_pivot[2])
        pivotPoint.Z = points[0].Z;
      else if (2 == m_pivot[2])
        pivotPoint.Z = points[6].Z;
      else
        pivotPoint.Z = (points[0].Z + points[6].Z) / 2.0;

      return pivotPoint;
    }

    /// <summary>
    /// Number of leading entries of m_list that are known to be sorted by Uuid; every path that
    /// changes the list must keep it no greater than m_list.Count.
    /// </summary>
    int m_sorted_count;
    void SortHelper()
    {
      // Sorts the whole list, so afterwards every entry is in the sorted prefix; any index found
      // before the sort may point to a different object after it.
      if (m_sorted_count < m_list.Count)
      {
        m_list.Sort(m_box_edit_object_comparer);
        m_sorted_count = m_list.Count;
      }
    }

    int SearchHelper(Guid uuid)
    {
      // purpose is to find the index in m_list that has a value of uuid
      // so we can use 'm_list[index]' to get the associated BoxEditObject
      if (null == m_list || 0 == m_list.Count)
        return -1;
      // RemoveObject keeps the sorted count within the list; a larger one would leave the prefix
      // untrusted for a binary search, and the lookup reports not found.
      if (m_sorted_count > m_list.Count)
        return -1;

      // Sorts again only when more than eight entries lie outside the sorted prefix; for example,
      // 20 entries with 10 sorted trigger a sort, while 15 with 10 sorted are searched partly by
      // linear scan.
      if (m_list.Count - m_sorted_count > 8)
        SortHelper();

      // The probe object carries only the id, which is all the comparer looks at.
      BoxEditObject targetObj = new BoxEditObject(uuid);
      // BinarySearch returns a negative number when the id is not in the sorted prefix, and the
      // search then falls through to the linear scan of the tail.
      int index = m_list.BinarySearch(0, m_sorted_count, targetObj, m_box_edit_object_comparer);
      if (index >= 0 && index < m_list.Count)
        return index;

      for (int i = m_sorted_count; i < m_list.Count; i++)
      {
        if (uuid == m_list[i].Uuid)
          return i;
      }

      return -1;
    }

    /// <summary>
    /// Returns null when the id is not in the list.
    /// </summary>
    BoxEditObject FindObject(Guid uuid)
    {
      int index = SearchHelper(uuid);
      if (index >= 0 && index < m_list.Count)
        return (m_list[index]);

      return null;
    }

    /// <summary>
    /// Expressly sort the objects by uuid
    /// that enables us to use binary_search
    /// </summary>
    class BoxEditObjectComparer : IComparer<BoxEditObject>
    {
      /// <summary>
      /// Treats a null on either side as equal, so null entries do not order consistently and
      /// should not be stored in the list.
      /// </summary>
      public int Compare(BoxEditObject a, BoxEditObject b)
      {
        if (null == a || null == b)
          return 0;

        return a.Uuid.CompareTo(b.Uuid);
      }
    }

    BoxEditObjectComparer m_box_edit_object_comparer = new BoxEditObjectComparer();

    /// <summary>
    /// Invalid or null Rhino objects give null without any search.
    /// </summary>
    internal BoxEditObject FindObject(RhinoObject rhObject)
    {
      BoxEditObject rc = null;
      if (null != rhObject && rhObject.IsValid)
        rc = FindObject(rhObject.Id);
      return rc;
    }

    /// <summary>
    /// A new array is built on each access, but it holds the same lazily created view models every
    /// time, in the order scale, size, position, rotation.
    /// </summary>
    KeyValuePair<string, BoxEditNumericUpDownViewModel>[] NumericControls => new KeyValuePair<string, BoxEditNumericUpDownViewModel>[]
    {
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(ScaleXViewModel), ScaleXViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(ScaleYViewModel), ScaleYViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(ScaleZViewModel), ScaleZViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(SizeXViewModel), SizeXViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(SizeYViewModel), SizeYViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(SizeZViewModel), SizeZViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(PositionXViewModel), PositionXViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(PositionYViewModel), PositionYViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(PositionZViewModel), PositionZViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(RotationXViewModel), RotationXViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(RotationYViewModel), RotationYViewModel),
      new KeyValuePair<string, BoxEditNumericUpDownViewModel>(nameof(RotationZViewModel), RotationZViewModel)
    };

    /// <summary>
    /// Fields that currently show an offset rather than an absolute value get the "Δ" prefix.
    /// </summary>
    void UpdateDeltaString()
    {
      foreach (var x in NumericControls)
      {
        x.Value.PrefixText = UseRelativeValue(x.Value) ? "Δ" : "";
      }
    }

    /// <summary>
    /// In local mode, a field that was set to override relative display counts as absolute; outside
    /// local mode, the override is ignored.
    /// </summary>
    bool UseRelativeValue(BoxEditNumericUpDownViewModel vm)
    {
      if (GetLocalMode() && vm.OverrideUseRelative)
        return false;
      return vm.UseRelativeValue;
    }

    /// <summary>
    /// Turns the size fields into per-axis factors against the current edge lengths and scales
    /// about points[8] along the CPlane axes. Relative fields add their value to the current
    /// length. For example, lengths 10, 4 and 2 with X set to 15 and SizeLock on X give Y 6, Z 3
    /// and a factor of 1.5 on every axis.
    /// </summary>
    Transform CalculateSizeTransform(Point3dList points, bool updateViewModel)
    {
      Transform rc = Transform.Identity;
      if (points.Count < 8)
        return rc;

      Vector3d xDir = points[1] - points[0];
      Vector3d yDir = points[3] - points[0];
      Vector3d zDir = points[4] - points[0];

      SizeXViewModel.ShowAlternateText = false;
      SizeYViewModel.ShowAlternateText = false;
      SizeZViewModel.ShowAlternateText = false;
      double origx = xDir.Length;
      double origy = yDir.Length;
      double origz = zDir.Length;

      double newx = SizeXViewModel.Value;
      double newy = SizeYViewModel.Value;
      double newz = SizeZViewModel.Value;

      if (SizeXViewModel.UseRelativeValue)
        newx = SizeXViewModel.Value + origx;

      if (SizeYViewModel.UseRelativeValue)
        newy = SizeYViewModel.Value + origy;

      if (SizeZViewModel.UseRelativeValue)
        newz = SizeZViewModel.Value + origz;

      if (SizeLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            if (SizeXViewModel.UseRelativeValue)
            {
              newy = SizeYViewModel.UseRelativeValue ? newx : newy + newx;
              newz = SizeZViewModel.UseRelativeValue ? newx : newz + newx;
            }
            else
            {
              double delta = newx - origx;
              // A near-zero current X length gives a ratio of 1.0, so the other axes keep their
              // length instead of dividing by zero.
              double scale = Math.Abs(origx) > 0.0000001 ? (newx / origx) : 1.0;
              newy = SizeYViewModel.UseRelativeValue ? delta : origy * scale;
              newz = SizeZViewModel.UseRelativeValue ? delta : origz * scale;
            }
            if (updateViewModel)
            {
              SizeYViewModel.Set(newy);
              SizeZViewModel.Set(newz);
            }
            break;
          case 1: // y
            if (SizeYViewModel.UseRelativeValue)
            {
              newx = SizeXViewModel.UseRelativeValue ? newy : newx + newy;
              newz = SizeZViewModel.UseRelativeValue ? newy : newz + newy;
            }
            else
            {
              double delta = newy - origy;
              double scale = Math.Abs(origy) > 0.0000001 ? (newy / origy) : 1.0;
              newx = SizeXViewModel.UseRelativeValue ? delta : origx * scale;
              newz = SizeZViewModel.UseRelativeValue ? delta : origz * scale;
            }
            if (updateViewModel)
            {
              SizeXViewModel.Set(newx);
              SizeZViewModel.Set(newz);
            }
            break;
          case 2: // z
            if (SizeZViewModel.UseRelativeValue)
            {
              newx = SizeXViewModel.UseRelativeValue ? newz : newx + newz;
              newy = SizeYViewModel.UseRelativeValue ? newz : newy + newz;
            }
            else
            {
              double delta = newz - origz;
              double scale = Math.Abs(origz) > 0.0000001 ? (newz / origz) : 1.0;
              newx = SizeXViewModel.UseRelativeValue ? delta : origx * scale;
              newy = SizeYViewModel.UseRelativeValue ? delta : origy * scale;
            }
            if (updateViewModel)
            {
              SizeXViewModel.Set(newx);
              SizeYViewModel.Set(newy);
            }
            break;
        }
      }

      double finalNewX = newx;
      double finalNewY = newy;
      double finalNewZ = newz;

      // An axis with zero length gets the factor 0, and the checks below return the identity when
      // nothing would change: all factors are 0, all are 1, or two are 1 and the flat axis is 0
      // (for example, a flat 10 by 4 rectangle sized to 10 by 4 gives (1,1,0)).
      double scaleX = Math.Abs(origx) > 0 ? finalNewX / origx : 0;
      double scaleY = Math.Abs(origy) > 0 ? finalNewY / origy : 0;
      double scaleZ = Math.Abs(origz) > 0 ? finalNewZ / origz : 0;
      if (0.0 == scaleX && 0.0 == scaleY && 0.0 == scaleZ)
        return rc;
      if (1.0 == scaleX && 1.0 == scaleY && 0.0 == scaleZ)
        return rc;
      if (1.0 == scaleX && 0.0 == scaleY && 1.0 == scaleZ)
        return rc;
      if (0.0 == scaleX && 1.0 == scaleY && 1.0 == scaleZ)
        return rc;
      if (1.0 == scaleX && 1.0 == scaleY && 1.0 == scaleZ)
        return rc;

      xDir.Unitize();
      yDir.Unitize();
      Plane scalePlane = CPlane;
      scalePlane.Origin = points[8]; //bbox center
      rc = Transform.Scale(scalePlane, scaleX, scaleY, scaleZ);
      // The scale fields mirror the computed factors, except in local mode with a relative size: a
      // zero offset shows 1.0, and a nonzero offset is marked as varying, because adding the same
      // offset to objects of different lengths gives each object a different factor.
      if (updateViewModel)
      {
        if (GetLocalMode())
        {
          if (UseRelativeValue(SizeXViewModel))
          {
            if (0.0 == SizeXViewModel.RelativeValue)
              ScaleXViewModel.Set(1.0);
            else
              ScaleXViewModel.SetVaries(1.0);
          }
          else
            ScaleXViewModel.Set(scaleX);

          if (UseRelativeValue(SizeYViewModel))
          {
            if (0.0 == SizeYViewModel.RelativeValue)
              ScaleYViewModel.Set(1.0);
            else
              ScaleYViewModel.SetVaries(1.0);
          }
          else
            ScaleYViewModel.Set(scaleY);

          if (UseRelativeValue(SizeZViewModel))
          {
            if (0.0 == SizeZViewModel.RelativeValue)
              ScaleZViewModel.Set(1.0);
            else
              ScaleZViewModel.SetVaries(1.0);
          }
          else
            ScaleZViewModel.Set(scaleZ);

        }
        else
        {
          ScaleXViewModel.Set(scaleX);
          ScaleYViewModel.Set(scaleY);
          ScaleZViewModel.Set(scaleZ);
        }
      }

      return rc;
    }

    /// <summary>
    /// Modified ON::TransformFromDoubles2() to handle cases when setting a relative scale of zero
    /// </summary>
    Transform CalculateScaleTransform(Point3dList points, bool updateViewModel)
    {
      Transform rc = Transform.Identity;
      if (points.Count < 8)
        return rc;

      Vector3d xDir = points[1] - points[0];
      Vector3d yDir = points[3] - points[0];
      Vector3d zDir = points[4] - points[0];

      ScaleXViewModel.ShowAlternateText = false;
      ScaleYViewModel.ShowAlternateText = false;
      ScaleZViewModel.ShowAlternateText = false;

      if (ScaleLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            ScaleYViewModel.Set(ScaleXViewModel.Value);
            ScaleZViewModel.Set(ScaleXViewModel.Value);
            ScaleYViewModel.RelativeValue = ScaleZViewModel.RelativeValue = ScaleXViewModel.RelativeValue;
            break;
          case 1: // y
            ScaleXViewModel.Set(ScaleYViewModel.Value);
            ScaleZViewModel.Set(ScaleYViewModel.Value);
            ScaleXViewModel.RelativeValue = ScaleZViewModel.RelativeValue = ScaleYViewModel.RelativeValue;
            break;
          case 2: // z
            ScaleXViewModel.Set(ScaleZViewModel.Value);
            ScaleYViewModel.Set(ScaleZViewModel.Value);
            ScaleXViewModel.RelativeValue = ScaleYViewModel.RelativeValue = ScaleZViewModel.RelativeValue;
            break;
        }
      }

      double scaleX = UseRelativeValue(ScaleXViewModel) ? ScaleXViewModel.RelativeValue : ScaleXViewModel.Value;
      double scaleY = UseRelativeValue(ScaleYViewModel) ? ScaleYViewModel.RelativeValue : ScaleYViewModel.Value;
      double scaleZ = UseRelativeValue(ScaleZViewModel) ? ScaleZViewModel.RelativeValue : ScaleZViewModel.Value;
      // A zero factor would flatten the box, so any zero factor, like the all-ones case, returns
      // the identity instead.
      if (0.0 == scaleX || 0.0 == scaleY || 0.0 == scaleZ)
        return rc;
      if (1.0 == scaleX && 1.0 == scaleY && 1.0 == scaleZ)
        return rc;

      double newx = xDir.Length * scaleX;
      double newy = yDir.Length * scaleY;
      double newz = zDir.Length * scaleZ;

      xDir.Unitize();
      yDir.Unitize();
      Plane scalePlane = CPlane;
      scalePlane.Origin = points[8]; //bbox center
      if (ScaleLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            rc = Transform.Scale(scalePlane, scaleX, scaleX, scaleX);
            break;
          case 1: // y
            rc = Transform.Scale(scalePlane, scaleY, scaleY, scaleY);
            break;
          case 2: // z
            rc = Transform.Scale(scalePlane, scaleZ, scaleZ, scaleZ);
            break;
        }
      }
      else
      {
        rc = Transform.Scale(scalePlane, scaleX, scaleY, scaleZ);
      }
      // In local mode with relative size display, the size fields show UnsetValue, marked as
      // varying unless the factor is 1, because each object's new length differs.
      if (updateViewModel)
      {
        if (GetLocalMode())
        {
          if (UseRelativeValue(SizeXViewModel))
          {
            if (1.0 == scaleX)
              SizeXViewModel.Set(RhinoMath.UnsetValue);
            else
              SizeXViewModel.SetVaries(RhinoMath.UnsetValue);
          }
          else
            SizeXViewModel.Set(newx);

          if (UseRelativeValue(SizeYViewModel))
          {
            if (1.0 == scaleY)
              SizeYViewModel.Set(RhinoMath.UnsetValue);
            else
              SizeYViewModel.SetVaries(RhinoMath.UnsetValue);
          }
          else
            SizeYViewModel.Set(newy);

          if (UseRelativeValue(SizeZViewModel))
          {
            if (1.0 == scaleZ)
              SizeZViewModel.Set(RhinoMath.UnsetValue);
            else
              SizeZViewModel.SetVaries(RhinoMath.UnsetValue);
          }
          else
            SizeZViewModel.Set(newz);

        }
        else
        {
          SizeXViewModel.Set(newx);
          SizeYViewModel.Set(newy);
          SizeZViewModel.Set(newz);
        }
      }

      return rc;
    }

    /// <summary>
    /// Returns a translation vector, not a transform. With PositionLock, the driving axis's offset
    /// is applied to the others: if pivot X is 5 and the X field is 8, the offset is 3, so a pivot
    /// Y of 2 becomes 5. A vector within the IsTiny tolerance counts as no move.
    /// </summary>
    Vector3d CalculateMoveTransform(Point3dList points, bool updateViewModels)
    {
      if (points.Count < 8)
        return new Vector3d(0, 0, 0);

      Point3d pos;
      pos = points[8];
      double x = PositionXViewModel.Value;
      double y = PositionYViewModel.Value;
      double z = PositionZViewModel.Value;

      bool useRelX = UseRelativeValue(PositionXViewModel);
      bool useRelY = UseRelativeValue(PositionYViewModel);
      bool useRelZ = UseRelativeValue(PositionZViewModel);

      if (PositionLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            if (PositionXViewModel.UseRelativeValue)
            {
              y = PositionYViewModel.UseRelativeValue ? x : pos.Y + x;
              z = PositionZViewModel.UseRelativeValue ? x : pos.Z + x;
            }
            else
            {
              double dm = (x - pos.X);
              y = PositionYViewModel.UseRelativeValue ? dm : pos.Y + dm;
              z = PositionZViewModel.UseRelativeValue ? dm : pos.Z + dm;
            }
            if (updateViewModels)
            {
              PositionYViewModel.Set(y);
              PositionZViewModel.Set(z);
            }
            break;
          case 1: // y
            if (PositionYViewModel.UseRelativeValue)
            {
              x = PositionXViewModel.UseRelativeValue ? y : pos.X + y;
              z = PositionZViewModel.UseRelativeValue ? y : pos.Z + y;
            }
            else
            {
              double dm = (y - pos.Y);
              x = PositionXViewModel.UseRelativeValue ? dm : pos.X + dm;
              z = PositionZViewModel.UseRelativeValue ? dm : pos.Z + dm;
            }
            if (updateViewModels)
            {
              PositionXViewModel.Set(x);
              PositionZViewModel.Set(z);
            }
            break;
          case 2: // z
            if (PositionZViewModel.UseRelativeValue)
            {
              x = PositionXViewModel.UseRelativeValue ? z : pos.X + z;
              y = PositionYViewModel.UseRelativeValue ? z : pos.Y + z;
            }
            else
            {
              double dm = (z - pos.Z);
              x = PositionXViewModel.UseRelativeValue ? dm : pos.X + dm;
              y = PositionYViewModel.UseRelativeValue ? dm : pos.Y + dm;
            }
            if (updateViewModels)
            {
              PositionXViewModel.Set(x);
              PositionYViewModel.Set(y);
            }
            break;
        }
      }

      Point3d target;
      Vector3d delta;

      // In local mode, the pivot is moved into CPlane coordinates, relative fields add their
      // offset to it, and the target is mapped back to world coordinates before the difference is
      // taken, so each object moves by its own offset.
      if (GetLocalMode())
      {
        if (1 == CPlaneMode)
        {
          Transform xform = Transform.ChangeBasis(Plane.WorldXY, CPlane);
          pos.Transform(xform);
        }

        var newX = useRelX ? pos.X + x : x;
        var newY = useRelY ? pos.Y + y : y;
        var newZ = useRelZ ? pos.Z + z : z;
        target = new Point3d(newX, newY, newZ);

        if (1 == CPlaneMode)
        {
          Transform xform = Transform.ChangeBasis(CPlane, Plane.WorldXY);
          target.Transform(xform);
        }

        delta = target - points[8];
      }
      else
      {
        // In group mode, the fields hold the absolute target of the pivot, in CPlane coordinates
        // when CPlaneMode is 1.
        pos = new Point3d(x, y, z);

        if (1 == CPlaneMode)
        {
          Transform xform = Transform.ChangeBasis(CPlane, Plane.WorldXY);
          pos.Transform(xform);
        }

        delta = pos - points[8];
      }

      if (delta.IsTiny())
        return new Vector3d(0, 0, 0);

      return delta;
    }

    /// <summary>
    /// Angles are in degrees and applied about points[8]. A copy of the CPlane is rotated about its
    /// own X axis, then its new Y axis, then its new Z axis, and the result maps the original plane
    /// onto the rotated one; angles of zero or UnsetValue are skipped, so varying fields add no
    /// rotation.
    /// </summary>
    Transform CalculateRotateTransform(Point3dList points, bool updateViewModel)
    {
      Transform rc = Transform.Identity;
      if (points.Count < 8)
        return rc;

      double angleX = RotationXViewModel.Value;
      double angleY = RotationYViewModel.Value;
      double angleZ = RotationZViewModel.Value;

      if (RotationLock)
      {
        switch (UniformConstraint)
        {
          case 0: // x
            angleZ = angleY = angleX;
            if (updateViewModel)
            {
              RotationYViewModel.Set(angleX);
              RotationZViewModel.Set(angleX);
            }
            break;
          case 1: // y
            angleZ = angleX = angleY;
            if (updateViewModel)
            {
              RotationXViewModel.Set(angleY);
              RotationZViewModel.Set(angleY);
            }
            break;
          case 2: // z
            angleY = angleX = angleZ;
            if (updateViewModel)
            {
              RotationXViewModel.Set(angleZ);
              RotationYViewModel.Set(angleZ);
            }
            break;
        }
      }

      if (0.0 == angleX && 0.0 == angleY && 0.0 == angleZ)
        return rc;

      Point3d pivot = points[8];

      // Rotation
      Vector3d xDir = points[1] - points[0];
      xDir.Unitize();
      Vector3d yDir = points[3] - points[0];
      yDir.Unitize();

      Plane plane = CPlane;
      plane.Origin = pivot;
      Plane pl1 = plane;

      if (0.0 != angleX && RhinoMath.UnsetValue != angleX)
      {
        Transform angleXMat = Transform.Rotation(angleX * Math.PI / 180.0, pl1.XAxis, pl1.Origin);
        pl1.Transform(angleXMat);
      }

      if (0.0 != angleY && RhinoMath.UnsetValue != angleY)
      {
        Transform angleYMat = Transform.Rotation(angleY * Math.PI / 180.0, pl1.YAxis, pl1.Origin);
        pl1.Transform(angleYMat);
      }

      if (0.0 != angleZ && RhinoMath.UnsetValue != angleZ)
      {
        Transform angleZMat = Transform.Rotation(angleZ * Math.PI / 180.0, pl1.ZAxis, pl1.Origin);
        pl1.Transform(angleZMat);
      }

      rc = Transform.PlaneToPlane(plane, pl1);

      return rc;
    }

    /// <summary>
    /// Starts false, so until Apply chooses the size phase, CalculateBoundingBox recomputes through
    /// the scale calculation.
    /// </summary>
    bool m_do_size; // apply calculation to size or scale phase
    bool m_in_transform_calculation = false;
    /// <summary>
    /// Clears m_in_transform_calculation again when it ends, and afterwards allows drawing only
    /// when there are objects and drawing is permitted.
    /// </summary>
    private void CalculateTransform(bool bSize)
    {
      m_in_transform_calculation = true;
      if (!GetLocalMode())
      {
        Transform sizeXform = bSize ? CalculateSizeTransform(Points, true) :
          CalculateScaleTransform(Points, true);

        Vector3d delta = CalculateMoveTransform(Points, true);
        Transform move = Transform.Translation(delta);
        Transform rotate = CalculateRotateTransform(Points, true);

        // The three parts are composed so that size or scale is applied first, then the rotation,
        // then the move; changing the order of the factors would rotate or scale about a point that
        // has already moved.
        Transform xform = move * rotate * sizeXform;
        if (xform.IsValid)
        {
          Xform = xform;
        }
      }
      else
      {
        for (int i = 0; i < m_list.Count; i++)
        {
          BoxEditObject obj = m_list[i];
          if (null == obj)
            continue;

          // Only the first object writes back into the panel fields, so the panel shows that
          // object's linked values while every object gets its own transform.
          Transform sizeXform = bSize ? CalculateSizeTransform(obj.Points, i == 0) :
            CalculateScaleTransform(obj.Points, i == 0);

          Vector3d delta = CalculateMoveTransform(obj.Points, i == 0);
          Transform move = Transform.Translation(delta);

          Transform rotate = CalculateRotateTransform(obj.Points, i == 0);

          // Same order as the group case: size or scale first, then rotate, then move, each worked
          // out from this object's own nine points.
          Transform xform = move * rotate * sizeXform;
          if (xform.IsValid)
          {
            obj.Xform = xform;
          }
        }
      }

      m_in_transform_calculation = false;

      bool bEnable = false;
      if (m_list.Count > 0 && m_allow_draw)
        bEnable = true;

      EnableDraw(bEnable);
    }

    /// <summary>
    /// For example, with the range 0 to 2, 5 becomes 2, -1 becomes 0, and 1 stays 1.
    /// </summary>
    static int ClampIntValue(int input, int min, int max)
    {
      if (input < min)
        return min;
      if (input > max)
        return max;
      return input;
    }

    // sets clamped values for pivot location
    public void SetPivotLocation(int x, int y, int z)
    {
      m_pivot[0] = ClampIntValue(x, 0, 2);
      m_pivot[1] = ClampIntValue(y, 0, 2);
      m_pivot[2] = ClampIntValue(z, 0, 2);
    }

    /// <summary>
    /// Disables drawing first, and with no objects resets to nine origin points and returns false.
    /// It then rebuilds the corners and pivot either for the whole selection or for each object,
    /// and ends by recomputing the transform from the current field values.
    /// </summary>
    public bool CalculateBoundingBox()
    {
      EnableDraw(false);

      if (ObjectCount() < 1)
      {
        Initialize();
        return false;
      }

      m_plane = Plane.WorldXY;
      RhinoDoc doc = Document;
      // The active view is looked up only in construction plane mode; without an active view, the
      // box is measured in WorldXY.
      RhinoView active_view = 1 == CPlaneMode ? doc.Views.ActiveView : null;

      if (1 == CPlaneMode && null != active_view)
        m_plane = active_view.ActiveViewport.ConstructionPlane();

      if (!GetLocalMode())
      {
        List<RhinoObject> rhObjects = new List<RhinoObject>(m_list.Count);
        foreach (BoxEditObject obj in m_list)
        {
          RhinoObject rhObject = obj.GetObject(doc);
          if (null != rhObject)
            rhObjects.Add(rhObject);
        }

        BoundingBox bbox = new BoundingBox();
        if (!GetTightBoundingBox(rhObjects, ref bbox, false, 1 == CPlaneMode))
          return false;

        //bbox is fine for world coords, but we need to transform it
        // to a user selected construction plane
        Points = new Point3dList(9)
        {
          bbox.Corner(true, true, true),
          bbox.Corner(false, true, true),
          bbox.Corner(false, false, true),
          bbox.Corner(true, false, true),
          bbox.Corner(true, true, false),
          bbox.Corner(false, true, false),
          bbox.Corner(false, false, false),
          bbox.Corner(true, false, false)
        };

        Point blockInsertionPoint = null;
        // The insertion point is used only when the selection is exactly one block instance; any
        // other selection passes null, and the pivot falls back to the gumball or the grid.
        if (1 == rhObjects.Count && ObjectType.InstanceReference == rhObjects[0].ObjectType)
        {
          InstanceObject blockObj = (InstanceObject)rhObjects[0];
          blockInsertionPoint = new Point(blockObj.InsertionPoint);
        }
        Points.Add(CalculatePivotPoint(Points, blockInsertionPoint));

        if (1 == CPlaneMode)
        {
          Transform xform = Transform.ChangeBasis(m_plane, Plane.WorldXY);
          Points.Transform(xform);
        }
      }
      else
      {
        // In local mode, an object whose Rhino object or bounding box cannot be found is skipped
        // and keeps its previous points.
        foreach (BoxEditObject obj in m_list)
        {
          RhinoObject rhObject = obj.GetObject(doc);
          if (null == rhObject)
            continue;

          List<RhinoObject> rhObjects = new List<RhinoObject> { rhObject };

          BoundingBox bbox = new BoundingBox();
          if (!GetTightBoundingBox(rhObjects, ref bbox, false, 1 == CPlaneMode))
            continue;

          //bbox is fine for world coords, but we need to transform it
          // to a user selected construction plane
          obj.Points = new Point3dList(9)
          {
            bbox.Corner(true, true, true),
            bbox.Corner(false, true, true),
            bbox.Corner(false, false, true),
            bbox.Corner(true, false, true),
            bbox.Corner(true, true, false),
            bbox.Corner(false, true, false),
            bbox.Corner(false, false, false),
            bbox.Corner(true, false, false)
          };

          Point blockInsertionPoint = null;
          if (ObjectType.InstanceReference == rhObject.ObjectType)
          {
            InstanceObject blockObj = (InstanceObject)rhObject;
            blockInsertionPoint = new Point(blockObj.InsertionPoint);
          }
          obj.Points.Add(CalculatePivotPoint(obj.Points, blockInsertionPoint));

          if (1 == CPlaneMode)
          {
            Transform xform = Transform.ChangeBasis(m_plane, Plane.WorldXY);
            obj.Points.Transform(xform);
          }
        }
      }

      // Ensure that the size/scale mode is correct
      CalculateTransform(m_do_size);
      return true;
    }

    /// <summary>
    /// Only collects the id; AddCachedObjects or RemoveCachedObjects decides what happens to it.
    /// </summary>
    void CacheObject(Guid objectUuid)
    {
      m_cache.Add(objectUuid);
    }

    string m_selected_object_text = "";
    public string SelectedObjectText
    {
      get { return m_selected_object_text; }
      set { SetProperty(value, ref m_selected_object_text); }
    }

    /// <summary>
    /// Does nothing while the interface is disabled or a refresh is already running. The order
    /// matters: the gumball plane must be current before CalculateBoundingBox places the pivot, and
    /// the box must be measured before the fields are filled from it.
    /// </summary>
    public void UpdatePanelControls(bool bFindSelectedObjects = false)
    {
      if (!EnableUserInterface)
        return;
      if (m_in_update_panel_controls)
        return;
      // The using scope clears the re-entry flag on every exit, including the early return when
      // the panel is not open.
      using (new InUpdatePanelControls(this))
      {
        AllowDraw = false;
        if (!IsPanelValidAndOpen())
          return;
        _drawConduit.SetGlobalBBoxColor(Document.Layers.CurrentLayer.Color);

        ResetKeyedInText();

        if (bFindSelectedObjects)
          FindSelectedObjects();

        UpdateGumBallPlane();

        CalculateBoundingBox();
        if (GetLocalMode())
        {
          // In local mode, a size field shows an offset when the objects differ in that dimension;
          // for example, widths of 10 and 12 make LocalDimX unset, so the X field becomes relative
          // and gets the Δ prefix.
          SizeXViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimX();
          SizeYViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimY();
          SizeZViewModel.UseRelativeValue = RhinoMath.UnsetValue == LocalDimZ();
          PositionXViewModel.UseRelativeValue = PositionYViewModel.UseRelativeValue = PositionZViewModel.UseRelativeValue = GetLocalMode();
        }
        else
        {
          SizeXViewModel.UseRelativeValue = SizeYViewModel.UseRelativeValue = SizeZViewModel.UseRelativeValue = false;
          ScaleXViewModel.UseRelativeValue = ScaleYViewModel.UseRelativeValue = ScaleZViewModel.UseRelativeValue = false;
          PositionXViewModel.UseRelativeValue = PositionYViewModel.UseRelativeValue = PositionZViewModel.UseRelativeValue = false;
          RotationXViewModel.UseRelativeValue = RotationYViewModel.UseRelativeValue = RotationZViewModel.UseRelativeValue = false;
        }

        int cnt = m_list.Count;
        if (0 == cnt)
        {
          SelectedObjectText = Localization.LocalizeString("0 objects selected", 867);
          SizeXViewModel.Set(0.0);
          SizeYViewModel.Set(0.0);
          SizeZViewModel.Set(0.0);
          PositionXViewModel.Set(0.0);
          PositionYViewModel.Set(0.0);
          PositionZViewModel.Set(0.0);
        }
        else
        {
          SelectedObjectText = (1 == cnt ?
            Localization.LocalizeString("1 object selected", 868) :
            string.Format(Localization.LocalizeString("{0} objects selected", 869), cnt));

          if (GetLocalMode())
          {
            SizeXViewModel.Set(LocalDimX());
            SizeYViewModel.Set(LocalDimY());
            SizeZViewModel.Set(LocalDimZ());
          }
          else
          {
            SizeXViewModel.Set(GlobalDimX());
            SizeYViewModel.Set(GlobalDimY());
            SizeZViewModel.Set(GlobalDimZ());
          }

          if (GetLocalMode())
          {
            Point3d pos = LocalPos();
            // Position fields start relative in local mode but stay relative only for coordinates
            // where the objects' pivots differ; a shared coordinate is shown as an absolute value.
            PositionXViewModel.UseRelativeValue = PositionXViewModel.UseRelativeValue && RhinoMath.UnsetValue == pos.X;
            PositionXViewModel.Set(pos.X);
            PositionYViewModel.UseRelativeValue = PositionYViewModel.UseRelativeValue && RhinoMath.UnsetValue == pos.Y;
            PositionYViewModel.Set(pos.Y);
            PositionZViewModel.UseRelativeValue = PositionZViewModel.UseRelativeValue && RhinoMath.UnsetValue == pos.Z;
            PositionZViewModel.Set(pos.Z);
          }
          else
          {
            Point3d pos = GlobalPos();
            PositionXViewModel.Set(pos.X);
            PositionYViewModel.Set(pos.Y);
            PositionZViewModel.Set(pos.Z);
          }
        }

        // Scale and rotation always restart at 1 and 0 after a refresh, and the transforms are
        // reset to match, so each edit starts from the box as it is now.
        ScaleXViewModel.Set(1.0);
        ScaleYViewModel.Set(1.0);
        ScaleZViewModel.Set(1.0);
        RotationXViewModel.Set(0.0);
        RotationYViewModel.Set(0.0);
        RotationZViewModel.Set(0.0);

        ResetXform();

        EnableControls(0 != m_list.Count);
        if (0 != m_list.Count)
        {
          // The pivot grid is disabled while the gumball supplies the pivot. Gumball mode forces
          // group mode, because there is only one gumball origin, and block mode forces local
          // mode, so that each block pivots on its own insertion point.
          EnablePivots = !UseGumBallPivot(out _);

          EnableLocal = true;
          if (EPivotMode.MdGumball == (EPivotMode)PivotMode)
          {
            if (UseGumBallPivot(out _))
            {
              LocalMode = false;
              EnableLocal = false;
            }
          }
          else if (EPivotMode.MdBlockInsertionPoint == (EPivotMode)PivotMode)
          {
            LocalMode = true;
            EnableLocal = false;
          }

          AllowDraw = true;
        }
      }
    }

    /// <summary>
    /// A disposable scope for the re-entry flag: construction sets it and Dispose clears it.
    /// UpdatePanelControls returns early while the flag is set, so these scopes never nest.
    /// </summary>
    class InUpdatePanelControls : IDisposable
    {
      private BoxEditViewModel Parent { get; }
      public InUpdatePanelControls(BoxEditViewModel vm)
      {
        Parent = vm;
        vm.m_in_update_panel_controls = true;
      }

      public void Dispose()
      {
        Parent.m_in_update_panel_controls =false;
      }
    }
  }
}
