using System;
using System.Collections.Generic;

namespace RDK.Controls.Thumbnaillist
{
  internal class ThumbnailList : Eto.Forms.Drawable
  {
    public RDK.DragDrop.DragDropDataCollection DragDropDataCollection { get; set; }
    public global::RDK.DataSources.MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem) => default;
    public void ThumbListHidden() { }
    public void UnHookViewModel() { }
    public void StopPreviewTimer() { }
    public void ResetToolTips() { }
    public void StartPreviewTimer() { }
    public Rhino.Render.DataSources.ContentEditorSettings.Layouts Layout() => default;
    public void SetSplitterPos(Rhino.Render.DataSources.ContentEditorSettings.Splitters splitter, int pos) { }
    public int SplitterPos(Rhino.Render.DataSources.ContentEditorSettings.Splitters splitter) => default;
    public void MarkItemsAsDirty() { }
    public bool CreatePreviews { get; set; }
    public void ViewModelActivated() { }
    public event EventHandler OnContentEdtitorSettingsChanges;
    public RDK.Controls.ThumbnailUI.RdkThumbnaillistViewModel ViewModel { get; set; }
    public void AddButtonMenu() { }
    public RDK.Controls.BreadCrumb.BreadCrumb BreadCrumb { get; set; }
    public ThumbnailList(Rhino.Render.RenderContentKind kind) { }

    public bool TagsEnabled { get; set; }
  }
}
