/*
 * Keeps a list of view models for the annotation styles of one Rhino document, found by its
 * runtime serial number, and drives the command-line and panel actions on them: picking the
 * current style, toggling annotation scaling, creating, matching, importing, editing and deleting
 * styles. When UpdateOnSelectionChange is true (on macOS), edits go to the document's style table
 * at once. Otherwise they stay in the view models, with deletions queued in m_delete_styles, until
 * OnApply writes them. Style table events update the list while the panel is active, or set
 * m_dirty so the next OnActivate rebuilds it through Initialize. Current and each view model's
 * IsCurrentStyle flag are kept in step through the IsCurrentStyleChanged handler that
 * AddAnnotationStyle attaches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.ViewModels;

namespace Commands.UI.AnnotationStyles
{
  class StylesViewModel : BaseViewModel
  {
    /// <summary>
    /// Selection bound by the UI; the SelectedObjects setter replaces its contents and raises the
    /// change notifications.
    /// </summary>
    public ObservableCollection<StyleViewModel> SelectedItems { get; } = new ObservableCollection<StyleViewModel>();

    /// <summary>
    /// Block list built once, on the first read of InstanceDefinitionCollection, and handed to
    /// every style view model as its arrow block list; it is not rebuilt later.
    /// </summary>
    Collection<InsertInstanceOptions> m_instance_definitions;
    /// <summary>
    /// Set by OnActivate; while false, table events only mark the list dirty instead of updating
    /// it.
    /// </summary>
    bool m_active;
    /// <summary>
    /// Only the serial number is held, so Document is looked up on each use and is null once the
    /// document is gone; every entry point compares incoming documents against it.
    /// </summary>
    readonly uint m_doc_sn;
    StyleViewModel m_current;
    /// <summary>
    /// Starts true, but the constructor's Initialize clears it; inactive table events and live
    /// deletions set it again.
    /// </summary>
    bool m_dirty = true;

    #region constructors

    public StylesViewModel(uint docSerialNumber)
    {
      m_doc_sn = docSerialNumber;
      AnnotationStyles = new ObservableCollection<StyleViewModel>();
      // Entries whose style cannot be read are hidden from the filtered view.
      FilteredAnnotaionStyles = new FilterCollection<StyleViewModel>(AnnotationStyles)
      {
        Filter = item => item?.DimensionStyleGet != null
      };
      Initialize();
    }

    #endregion

    /// <summary>
    /// Prompts for a current style, offering each style name as its own option plus one
    /// CurrentStyle list option. Pressing Enter changes nothing and returns Success, and a document
    /// other than the owner returns Failure.
    /// </summary>
    public Result GetStyle(RhinoDoc doc, RunMode mode)
    {
      if (doc.RuntimeSerialNumber != m_doc_sn)
        return Result.Failure;

      GetOption go = new GetOption();
      go.AcceptNothing(true);
      // The keys are the option indexes returned by AddOption, so a picked name option maps
      // straight back to its view model.
      var go_style_lookup = AnnotationStyles.ToDictionary(s => go.AddOption(RhinoGet.StringToCommandOptionName(s.Name)), s => s);

      var list = new List<LocalizeStringPair>();
      int i = 0;
      Guid currentstyleid = doc.DimStyles.Current.Id;
      // Stays -1 when no listed style is the document's current one.
      int cur_index = -1;
      foreach (var s in AnnotationStyles)
      {
        list.Add(new LocalizeStringPair(s.Name, s.Name));

        if (currentstyleid == s.DimensionStyleGet.Id)
          cur_index = i;
        i++;
      }
      // List entries follow AnnotationStyles order, which the later ElementAtOrDefault lookup
      // relies on; with styles [A, B, C] and B current, cur_index is 1.
      int list_idx = go.AddOptionList(new LocalizeStringPair("CurrentStyle", Localization.LocalizeString("CurrentStyle", 1761)), list, cur_index);

      // The default shown is the current style's name, or empty when there is none.
      go.SetCommandPromptDefault(doc.DimStyles.Current?.Name ?? "");
      go.SetCommandPrompt(Localization.LocalizeString("Current style ", 1261));
      Result rc = Result.Success;
      go.Get();
      StyleViewModel ds = null;
      switch (go.Result())
      {
        case GetResult.Nothing:
          return Result.Success;
        case GetResult.Option:
          // For the list option the lookup finds nothing and ds stays null until the list check
          // below.
          if (go.Option() != null)
            go_style_lookup.TryGetValue(go.Option().Index, out ds);
          // The CurrentStyle list is one option: its pick is the style at the chosen place in the list.
          if (go.Option()?.Index == list_idx)
            ds = AnnotationStyles.ElementAtOrDefault(go.Option().CurrentListOptionIndex);
          break;
      }

      // A cancel or other non-success result is passed back without touching the style table.
      rc = go.CommandResult();
      if (rc != Result.Success)
      {
        return rc;
      }

      // The style is looked up by Id in the table, so a style not yet added to the document yields
      // Failure, as does a refused SetCurrent.
      if (ds != null && !ds.IsCurrentStyle)
      {
        var ds_current = doc.DimStyles.FindId(ds.Id);
        if (null == ds_current || !doc.DimStyles.SetCurrent(ds_current.Index, false))
        {
          rc = Result.Failure;
        }
      }
      return rc;
    }

    /// <summary>
    /// Loops a command-line prompt with CurrentStyle, ModelSpaceScaling and LayoutSpaceScaling
    /// options until Enter (Success) or any other non-option result (Cancel), and redraws views
    /// only on exit.
    /// </summary>
    public override Result RunScript(RhinoDoc doc, RunMode mode)
    {
      if (doc.RuntimeSerialNumber != m_doc_sn)
        return Result.Failure;

      // Captured by the lambda below and re-read after each style pick, so the next prompt shows
      // the new name.
      string currentstylename = doc.DimStyles.Current.Name;
      bool modelspacescaling = doc.ModelSpaceAnnotationScalingEnabled;
      bool layoutspacescaling = doc.LayoutSpaceAnnotationScalingEnabled;

      // The toggles live outside the lambda and are passed by ref, so their state carries over
      // between prompt passes.
      OptionToggle modelscaling = new OptionToggle(modelspacescaling,
          new LocalizeStringPair("Disabled", Localization.LocalizeString("Disabled", 1762)),
          new LocalizeStringPair("Enabled", Localization.LocalizeString("Enabled", 1763)));
      OptionToggle paperspacescaling = new OptionToggle(layoutspacescaling,
          new LocalizeStringPair("Disabled", Localization.LocalizeString("Disabled", 1764)),
          new LocalizeStringPair("Enabled", Localization.LocalizeString("Enabled", 1765)));

      // Runs one prompt pass and returns its GetResult so the loop below can decide whether to
      // continue.
      Func<CommandLineOption, GetResult> option = clo =>
          {
            GetOption go = new GetOption();
            go.AcceptNothing(true);
            go.SetCommandPrompt(Localization.LocalizeString("Annotation options", 1766));
            int style_idx = go.AddOption(Localization.LocalizeString("CurrentStyle", 1767), currentstylename);
            int model_idx = go.AddOptionToggle(new LocalizeStringPair("ModelSpaceScaling", Localization.LocalizeString("ModelSpaceScaling", 1768)), ref modelscaling);
            int layout_idx = go.AddOptionToggle(new LocalizeStringPair("LayoutSpaceScaling", Localization.LocalizeString("LayoutSpaceScaling", 1769)), ref paperspacescaling);
            go.Get();
            if (go.Result() != GetResult.Option)
              return go.Result();

            CommandLineOption opt = go.Option();
            if (opt != null)
            {
              // Scaling toggles write straight to the document on each pick.
              if (opt.Index == model_idx)
              {
                doc.ModelSpaceAnnotationScalingEnabled = modelscaling.CurrentValue;
              }
              else if (opt.Index == layout_idx)
              {
                doc.LayoutSpaceAnnotationScalingEnabled = paperspacescaling.CurrentValue;
              }
              else if (opt.Index == style_idx)
              {
                // The nested prompt's result is ignored; the name is refreshed whatever happened.
                GetStyle(doc, mode);
                currentstylename = doc.DimStyles.Current.Name;
              }
            }
            return go.Result();
          };

      while (true)
      {
        GetResult res = option(null);
        switch (res)
        {
          case GetResult.Nothing:
            doc.Views.Redraw();
            return Result.Success;
          case GetResult.Option:
            break;
          default:
            doc.Views.Redraw();
            return Result.Cancel;
        }
      }
    }

    #region Create new style

    /// <summary>
    /// Gets a new style from the dialog. In live mode it is only added to the document table, and
    /// its view model then arrives through the Added table event. Otherwise a view model is created
    /// here and NewStyleCreated is raised.
    /// </summary>
    public void CreateNewStyle()
    {
      if (null == Document)
        return;

      var newStyle = NewStyleDialog.GetNewStyle(this, EtoParentWindow, null);
      if (newStyle == null)
        return;

      if (UpdateOnSelectionChange)
      {
        Document.DimStyles.Add(newStyle, false);
      }
      else
      {
        var nsvm = AddAnnotationStyle(newStyle);
        if (nsvm != null)
        {
          NewStyleCreated?.Invoke(nsvm, EventArgs.Empty);
        }
        SetEnableProperties();
      }
    }

    public event EventHandler<EventArgs> NewStyleCreated;

    #endregion

    /// <summary>
    /// Gets a style from the dialog, seeded with the selection, and copies its settings into every
    /// selected style; the returned style is disposed after the loop.
    /// </summary>
    public void SelectedItemsMatch()
    {
      if (null == Document || SelectedItems.Count < 1)
        return;

      using (DimensionStyle matchStyle = NewStyleDialog.GetNewStyle(this, EtoParentWindow, SelectedItems))
      {
        foreach (StyleViewModel style in SelectedItems)
        {
          style.CopyFrom(matchStyle);
          ItemMatched?.Invoke(style, EventArgs.Empty);

          // Live mode writes each style to the table at once; staged mode leaves it for OnApply.
          if (UpdateOnSelectionChange)
            style.UpdateStyleTable();
        }
      }
    }

    public event EventHandler<EventArgs> ItemMatched;

    /// <summary>
    /// Reads styles from a chosen .3dm file, lets the user pick some, asks per name clash whether
    /// to replace, then copies replacements and adds the rest.
    /// </summary>
    public void Import()
    {
      string filename = RhinoGet.GetFileName(GetFileNameMode.Open, string.Empty, Localization.LocalizeString("Import Annotation and Text Styles", this, 1113), WindowHandle);
      if (string.IsNullOrWhiteSpace(filename) || !File.Exists(filename))
        return;

      // A null result means the file could not be read and an empty array means it held no styles;
      // each gets its own message.
      var styles = File3dm.ReadDimensionStyles(filename);
      if (styles == null)
      {
        ErrorMessage(Localization.LocalizeString("Unable to read \"" + filename + "\".", this, 1114));
        return;
      }
      if (styles.Length < 1)
      {
        ErrorMessage(Localization.LocalizeString("No annotation styles found in \"" + filename + "\".", this, 1115));
        return;
      }

      if (!ChooseStyles.Choose(EtoParentWindow,
          Localization.LocalizeString("Import Annotation Styles", this, 1116),
          Localization.LocalizeString("Select annotation styles to import", 1117),
          styles, out List<DimensionStyle> chosenList))
        return;
      if (chosenList == null || chosenList.Count < 1)
        return;

      var existing = new Dictionary<StyleViewModel, DimensionStyle>();
      var notexisting = new List<DimensionStyle>();

      // Holds the last answer: Cancel at the start means "ask", and YesToAll or NoToAll stop
      // further questions. With answers Yes then NoToAll, the first clash is replaced and every
      // later clash is skipped without asking.
      YesNoResult overwriteAll = YesNoResult.Cancel;

      foreach (var style in chosenList)
      {
        // Matching is by exact, case-sensitive name; an unnamed style never matches and is always
        // added as new.
        StyleViewModel styleFound = string.IsNullOrWhiteSpace(style.Name) ? null : AnnotationStyles.FirstOrDefault(item => style.Name.Equals(item.Name, StringComparison.Ordinal));
        if (styleFound == null)
        {
          notexisting.Add(style);
          continue;
        }

        // Under NoToAll a clashing style is neither replaced nor added, since it never reaches
        // notexisting.
        if (overwriteAll != YesNoResult.NoToAll)
        {
          if (overwriteAll != YesNoResult.YesToAll)
          {
            overwriteAll = YesNoDialog.Show(EtoParentWindow, Localization.LocalizeString("The annotation style \"" + style.Name + "\" already exists.\nDo you want to replace it", this, 1132), Localization.LocalizeString("Import annotation styles", this, 1133), true, true);
          }

          switch (overwriteAll)
          {
            case YesNoResult.Yes:
            case YesNoResult.YesToAll:
              existing.Add(styleFound, style);
              break;
            case YesNoResult.No:
            case YesNoResult.NoToAll:
              continue;
            case YesNoResult.Cancel:
              return;
          }
        }
      }

      // Replacements are copied only after every answer is in, so a cancel partway leaves all
      // styles as they were. Live mode writes them at once; staged mode waits for OnApply.
      foreach (var kvp in existing)
      {
        // The copy goes into the editable style; a view model without one is skipped.
        var existingStyle = kvp.Key.DimensionStyleSet;
        existingStyle?.CopyFrom(kvp.Value);
        if (UpdateOnSelectionChange)
          kvp.Key.UpdateStyleTable();
      }

      foreach (var style in notexisting)
      {
        if (UpdateOnSelectionChange)
        {
          Document.DimStyles.Add(style, false);
          continue;
        }
        var nsvm = AddAnnotationStyle(style);
        if (nsvm != null)
          NewStyleCreated?.Invoke(nsvm, EventArgs.Empty);
      }

      SetEnableProperties();
    }

    /// <summary>
    /// Editing opens only for a single selected style; the handler receives that style as sender.
    /// </summary>
    public void EditSelectedStyle()
    {
      if (SelectedItems.Count == 1)
      {
        EditPage?.Invoke(SelectedItems.First(), EventArgs.Empty);
      }
    }

    public event EventHandler EditPage;

    /// <summary>
    /// Only live mode moves the selection; a null style clears it.
    /// </summary>
    void UpdateSelectedOnDelete(StyleViewModel style)
    {
      if (UpdateOnSelectionChange)
        SelectedObjects = style == null ? null : new object[] { style };
    }

    /// <summary>
    /// Deletions staged outside live mode, guarded by m_lock_delete_styles_list and applied and
    /// cleared by OnApply.
    /// </summary>
    readonly List<StyleViewModel> m_delete_styles = new List<StyleViewModel>();

    public void DeleteSelectedItems()
    {
      if (null == Document)
        return;

      // At least one style must remain in the list.
      if (SelectedItems.Count < 1 || AnnotationStyles.Count < 1)
        return;
      if (AnnotationStyles.Count < 2)
      {
        ErrorMessage(Localization.LocalizeString("You can not delete the only annotation style", this, 1100), Localization.LocalizeString("Delete Error", 1101));
        return;
      }

      List<StyleViewModel> toDelete = new List<StyleViewModel>();
      List<StyleViewModel> toCheck = new List<StyleViewModel>();
      List<StyleViewModel> toAlreadyDeleted = new List<StyleViewModel>();

      // Styles missing from the list or the table are dropped without asking. Styles used by
      // annotation objects go to toDelete and unused ones to toCheck, and both go to the confirm
      // dialog, which returns the ones to remove.
      foreach (StyleViewModel style in SelectedItems)
      {
        int idx = AnnotationStyles.IndexOf(style);
        DimensionStyle dimStyle = Document.DimStyles.FindId(style.Id);
        if (idx < 0 || null == dimStyle)
          toAlreadyDeleted.Add(style);
        else if (DimensionsHaveThisStyle(dimStyle))
          toDelete.Add(style);
        else
          toCheck.Add(style);
      }

      // The next selection is Current if it survives, else the first unselected style; with [A, B,
      // C], Current A and {A, B} selected, it becomes C.
      StyleViewModel newSelection = SelectedItems.Contains(Current) ? null : Current;
      if (newSelection == null)
      {
        foreach (var item in AnnotationStyles)
        {
          if (!SelectedItems.Contains(item))
          {
            newSelection = item;
            break;
          }
        }
      }

      // The position is taken before any removal so FixCurrentIndex can choose the style that
      // slides into that place.
      int curIdx = Current == null ? -1 : AnnotationStyles.IndexOf(Current);
      var cantRemove = new List<StyleViewModel>();

      if (toAlreadyDeleted.Count > 0)
        UpdateSelectedOnDelete(newSelection);

      foreach (var item in toAlreadyDeleted)
      {
        item.IsCurrentStyle = false;
        if (AnnotationStyles.Contains(item))
          AnnotationStyles.Remove(item);
        cantRemove.Add(item);
      }

      if (toDelete.Count > 0 || toCheck.Count > 0)
      {
        if (ConfirmDeleteDialog.Show(EtoParentWindow, toDelete, toCheck, out List<StyleViewModel> toDeleteFromDoc))
        {
          // The selection is moved only once, either here or for the already-deleted styles above.
          if (toAlreadyDeleted.Count < 1 && toDeleteFromDoc.Count > 0)
            UpdateSelectedOnDelete(newSelection);

          RhinoDoc doc = Document;
          // An undo record is opened only in live mode; 0 marks that none needs ending.
          uint undoRecord = UpdateOnSelectionChange ? doc.BeginUndoRecord(Localization.LocalizeString("Annotation style deleted", 2004)) : 0;

          bool needsRedraw = false;

          foreach (var item in toDeleteFromDoc)
          {
            if (UpdateOnSelectionChange)
            {
              var dimstyle = item?.DimensionStyleGet;
              if (dimstyle?.Index >= 0)
              {
                // A failed document delete leaves the style listed and unreported; a style with no
                // table index skips the document step and is only removed from the list.
                if (!item.DeleteStyleFromDocument())
                  continue;

                m_dirty = needsRedraw = true;
              }
            }
            item.IsCurrentStyle = false;
            if (AnnotationStyles.Contains(item))
              AnnotationStyles.Remove(item);
            if (!UpdateOnSelectionChange)
            {
              lock (m_lock_delete_styles_list)
                m_delete_styles.Add(item);
            }
            cantRemove.Add(item);
          }
          if (undoRecord != 0)
            doc.EndUndoRecord(undoRecord);
          if (needsRedraw)
            doc.Views.Redraw();
        }
      }

      // When nothing was removed, no event fires and Current is untouched.
      if (cantRemove.Count < 1)
        return;

      FixCurrentIndex(curIdx);

      // Subscribers receive the list of removed view models as the sender.
      StylesViewModelDeleted?.Invoke(cantRemove, EventArgs.Empty);

      SetEnableProperties();
    }

    public event EventHandler<EventArgs> StylesViewModelDeleted;

    /// <summary>
    /// Keeps Current when it is still listed; otherwise picks the style now at its old index,
    /// clamped to the last. With [A, B, C, D], deleting C (index 2) leaves [A, B, D] and D becomes
    /// current; deleting D (index 3) selects the last style, C.
    /// </summary>
    void FixCurrentIndex(int current)
    {
      if (null != Current && AnnotationStyles.Contains(Current))
        return;

      if (current < 0)
        Current = AnnotationStyles.First();
      else if (current < AnnotationStyles.Count)
        Current = AnnotationStyles[current];
      else
        Current = AnnotationStyles.Last();
      if (null != Current)
        Current.IsCurrentStyle = true;
    }

    /// <summary>
    /// Scans every annotation object and stops at the first one whose style Id matches.
    /// </summary>
    bool DimensionsHaveThisStyle(DimensionStyle style)
    {
      if (null == style)
        return false;

      var objects = Document.Objects.GetObjectList(ObjectType.Annotation);
      if (null != objects)
      {
        foreach (var obj in objects)
        {
          DimensionStyle objStyle = obj == null ? null : AnnotationStyleFromObject(obj);

          if (null != objStyle && objStyle.Id == style.Id)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Uses reflection on the object's runtime type to find a public AnnotationStyle or
    /// DimensionStyle property and calls its getter, even a non-public one. It returns null when
    /// neither property exists or the value is not a DimensionStyle.
    /// </summary>
    DimensionStyle AnnotationStyleFromObject(RhinoObject obj)
    {
      return (obj?.GetType().GetProperty("AnnotationStyle") ??
              obj?.GetType().GetProperty("DimensionStyle"))?.
              GetGetMethod(true)?.
              Invoke(obj, null) as DimensionStyle;
    }

    /// <summary>
    /// Built lazily and cached; null while the document is unavailable.
    /// </summary>
    Collection<InsertInstanceOptions> InstanceDefinitionCollection
    {
      get
      {
        var doc = Document;
        if (null == doc)
          return null;
        return m_instance_definitions ??
            (m_instance_definitions = new Collection<InsertInstanceOptions>(InsertInstanceOptions.FromDocument(doc)));
      }
    }

    /// <summary>
    /// Syncs the list with the table's top-level, non-deleted styles sorted by name. It reuses view
    /// models by Id and appends new ones at the end, so earlier entries keep their places.
    /// </summary>
    void Initialize()
    {
      m_dirty = false;

      RhinoDoc doc = Document;
      if (null == doc)
        return;

      var instanceDefinitions = InstanceDefinitionCollection;

      // Flags exactly the matching view model and sets m_current directly, bypassing the Current
      // setter and its document write.
      Guid currentId = doc.DimStyles.CurrentId;

      var ordered = from item in doc.DimStyles
                    where item.IsChild == false && item.IsDeleted == false
                    orderby item.Name
                    select item;

      // View models of styles gone from the table meanwhile are dropped; new styles not yet applied stay.
      foreach (var vm in AnnotationStyles.Where(item => !item.IsNewStyle && ordered.All(style => style.Id != item.Id)).ToList())
        AnnotationStyles.Remove(vm);

      foreach (DimensionStyle style in ordered)
      {
        var vm = FindOrAddAnnotationStyle(style);
        vm.ArrowBlockList = instanceDefinitions;
        vm.IsCurrentStyle = currentId == style.Id;
        if (vm.IsCurrentStyle)
          m_current = vm;
      }
      RaisePropertyChanged(nameof(Current));

      // The current style is selected only when nothing is selected yet.
      if (m_current != null && SelectedObjects.Count() < 1)
        SelectedObjects = new object[] {m_current};

      RaisePropertyChanged(nameof(SelectedObjects));
      SetEnableProperties();
    }

    /// <summary>
    /// Creates, appends and wires a view model. Turning on a style's IsCurrentStyle flag routes
    /// through the Current setter, which clears the previous current style's flag.
    /// </summary>
    StyleViewModel AddAnnotationStyle(DimensionStyle style)
    {
      if (null == style)
        throw new ArgumentNullException(nameof(style));

      StyleViewModel svm = new StyleViewModel(Document, style);
      AnnotationStyles.Add(svm);
      svm.NameChanged += (sender, args) =>
      {
        if (sender is StyleViewModel vm)
          NameChanged?.Invoke(vm, args);
      };
      svm.IsCurrentStyleChanged += (sender, args) =>
      {
        if (sender is StyleViewModel vm && vm.IsCurrentStyle)
          Current = vm;
      };

      return svm;
    }

    public event EventHandler<EventArgs> NameChanged;

    /// <summary>
    /// Lookup is by Id, so a renamed style keeps its view model.
    /// </summary>
    StyleViewModel FindOrAddAnnotationStyle(DimensionStyle style)
    {
      if (null == style)
        throw new ArgumentNullException(nameof(style));

      var vm = FromAnnotationStyle(style) ??
               AddAnnotationStyle(style);
      return vm;
    }

    StyleViewModel FromAnnotationStyle(DimensionStyle style)
    {
      return null == style
      ? null
      : AnnotationStyles.FirstOrDefault(item => style.Id == item.Id);
    }

    /// <summary>
    /// A rebuild happens only when activation meets a dirty list.
    /// </summary>
    public void OnActivate(bool active)
    {
      m_active = active;

      if (active && m_dirty)
      Initialize();
    }

    /// <summary>
    /// Writes staged work in order: current style first, then queued deletions, then existing
    /// styles, then new ones, then one redraw and a final SetCurrent.
    /// </summary>
    public void OnApply()
    {
      // The document refuses to delete its current style, so a current style already in the table
      // is made current before the deletions.
      if (Current?.IsNewStyle == false && Current.DimensionStyleGet != null)
        Document?.DimStyles.SetCurrent(Current.DimensionStyleGet.Index, false);

      lock (m_lock_delete_styles_list)
      {
        foreach (StyleViewModel item in m_delete_styles)
          item.DeleteStyleFromDocument();
        m_delete_styles.Clear();
      }

      // New styles are written only after all existing ones have been updated.
      var newStyles = new List<StyleViewModel>();
      bool needsRedraw = false;
      foreach (var style in AnnotationStyles)
      {
        if (style.IsNewStyle)
          newStyles.Add(style);
        else if (CallUpdateStyle(style))
          needsRedraw = true;
      }
      foreach (var style in newStyles)
      {
        if (CallUpdateStyle(style))
          needsRedraw = true;
      }

      if (needsRedraw)
        Document?.Views?.Redraw();

      // This second SetCurrent also covers a Current that was new and skipped above, now that it
      // has a table entry.
      if (Current?.DimensionStyleGet != null)
        Document?.DimStyles.SetCurrent(Current.DimensionStyleGet.Index, false);
    }

    public class StyleModifiedEventArgs : EventArgs
    {
      public StyleModifiedEventArgs(StylesViewModel styles, StyleViewModel style)
      {
        Styles = styles;
        Style = style;
      }
      public StylesViewModel Styles { get; }
      public StyleViewModel Style { get; }
    }

    public event EventHandler<StyleModifiedEventArgs> StyleModified;

    /// <summary>
    /// Reports true only when UpdateStyleTable returns true, and only then raises StyleModified.
    /// </summary>
    bool CallUpdateStyle(StyleViewModel style)
    {
      if (style?.UpdateStyleTable() != true)
        return false;
      StyleModified?.Invoke(this, new StyleModifiedEventArgs(this, style));
      return true;
    }

    object m_lock_delete_styles_list = new object();

    /// <summary>
    /// Events for other documents are ignored; while inactive, each handled change only marks the
    /// list dirty for the next activation.
    /// </summary>
    public void OnDimensionStyleTableEvent(object sender, Rhino.DocObjects.Tables.DimStyleTableEventArgs dimStyleTableEventArgs)
    {
      if (dimStyleTableEventArgs.Document?.RuntimeSerialNumber != m_doc_sn)
        return;

      switch (dimStyleTableEventArgs.EventType)
      {
        case Rhino.DocObjects.Tables.DimStyleTableEventType.Deleted:
          if (m_active)
          StyleDeleted(dimStyleTableEventArgs.NewState);
          else
            m_dirty = true;
          break;
        case Rhino.DocObjects.Tables.DimStyleTableEventType.Added:
          if (m_active)
          FindOrAddAnnotationStyle(dimStyleTableEventArgs.NewState);
          else
            m_dirty = true;
          break;
        case Rhino.DocObjects.Tables.DimStyleTableEventType.Made:
          if (m_active)
          MakeCurrent(dimStyleTableEventArgs.NewState);
          else
            m_dirty = true;
          break;
        case Rhino.DocObjects.Tables.DimStyleTableEventType.Modified:
          // Only live mode marks the list dirty on an inactive modify; otherwise this handler
          // takes no action for it.
          if (UpdateOnSelectionChange && !m_active)
            m_dirty = true;
          break;
        case Rhino.DocObjects.Tables.DimStyleTableEventType.Undeleted:
          if (m_active)
          {
            // A style restored (e.g. by undoing its deletion) is listed again.
            FindOrAddAnnotationStyle(dimStyleTableEventArgs.NewState);
            Current?.OnDimensionStyleTableEvent(sender, dimStyleTableEventArgs);
          }
          else
            m_dirty = true;
          break;
        // Table events need no action; an unknown event type throws.
        case Rhino.DocObjects.Tables.DimStyleTableEventType.Table:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    void StyleDeleted(DimensionStyle style)
    {
      var vm = FromAnnotationStyle(style);
      if (vm != null && AnnotationStyles.Contains(vm))
        AnnotationStyles.Remove(vm);
    }

    /// <summary>
    /// The found or added view model becomes current through the setter; in live mode the setter
    /// skips SetCurrent because the table index already matches.
    /// </summary>
    void MakeCurrent(DimensionStyle style)
    {
      if (null == style)
        Current = null;

      Current = FindOrAddAnnotationStyle(style);
    }

    /// <summary>
    /// Looked up on every access; null once the document no longer exists.
    /// </summary>
    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);

    public ObservableCollection<StyleViewModel> AnnotationStyles { get; }
    public FilterCollection<StyleViewModel> FilteredAnnotaionStyles { get; }

    public bool EnableEdit => SelectedItems.Count == 1;

    /// <summary>
    /// Deleting is disabled when the selection covers every style, so at least one always remains.
    /// </summary>
    public bool EnableDelete => SelectedItems.Count > 0 && SelectedItems.Count < AnnotationStyles.Count;

    public bool ModelSpaceAnnotationScalingEnabled
    {
      get
      {
        return Document.ModelSpaceAnnotationScalingEnabled;
      }
      set
      {
        Document.ModelSpaceAnnotationScalingEnabled = value;
        RaisePropertyChanged(nameof(ModelSpaceAnnotationScalingEnabled));
        Document.Views.Redraw();
      }
    }

    public bool LayoutSpaceAnnotationScalingEnabled
    {
      get
      {
        return Document.LayoutSpaceAnnotationScalingEnabled;
      }
      set
      {
        Document.LayoutSpaceAnnotationScalingEnabled = value;
        RaisePropertyChanged(nameof(LayoutSpaceAnnotationScalingEnabled));
        Document.Views.Redraw();
      }
    }

    public bool EnableMatch => SelectedItems.Count > 0;

    /// <summary>
    /// The Enable properties are computed, so this must be called after any change to the selection
    /// or the list to refresh bindings.
    /// </summary>
    void SetEnableProperties()
    {
      RaisePropertyChanged(nameof(EnableEdit));
      RaisePropertyChanged(nameof(EnableDelete));
      RaisePropertyChanged(nameof(EnableMatch));
    }

    /// <summary>
    /// Case-sensitive ordinal match; a blank name never matches.
    /// </summary>
    public bool ContainsStyleNamed(string name) => !string.IsNullOrWhiteSpace(name) && AnnotationStyles.Any(style => name.Equals(style.Name, StringComparison.Ordinal));

    /// <summary>
    /// The setter keeps only StyleViewModel items, clears the selection on null, and passes a copy
    /// of the old selection to SelectionChanged.
    /// </summary>
    public IEnumerable<object> SelectedObjects
    {
      get { return SelectedItems; }
      set
      {
        var previous = new List<StyleViewModel>(SelectedItems.ToArray());

        SelectedItems.Clear();
        if (value != null)
        {
          foreach (var item in value.OfType<StyleViewModel>())
          {
            SelectedItems.Add(item);
          }
        }
        SetEnableProperties();
        RaisePropertyChanged(nameof(SelectedObjects));
        SelectionChanged?.Invoke(this, new SelectionChangedArgs(this, previous));
      }
    }

    public class SelectionChangedArgs : EventArgs
    {
      public SelectionChangedArgs(StylesViewModel styles, List<StyleViewModel> previous)
      {
        Styles = styles;
        PreviousSelection = previous;
      }
      StylesViewModel Styles { get; }
      public List<StyleViewModel> PreviousSelection { get; }
    }

    public event EventHandler<EventArgs> SelectionChanged;

    /// <summary>
    /// The setter ignores null and unchanged values. In live mode it also makes the style current
    /// in the document and marks the document modified, unless its index is already the current
    /// one.
    /// </summary>
    public StyleViewModel Current
    {
      get { return m_current; }
      set
      {
        // m_current is assigned before the flag is set, so the IsCurrentStyleChanged handler's
        // nested set stops here at the equality check.
        if (m_current == value || null == value)
          return;

        StyleViewModel old = m_current;
        m_current = value;
        if (old != null)
          old.IsCurrentStyle = false;

        if (m_current != null && !m_current.IsCurrentStyle)
          m_current.IsCurrentStyle = true;

        RaisePropertyChanged(nameof(Current));
        CurrentChanged?.Invoke(this, EventArgs.Empty);
        SetEnableProperties();

        if (!UpdateOnSelectionChange || null == Document)
          return;
        var currentStyle = m_current?.DimensionStyleGet;
        if (null == currentStyle || currentStyle.Index == Document.DimStyles.CurrentIndex)
          return;
        Document.DimStyles.SetCurrent(currentStyle.Index, false);
        Document.Modified = true;
      }
    }

    public event EventHandler CurrentChanged;

    /// <summary>
    /// Live mode, where edits go to the document immediately, is used only on macOS.
    /// </summary>
    public static bool UpdateOnSelectionChange => HostUtils.RunningOnOSX;
  }
}
