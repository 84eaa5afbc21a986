/*
 * Builds a flat, sorted and filterable list of the persistent settings of Rhino and its installed
 * plug-ins, and lets the user edit them. Rows come either from OnLoad (a synchronous or an
 * asynchronous walk of every settings tree) or from BuildSettingsDictionary followed by
 * ExpandPlugIn, which swaps a placeholder row for real rows on demand. Every path feeds
 * BuildSettingsDictionaryHelper, which turns a PersistentSettings tree into SettingValue rows
 * stored in m_settings. SettingsFilterCollection shows those rows through the filter string and
 * the modified-only flag. Edits reach SettingValue.ModifyValue, which writes the string back to
 * the owning settings node and starts a shared timer that flushes the saved settings and raises
 * the saved event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.UI;
using System.Windows.Input;
using Commands.UI;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Forms;
using console = Rhino.RhinoApp;
using Color = Eto.Drawing.Color;
using Colors = Eto.Drawing.Colors;
using FilterCollection = Eto.Forms.FilterCollection<Commands.ViewModels.EditOptionsViewModel.SettingValue>;

#pragma warning disable 1591

namespace Commands.ViewModels
{
  class EditOptionsViewModel : ViewModel
  {
    /// <summary>
    /// Local copy of the filter text; the getter reloads it from PSettings on every read and passes
    /// this field as the default.
    /// </summary>
    string m_filter_string = string.Empty;
    /// <summary>
    /// Null means the flag has not yet been read from PSettings; the getter reads it once and
    /// caches it.
    /// </summary>
    bool? m_display_modified_items_only;
    /// <summary>
    /// Set when the page is deactivated, so that the next activation reloads or refreshes the
    /// values.
    /// </summary>
    bool m_page_deactivated;
    /// <summary>
    /// Replaced with a new source at the start of an async load if a cancel was already requested,
    /// because a cancelled source can't be reset.
    /// </summary>
    CancellationTokenSource m_cancelation_token = new CancellationTokenSource();

    /// <summary>
    /// Child section named after this type's full name under the plug-in's settings; it stores the
    /// filter text and the modified-only flag between sessions.
    /// </summary>
    private PersistentSettings PSettings =>
      CommandsPlugIn.Instance.Settings.AddChild(GetType().FullName);

    public ICommand EditSettingCommand { get; private set; }
    public ICommand EditButtonCommand { get; private set; }

    /// <summary>
    /// One installed plug-in during an async load; its rows collect here on the worker thread and
    /// are added to the visible list only after the worker finishes.
    /// </summary>
    class PlugInItem : IComparable<PlugInItem>
    {
      public List<SettingValue> Settings = new List<SettingValue>();

      public PlugInItem(KeyValuePair<Guid, string> item)
      {
        Name = item.Value;
        Id = item.Key;
      }

      public string Name { get; private set; }
      public Guid Id { get; private set; }

      /// <summary>
      /// Ordinal comparison, so upper-case names sort before lower-case ones: "Zeta" comes before
      /// "alpha".
      /// </summary>
      public int CompareTo(PlugInItem other)
      {
        return string.Compare(Name, other.Name, StringComparison.Ordinal);
      }
    }

    /// <summary>
    /// Adds many rows while raising a single Reset notification instead of one event per item, by
    /// writing to Items directly.
    /// </summary>
    internal class SettingsCollection : ObservableCollection<SettingValue>
    {
      public void InsertRange(int index, IEnumerable<SettingValue> settings)
      {
        // A negative index is treated as 0.
        if (index < 0)
          index = 0;
        // Incrementing the index keeps the given order: inserting [a, b] at 3 puts a at 3 and b at
        // 4.
        foreach (var item in settings)
          Items.Insert(index++, item);
        OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
          System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
      }

      public void AddRange(IEnumerable<SettingValue> settings)
      {
        foreach (var item in settings)
          Items.Add(item);
        OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
          System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
      }
    }

    private readonly SettingsCollection m_settings = new SettingsCollection();

    /// <summary>
    /// One row in the list: a single key in a plug-in's settings tree, found by plug-in id, the
    /// chain of child keys, and the key. The value is held as a string, and the bool, enum and
    /// color views are derived from that string.
    /// </summary>
    public class SettingValue : ViewModel, IComparable<SettingValue>
    {
      /// <summary>
      /// Shared by all rows, so edits made close together lead to a single flush and event.
      /// </summary>
      private static readonly UITimer g_timer;
      private string m_key_full_path;

      /// <summary>
      /// False only on placeholder rows that ExpandPlugIn has not yet replaced.
      /// </summary>
      public bool HasBeenLoaded { get; set; }
      public bool IsEmpty { get; set; }

      public override string ToString()
      {
        return KeyFullPath;
      }

      public int CompareTo(SettingValue other)
      {
        return string.Compare(KeyFullPath, other.KeyFullPath, StringComparison.Ordinal);
      }

      string m_value = string.Empty;
      readonly List<string> m_child_keys = new List<string>();

      /// <summary>
      /// Copies the stored fields and child keys; IsEmpty and the cached full path are not copied.
      /// </summary>
      public SettingValue(SettingValue other)
      {
        HasBeenLoaded = other.HasBeenLoaded;
        PlugInId = other.PlugInId;
        PlugInName = other.PlugInName;
        Key = other.Key;
        Type = other.Type;
        ReadOnly = other.ReadOnly;
        DefaultValue = other.DefaultValue;
        Value = other.Value;
        m_child_keys.AddRange(other.m_child_keys);
      }

      public SettingValue(Guid plugInId,
                          string plugInName,
                          IEnumerable<string> children,
                          string key,
                          Type type,
                          bool readOnly,
                          string defaultValue,
                          string value)
      {
        HasBeenLoaded = true;
        PlugInId = plugInId;
        PlugInName = plugInName;
        Key = key;
        Type = type;
        ReadOnly = readOnly;
        DefaultValue = defaultValue;
        Value = value;
        if (children == null)
          return;
        m_child_keys.AddRange(children);
      }

      /// <summary>
      /// Starts at the plug-in's root settings without forcing the plug-in to load, then descends
      /// through ChildKeys in order. Returns null when there is no root, or when a child lookup
      /// leaves the node null.
      /// </summary>
      private PersistentSettings EditDictionary
      {
        get
        {
          var root = PlugIn.GetPluginSettings(PlugInId, false);
          if (root == null)
            return null;
          var dictionary = root;
          foreach (var child in ChildKeys)
          {
            dictionary.TryGetChild(child, out dictionary);
            if (dictionary == null)
              break;
          }

          return dictionary;
        }
      }

      /// <summary>
      /// Re-reads the stored string; if the node or key can't be found, Value keeps its old
      /// content.
      /// </summary>
      public void RefreshValue()
      {
        var dictionary = EditDictionary;
        if (dictionary == null)
          return;
        if (dictionary.TryGetString(Key, out var value))
        {
          Value = value;
        }
      }

      /// <summary>
      /// Half-second timer. The handler stops the timer first, so it runs once per start, then
      /// flushes and, after a delay, raises the saved event for other plug-ins.
      /// </summary>
      static SettingValue()
      {
        g_timer = new UITimer { Interval = 0.5 };
        g_timer.Elapsed += async (sender, e) =>
        {
          g_timer.Stop();
          // flush any settings up to disk
          PlugIn.FlushSettingsSavedQueue();

          // give the PersistentSettings on other plugins time to write themselves to disk
          await Task.Delay(500 + 200);
          // fire event so other plugins can reload the settings
          PlugIn.RaiseOnPlugInSettingsSavedEvent();
        };
      }

      /// <summary>
      /// Returns false, and writes nothing, when the new string is equal (ordinal) to the current
      /// one or the owning node can't be resolved. Otherwise it updates Value, which raises change
      /// notifications, stores the string in the node, and starts the shared flush timer.
      /// </summary>
      public bool ModifyValue(string newValue)
      {
        if (string.Equals(Value, newValue, StringComparison.Ordinal))
          return false;

        var dictionary = EditDictionary;
        if (dictionary == null)
          return false;

        Value = newValue;
        dictionary.SetString(Key, newValue);
        g_timer.Start();
        return true;
      }

      public Guid PlugInId { get; private set; }
      public string PlugInName { get; private set; }

      public string Key { get; private set; }

      /// <summary>
      /// Computed once and cached; used for sorting, filtering and ToString. For example, plug-in
      /// "Foo" with child keys [A, B] and key "Size" gives "Foo.A.B.Size". Rhino's own id, when it
      /// is not in the installed list, gives the prefix "Rhino.", and any other unknown id gives
      /// the Guid text.
      /// </summary>
      public string KeyFullPath
      {
        get
        {
          if (string.IsNullOrEmpty(m_key_full_path))
          {
            var plugins = PlugIn.GetInstalledPlugIns();
            if (plugins.TryGetValue(PlugInId, out m_key_full_path))
            {
              m_key_full_path += ".";
            }
            else
            {
              if (console.CurrentRhinoId == PlugInId)
                m_key_full_path = "Rhino.";
              else
                m_key_full_path = PlugInId + ".";
            }

            m_key_full_path = ChildKeys.Aggregate(m_key_full_path, (current, s) => current + s + ".");
            m_key_full_path += Key;
          }

          return m_key_full_path;
        }
      }

      public Type Type { get; private set; }
      public bool ReadOnly { get; private set; }
      public string DefaultValue { get; private set; }

      /// <summary>
      /// The dependent properties are raised only when SetProperty reports a real change.
      /// </summary>
      public string Value
      {
        get => m_value;
        set
        {
          if (!SetProperty(value, ref m_value, nameof(Value))) return;
          RaisePropertyChanged(() => IsDefaultValue);
          RaisePropertyChanged(() => ColorValue);
          RaisePropertyChanged(() => SelectedEnumItem);
        }
      }
      public bool IsDefaultValue => string.Compare(m_value, DefaultValue, StringComparison.Ordinal) == 0;
      /// <summary>
      /// True only for a bool-typed row whose string parses as true; the setter stores "True" or
      /// "False" through ModifyValue.
      /// </summary>
      public bool BoolValue
      {
        get => IsBoolType
               && bool.TryParse(Value, out var val)
               && val;
        set
        {
          if (value == BoolValue)
            return;
          ModifyValue(value.ToString(CultureInfo.InvariantCulture.NumberFormat));
          RaisePropertyChanged(() => BoolValue);
        }
      }

      /// <summary>
      /// Empty for rows that are not enums, so bindings always get an array.
      /// </summary>
      public string[] SettingEnumNames
      {
        get
        {
          if (!IsEnumType)
            return new string[0];
          return Enum.GetNames(Type);
        }
      }

      public string SettingEnumToolTip
      {
        get
        {
          if (IsEmpty)
            return EmptySettingsToolTip;
          if (!IsEnumType)
            return string.Empty;
          var names = Localization.LocalizeString("Select from one of the following:", 51) + Environment.NewLine;
          names += SettingEnumNames.Aggregate(string.Empty, (current, name) => current + name + Environment.NewLine);
          // Drops the newline appended after the last name; the heading line keeps LastIndexOf
          // from returning -1 even when the enum has no names.
          return names.Remove(names.LastIndexOf(Environment.NewLine, StringComparison.Ordinal));
        }
      }

      public string EditButtonToolTip
      {
        get
        {
          if (IsColorType)
            return Localization.LocalizeString("Select color", 52);
          if (IsStringList)
            return Localization.LocalizeString("Edit string list", 53);
          if (IsStringDictionary)
            return Localization.LocalizeString("Edit dictionary", 54);
          return Localization.LocalizeString("Edit value", 55);
        }
      }

      public string EmptySettingsToolTip => Localization.LocalizeString("Empty settings", 56);

      /// <summary>
      /// Passes the stored string to TryParseEnum and returns the string it writes back, or an
      /// empty string if that is null.
      /// </summary>
      string ValueToEnum(string value)
      {
        PersistentSettingsConverter.TryParseEnum(Type, value, out value);
        return value ?? string.Empty;
      }

      /// <summary>
      /// The setter turns the chosen name into an int and stores it as an invariant decimal string;
      /// a name that can't be converted is ignored.
      /// </summary>
      public string SelectedEnumItem
      {
        get => ValueToEnum(Value);
        set
        {
          if (!PersistentSettingsConverter.TryParseEnum(Type, value, out int index))
            return;
          var val = index.ToString(CultureInfo.InvariantCulture.NumberFormat);
          if (ModifyValue(val))
            RaisePropertyChanged(() => SelectedEnumItem);
        }
      }

      /// <summary>
      /// Transparent for non-color rows and for strings that can't be parsed. The setter assigns
      /// Value directly as "A,R,G,B" bytes (opaque red gives "255,255,0,0"), so it does not go
      /// through ModifyValue.
      /// </summary>
      public Color ColorValue
      {
        get
        {
          if (!IsColorType)
            return Colors.Transparent;
          if (!SettingValueViewModel.TryGetColor(Value, out var color) || color == null)
            return Colors.Transparent;
          return color.Value;
        }
        set => Value = string.Format(CultureInfo.InvariantCulture,
          "{0},{1},{2},{3}", value.Ab, value.Rb, value.Gb, value.Bb);
      }

      public string DefaultValueToolTipText
      {
        get
        {
          if (IsEmpty)
            return EmptySettingsToolTip;
          return Localization.LocalizeString("Double click to set value to default", 57);
        }
      }

      public string ValueToolTipText
      {
        get
        {
          if (IsEmpty)
            return EmptySettingsToolTip;
          if (IsBoolType)
            return Localization.LocalizeString("Double click to toggle value", 58);
          return Localization.LocalizeString("Double click to modify value", 59);
        }
      }

      /// <summary>
      /// IsAssignableFrom also matches any base type of System.Drawing.Color, such as object.
      /// </summary>
      public bool IsColorType => Type != null && Type.IsAssignableFrom(typeof(System.Drawing.Color));
      public bool IsEnumType => Type != null && Type.IsEnum;
      public bool IsBoolType => Type == typeof(bool) || Type == typeof(bool);

      /// <summary>
      /// Decided by the content of Value, not by Type.
      /// </summary>
      public bool IsStringList => PersistentSettingsConverter.IsStringList(Value);
      public bool IsStringDictionary => PersistentSettingsConverter.IsStringDictionary(Value);

      public bool IsNumber =>
        Type != null
        && (Type.IsAssignableFrom(typeof(double)) ||
            Type.IsAssignableFrom(typeof(float)) ||
            Type.IsAssignableFrom(typeof(long)) ||
            Type.IsAssignableFrom(typeof(ulong)) ||
            Type.IsAssignableFrom(typeof(int)) ||
            Type.IsAssignableFrom(typeof(uint)));

      /// <summary>
      /// Returns a new array on every call.
      /// </summary>
      public string[] ChildKeys => m_child_keys.ToArray();
      /// <summary>
      /// Decided only by the key name ending in "Directory".
      /// </summary>
      public bool IsDirectory => Key.EndsWith("Directory");
    }

    /// <summary>
    /// The view filters m_settings through ViewSourceFilter. Loading defaults to the async path,
    /// and that path does not depend on ForcePlugInsToLoad.
    /// </summary>
    public EditOptionsViewModel()
    {
      SettingsFilterCollection = new FilterCollection(m_settings);
      SettingsFilterCollection.Filter = ViewSourceFilter;

      LoadSynchronously = false;
      ForcePlugInsToLoad = false;

      EditSettingCommand = new RelayCommand<SettingValue>(EditSettingValue);
      EditButtonCommand = new RelayCommand<SettingValue>(EditButtonClicked);
    }

    /// <summary>
    /// A row is shown when it matches the filter text and, with modified-only on, its value differs
    /// (ordinal) from its default.
    /// </summary>
    bool ViewSourceFilter(SettingValue val)
    {
      var filter_by_string = ApplyFilterString(val);
      if (DisplayModifiedItemsOnly)
        filter_by_string &= !string.Equals(val.Value, val.DefaultValue, StringComparison.Ordinal);
      return filter_by_string;
    }

    /// <summary>
    /// Case-insensitive substring test on KeyFullPath: "a.s" matches "Foo.A.Size". An empty filter
    /// shows every row.
    /// </summary>
    bool ApplyFilterString(SettingValue value)
    {
      if (string.IsNullOrEmpty(FilterString))
        return true;
      var key = value.KeyFullPath;
      if (string.IsNullOrEmpty(key))
        return false;
      var index = key.IndexOf(FilterString, StringComparison.OrdinalIgnoreCase);
      return index >= 0;
    }

    public string FilterString
    {
      get
      {
        m_filter_string = PSettings.GetString("FilterString", m_filter_string);
        return m_filter_string;
      }
      set
      {
        // Stores the text and refreshes the view only when the value actually changed.
        if (!SetProperty(value, ref m_filter_string, nameof(FilterString)))
          return;
        PSettings.SetString("FilterString", value);
        SettingsFilterCollection.Refresh();
      }
    }

    public FilterCollection SettingsFilterCollection { get; private set; }

    public bool DisplayModifiedItemsOnly
    {
      get
      {
        if (m_display_modified_items_only == null)
        {
          m_display_modified_items_only = PSettings.GetBool(nameof(DisplayModifiedItemsOnly),
            m_display_modified_items_only ?? false);
        }
        return m_display_modified_items_only.Value;
      }
      set
      {
        // Stores the flag and refreshes the view only when the value actually changed.
        if (SetProperty(value, ref m_display_modified_items_only, nameof(DisplayModifiedItemsOnly)))
        {
          PSettings.SetBool(nameof(DisplayModifiedItemsOnly), value);
          SettingsFilterCollection.Refresh();
        }
      }
    }

    public bool LoadSynchronously { get; set; }

    public bool ForcePlugInsToLoad { get; set; }

    public void OnLoad()
    {
      // True runs the sync loader, false the async one.
      if (LoadSynchronously)
        OnLoadSync();
      else
        OnLoadAsync();
    }

    /// <summary>
    /// Always returns true. Deactivation only sets a flag. On the next activation after a completed
    /// load, macOS reloads everything and other platforms re-read values in place. Nothing is done
    /// while a load is running or before the first load.
    /// </summary>
    public bool OnActivate(bool active)
    {
      if (!active)
        m_page_deactivated = true;

      if (!active || m_load_state != LoadState.Loaded)
        return true;

      if (m_page_deactivated)
      {
        m_page_deactivated = false;
        if (HostUtils.RunningOnOSX)
          // "currently" re-querying all plug-ins
          OnLoad();
        else
          RefreshSettings();
      }

      return true;
    }

      enum LoadState
    {
      NotLoaded,
      Loading,
      Refreshing,
      Loaded
    };

    /// <summary>
    /// Filled only during an async load and cleared after it; ProgressChanged indexes into it.
    /// </summary>
    LoadState m_load_state = LoadState.NotLoaded;
    List<PlugInItem> m_plug_ins;
    int m_progress_max;
    int m_progress_value;

    public int ProgressMaximum
    {
      get => m_progress_max;
      set => SetProperty(value, ref m_progress_max, nameof(ProgressMaximum));
    }

    public int ProgressValue
    {
      get => m_progress_value;
      set => SetProperty(value, ref m_progress_value, nameof(ProgressValue));
    }

    string m_progress_text = string.Empty;

    public string ProgressText
    {
      get => m_progress_text;
      set => SetProperty(value, ref m_progress_text, nameof(ProgressText));
    }

    /// <summary>
    /// Visibility is held as the strings "Visible" and "Hidden".
    /// </summary>
    string m_progress_visibility = "Hidden";

    public string ProgressVisibility
    {
      get => m_progress_visibility;
      set => SetProperty(value, ref m_progress_visibility, nameof(ProgressVisibility));
    }

    string m_search_visibility = "Visible";

    public string SearchVisibility
    {
      get => m_search_visibility;
      set => SetProperty(value, ref m_search_visibility, nameof(SearchVisibility));
    }

    /// <summary>
    /// Cancelling only has an effect while the async load is running; the token source is
    /// renewed at the start of the next async load.
    /// </summary>
    public void CancelLoading()
    {
      if (m_load_state == LoadState.Loading)
        m_cancelation_token.Cancel();
    }

    /// <summary>
    /// Rhino's own rows are built on the calling thread; the plug-ins are then walked on a worker
    /// thread. After the await, each plug-in's rows are sorted and appended, plug-ins in name
    /// order. A cancel is swallowed, keeping the rows added so far, and the state still ends as
    /// Loaded, so a partial list counts as loaded.
    /// </summary>
    async void OnLoadAsync()
    {
      if (m_cancelation_token.IsCancellationRequested)
      {
        m_cancelation_token.Dispose();
        m_cancelation_token = new CancellationTokenSource();
      }
      m_load_state = LoadState.Loading;
      SearchVisibility = "Hidden";
      var progress = new Progress<int>();

      var plug_ins = PlugIn.GetInstalledPlugIns();
      m_plug_ins = plug_ins.Select(plugIn => new PlugInItem(plugIn)).ToList();
      m_plug_ins.Sort();

      ProgressMaximum = m_plug_ins.Count;
      ProgressValue = 0;
      ProgressText = Localization.LocalizeString("Loading Rhino settings", 42);
      ProgressVisibility = "Visible";

      // Progress<int> posts reports to the context it was created on, so this handler updates
      // bound properties on the UI thread.
      progress.ProgressChanged += ProgressChanged;
      try
      {
        Settings.Clear();
        var settings = PlugIn.GetPluginSettings(console.CurrentRhinoId, true);
        var dictionary = new List<SettingValue>();
        BuildSettingsDictionaryHelper(ref dictionary, console.CurrentRhinoId, Localization.LocalizeString("Rhino", 43), settings, null);
        dictionary.Sort();
        Settings.AddRange(dictionary);
        dictionary.Clear();
        await LoadPlugIns(progress);

        // Rows appear only after the whole worker pass has finished; plug-ins without rows are
        // skipped.
        foreach (var plugIn in m_plug_ins)
        {
          if (plugIn.Settings.Count < 1)
            continue;
          plugIn.Settings.Sort();
          Settings.AddRange(plugIn.Settings);
        }

        m_plug_ins.Clear();
      }
      catch (OperationCanceledException) { }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }

      ProgressVisibility = "Hidden";
      SearchVisibility = "Visible";

      m_load_state = LoadState.Loaded;
    }

    Task<int> LoadPlugIns(IProgress<int> progress)
    {
      // A token that is already cancelled stops the task before it starts; otherwise
      // LoadPlugInAsync checks the token before each plug-in.
      return Task.Run(() => LoadPlugInAsync(progress), m_cancelation_token.Token);
    }

    /// <summary>
    /// Runs on a pool thread and forces each plug-in's settings to load. It reports the index
    /// before reading each plug-in and returns how many were started.
    /// </summary>
    int LoadPlugInAsync(IProgress<int> progress)
    {
      var index = 0;
      foreach (var plugIn in m_plug_ins)
      {
        m_cancelation_token.Token.ThrowIfCancellationRequested();
        progress.Report(index++);
        var settings = PlugIn.GetPluginSettings(plugIn.Id, true);
        BuildSettingsDictionaryHelper(ref plugIn.Settings, plugIn.Id, plugIn.Name, settings, null);
      }
      return index;
    }

    /// <summary>
    /// The bar advances by one per report, whatever the index; the index only picks the name for
    /// the label, and it is bounds-checked first.
    /// </summary>
    void ProgressChanged(object sender, int index)
    {
      ProgressValue++;

      if (index < 0 || index >= m_plug_ins.Count)
        return;

      var plug_in = m_plug_ins[index];
      ProgressText = string.Format(Localization.LocalizeString("Loading {0}", 44), plug_in.Name);
    }

    /// <summary>
    /// Does everything on the calling thread. Rhino's rows are sorted and added first; then all
    /// plug-in rows go into one list sorted together by KeyFullPath. A plug-in's settings are
    /// loaded only if ForcePlugInsToLoad is set.
    /// </summary>
    void OnLoadSync()
    {
      Settings.Clear();
      m_load_state = LoadState.Loading;

      var plug_ins = PlugIn.GetInstalledPlugIns();
      var settings = PlugIn.GetPluginSettings(console.CurrentRhinoId, false);
      var dictionary = new List<SettingValue>();
      BuildSettingsDictionaryHelper(ref dictionary, console.CurrentRhinoId, Localization.LocalizeString("Rhino", 45), settings, null);
      dictionary.Sort();
      Settings.AddRange(dictionary);
      dictionary.Clear();
      foreach (var plugIn in plug_ins)
      {
        settings = PlugIn.GetPluginSettings(plugIn.Key, ForcePlugInsToLoad);
        BuildSettingsDictionaryHelper(ref dictionary, plugIn.Key, plugIn.Value, settings, null);
      }
      dictionary.Sort();
      Settings.AddRange(dictionary);
      m_load_state = LoadState.Loaded;
    }

    /// <summary>
    /// Updates existing rows in place without rebuilding the list. The Refreshing state stops the
    /// method from running again while it loops.
    /// </summary>
    void RefreshSettings()
    {
      if (m_load_state != LoadState.Loaded)
        return;
      m_load_state = LoadState.Refreshing;
      foreach (var setting in Settings)
      {
        setting.RefreshValue();
      }
      m_load_state = LoadState.Loaded;
    }

    /// <summary>
    /// Read-only, string-typed placeholder whose key is the localized "Empty settings". IsEmpty
    /// hides its edit actions, and HasBeenLoaded false lets ExpandPlugIn replace it.
    /// </summary>
    SettingValue NewEmptySettingsValue(Guid plugInId, string plugInName)
    {
      return new SettingValue(
        plugInId,
        plugInName,
        null,
        Localization.LocalizeString("Empty settings", 46),
        typeof(string),
        true,
        string.Empty,
        string.Empty)
      { HasBeenLoaded = false, IsEmpty = true };
    }

    /// <summary>
    /// Lazy alternative to OnLoad that creates one placeholder for Rhino and one for each plug-in,
    /// the plug-ins sorted by KeyFullPath. It does nothing once any rows exist.
    /// </summary>
    public void BuildSettingsDictionary()
    {
      if (m_settings.Count > 0)
        return;

      Settings.Add(NewEmptySettingsValue(console.CurrentRhinoId, Localization.LocalizeString("Rhino", 47)));
      var plug_ins = PlugIn.GetInstalledPlugIns();
      var dictionary = plug_ins.Select(plugin =>
        NewEmptySettingsValue(plugin.Key, plugin.Value)).ToList();
      dictionary.Sort();
      Settings.AddRange(dictionary);
    }

    /// <summary>
    /// Finds the first row whose plug-in name matches (ordinal) and, if it has not been loaded,
    /// builds that plug-in's rows in its place. Returns false when no row is found, it is already
    /// loaded, or there are no rows. In that last case the placeholder stays, but HasBeenLoaded is
    /// now true, so it is not tried again.
    /// </summary>
    public bool ExpandPlugIn(string plugInName)
    {
      int index;
      for (index = 0; index < m_settings.Count; index++)
      {
        var founditem = m_settings[index];
        if (founditem.PlugInName.Equals(plugInName, StringComparison.Ordinal))
          break;
      }

      if (index >= m_settings.Count)
        return false;
      var item = m_settings[index];
      if (item.HasBeenLoaded)
        return false;

      item.HasBeenLoaded = true;

      var dictionary = new List<SettingValue>();
      var settings = PlugIn.GetPluginSettings(item.PlugInId, true);
      BuildSettingsDictionaryHelper(ref dictionary, item.PlugInId, item.PlugInName, settings, null);
      if (dictionary.Count < 1)
        return false;

      dictionary.Sort();
      Settings.InsertRange(index, dictionary);
      // The insert pushed the placeholder to index + count: with the placeholder at 5 and 3 new
      // rows in 5..7, it now sits at 8.
      Settings.RemoveAt(index + dictionary.Count);
      return true;
    }

    public SettingsCollection Settings => m_settings;

    /// <summary>
    /// Writes out all settings to the Rhino command line.  This function is for debugging only.
    /// </summary>
    public void DumpSettings()
    {
      foreach (var setting in m_settings)
      {
        console.WriteLine($"{setting.KeyFullPath}: Type({setting.Type}) ReadOnly({setting.ReadOnly}) Value({setting.Value})");
      }
    }

    /// <summary>
    /// Helper to build the list of all programs and settings. Uses recursion to walk the tree.
    /// </summary>
    /// <param name="settingsDictionary">List of SettingValues to build</param>
    /// <param name="plugInId">Parent PlugIn Id</param>
    /// <param name="plugInName">Parent PlugIn name</param>
    /// <param name="settings">Parent PersistentSettings to enumerate</param>
    /// <param name="childKeys">Path of child keys leading to settings</param>
    protected void BuildSettingsDictionaryHelper(ref List<SettingValue> settingsDictionary, Guid plugInId, string plugInName, PersistentSettings settings, List<string> childKeys)
    {
      // A missing settings node adds nothing.
      if (settings == null)
        return;

      var keys = settings.Keys;
      // One snapshot of the path, shared by every row at this level.
      var children = childKeys == null ? new string[] { } : childKeys.ToArray();

      foreach (var key in keys)
      {
        if (settings.GetSettingIsHiddenFromUserInterface(key))
          continue;

        // The result of TryGetDefault is not checked; the row takes whatever it writes to
        // defaultValue.
        settings.TryGetDefault(key, out string defaultValue);
        var type = settings.GetSettingType(key);
        var value = settings.GetString(key);
        // Values that look like string lists are typed string[], whatever type the node reports.
        if (PersistentSettingsConverter.IsStringList(value))
          type = typeof(string[]);
        settingsDictionary.Add(new SettingValue(plugInId, plugInName, children, key, type, settings.GetSettingIsReadOnly(key), defaultValue, value));
      }

      // Depth-first: the keys of this node first, then each visible child subtree; a hidden child
      // is skipped together with everything under it.
      var childSettings = settings.ChildKeys;
      foreach (var childPath in childSettings)
      {
        var childDictionary = settings.GetChild(childPath);
        if (childDictionary.HiddenFromUserInterface)
          continue;
        // A new list for each child, so sibling paths don't share one list: at path [A], child B
        // gets [A, B].
        var myChildKeys = new List<string>();
        if (childKeys != null)
          myChildKeys.AddRange(childKeys.ToArray());
        myChildKeys.Add(childPath);
        this.BuildSettingsDictionaryHelper(ref settingsDictionary, plugInId, plugInName, childDictionary, myChildKeys);
      }
    }

    public static void ErrorMessageBox(string message, string caption)
    {
      MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxType.Warning);
    }

    /// <summary>
    /// Enums are ignored here. On platforms other than macOS, colors open Rhino's color dialog, and
    /// the chosen color is written as "A,R,G,B" bytes with invariant formatting. Every other type
    /// goes to EditSettingValue.
    /// </summary>
    public void EditButtonClicked(SettingValue setting)
    {
      if (setting == null)
        return;

      if (setting.IsEnumType)
        return;

      if (setting.IsColorType && !HostUtils.RunningOnOSX)
      {
        var current_color = setting.ColorValue.ToColor4f();
        if (!Dialogs.ShowColorDialog(ref current_color, true))
          return;

        var eto_c = current_color.ToEto();
        var modified_value = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
          eto_c.Ab.ToString(CultureInfo.InvariantCulture.NumberFormat),
          eto_c.Rb.ToString(CultureInfo.InvariantCulture.NumberFormat),
          eto_c.Gb.ToString(CultureInfo.InvariantCulture.NumberFormat),
          eto_c.Bb.ToString(CultureInfo.InvariantCulture.NumberFormat));

        setting.ModifyValue(modified_value);
      }
      else
      {
        EditSettingValue(setting);
      }
    }

    /// <summary>
    /// Ignores null rows and placeholders and warns on read-only rows. Bools are toggled at once,
    /// and a string that can't be parsed as a bool is left unchanged. Other types open a modal
    /// dialog and are written only when it returns Success.
    /// </summary>
    public void EditSettingValue(SettingValue setting)
    {
      if (setting == null || setting.IsEmpty)
        return;

      if (setting.ReadOnly)
      {
        var message = Localization.LocalizeString("Setting is read-only and can not be modified", 48);
        var caption = Localization.LocalizeString("Edit Setting Error", 49);
        ErrorMessageBox(message, caption);
        return;
      }

      if (setting.IsBoolType)
      {
        if (bool.TryParse(setting.Value, out var current_value))
        {
          current_value = !current_value;
          setting.ModifyValue(current_value.ToString(CultureInfo.InvariantCulture.NumberFormat));
        }
      }
      else
      {
        // The dialog edits its own copy of the value, so cancelling leaves the setting untouched.
        var settingVal = new SettingValueViewModel
          { Setting = setting, Value = setting.Value }; // initial value
        var eto_dialog = new CommandDialog
        {
          Content = new EditSettingValuePanel(settingVal),
          DataContext = settingVal
        };
        eto_dialog.SavePosition = false;
        if (eto_dialog.ShowModal(RhinoEtoApp.MainWindow) == Rhino.Commands.Result.Success)
        {
          setting.ModifyValue(settingVal.Value);
        }
      }
    }
  }
}
