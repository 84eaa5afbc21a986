/*
 * Declares the members through which a new-content control reads its view model. The main list's
 * and the drop-down's thumbnails each come as an observable collection of InternalThumbData, and
 * preview images are requested per item. The selection can be read or overridden as a
 * RenderContentCollection, and display settings such as shape, size, mode, labels and units are
 * read-only properties. DropDownChanged reports drop-down changes through the standard
 * property-changed delegate.
 */
using System;
using System.Collections.Generic;

namespace RDK.Controls.NewContentControlUI
{
  internal interface INewContentControlViewModel
  {
    List<RDK.DataSources.TinyIcon> GetTinyIcons(Rhino.Render.RenderContent content);
    Eto.Drawing.Bitmap RequestRenderedPreview(RDK.Controls.ThumbnailUI.InternalThumbData internalThumbData);
    Rhino.Render.RenderContentCollection SelectedOverrideCollection { get; }
    System.Collections.ObjectModel.ObservableCollection<RDK.Controls.ThumbnailUI.InternalThumbData> Collection { get; }
    void SaveMetaData(RDK.Controls.ThumbnailUI.InternalThumbData thumb_data);
    System.Drawing.Bitmap GenerateQuickContentPreview(Rhino.Render.RenderContent c, bool bSuppressLocalMapping, Rhino.Render.PreviewAppearance pa, Rhino.Render.SceneServerDataUsage usage, int reason, ref Rhino.Commands.Result rValue, int width, int heigth);
    void ResetDropDownPreviewRequest(RDK.Controls.ThumbnailUI.InternalThumbData thumb_data);
    void SetSearchPattern(string text);
    bool Varies { get; }
    void SelectContentsSelectionOverride(Rhino.Render.RenderContentCollection contents);
    
    void CreatePreviewImage(RDK.Controls.ThumbnailUI.InternalThumbData internalThumbData);
    void DisplayData();
    
    Rhino.Render.RenderContentCollection SelectedCollection { get; }
    event System.ComponentModel.PropertyChangedEventHandler DropDownChanged;
    Rhino.Render.DataSources.AssignBys GetAssignBy();
    void CreateDropDownPreviewImage(RDK.Controls.ThumbnailUI.InternalThumbData item);
    System.Collections.ObjectModel.ObservableCollection<RDK.Controls.ThumbnailUI.InternalThumbData> DropDownCollection { get; }
    Rhino.Render.DataSources.Shapes Shape { get; }
    /// <summary>
    /// Only the main thumbnails' width can be set here; their height is read-only, while both
    /// drop-down sizes are settable.
    /// </summary>
    int ThumbWidth { get; set; }
    int ThumbHeight { get; }
    bool ShowUnits { get; }
    bool ShowLabels { get; }
    Rhino.Render.DataSources.Sizes Size { get; }
    Rhino.Render.DataSources.Modes Mode { get; }
    int DropDownThumbHeight { get; set; }
    int DropDownThumbWidth { get; set; }
    RDK.Controls.ThumbnailUI.InternalThumbData DropDownPreviewInternalThumbData { get; }
    void DisplayDropDownContents();
    void GetDropDownPreviewSettings();
  }
}
