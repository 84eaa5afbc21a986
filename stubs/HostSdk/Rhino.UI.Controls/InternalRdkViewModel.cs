// Stand-in for the host SDK's InternalRdkViewModel: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.UI.Controls
{
  public class InternalRdkViewModel : IRdkViewModel, ICppImpl<IRdkViewModel>, IHasCppImplementation, IDisposable
  {
    /// <summary>The view model's tie to its native twin (made by the host's native side, so none here).</summary>
    internal protected CppImplBase<InternalRdkViewModel, IRdkViewModel> m_cpp_impl;

    public InternalRdkViewModel()
    {
      m_cpp_impl = new CppImplBase<InternalRdkViewModel, IRdkViewModel>(this);
    }

    /// <summary>The native twin is the host's hold on the view model: its pointer finds it.</summary>
    IntPtr ICppImpl<IRdkViewModel>.CreateCppImpl(int serial) => System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(this, System.Runtime.InteropServices.GCHandleType.Weak));

    void ICppImpl<IRdkViewModel>.DeleteCppImpl(IntPtr cpp) => System.Runtime.InteropServices.GCHandle.FromIntPtr(cpp).Free();

    IRdkViewModel ICppImpl<IRdkViewModel>.ToInterface() => this;

    public enum EventPriority
    {
      Active,
      Cleanup,
      ContinuousUpdate,
      DataChanged,
      DoNotPropagate,
      DragDrop,
      EventPriority_Update,
      HIGH,
      Immediate,
      LO,
      LocalToContentChange,
      Low,
      Model,
      NoEvents,
      Normal,
      Other,
      PRIORITY_IMMEDIATE,
      PRIORITY_NONE,
      Plugin,
      PropertyEvent,
      RdkNoThrottle,
      RefreshNow,
      SuspendEvent,
      UI,
      UPDATE_ONLY,
      UserModifying,
      ViewModelChanged,
      Viewport,
      left,
      low,
      notify,
    }
    /// <summary>An undo record the view model's controller opens for a change, closed when disposed.</summary>
    public class NewUndoRecord : IDisposable
    {
      public NewUndoRecord(string description, IRdkViewModel viewModel) { }

      public NewUndoRecord(string description, InternalRdkViewModel viewModel) { }

      public void Dispose() { }

      public NewUndoRecord(string arg0, object viewModel) { }
    }

    EventPriority m_event_priority = EventPriority.Normal;

    public IntPtr CppPointer => m_cpp_impl.CppPointer;

    /// <summary>The view model with that native pointer; null for none.</summary>
    public static InternalRdkViewModel Find(IntPtr cpp) => cpp == IntPtr.Zero ? null : System.Runtime.InteropServices.GCHandle.FromIntPtr(cpp).Target as InternalRdkViewModel;

    /// <summary>The data the view model's controller gave it, by data provider (the selection a content editor edits, ...).</summary>
    internal readonly Dictionary<Guid, object> Data = new Dictionary<Guid, object>();

    /// <summary>The data of a provider (sun, rendering settings, selection, ...) that the controller gave the view model;
    /// null for a provider it gave none.</summary>
    public object GetData(Guid providerId, bool writeable = false, bool sync_undo = false) => Data.TryGetValue(providerId, out var data) ? data : null;

    /// <summary>The providers whose data tells the view model it changed when a change is committed (those the host's back
    /// end says do so).</summary>
    internal readonly HashSet<Guid> CommitNotifies = new HashSet<Guid>();

    /// <summary>The view models a back end serves with the same data (this one among them): a commit tells each.</summary>
    internal List<InternalRdkViewModel> Served;

    /// <summary>The view model's changes to a provider's data are done: its controller (a back end the host made) tells the
    /// view models it serves.</summary>
    public void Commit(Guid providerId)
    {
      if (CommitNotifies.Contains(providerId))
        foreach (var viewModel in Served ?? new List<InternalRdkViewModel> { this })
          viewModel.RaiseDataChanged(new DataSource.EventInfoArgs(providerId));
      // Contents' tags changed through the content lookup: every view model that looks contents up is told its contents changed.
      if (providerId == DataSource.ProviderIds.ContentLookup && Rhino.Render.RenderContent.TagsChanged)
      {
        Rhino.Render.RenderContent.TagsChanged = false;
        var info = System.Runtime.InteropServices.GCHandle.Alloc(new Rhino.Render.DataSources.ContentParamEventInfo(Rhino.Render.DataSources.ContentParamEventInfo.Types.ContentList, null));
        foreach (var viewModel in CppImplBase<InternalRdkViewModel, IRdkViewModel>.Implementations.Where(v => v.Data.ContainsKey(DataSource.ProviderIds.ContentLookup)))
          viewModel.RaiseDataChanged(new DataSource.EventInfoArgs(DataSource.ProviderIds.ContentParam, System.Runtime.InteropServices.GCHandle.ToIntPtr(info)));
        info.Free();
      }
      Committed?.Invoke(this, providerId);
    }

    internal static event Action<InternalRdkViewModel, Guid> Committed;

    public void Discard(Guid providerId) { }

    public IDisposable NewUndoHelper(string description) => new NewUndoRecord(description, this);

    /// <summary>Sets the priority of the events the view model raises; returns the previous one.</summary>
    public EventPriority SetEventPriority(EventPriority priority)
    {
      var previous = m_event_priority;
      m_event_priority = priority;
      return previous;
    }

    public Rhino.Render.DataSources.AssignBys GetAssignBy() => default;

    public event EventHandler<DataSource.EventInfoArgs> DataChanged;

    public virtual void RequiredDataSources(ref Rhino.Runtime.InteropWrappers.SimpleArrayGuid array) { }

    public virtual void OnDataChanged(object sender, DataSource.EventInfoArgs args) { }

    /// <summary>The native controller tells the view model a data source's data changed.</summary>
    internal void RaiseDataChanged(DataSource.EventInfoArgs args)
    {
      OnDataChanged(this, args);
      DataChanged?.Invoke(this, args);
    }

    /// <summary>Ends the tie to the native twin: the view model is no longer found (nor told of others' commits).</summary>
    public virtual void Dispose() => m_cpp_impl.Dispose();

    /// <summary>The text in the host's language: English here.</summary>
    public string LocalizeString(string arg0) => arg0;

    public string LocalizeString(string arg0, int arg1) => arg0;

    public void HandlePresetChangesData() { }

    public void HandlePresetChanges() { }

    public void SetExteriorType(Rhino.UI.ExteriorType urban) { }

    public void SetStudioType(Rhino.Render.Studio.StudioType industrialDesignNeutral) { }

    public void SavePreset(Guid arg0) { }

    public Rhino.UI.ExteriorType ExteriorType { get; set; }

    public Rhino.Render.Studio.StudioType StudioType { get; set; }

    public void LoadPreset(out Guid uuid) { uuid = default; }

    public int ThumbHeigth { get; set; }

    public void SetPlanarBackgroundEnvironment(string currentFileName) { }

    public void SetPlanarBackgroundEnvironment(object fileName) { }
  }
}
