/*
 * Backs the layer state manager panel for one Rhino document, found from its runtime serial number
 * on each access. It mirrors the document's named layer states into a sorted, filterable list and
 * tracks the user's selection. It also exposes enabled flags, images, labels and checkbox values
 * for the view to bind to. The checkbox values are kept in the document through LayerStateHelpers
 * rather than in fields, so each getter reads them back. Save, update, restore, delete and rename
 * set ActiveLayerStateEvent while they run, which lets the static document event handlers skip
 * refilling the list during some of those changes. The handlers find this view model through the
 * document's RuntimeData.
 */
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Resources;
using Rhino.UI;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Eto.Drawing;

using System.IO;
using System.Collections;
using System.Globalization;

namespace Commands.Commands.LayerStateManager
{
  class LayerStateViewModel : ViewModel
  {
    /// <summary>
    /// The sort delegate is attached before FillCollection, so the first Refresh already orders the
    /// items through SortProc.
    /// </summary>
    public LayerStateViewModel(uint documentSerialNumber)
    {
      DocumentSerialNumber = documentSerialNumber;
      LayerStates = new FilterCollection<LayerState>() { Sort = SortProc };
      SelectedItems = new ObservableCollection<LayerState>();
      FillCollection();
      HookEvents();
    }

    #region properties

    public string Title => Localization.LocalizeString("Layer States", 1689);

    public uint DocumentSerialNumber { get; }

    /// <summary>
    /// Looked up from the serial number on each access, so it yields null once the document is
    /// gone; the operations below check for null before using it.
    /// </summary>
    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);

    public FilterCollection<LayerState> LayerStates { get; }

    private bool m_sort_ascending = true;
    /// <summary>
    /// Flipping the direction only needs a Refresh, because SortProc reads this value on every
    /// comparison.
    /// </summary>
    public bool SortAscending
    {
      get { return m_sort_ascending; }
      set
      {
        if (SetProperty(value, ref m_sort_ascending))
          LayerStates.Refresh();
      }
    }

    private string m_filter_text = string.Empty;
    /// <summary>
    /// A changed value rebuilds the filter predicate through Filter.
    /// </summary>
    public string FilterText
    {
      get { return m_filter_text; }
      set
      {
        if (SetProperty(value, ref m_filter_text))
          Filter();
      }
    }

    /// <summary>
    /// Trims the stored text in place, then either drops the filter or installs a case-insensitive
    /// substring match on the name. For example, "  Plan " becomes "Plan" and keeps an item named
    /// "Floor plan A". The lambda reads m_filter_text each time it runs, not when it is created.
    /// </summary>
    public void Filter()
    {
      if (null != m_filter_text)
        m_filter_text = m_filter_text.Trim();

      if (string.IsNullOrEmpty(m_filter_text))
      {
        LayerStates.Filter = null;
      }
      else
      {
        LayerStates.Filter = (filter) => filter.Name.ToLower(CultureInfo.InvariantCulture).Contains(m_filter_text.ToLower(CultureInfo.InvariantCulture));
      }

      LayerStates.Refresh();
    }

    private ObservableCollection<LayerState> SelectedItems { get; }
    /// <summary>
    /// Bound to the view's selection. The setter keeps only LayerState items, drops any other
    /// objects and swallows any exception from enumerating the incoming set. It then raises the
    /// control notifications, even for an empty set, so buttons and images follow the new
    /// selection.
    /// </summary>
    public IEnumerable<object> SelectedObjects
    {
      get
      {
        return SelectedItems;
      }
      set
      {
        SelectedItems.Clear();
        try
        {
          if (null != value)
            foreach (var layerState in value.OfType<LayerState>())
              SelectedItems.Add(layerState);
        }
        catch { }
        RaiseControlPropertyChanged();
      }
    }

    /// <summary>
    /// True only when the model group checkbox is on and the stored mask holds at least one
    /// model-level flag; viewport flags alone do not count.
    /// </summary>
    bool AreModelPropertiesEnabled
    {
      get
      {
        if (ModelPropertiesChecked)
        {
          RestoreLayerProperties mask = RestoreLayerProperties;
          if (mask.HasFlag(RestoreLayerProperties.Current)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.Visible)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.Locked)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.Color)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.RenderMaterial)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.Linetype)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.PrintColor)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.PrintWidth)) { return true; }
        }
        return false;
      }
    }

    /// <summary>
    /// True only when the viewport group checkbox is on and the stored mask holds at least one of
    /// the four viewport flags.
    /// </summary>
    bool AreViewportPropertiesEnabled
    {
      get
      {
        if (ViewportPropertiesChecked)
        {
          RestoreLayerProperties mask = RestoreLayerProperties;
          if (mask.HasFlag(RestoreLayerProperties.ViewportVisible)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.ViewportColor)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.ViewportPrintColor)) { return true; }
          if (mask.HasFlag(RestoreLayerProperties.ViewportPrintWidth)) { return true; }
        }
        return false;
      }
    }

    /// <summary>
    /// Needs exactly one selected state and a non-empty mask. In model view only the model flags
    /// matter, while in a layout either group is enough. Example: with one item selected, a mask of
    /// Visible|ViewportColor and only the viewport group checked, the result is false in model view
    /// and true in a layout.
    /// </summary>
    bool CanRestore
    {
      get
      {
        bool can_restore = false;
        if (SelectedItems.Count == 1 && (uint)RestoreLayerProperties > 0)
        {
          if (ModelViewActive)
          {
            can_restore = AreModelPropertiesEnabled;
          }
          else
          {
            can_restore = AreModelPropertiesEnabled || AreViewportPropertiesEnabled;
          }
        }
        return can_restore;
      }
    }

    /// <summary>
    /// The code treats an empty id from LayerStateHelpers.ActiveViewportId as meaning the model
    /// view is active.
    /// </summary>
    bool ModelViewActive
    {
      get { return Guid.Empty == LayerStateHelpers.ActiveViewportId(Document); }
    }

    Guid ActiveViewportId
    {
      get
      {
        return LayerStateHelpers.ActiveViewportId(Document);
      }
    }

    /// <summary>
    /// Collects the viewport ids of detail objects that are selected, normal, active and neither
    /// locked nor hidden. It returns an empty array rather than null when there is no document or
    /// no such detail, and RestoreLayerState reads that as "restore to the active viewport".
    /// </summary>
    Guid[] SelectedViewportIds
    {
      get
      {
        var doc = Document;
        if (null != doc)
        {
          var settings = new ObjectEnumeratorSettings
          {
            NormalObjects = true,
            LockedObjects = false,
            HiddenObjects = false,
            ActiveObjects = true,
            ReferenceObjects = false,
            SelectedObjectsFilter = true,
            ObjectTypeFilter = ObjectType.Detail
          };

          var objects = doc.Objects.FindByFilter(settings);
          if (null != objects && objects.Length > 0)
          {
            var vpids = new List<Guid>();
            foreach (var rhobj in objects)
            {
              if (null == rhobj)
                continue;

              if (rhobj is DetailViewObject detailview)
              {
                vpids.Add(detailview.Viewport.Id);
              }
            }
            if (vpids.Count > 0)
              return vpids.ToArray();
          }
        }
        return new Guid[] { };
      }
    }

    /// <summary>
    /// Rebuilds the list from the document's state names. After Clear the local count is zero, so
    /// the loop is skipped only when the document has no named states; with no document the list
    /// stays empty. Refresh then applies the current filter and sort.
    /// </summary>
    void FillCollection()
    {
      LayerStates.Clear();
      var doc = Document;
      if (null != doc && doc.NamedLayerStates.Count != LayerStates.Count)
      {
        foreach(var name in doc.NamedLayerStates.Names)
        {
          var layerstate = new LayerState(name);
          LayerStates.Add(layerstate);
        }
      }
      LayerStates.Refresh();
    }

    /// <summary>
    /// Swapping the arguments reverses LayerState.Compare to give descending order.
    /// </summary>
    int SortProc(LayerState a, LayerState b)
    {
      if (!SortAscending)
        return LayerState.Compare(b, a);
      else
        return LayerState.Compare(a, b);
    }

    void ClearCollection()
    {
      LayerStates.Clear();
      LayerStates.Refresh();
    }

    /// <summary>
    /// Notifies each binding whose value depends on the selection, the active view or the group
    /// checkboxes.
    /// </summary>
    void RaiseControlPropertyChanged()
    {
      RaisePropertyChanged(nameof(RestoreImage));
      RaisePropertyChanged(nameof(DeleteImage));
      RaisePropertyChanged(nameof(RestoreEnabled));
      RaisePropertyChanged(nameof(DeleteEnabled));
      RaisePropertyChanged(nameof(ModelPropertiesEnabled));
      RaisePropertyChanged(nameof(ModelPropertiesLayoutEnabled));
      RaisePropertyChanged(nameof(ViewportPropertiesEnabled));
      RaisePropertyChanged(nameof(ViewportPropertiesLayoutEnabled));
    }

    /// <summary>
    /// Notifies each per-flag checkbox, used after a document change when the stored mask may
    /// differ.
    /// </summary>
    void RaiseCheckBoxControlPropertyChange()
    {
      RaisePropertyChanged(nameof(CurrentChecked));
      RaisePropertyChanged(nameof(VisibleChecked));
      RaisePropertyChanged(nameof(LockedChecked));
      RaisePropertyChanged(nameof(ColorChecked));
      RaisePropertyChanged(nameof(LinetypeChecked));
      RaisePropertyChanged(nameof(PrintColorChecked));
      RaisePropertyChanged(nameof(PrintWidthChecked));
      RaisePropertyChanged(nameof(MaterialChecked));

      RaisePropertyChanged(nameof(ViewportVisibleChecked));
      RaisePropertyChanged(nameof(ViewportColorChecked));
      RaisePropertyChanged(nameof(ViewportPrintColorChecked));
      RaisePropertyChanged(nameof(ViewportPrintWidthChecked));
    }

    /// <summary>
    /// Refills and rehooks only when the panel is shown; hiding leaves the list and handlers in
    /// place. Repeating HookEvents adds no duplicate handlers, because each one is attached only
    /// while its static field is null.
    /// </summary>
    public void OnShowHidePanel(bool show)
    {
      if (show)
      {
        FillCollection();
        HookEvents();
      }
    }

    enum LayerStateEvent
    {
      None,
      Save,
      Update,
      Restore,
      Delete,
      Rename,
      Properties,
    }

    /// <summary>
    /// Each operation sets this for its duration and resets it to None at the end.
    /// OnDocumentPropertiesChanged reads it to decide whether to refill, and RenameLayerState reads
    /// it to refuse to start while another operation runs.
    /// </summary>
    LayerStateEvent ActiveLayerStateEvent
    {
      get;
      set;
    }

    #endregion properties

    #region methods

    /// <summary>
    /// Saves under a name from GetUnusedLayerStateName using the active viewport, and returns the
    /// new item's position in LayerStates or -1. The lookup succeeds only if the list already holds
    /// the new name when Save returns. Save is not among the events OnDocumentPropertiesChanged
    /// skips, so a refill from that handler is the only thing here that could put the name there.
    /// </summary>
    public int SaveLayerState()
    {
      int rc = -1;
      ActiveLayerStateEvent = LayerStateEvent.Save;
      var doc = Document;
      if (null != doc)
      {
        var name = LayerStateHelpers.GetUnusedLayerStateName(doc);
        var index = doc.NamedLayerStates.Save(name, ActiveViewportId);
        if (index >= 0)
        {
          var layerstate = LayerStates.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
          if (null != layerstate)
          {
            index = LayerStates.IndexOf(layerstate);
            if (index >= 0)
              rc = index;
          }
        }
      }
      ActiveLayerStateEvent = LayerStateEvent.None;
      return rc;
    }

    /// <summary>
    /// Overwrites the first selected state with the current layer settings. It indexes
    /// SelectedItems[0] without checking the count, so callers need a selection first. The Update
    /// event makes OnDocumentPropertiesChanged skip its refill meanwhile.
    /// </summary>
    public void UpdateLayerState()
    {
      ActiveLayerStateEvent = LayerStateEvent.Update;
      var doc = Document;
      if(null != doc)
      {
        var index = doc.NamedLayerStates.Save(SelectedItems[0].Name, ActiveViewportId);
        if(index >= 0)
        {
          string msg = string.Format(Localization.LocalizeString("Layer state \"{0}\" updated.", 2014), SelectedItems[0].Name);
          RhinoApp.WriteLine(msg);
        }
      }
      ActiveLayerStateEvent = LayerStateEvent.None;
    }

    /// <summary>
    /// Does nothing unless CanRestore holds, so exactly one state is selected.
    /// </summary>
    public void RestoreLayerState()
    {
      ActiveLayerStateEvent = LayerStateEvent.Restore;
      var doc = Document;
      if(null != doc && CanRestore)
      {
        // Builds the mask actually passed to Restore by keeping only the flags whose group
        // checkbox is on. Example: a stored mask of Visible|ViewportColor with only the model
        // group checked yields Visible alone.
        var props = RestoreLayerProperties;
        var layerstate_props = RestoreLayerProperties.None;
        if(ModelPropertiesChecked)
        {
          if (props.HasFlag(RestoreLayerProperties.Current)) { layerstate_props |= RestoreLayerProperties.Current; }
          if (props.HasFlag(RestoreLayerProperties.Visible)) { layerstate_props |= RestoreLayerProperties.Visible; }
          if (props.HasFlag(RestoreLayerProperties.Locked)) { layerstate_props |= RestoreLayerProperties.Locked; }
          if (props.HasFlag(RestoreLayerProperties.Color)) { layerstate_props |= RestoreLayerProperties.Color; }
          if (props.HasFlag(RestoreLayerProperties.RenderMaterial)) { layerstate_props |= RestoreLayerProperties.RenderMaterial; }
          if (props.HasFlag(RestoreLayerProperties.Linetype)) { layerstate_props |= RestoreLayerProperties.Linetype; }
          if (props.HasFlag(RestoreLayerProperties.PrintColor)) { layerstate_props |= RestoreLayerProperties.PrintColor; }
          if (props.HasFlag(RestoreLayerProperties.PrintWidth)) { layerstate_props |= RestoreLayerProperties.PrintWidth; }
        }
        if(ViewportPropertiesChecked)
        {
          if (props.HasFlag(RestoreLayerProperties.ViewportVisible)) { layerstate_props |= RestoreLayerProperties.ViewportVisible; }
          if (props.HasFlag(RestoreLayerProperties.ViewportColor)) { layerstate_props |= RestoreLayerProperties.ViewportColor; }
          if (props.HasFlag(RestoreLayerProperties.ViewportPrintColor)) { layerstate_props |= RestoreLayerProperties.ViewportPrintColor; }
          if (props.HasFlag(RestoreLayerProperties.ViewportPrintWidth)) { layerstate_props |= RestoreLayerProperties.ViewportPrintWidth; }
        }

        // When details are selected, the state is restored into each detail's viewport and the
        // successes are counted; otherwise it is restored into the active viewport. The message
        // and redraw follow only after at least one success.
        var vpids = SelectedViewportIds;
        if (null != vpids && vpids.Length > 0)
        {
          int count = 0;
          foreach (var vpid in vpids)
          {
            if (doc.NamedLayerStates.Restore(SelectedItems[0].Name, layerstate_props, vpid))
              count++;
          }
          if (count > 0)
          {
            string msg;
            if (count == 1)
              msg = string.Format(Localization.LocalizeString("Layer state \"{0}\" restored to 1 detail.", 2108), SelectedItems[0].Name);
            else
              msg = string.Format(Localization.LocalizeString("Layer state \"{0}\" restored to {1} details.", 2109), SelectedItems[0].Name, count);
            RhinoApp.WriteLine(msg);
            doc.Views.Redraw();
          }
        }
        else
        {
          bool rc = doc.NamedLayerStates.Restore(SelectedItems[0].Name, layerstate_props, ActiveViewportId);
          if (rc)
          {
            string msg = string.Format(Localization.LocalizeString("Layer state \"{0}\" restored.", 2015), SelectedItems[0].Name);
            RhinoApp.WriteLine(msg);
            doc.Views.Redraw();
          }
        }
      }
      ActiveLayerStateEvent = LayerStateEvent.None;
    }

    /// <summary>
    /// DeleteEnabled gates this, so at least one item is selected. Each selected name is deleted
    /// and the list is refilled once at the end; the Delete event makes OnDocumentPropertiesChanged
    /// skip any refill between the individual deletions.
    /// </summary>
    public void DeleteLayerState()
    {
      ActiveLayerStateEvent = LayerStateEvent.Delete;

      var doc = Document;
      if(null != doc && DeleteEnabled)
      {
        foreach(var item in SelectedItems)
        {
          doc.NamedLayerStates.Delete(item.Name);
        }
        FillCollection();
      }
      ActiveLayerStateEvent = LayerStateEvent.None;
    }

    /// <summary>
    /// Returns -1 at once if another operation is running. Otherwise it checks, in this order, that
    /// the document is present, both names are non-empty, the names differ ignoring case, the old
    /// name exists, the new name is valid and the new name is unused. Empty names or a change in
    /// case only fail without a message; each later failure sets message. It returns the renamed
    /// item's index in LayerStates, or -1.
    /// </summary>
    public int RenameLayerState(string oldName, string name, out string message)
    {
      message = null;
      if (LayerStateEvent.None != ActiveLayerStateEvent)
        return -1;

      ActiveLayerStateEvent = LayerStateEvent.Rename;
      var doc = Document;
      bool rc = (null != doc);
      if (rc)
        rc = !string.IsNullOrEmpty(oldName) && !string.IsNullOrEmpty(name);
      if (rc)
        rc = !string.Equals(oldName, name, StringComparison.OrdinalIgnoreCase);
      if (rc)
      {
        rc = (doc.NamedLayerStates.FindName(oldName) >= 0);
        if(!rc)
          message = Localization.LocalizeString("The layer state name you specified does not exist.",1690);
      }
      if (rc)
      {
        rc = ModelComponent.IsValidComponentName(name);
        if(!rc)
          message = Localization.LocalizeString("The layer state name you specified is not valid.", 1691);
      }
      if(rc)
      {
        rc = (doc.NamedLayerStates.FindName(name) < 0);
        if(!rc)
          message = Localization.LocalizeString("The layer state name you specified already exists.", 1692);
      }
      if(rc)
      {
        rc = doc.NamedLayerStates.Rename(oldName, name);
      }

      // The new name is looked up in LayerStates, so the index stays -1 if the list does not hold
      // it yet.
      int index = -1;
      if (rc)
      {
        var layerstate = LayerStates.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        if (null != layerstate)
        {
          var layerstate_index = LayerStates.IndexOf(layerstate);
          if (layerstate_index >= 0)
            index = layerstate_index;
        }
      }
      else
      {
        // invalid rename attempt, restore layer state item back to its default state
        var layerstate = LayerStates.FirstOrDefault(s => string.Equals(s.Name, oldName, StringComparison.OrdinalIgnoreCase));
        if (null != layerstate)
        {
          // Setting the displayed text back to the stored name makes an edited label revert.
          layerstate.Text = layerstate.Name;
          LayerStates.Refresh();
        }
      }
      ActiveLayerStateEvent = LayerStateEvent.None;
      return index;
    }

    /// <summary>
    /// Returns the count from NamedLayerStates.Import, or -1 when the document is missing, the file
    /// name is empty or the file does not exist. Only the missing-file case sets message.
    /// </summary>
    public int ImportLayerStates(string filename, out string message)
    {
      message = null;
      var doc = Document;
      bool rc = (null != doc);
      if (rc)
        rc = !string.IsNullOrEmpty(filename);
      if (rc)
      {
        rc = File.Exists(filename);
        if (!rc)
          message = Localization.LocalizeString("The specified file does not exist.", 1693);
      }

      int import_count = -1;
      if (rc)
        import_count = doc.NamedLayerStates.Import(filename);

      return import_count;
    }

    public void ShowRhinoHelpUrl()
    {
      RhinoHelp.Show("Commands/LayerStateManager.htm");
    }
    #endregion methods

    #region controls

    /// <summary>
    /// These flags and the images that depend on them are recomputed on each read;
    /// RaiseControlPropertyChanged tells the bindings to read them again.
    /// </summary>
    public bool RestoreEnabled
    {
      get { return CanRestore; }
    }

    public bool DeleteEnabled
    {
      get { return SelectedItems.Count > 0; }
    }

    public Image SaveImage => ImageFromResource(ResourceIds.ExportPng);
    public Image RestoreImage
    {
      get
      {
        if (!RestoreEnabled)
          return ImageFromResource(ResourceIds.RestoreGrayPng);
        return ImageFromResource(ResourceIds.RestorePng);
      }
    }
    public Image DeleteImage
    {
      get
      {
        if (!DeleteEnabled)
          return ImageFromResource(ResourceIds.DeleteGrayPng);
        return ImageFromResource(ResourceIds.DeletePng);
      }
    }

    public Image ImportImage => ImageFromResource(ResourceIds.ImportPng);
    public Image HelpImage => ImageFromResource(ResourceIds.HelpPng);


    public string SaveTooltip => Localization.LocalizeString("Save", 1694);
    public string UpdateTooltip => Localization.LocalizeString("Update", 1695);
    public string RestoreTooltip => Localization.LocalizeString("Restore", 1696);
    public string DeleteTooltip => Localization.LocalizeString("Delete", 1697);
    public string RenameTooltip => Localization.LocalizeString("Rename", 1698);
    public string ImportTooltip => Localization.LocalizeString("Import...", 1699);
    public string HelpTooltip => Localization.LocalizeString("Help", 1700);

    public string SearchPlaceholder => Localization.LocalizeString("Search", 1387);

    /// <summary>
    /// Each image property goes through this lookup, so every read asks the icon set again.
    /// </summary>
    Image ImageFromResource(string resource)
    {
      return Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(resource);
    }

    /// <summary>
    /// Both groups need exactly one selected item. The viewport group also needs a layout view, and
    /// each layout flag further needs its group checkbox.
    /// </summary>
    public bool ModelPropertiesEnabled
    {
      get
      {
        return SelectedItems.Count == 1;
      }
    }

    public bool ModelPropertiesLayoutEnabled
    {
      get
      {
        return ModelPropertiesEnabled && ModelPropertiesChecked;
      }
    }

    public bool ViewportPropertiesEnabled
    {
      get
      {
        return (SelectedItems.Count == 1 && !ModelViewActive);
      }
    }

    public bool ViewportPropertiesLayoutEnabled
    {
      get
      {
        return ViewportPropertiesEnabled && ViewportPropertiesChecked;
      }
    }

    /// <summary>
    /// Kept in the document through LayerStateHelpers under the property name rather than in a
    /// field; setting it goes through SetBoolProperty.
    /// </summary>
    public bool ModelPropertiesChecked
    {
      get { return GetBoolProperty(nameof(ModelPropertiesChecked)); }
      set { SetBoolProperty(nameof(ModelPropertiesChecked), value); }
    }

    public bool ViewportPropertiesChecked
    {
      get { return GetBoolProperty(nameof(ViewportPropertiesChecked)); }
      set { SetBoolProperty(nameof(ViewportPropertiesChecked), value); }
    }

    /// <summary>
    /// Each per-flag checkbox reads and writes one bit of the stored RestoreLayerProperties mask.
    /// </summary>
    public bool CurrentChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.Current); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.Current, value); }
    }

    public bool VisibleChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.Visible); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.Visible, value); }
    }

    public bool LockedChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.Locked); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.Locked, value); }
    }

    public bool ColorChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.Color); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.Color, value); }
    }

    public bool LinetypeChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.Linetype); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.Linetype, value); }
    }

    public bool PrintColorChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.PrintColor); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.PrintColor, value); }
    }

    public bool PrintWidthChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.PrintWidth); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.PrintWidth, value); }
    }

    public bool MaterialChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.RenderMaterial); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.RenderMaterial, value); }
    }

    public bool ViewportVisibleChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.ViewportVisible); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.ViewportVisible, value); }
    }

    public bool ViewportColorChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.ViewportColor); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.ViewportColor, value); }
    }

    public bool ViewportPrintColorChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.ViewportPrintColor); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.ViewportPrintColor, value); }
    }

    public bool ViewportPrintWidthChecked
    {
      get { return GetRestoreLayerProperty(RestoreLayerProperties.ViewportPrintWidth); }
      set { SetRestoreLayerProperty(RestoreLayerProperties.ViewportPrintWidth, value); }
    }

    public string ModelSettingsLabel => Localization.LocalizeString("Layer settings to restore", 1701);
    public string CurrentLabel => Localization.LocalizeString("Current", 1702);
    public string VisibleLabel => Localization.LocalizeString("On / Off", 1703);
    public string LockedLabel => Localization.LocalizeString("Locked / Unlocked", 1704);
    public string ColorLabel => Localization.LocalizeString("Color", 1705);
    public string LinetypeLabel => Localization.LocalizeString("Linetype", 1706);
    public string PrintColorLabel => Localization.LocalizeString("Print color", 1707);
    public string PrintWidthLabel => Localization.LocalizeString("Print width", 1708);
    public string MaterialLabel => Localization.LocalizeString("Material", 1712);

    public string ViewportSettingsLabel => Localization.LocalizeString("Layout or Detail Layer settings to restore", 1713);
    public string VpVisibleLabel => Localization.LocalizeString("On / Off", 1714);
    public string VpColorLabel => Localization.LocalizeString("Color", 1715);
    public string VpPrintColorLabel => Localization.LocalizeString("Print color", 1716);
    public string VpPrintWidthLabel => Localization.LocalizeString("Print width", 1717);

    bool GetRestoreLayerProperty(RestoreLayerProperties property)
    {
      return RestoreLayerProperties.HasFlag(property);
    }

    /// <summary>
    /// Reads the whole mask, sets or clears one bit and writes it back through the
    /// RestoreLayerProperties setter. Example: a mask of Current|Color with Color set to false
    /// becomes Current.
    /// </summary>
    void SetRestoreLayerProperty(RestoreLayerProperties property, bool value)
    {
      if (value)
      {
        RestoreLayerProperties |= property;
        return;
      }
      RestoreLayerProperties &= ~property;
    }

    /// <summary>
    /// The mask is kept per document by LayerStateHelpers. Each set notifies this property and the
    /// control properties when the helper reports a change.
    /// </summary>
    public RestoreLayerProperties RestoreLayerProperties
    {
      get
      {
        return GetLayerProperties(nameof(RestoreLayerProperties));
      }
      set
      {
        SetLayerProperties(nameof(RestoreLayerProperties), value);
      }
    }
    #endregion controls

    #region watch doc

    /// <summary>
    /// These are static, so a handler is attached once however many view models exist; a non-null
    /// field marks a handler as already attached.
    /// </summary>
    static EventHandler<DocumentEventArgs> _onCloseDocument;
    static EventHandler<DocumentEventArgs> _onDocumentPropertiesChanged;
    static EventHandler<ViewEventArgs> _onSetActiveView;
    static EventHandler<PageViewSpaceChangeEventArgs> _onPageViewSpaceChange;
    void HookEvents()
    {
      if (null == _onCloseDocument)
        RhinoDoc.CloseDocument += _onCloseDocument = OnCloseDocument;
      if (null == _onDocumentPropertiesChanged)
        RhinoDoc.DocumentPropertiesChanged += _onDocumentPropertiesChanged = OnDocumentPropertiesChanged;
      if(null == _onSetActiveView)
        RhinoView.SetActive += _onSetActiveView = OnSetActiveView;
      if(null == _onPageViewSpaceChange)
        RhinoPageView.PageViewSpaceChange += _onPageViewSpaceChange = OnPageViewSpaceChange;
    }

    /// <summary>
    /// Finds the view model stored in the document's RuntimeData under this type. It returns null
    /// for a null document or when none is stored, which makes each handler below do nothing for
    /// that document.
    /// </summary>
    static LayerStateViewModel TryGetFromDocument(RhinoDoc document)
    {
      object obj = null;
      document?.RuntimeData.TryGetValue(typeof(LayerStateViewModel), out obj);
      return obj as LayerStateViewModel;
    }

    /// <summary>
    /// Empties the list when its document closes.
    /// </summary>
    static void OnCloseDocument(object sender, DocumentEventArgs args)
    {
      var vm = TryGetFromDocument(args?.Document);
      vm?.ClearCollection();
    }

    /// <summary>
    /// Skips the refill while a delete, update or checkbox change is in progress. Delete refills
    /// once by itself, update saves under an existing name, and checkbox changes only alter
    /// settings. Otherwise it reloads the names and re-notifies the checkboxes, whose stored mask
    /// may have changed.
    /// </summary>
    static void OnDocumentPropertiesChanged(object sender, DocumentEventArgs args)
    {
      var vm = TryGetFromDocument(args?.Document);
      if (null == vm)
        return;

      if (LayerStateEvent.Delete == vm.ActiveLayerStateEvent ||
        LayerStateEvent.Properties == vm.ActiveLayerStateEvent ||
        LayerStateEvent.Update == vm.ActiveLayerStateEvent)
        return;

      vm.FillCollection();
      vm.RaiseCheckBoxControlPropertyChange();
    }

    /// <summary>
    /// Switching views can change ModelViewActive and ActiveViewportId, so the enabled states and
    /// images are read again.
    /// </summary>
    static void OnSetActiveView(object sender, ViewEventArgs args)
    {
      var vm = TryGetFromDocument(args.View?.Document);
      vm?.RaiseControlPropertyChanged();
    }

    /// <summary>
    /// Switching between page space and detail space likewise changes which viewport counts as
    /// active.
    /// </summary>
    void OnPageViewSpaceChange(object sender, PageViewSpaceChangeEventArgs e)
    {
      var vm = TryGetFromDocument(e.PageView?.Document);
      vm?.RaiseControlPropertyChanged();
    }

    #endregion watch doc
    #region properties

    /// <summary>
    /// Reads a setting stored by name for the current document.
    /// </summary>
    public bool GetBoolProperty(string property)
    {
      return LayerStateHelpers.GetBoolProperty(Document, property);
    }

    public RestoreLayerProperties GetLayerProperties(string property)
    {
      return LayerStateHelpers.GetLayerProperties(Document, property);
    }

    /// <summary>
    /// Marks the Properties event so that OnDocumentPropertiesChanged skips refilling the list if
    /// storing the setting raises it. Notifications follow only when the helper reports a change.
    /// </summary>
    public void SetBoolProperty(string property, bool value)
    {
      ActiveLayerStateEvent = LayerStateEvent.Properties;
      if (LayerStateHelpers.SetBoolProperty(Document, property, value))
      {
        RaisePropertyChanged(property);
        RaiseControlPropertyChanged();
      }
      ActiveLayerStateEvent = LayerStateEvent.None;
    }

    public void SetLayerProperties(string property, RestoreLayerProperties value)
    {
      ActiveLayerStateEvent = LayerStateEvent.Properties;
      if (LayerStateHelpers.SetLayerProperties(Document, property, value))
      {
        RaisePropertyChanged(property);
        RaiseControlPropertyChanged();
      }
      ActiveLayerStateEvent = LayerStateEvent.None;
    }
    #endregion
  }
}
