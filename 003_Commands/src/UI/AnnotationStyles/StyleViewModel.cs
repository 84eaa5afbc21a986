/*
 * Exposes one dimension style from a document to an editing panel through bindable properties and
 * commits the panel's edits back to the document's style table. Reads go through
 * DimensionStyleGet, which returns the pending edit copy in m_set_style if there is one, or else
 * looks the style up by Id in the document found from a stored runtime serial number. Writes go
 * through DimensionStyleSet, which caches that looked-up copy as m_set_style; most setters first
 * check IsSafeToModify and skip unchanged values, then call StyleModified to set Modified, drop
 * the preview bitmap and raise change notifications. UpdateStyleTable then adds or modifies the
 * table entry and releases the pending copy, so later reads go back to the table. The preview
 * bitmap is built lazily at the width the viewer asks for, and each replaced bitmap is disposed
 * one replacement later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Annotations;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;
using Size = System.Drawing.Size;
using Rhino.Commands;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// Provides access to a DimensionStyle subset of properties and methods.
  /// </summary>
  internal class StyleViewModel : BaseViewModel
  {
    /// <summary>
    /// Backing field for Empty; it is created on the first read through the private constructor, so
    /// it has no document serial number, an empty Id and no pending style.
    /// </summary>
    private static StyleViewModel g_empty;

    /// <summary>
    /// Gets this one and only Empty instance. Never null.
    /// </summary>
    public static StyleViewModel Empty => g_empty ?? (g_empty = new StyleViewModel());

    /// <summary> Prevent instantiation </summary>
    private StyleViewModel()
    {
    }

    /// <summary>
    /// Create a new StyleViewModel instance.
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    public StyleViewModel(RhinoDoc doc, DimensionStyle style)
    {
      // Both arguments are needed: the document gives the serial number used for every later table
      // lookup, and the style gives the Id or the pending copy.
      if (null == doc) throw new ArgumentNullException(nameof(doc));
      if (null == style) throw new ArgumentNullException(nameof(style));

      // A style that is not document controlled has no table entry yet, so the instance itself
      // becomes the pending copy and is later added by UpdateStyleTable; a document-controlled
      // style is not held, and reads look it up by Id.
      IsNewStyle = !style.IsDocumentControlled;
      if (IsNewStyle)
      {
        m_set_style = style;
      }

      // Only the serial number is kept, so Document resolves the document again on each access and
      // can return null once that document is gone.
      m_doc_sn = doc.RuntimeSerialNumber;
      // For a new style this Id is provisional; UpdateStyleTable replaces it with the Id of the
      // table entry that Add creates.
      Id = style.Id;

      // Zero suppression values that are not defined members of the enum are reset to None on the
      // passed instance, so the enum-name strings used by LengthSuppressionOption and Enum.Parse
      // always match a defined member.
      if (!Enum.IsDefined(typeof(DimensionStyle.ZeroSuppression), style.ZeroSuppress))
        style.ZeroSuppress = DimensionStyle.ZeroSuppression.None;

      if (!Enum.IsDefined(typeof(DimensionStyle.ZeroSuppression), style.AlternateZeroSuppress))
        style.AlternateZeroSuppress = DimensionStyle.ZeroSuppression.None;
    }

    #region Editing
    /// <summary>
    /// Gets or sets whether the panel's DataContext is changing.
    /// </summary>
    public bool DataContextIsChaning { get; set; }

    /// <summary>
    /// Gets whether it is safe to modify settings provided by the UI panel.
    /// </summary>
    public bool IsSafeToModify => !DataContextIsChaning && AllowPanelEdit;

    /// <summary>
    /// Checks whether safe to modify the UI panel dimension style.
    /// </summary>
    public bool AllowPanelEdit => null != DimensionStyleGet && !DimensionStyleGet.IsReference;
    #endregion

    #region Document stuff

    /// <summary>
    /// Gets a non modifiable dimension style for UI settings use only.
    /// </summary>
    public DimensionStyle DimensionStyleGet => m_set_style ?? Document?.DimStyles.FindId(Id);

    /// <summary>
    /// Gets or sets a modifiable dimension style for UI settings and presets use only.
    /// </summary>
    public DimensionStyle DimensionStyleSet => m_set_style ?? (m_set_style = Document?.DimStyles.FindId(Id));

    /// <summary>
    /// Updates the document style dimension table with the panel DimensionStyleSet, then sets the m_set_style to null. 
    /// </summary>
    /// <returns>true on success, false on some kind of failure.</returns>
    public bool UpdateStyleTable()
    {
      // Without a pending copy there is nothing to commit, and without a live document there is no
      // table to commit to.
      if (null == m_set_style || null == Document)
        return false;

      // While the panel's DataContext is changing, the pending copy is discarded rather than
      // written, so edits raised by rebinding never reach the table.
      if (DataContextIsChaning)
      {
        m_set_style = null;
        return false;
      }

      // The using block disposes the pending copy after the commit; m_set_style is cleared first
      // so any read during the commit already goes back to the table.
      using (var style = m_set_style)
      {
        m_set_style = null;

        // A new style is added once and then treated as existing; its Id is taken from the entry
        // at the index that Add returns, so later lookups by Id find the stored entry.
        if (IsNewStyle)
        {
          IsNewStyle = false;
          int idx = Document.DimStyles.Add(style, false);
          Id = Document.DimStyles[idx].Id;
        }
        else if (false == style.IsReference)
          Document.DimStyles.Modify(style, style.Id, false);
      }

      // The views are redrawn only when the shared StylesViewModel.UpdateOnSelectionChange flag is
      // set; the commit itself happens either way.
      if (StylesViewModel.UpdateOnSelectionChange)
        Document?.Views?.Redraw();

      // True is returned even when a reference style was skipped and not modified.
      return true;
    }

    /// <summary>
    /// Takes ownership of newStyle as the pending copy. For a new style the old pending copy is
    /// disposed first; for an existing style the Id is copied over so UpdateStyleTable modifies
    /// this style's table entry.
    /// </summary>
    public void ReplaceWith(DimensionStyle newStyle)
    {
      if (null == newStyle)
        return;

      if (IsNewStyle)
      {
        m_set_style?.Dispose();
        m_set_style = newStyle;
      }
      else
      {
        m_set_style = newStyle;
        m_set_style.Id = Id;
        m_set_style.Index = DimensionStyleGet?.Index ?? -1;
      }
    }

    /// <summary>
    /// Copy all settings from source style to the panel settings.
    /// </summary>
    public void CopyFrom(DimensionStyle source)
    {
      // The pending copy is obtained or created through DimensionStyleSet, so the copy lands in
      // the edit buffer and not directly in the table.
      if (null == source)
        return;

      var style = DimensionStyleSet;
      if (null == style)
        return;

      style.CopyFrom(source);
      // Passing null as the calling property regenerates the preview without raising a single
      // property name, since every setting may have changed.
      StyleModified(true, null);
    }

    /// <summary>
    /// Remove this style in the document dimension style table.
    /// </summary>
    public bool DeleteStyleFromDocument()
    {
      // A new style has no table entry to delete.
      if (IsNewStyle)
        return false;

      // Pending edits are discarded first so DimensionStyleGet returns the table entry, which is
      // what the table's Delete needs.
      m_set_style?.Dispose();
      m_set_style = null;

      var style = DimensionStyleGet;
      if (null == style)
        return false;

      // False when the document is gone or the table refuses the delete.
      return Document?.DimStyles.Delete(style) ?? false;
    }
    #endregion

    #region Style changed stuff

    /// <summary>
    /// Call whenever a style setting has changed.
    /// It is safe to call this method multiple times.
    /// </summary>
    /// <param name="regenPreview">When true the bitmap preview is regenerated.</param>
    /// <param name="callingProperty">Calling property needing update, or null.</param>
    public void StyleModified(bool regenPreview, [CallerMemberName] string callingProperty = null)
    {
      // Without a pending copy no setter has written anything, so there is nothing to flag or
      // redraw.
      if (null == m_set_style)
        return;

      // Same rule as in UpdateStyleTable: a change raised while the DataContext switches throws
      // the pending copy away instead of marking it modified.
      if (DataContextIsChaning)
      {
        m_set_style = null;
        return;
      }

      // Indicate that the style settings can be committed.
      Modified = true;

      // Dropping the bitmap and raising PreviewBitmap makes the viewer read the property again,
      // which rebuilds it lazily from the edited style.
      if (regenPreview)
      {
        RegeneratePreview();
      }
      // When a setter calls StyleModified(true) without a name, CallerMemberName fills in the
      // setter's property name, so that property's change is raised here.
      if (!string.IsNullOrEmpty(callingProperty))
        RaisePropertyChanged(callingProperty);
    }
    #endregion

    #region Preview

    /// <summary>
    /// Creates a preview bitmap from this style.
    /// </summary>
    private void CreatePreviewBitmap()
    {
      // The current bitmap is queued for disposal rather than disposed at once, because the viewer
      // may still hold it; the bitmap queued before it is disposed now.
      DisposeOfPreviewBitmap(m_preview_bitmap);
      m_preview_bitmap = null;

      // PreviewWidth stays 0 until CreatePreviewBitmap(int) sets it, so until then PreviewBitmap
      // returns null.
      if (PreviewWidth < 1)
        return;

      System.Drawing.Bitmap pbitmap = DimensionStyleGet?.CreatePreviewBitmap(PreviewWidth, PreviewHeight);
      // An empty 24-bit bitmap of the preview size is used when there is no style or the style
      // produced no bitmap, so the viewer still gets an image of the right size.
      m_preview_bitmap = pbitmap?.ToEto() ?? CreateEmptyPreviewBitmap();
    }

    /// <summary>
    /// Creates an empty preview bitmap.
    /// </summary>
    private Eto.Drawing.Bitmap CreateEmptyPreviewBitmap()
      => new Eto.Drawing.Bitmap(PreviewWidth, PreviewHeight, Eto.Drawing.PixelFormat.Format24bppRgb);

    /// <summary>
    /// Creates a preview bitmap for the image viewer to use.
    /// </summary>
    /// <param name="width">Pixel width.</param>
    public void CreatePreviewBitmap(int width)
    {
      // The requested width becomes the preview width; a repeated width does nothing.
      if (width == PreviewWidth)
        return;

      // Height is two thirds of width: a width of 5 gives 3.33 and is rejected, while a width of 6
      // gives exactly 4 and is accepted.
      float height = width * PreviewHeightScale;
      if (height < 4)
        return;

      PreviewWidth = width;

      // With no bitmap built yet, only the width is stored; the next PreviewBitmap read builds it
      // at the new size.
      if (m_preview_bitmap is null)
        return;

      // PreviewHeight truncates, so for example width 300 and width 301 both give height 200, and
      // a bitmap already at that size is kept.
      if (m_preview_bitmap.Width == PreviewWidth && m_preview_bitmap.Height == PreviewHeight)
        return;

      CreatePreviewBitmap();
      RaisePreviewBitmapChangedEvent();
    }

    /// <summary>
    /// Regenerates the preview bitmap.
    /// </summary>
    private void RegeneratePreview()
    {
      // Unlike CreatePreviewBitmap, this does not rebuild; the raised change makes the viewer call
      // the PreviewBitmap getter, which does.
      DisposeOfPreviewBitmap(m_preview_bitmap);
      m_preview_bitmap = null;
      RaisePreviewBitmapChangedEvent();
    }

    /// <summary>
    /// Gets the preview bitmap. This might be null until you call <see cref="CreatePreviewBitmap(int)"/>,
    /// </summary>
    public Eto.Drawing.Bitmap PreviewBitmap
    {
      get
      {
        // Built on demand, so reading the property after RegeneratePreview or StyleModified
        // returns a bitmap of the current style.
        if (m_preview_bitmap is null)
          CreatePreviewBitmap();
        return m_preview_bitmap;
      }
    }

    /// <summary>
    /// Raise the PropertyChanged PreviewBitmap event.
    /// </summary>
    public void RaisePreviewBitmapChangedEvent() => RaisePropertyChanged(nameof(PreviewBitmap));

    /// <summary> Gets the prefered preview bitmap width. </summary>
    public int PreviewWidth { get; private set; }

    /// <summary> Gets the prefered preview bitmap height. </summary>
    public int PreviewHeight => (int)(PreviewWidth * PreviewHeightScale);

    /// <summary> Gets the prefered preview scale. </summary>
    public static float PreviewHeightScale => 2 / 3F;
    #endregion

    #region Scale lengths

    /// <summary>
    /// Bound by the scale dialog through its DataContext; ScaleCurrentStyle resets it to 1 before
    /// each showing, so a cancelled dialog leaves no stale factor.
    /// </summary>
    public double LengthScale { get; set; }

    /// <summary>
    /// For scaling all dimension style lengths (like text size, margins, arrow size)
    /// by a scale value.
    /// </summary>
    public void ScaleCurrentStyle(Eto.Forms.Control parent)
    {
      // The dialog edits LengthScale directly on this view model, which serves as its DataContext.
      LengthScale = 1;
      var scale = new ScaleLengthsDlg { DataContext = this };

      var dlg = new CommandDialog
      {
        Title = Localization.LocalizeString("Scale All Lengths", 103),
        Content = scale
      };

      Result result = dlg.ShowModal(parent);
      if (result == Result.Success)
      {
        // DimensionStyleSet creates the pending copy if needed, so the scaled lengths stay in the
        // edit buffer until UpdateStyleTable commits them.
        DimensionStyleSet.ScaleLengthValues(LengthScale);
        // The pending copy is missing only when the document could not be found; then no
        // notifications are raised.
        if (null != m_set_style)
        {
          // Each length bound in the panel is raised by name here, since scaling changes them all
          // at once without going through their setters.
          RegeneratePreview();

          RaisePropertyChanged(nameof(TextHeight));
          RaisePropertyChanged(nameof(TextGap));
          RaisePropertyChanged(nameof(ExtensionLineExtension));
          RaisePropertyChanged(nameof(ExtensionLineOffset));
          RaisePropertyChanged(nameof(DimensionLineExtension));
          RaisePropertyChanged(nameof(CentermarkSize));
          RaisePropertyChanged(nameof(TextGap));
          RaisePropertyChanged(nameof(FixedExtensionLength));
          RaisePropertyChanged(nameof(ArrowSize));
          RaisePropertyChanged(nameof(LeaderArrowSize));
          RaisePropertyChanged(nameof(LeaderLandingLength));
          RaisePropertyChanged(nameof(MaskOffset));
          RaisePropertyChanged(nameof(ScaledTextHeight));
          // The preview is rebuilt immediately at the current width rather than waiting for the
          // next read.
          CreatePreviewBitmap();
        }
      }
    }
    #endregion

    #region UI Applicable

    /// <summary> Gets the translated text height unit formatting string. </summary>
    public string TextHeightUnitSystem => Localization.LocalizeString("units", this, 1065);

    /// <summary> Gets or sets the style's model space scale value. </summary>
    public ScaleValue ModelSpaceScaleValue
    {
      // With no style, a one-to-one scale is reported.
      get => DimensionStyleGet?.DimensionScaleValue ?? ScaleValue.OneToOne();
      set
      {
        // The change goes to the pending copy and regenerates the preview, since the scale changes
        // how dimensions are drawn.
        if (IsSafeToModify)
        {
          DimensionStyleSet.DimensionScaleValue = value;
          StyleModified(true);
        }
      }
    }

    /// <summary> Gets or sets the left length value of the scale lengths. </summary>
    public LengthValue ScaleLengthValue1
    {
      // The setter keeps the right side, builds a new scale in equation format and goes through
      // ModelSpaceScaleValue, so that setter's guard and StyleModified apply as well.
      get => ModelSpaceScaleValue.LeftLengthValue();
      set
      {
        if (IsSafeToModify)
        {
          var scale = ModelSpaceScaleValue.RightLengthValue();
          var format = ScaleValue.ScaleStringFormat.EquationFormat;
          var result = ScaleValue.Create(value, scale, format);
          ModelSpaceScaleValue = result;
        }
      }
    }

    /// <summary> Gets or sets the right length value of the scale lengths. </summary>
    public LengthValue ScaleLengthValue2
    {
      // Mirror of ScaleLengthValue1: the left side is kept and the new value becomes the right
      // side.
      get => ModelSpaceScaleValue.RightLengthValue();
      set
      {
        if (IsSafeToModify)
        {
          var scale = ModelSpaceScaleValue.LeftLengthValue();
          var format = ScaleValue.ScaleStringFormat.EquationFormat;
          var result = ScaleValue.Create(scale, value, format);
          ModelSpaceScaleValue = result;
        }
      }
    }

    /// <summary> Gets or sets the style's model space scale numeric value. </summary>
    public double ModelSpaceScale
    {
      // Without a style the scale reads as 1.
      get => DimensionStyleGet?.DimensionScale ?? 1;
      set
      {
        // Non-positive input is coerced to 1, for example 0 or -2 are stored as 1.
        if (value <= 0)
          value = 1.0;

        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.DimensionScale))
          return;

        DimensionStyleSet.DimensionScale = value;
        // ScaledTextHeight is text height times this scale, so its binding is refreshed here; the
        // preview is not regenerated.
        RaisePropertyChanged(nameof(ScaledTextHeight));
        StyleModified(false);
      }
    }

    /// <summary> Gets or sets the style's left and right scale lengths in millimeters. </summary>
    public double ScaleLength1
    {
      // Reads 0 without a style, while the setter coerces any non-positive input to 1.
      get => DimensionStyleGet?.ScaleLeftLengthMillimeters ?? 0;
      set
      {
        if (value <= 0)
          value = 1.0;

        if (!IsSafeToModify || 
            DimensionStyleGet.ScaleLeftLengthMillimeters.Equals(value))
          return;

        DimensionStyleSet.ScaleLeftLengthMillimeters = value;
        StyleModified(false);
      }
    }

    /// <summary>
    /// Same rules as ScaleLength1, for the right-hand scale length in millimeters.
    /// </summary>
    public double ScaleLength2
    {
      get => DimensionStyleGet?.ScaleRightLengthMillimeters ?? 0;
      set
      {
        if (value <= 0)
          value = 1.0;

        if (!IsSafeToModify || 
            value.Equals(DimensionStyleGet.ScaleRightLengthMillimeters))
          return;

        DimensionStyleSet.ScaleRightLengthMillimeters = value;
        StyleModified(false);
      }
    }

    /// <summary> Gets or sets whether the text is orientated horizontal the the view (overrides alignment). </summary>
    public bool TextHorizontalToView
    {
      // True only for InView; a missing style compares null to InView and reads false. The setter
      // maps true to InView and false to InPlane.
      get => DimensionStyleGet?.TextOrientation == TextOrientation.InView;
      set
      {
        if (!IsSafeToModify || 
            value == TextHorizontalToView)
          return;

        DimensionStyleSet.TextOrientation
          = value ? TextOrientation.InView : TextOrientation.InPlane;

        StyleModified(true);
      }
    }

    /// <summary>
    /// Inverse of TextHorizontalToView for bindings that enable controls when text follows the
    /// plane.
    /// </summary>
    public bool notTextHorizontalToView => !TextHorizontalToView;

    /// <summary> Gets or sets whether the text is orientated horizontal the the view (overrides alignment). </summary>
    public bool LeaderHorizontalToView
    {
      // Same mapping as TextHorizontalToView, for leader text; the setter also raises the inverse
      // property so both bindings update.
      get => DimensionStyleGet?.LeaderTextOrientation == TextOrientation.InView;
      set
      {
        if (!IsSafeToModify || 
            value == LeaderHorizontalToView)
          return;

        DimensionStyleSet.LeaderTextOrientation
          = value ? TextOrientation.InView : TextOrientation.InPlane;

        StyleModified(true);
        RaisePropertyChanged(nameof(notLeaderHorizontalToView));
      }
    }

    public bool notLeaderHorizontalToView => !LeaderHorizontalToView;

    public bool DimHorizontalToView
    {
      // Same mapping for linear dimension text, with the inverse raised on change.
      get => DimensionStyleGet?.DimTextOrientation == TextOrientation.InView;
      set
      {
        if (!IsSafeToModify || 
            value == DimHorizontalToView)
          return;

        DimensionStyleSet.DimTextOrientation
          = value ? TextOrientation.InView : TextOrientation.InPlane;

        StyleModified(true);
        RaisePropertyChanged(nameof(notDimHorizontalToView));
      }
    }

    public bool notDimHorizontalToView => !DimHorizontalToView;

    public bool DimRadialHorizontalToView
    {
      // Same mapping for radial dimension text, with the inverse raised on change.
      get => DimensionStyleGet?.DimRadialTextOrientation == TextOrientation.InView;
      set
      {
        if (!IsSafeToModify || 
            value == DimRadialHorizontalToView)
          return;

        DimensionStyleSet.DimRadialTextOrientation
          = value ? TextOrientation.InView : TextOrientation.InPlane;

        StyleModified(true);
        RaisePropertyChanged(nameof(notDimRadialHorizontalToView));
      }
    }

    public bool notDimRadialHorizontalToView => !DimRadialHorizontalToView;

    /// <summary> Gets the QuartetName plus properties for use with the UI text font name.
    /// Returns string.Empty when QuartetName has an invalid font name. </summary>
    public string FontName
    {
      get
      {
        // The cached name is refreshed on each read unless it already holds the tagged form of the
        // style's font, and FontQuartets uses it to decide whether to add a placeholder entry.
        var quartetName = DimensionStyleGet?.Font?.QuartetName ?? string.Empty;
        // A cached name that is exactly the style's font name plus a space and the not-installed
        // marker is returned as is, so the missing-font warning is written only once per font.
        if (string.Equals(_quartetName, quartetName + " " + AnnotationViewModel.NotInstalledString, StringComparison.Ordinal))
          return _quartetName;
        _quartetName = quartetName;

        // A name that already carries the marker is returned without an install check.
        if (!_quartetName.EndsWith(AnnotationViewModel.NotInstalledString))
        {
          // The first read of an uninstalled font writes the warning to the command line once and
          // then tags the name. The FontQuartets refresh lets the list show the tagged name.
          if (!Functions.QuartetNameIsInstalled(_quartetName))
          {
            string alert = Localization.LocalizeString(
              "A font in your document is not installed on your system therefore saving this document will result in a loss of information.",
              290);

            string missing = Localization.LocalizeString("Missing font", 308);
            RhinoApp.WriteLine(alert + Environment.NewLine + missing + ": " + _quartetName, MessageBoxType.Information);

            // Append the not installed marker to the missing font name.
            _quartetName = _quartetName + " " + AnnotationViewModel.NotInstalledString;
            RaisePropertyChanged(nameof(FontQuartets));
          }
        }

        return _quartetName;
      }
      set
      {
        // The comparison is against the style font's FamilyPlusFaceName, while the getter returns
        // its QuartetName.
        if (!IsSafeToModify || 
            string.Equals(value, DimensionStyleGet.Font.FamilyPlusFaceName, StringComparison.Ordinal))
          return;


        // Only an installed name changes the style's font, built with the current bold setting;
        // any other name is still cached and marks the style modified, so the list keeps showing
        // it.
        if (Functions.QuartetNameIsInstalled(value))
          DimensionStyleSet.Font = Functions.RhinoFont(value, FontBold, false);

        _quartetName = value;
        StyleModified(true);
        RaisePropertyChanged(nameof(FontName));
        RaisePropertyChanged(nameof(FontQuartets));
      }
    }

    /// <summary>Gets the list of font quartet names.</summary>
    public IList<FontQuartet> FontQuartets
    {
      get
      {
        // When the cached name carries the not-installed marker, a new list is built with one
        // placeholder entry, all flags false, ahead of the shared quartet list, so the combo box
        // can show the missing font.
        if (_quartetName?.EndsWith(AnnotationViewModel.NotInstalledString) ?? false)
        {
          var blank = new[]
          {
            new FontQuartet(_quartetName, false, false, false, false)
          };

          return blank.Concat(Functions.FontQuartets).ToList();
        }

        return Functions.FontQuartets as IList<FontQuartet>;
      }
    }

    /// <summary>
    /// Gets the scaled TextHeight.
    /// </summary>
    public string ScaledTextHeight
    {
      get
      {
        // Example: a text height of 0.125 at a model space scale of 48 gives "6"; the invariant
        // number format always uses a period as the decimal point.
        double scaled = TextHeight * ModelSpaceScale;
        return string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0}", scaled);
      }
    }
    public double TextHeight
    {
      get => DimensionStyleGet?.TextHeight ?? 1.0;
      set
      {
        // Values below MIN_TEXT_HEIGHT are ignored rather than clamped, so entering 0 leaves the
        // old height.
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.TextHeight) ||
            MIN_TEXT_HEIGHT > value)
          return;

        DimensionStyleSet.TextHeight = value;
        RaisePropertyChanged(nameof(TextHeight));
        RaisePropertyChanged(nameof(ScaledTextHeight));
        StyleModified(true);
      }
    }

    public double TextGap
    {
      get => DimensionStyleGet?.TextGap ?? 0; // Clamped: 0 <= gap 
      set
      {
        // Negative gaps are clamped to 0 before the unchanged check, so -1 is stored as 0 unless
        // the gap already is 0.
        if (0 > value)
          value = 0;

        if (!IsSafeToModify || 
            value.Equals(DimensionStyleGet.TextGap))
          return;

        DimensionStyleSet.TextGap = value;
        StyleModified(true);
      }
    }

    /// <summary> Gets the list of fonts by name from the system. </summary>
    public static IEnumerable<string> FontNames =>
      Eto.Drawing.Fonts.AvailableFontFamilies.OrderBy(f => f.LocalizedName).Select(f => f.LocalizedName);

    /// <summary>
    /// Held only in this view model; it never reads or writes the style.
    /// </summary>
    private string m_selected_font_by_name;
    public string SelectedFontByName
    {
      get => m_selected_font_by_name;
      set => SetProperty(value, ref m_selected_font_by_name, nameof(SelectedFontByName));
    }

    public bool FontBold
    {
      // The setter rebuilds the font from its LogfontName with the new weight, keeping style,
      // underline and strikeout, and does not regenerate the preview.
      get => DimensionStyleGet?.Font?.Bold ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(FontBold))
          return;

        var font = DimensionStyleSet.Font;
        var fontWeight = value ? Font.FontWeight.Bold : Font.FontWeight.Normal;
        DimensionStyleSet.Font = new Font(font.LogfontName, fontWeight, font.Style, font.Underlined, font.Strikeout);
        StyleModified(false);
      }
    }

    public bool FontItalic
    {
      // Rebuilt like FontBold, changing only the upright or italic style.
      get => DimensionStyleGet?.Font?.Italic ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(FontItalic))
          return;

        var font = DimensionStyleSet.Font;
        var fontStyle = value ? Font.FontStyle.Italic : Font.FontStyle.Upright;
        DimensionStyleSet.Font = new Font(font.LogfontName, font.Weight, fontStyle, font.Underlined, font.Strikeout);
        StyleModified(false);
      }
    }

    public bool FontUnderlined
    {
      get => DimensionStyleGet?.Font?.Underlined ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(FontUnderlined))
          return;

        var font = DimensionStyleSet.Font;
        // The font style passed to the rebuilt font is taken from the current italic flag, so
        // underlining keeps italics.
        var fontStyle = font.Italic ? Font.FontStyle.Italic : Font.FontStyle.Upright;
        DimensionStyleSet.Font = new Font(font.LogfontName, font.Weight, fontStyle, value, font.Strikeout);
        StyleModified(false);
      }
    }

    /// <summary>
    /// Gets or sets whether to draw text frame.
    /// </summary>
    public bool DrawTextFrame
    {
      get
      {
        // Only RectFrame reads as true; any other frame type reads as false, and the setter writes
        // RectFrame or NoFrame.
        if (DimensionStyleGet is null)
          return false;

        if (DimensionStyleGet.MaskFrameType is DimensionStyle.MaskFrame.RectFrame)
          return true;

        return false;
      }
      set
      {
        if (DimensionStyleSet is null)
          return;

        if (!IsSafeToModify)
          return;

        if (value)
          DimensionStyleSet.MaskFrameType = DimensionStyle.MaskFrame.RectFrame;
        else
          DimensionStyleSet.MaskFrameType = DimensionStyle.MaskFrame.NoFrame;

        StyleModified(true);
      }
    }
    
    public bool DrawTextMask
    {
      // SelectedMaskTypeIndex is derived from this flag, so the setter raises that index's two
      // derived flags together with its own change.
      get => DimensionStyleGet?.DrawTextMask ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DrawTextMask))
          return;

        DimensionStyleSet.DrawTextMask = value;
        RaisePropertyChanged(nameof(DrawTextMask));
        RaisePropertyChanged(nameof(MaskTypeIsNotNone));
        RaisePropertyChanged(nameof(MaskTypeIsMaskColor));
        StyleModified(false);
      }
    }
    /// <summary>
    /// Gets the mask type list.
    /// </summary>
    public List<string> MaskTypeList => Names.MaskTypes;

    /// <summary>
    /// Gets or sets the selected mask type index.
    /// </summary>
    public int SelectedMaskTypeIndex
    {
      get
      {
        // Index 0 means no mask, 1 means the background color and 2 means the mask color; the
        // color source is checked only when a mask is drawn.
        var idx = 0;
        if (DrawTextMask)
          idx = (DimensionStyleSet.MaskColorSource == DimensionStyle.MaskType.BackgroundColor) ? 1 : 2;

        return idx;
      }
      set
      {
        if (value == SelectedMaskTypeIndex)
          return;

        // Any value other than 0 draws a mask, and any value other than 2 picks the background
        // color source; for example 1 gives a mask in the background color.
        var draw = value != 0;
        var source = (value == 2) ? DimensionStyle.MaskType.MaskColor :  DimensionStyle.MaskType.BackgroundColor;
        // Each property is written only when it differs, so the pending copy changes only where
        // needed.
        if (draw != DimensionStyleSet.DrawTextMask)
          DimensionStyleSet.DrawTextMask = draw;
        if (source != DimensionStyleSet.MaskColorSource)
          DimensionStyleSet.MaskColorSource = source;

        RaisePropertyChanged(nameof(SelectedMaskTypeIndex));
        RaisePropertyChanged(nameof(MaskTypeIsNotNone));
        RaisePropertyChanged(nameof(MaskTypeIsMaskColor));
        StyleModified(true);
      }
    }

    /// <summary>
    /// Drives visibility of the mask options; true for index 1 or 2.
    /// </summary>
    public bool MaskTypeIsNotNone => SelectedMaskTypeIndex != 0;
    /// <summary>
    /// True only for index 2, where a separate mask color applies.
    /// </summary>
    public bool MaskTypeIsMaskColor => SelectedMaskTypeIndex == 2;

    public Eto.Drawing.Color EtoMaskColor
    {
      get
      {
        var style = DimensionStyleGet;
        if (null == style)
          return Eto.Drawing.SystemColors.Control;
        // The color is carried across by its packed ARGB value; without a style the system control
        // color is shown.
        return Eto.Drawing.Color.FromArgb(style.MaskColor.ToArgb());
      }
      set
      {
        // Converted back through the same ARGB value before comparing, so an equal color does not
        // mark the style modified.
        var rgb = System.Drawing.Color.FromArgb(value.ToArgb());
        if (!IsSafeToModify || 
            rgb == DimensionStyleGet.MaskColor)
          return;

        DimensionStyleSet.MaskColor = rgb;
        StyleModified(false);
      }
    }

    /// <summary>
    /// Gets or sets the mask offset.
    /// </summary>
    public double MaskOffset
    {
      get => DimensionStyleGet?.MaskOffset ?? 0;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.MaskOffset))
          return;

        DimensionStyleSet.MaskOffset = value;
        StyleModified(false);
      }
    }

    /// <summary>
    /// Gets or sets whether to draw forward.
    /// </summary>
    public bool DrawForward
    {
      get => DimensionStyleGet?.DrawForward ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DrawForward))
          return;

        DimensionStyleSet.DrawForward = value;
        StyleModified(false);
      }
    }
    /// <summary>
    /// Gets the text horizontal alignment index.
    /// </summary>
    public int TextHorizontalAlignmentIndex
    {
      // Only indices 0 to 2 are accepted; for example 3 or -1 are ignored.
      get => (int)(DimensionStyleGet?.TextHorizontalAlignment ?? 0);
      set
      {
        if (!IsSafeToModify || 
            0 > value ||
            3 <= value)
          return;

        DimensionStyleSet.TextHorizontalAlignment = (TextHorizontalAlignment)(byte)value;
        RaisePropertyChanged(nameof(TextHorizontalAlignmentIndex));
        StyleModified(false);
      }
    }

    /// <summary>
    /// Gets the leader's text horizontal alignment index.
    /// </summary>
    public int LeaderHorizontalAlignmentIndex
    {
      get => (int)(DimensionStyleGet?.LeaderTextHorizontalAlignment ?? 0);
      set
      {
        // Indices 0 to 3 are accepted here, and the setter has no IsSafeToModify check.
        if (true == (0 <= value && value <= 3))
        {
          DimensionStyleSet.LeaderTextHorizontalAlignment = (TextHorizontalAlignment)(byte)value;
          RaisePropertyChanged(nameof(LeaderHorizontalAlignmentIndex));
          StyleModified(true);
        }
      }
    }
    /// <summary>
    /// Gets the text vertical alignment index.
    /// </summary>
    public int TextVerticalAlignmentIndex
    {
      get
      {
        // Top maps to 0, Middle to 1 and Bottom to 2; any other alignment reads as 0.
        var textVerticalAlignment = DimensionStyleGet?.TextVerticalAlignment ?? TextVerticalAlignment.Top;
        int idx;
        switch (textVerticalAlignment)
        {
          case TextVerticalAlignment.Bottom:
            idx = 2;
            break;
          case TextVerticalAlignment.Middle:
            idx = 1;
            break;
          default:
            idx = 0;
            break;
        }
        return idx;
      }
      set
      {
        // Only 0 to 2 are accepted, mapped back by the same table as the getter.
        if (!IsSafeToModify)
          return;
        if (0 > value || 3 <= value)
          return;

        TextVerticalAlignment textVerticalAlignment;
        switch (value)
        {
          case 2:
            textVerticalAlignment = TextVerticalAlignment.Bottom;
            break;
          case 1:
            textVerticalAlignment = TextVerticalAlignment.Middle;
            break;
          default:
            textVerticalAlignment = TextVerticalAlignment.Top;
            break;
        }

        DimensionStyleSet.TextVerticalAlignment = textVerticalAlignment;
        RaisePropertyChanged(nameof(TextVerticalAlignmentIndex));
        StyleModified(true);
      }
    }

    /// <summary>
    /// Built once on first access from Names.ForceTextDescriptions, with thread-safe lazy
    /// initialization.
    /// </summary>
    private static Lazy<Dictionary<DimensionStyle.TextFit, string>> fixTextDescriptions =
      new Lazy<Dictionary<DimensionStyle.TextFit, string>>(() => Names.ForceTextDescriptions, true);
    public static Dictionary<DimensionStyle.TextFit, string> FixTextDescriptions => fixTextDescriptions.Value;

    /// <summary>
    /// Gets or sets an enumeration constant indicating what (if any) method of fitting 
    /// the dimensions text is temporarily used.
    /// </summary>
    public DimensionStyle.TextFit FitText
    {
      // Without a style the fit reads as Auto.
      get => DimensionStyleGet?.FitText ?? DimensionStyle.TextFit.Auto;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.FitText)
          return;

        DimensionStyleSet.FitText = value;
        StyleModified(true);
        RaisePropertyChanged(nameof(FitText));
      }
    }

    /// <summary>
    /// Same lazy, thread-safe construction as the text fit descriptions, for arrow fit.
    /// </summary>
    private static Lazy<Dictionary<DimensionStyle.ArrowFit, string>> fixArrowDescriptions =
      new Lazy<Dictionary<DimensionStyle.ArrowFit, string>>(() => Names.ForceArrowDescriptions, true);
    public static Dictionary<DimensionStyle.ArrowFit, string> FixArrowDescriptions => fixArrowDescriptions.Value;

    /// <summary>
    /// Gets or sets an enumeration indicating what types of arrow fitting operations are permitted.
    /// </summary>
    public DimensionStyle.ArrowFit FitArrow
    {
      get => DimensionStyleGet?.FitArrow ?? DimensionStyle.ArrowFit.Auto;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.FitArrow)
          return;

        DimensionStyleSet.FitArrow = value;
        StyleModified(true);
        RaisePropertyChanged(nameof(FitArrow));
      }
    }

    public bool ForceDimensionLineBetweenExtensionLines
    {
      // The setter regenerates the preview and raises its own change after marking the style
      // modified.
      get => DimensionStyleGet?.ForceDimensionLineBetweenExtensionLines ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.ForceDimensionLineBetweenExtensionLines))
          return;

        DimensionStyleSet.ForceDimensionLineBetweenExtensionLines = value;
        StyleModified(true);
        RaisePropertyChanged(nameof(ForceDimensionLineBetweenExtensionLines));
      }
    }

    public DimensionStyle.ArrowType ArrowheadType1
    {
      get => DimensionStyleGet?.ArrowType1 ?? DimensionStyle.ArrowType.Tick;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.ArrowType1)
          return;

        DimensionStyleSet.ArrowType1 = value;
        // Setting the first arrowhead also sets the second through its own setter, so both ends
        // change together with that setter's guard and block handling.
        ArrowheadType2 = value;
        // A non-block arrow clears the block selection through index -1, which maps to Guid.Empty;
        // switching to a user block with nothing selected picks the first listed block when the
        // list is not empty.
        if (DimensionStyle.ArrowType.UserBlock != value)
          ArrowBlockListSelectedIndex1 = -1;
        else if (-1 == ArrowBlockListSelectedIndex1 && (ArrowBlockList?.Any() ?? false))
          ArrowBlockListSelectedIndex1 = 0;

        StyleModified(true);
        // The block list for end 1 is shown only for user-block arrows.
        RaisePropertyChanged(nameof(ArrowBlockList1Enabled));
      }
    }

    /// <summary> Gets or sets the InstanceDefinition name. The InstanceDefinition is the block geometry used for the arrowhead on end 1. </summary>
    public string ArrowBlock1
    {
      // The name of the instance definition referenced by the style's block id, or an empty string
      // when none is found.
      get => Document.InstanceDefinitions.Find(DimensionStyleGet?.ArrowBlockId1 ?? Guid.Empty, true)?.Name ?? string.Empty;
      set
      {
        if (!IsSafeToModify)
          return;
        var oldValue = ArrowBlock1;
        if (string.Equals(value, oldValue, StringComparison.Ordinal))
          return;
        // A name that matches no instance definition stores Guid.Empty, which clears the block.
        var instance = Document.InstanceDefinitions.Find(value);
        DimensionStyleSet.ArrowBlockId1 = instance?.Id ?? Guid.Empty;
        StyleModified(true);
      }
    }

    public DimensionStyle.ArrowType ArrowheadType2
    {
      get => DimensionStyleGet?.ArrowType2 ?? DimensionStyle.ArrowType.Tick;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.ArrowType2)
          return;

        // Same block handling as ArrowheadType1, for end 2 only.
        DimensionStyleSet.ArrowType2 = value;
        if (DimensionStyle.ArrowType.UserBlock != value)
          ArrowBlockListSelectedIndex2 = -1;
        else if (-1 == ArrowBlockListSelectedIndex2 && (ArrowBlockList?.Any() ?? false))
          ArrowBlockListSelectedIndex2 = 0;

        StyleModified(true);
        RaisePropertyChanged(nameof(ArrowBlockList2Enabled));
      }
    }

    /// <summary> Gets or sets the InstanceDefinition name. The InstanceDefinition is the block geometry used for the arrowhead on end 2. </summary>
    public string ArrowBlock2
    {
      // Same lookup as ArrowBlock1, for end 2.
      get => Document.InstanceDefinitions.Find(DimensionStyleGet?.ArrowBlockId2 ?? Guid.Empty, true)?.Name ?? string.Empty;
      set
      {
        if (!IsSafeToModify)
          return;
        var oldValue = ArrowBlock2;
        if (string.Equals(value, oldValue, StringComparison.Ordinal))
          return;
        var instance = Document.InstanceDefinitions.Find(value);
        DimensionStyleSet.ArrowBlockId2 = instance?.Id ?? Guid.Empty;
        StyleModified(true);
      }
    }

    public DimensionStyle.ArrowType LeaderArrowheadType
    {
      get => DimensionStyleGet?.LeaderArrowType ?? DimensionStyle.ArrowType.Tick;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.LeaderArrowType)
          return;

        // Same block handling as the dimension arrowheads, for the leader's list index.
        DimensionStyleSet.LeaderArrowType = value;

        if (DimensionStyle.ArrowType.UserBlock != value)
          LeaderArrowBlockListSelectedIndex = -1;
        else if (-1 == LeaderArrowBlockListSelectedIndex && (ArrowBlockList?.Any() ?? false))
          LeaderArrowBlockListSelectedIndex = 0;

        StyleModified(true);
        RaisePropertyChanged(nameof(LeaderArrowBlockListEnabled));
      }
    }

    /// <summary> Gets or sets the InstanceDefinition name. The InstanceDefinition is the block geometry used for the leader arrowhead. </summary>
    public string LeaderArrowBlock
    {
      // Same lookup as ArrowBlock1, for the leader arrowhead block.
      get => Document.InstanceDefinitions.Find(DimensionStyleGet?.LeaderArrowBlockId ?? Guid.Empty, true)?.Name ?? string.Empty;
      set
      {
        if (!IsSafeToModify)
          return;
        var oldValue = LeaderArrowBlock;
        if (string.Equals(value, oldValue, StringComparison.Ordinal))
          return;
        var instance = Document.InstanceDefinitions.Find(value);
        DimensionStyleSet.LeaderArrowBlockId = instance?.Id ?? Guid.Empty;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Without a style the curve style reads as None.
    /// </summary>
    public DimensionStyle.LeaderCurveStyle LeaderCurveStyle
    {
      get => DimensionStyleGet?.LeaderCurveType ?? DimensionStyle.LeaderCurveStyle.None;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.LeaderCurveType)
          return;

        DimensionStyleSet.LeaderCurveType = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets the selected block list name 1.
    /// </summary>
    public string ArrowBlockListSelectedName1 => ArrowBlockListSelectedIndex1 < 0 || ArrowBlockListSelectedIndex1 >= ArrowBlockList.Count
        ? string.Empty : ArrowBlockList[ArrowBlockListSelectedIndex1].ToString();

    /// <summary>
    /// Gets the selected block list name 2.
    /// </summary>
    public string ArrowBlockListSelectedName2 => ArrowBlockListSelectedIndex2 < 0 || ArrowBlockListSelectedIndex2 >= ArrowBlockList.Count
        ? string.Empty : ArrowBlockList[ArrowBlockListSelectedIndex2].ToString();

    /// <summary>
    /// Gets the block id from the style. If the style is null or the property cannot be found,
    /// it returns false, otherwise if the style is not null, it returns true. 
    /// </summary>
    private bool GetBlockId(DimensionStyle style, string propertyName, out PropertyInfo property, out Guid id)
    {
      // The block id property is found by name through reflection and read through its public
      // getter; the id is Guid.Empty and the result false when the style or property is missing.
      property = style?.GetType().GetProperty(propertyName);
      id = (Guid?)property?.GetGetMethod(false).Invoke(style, null) ?? Guid.Empty;
      return null != style && null != property;
    }

    /// <summary>
    /// Maps the style's block id to its position in ArrowBlockList; any exception from reflection
    /// is swallowed and read as no selection, -1.
    /// </summary>
    private int ArrowBlockListGet(string propertyName)
    {
      try
      {
        return GetBlockId(DimensionStyleGet, propertyName, out var prop, out var id) ? ArrowListBlockIndex(id) : -1;
      }
      catch (Exception)
      {
      }
      return -1;
    }

    /// <summary>
    /// The list index is turned into a block id, with an out-of-range index giving Guid.Empty, and
    /// written through the property's public setter. It returns true only when a different id was
    /// written.
    /// </summary>
    private bool ArrowBlockListSet(string propertyName, int value, [CallerMemberName] string callingProperty = null)
    {
      try
      {
        if (!GetBlockId(DimensionStyleSet, propertyName, out var prop, out var oldvalue))
          return false;

        var newid = ArrowBlockId(value);
        if (oldvalue == newid)
          return false;

        prop.GetSetMethod(false).Invoke(DimensionStyleSet, new object[] { newid });

        // Passing the calling property name raises that index's change after marking the style
        // modified.
        StyleModified(true, callingProperty);
        return true;
      }
      catch (Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// Both index properties go through the shared reflection helpers, naming the style property to
    /// read or write.
    /// </summary>
    public int ArrowBlockListSelectedIndex1
    {
      get => ArrowBlockListGet(nameof(DimensionStyle.ArrowBlockId1));
      set => ArrowBlockListSet(nameof(DimensionStyle.ArrowBlockId1), value, nameof(ArrowBlockListSelectedIndex1));
    }

    public int ArrowBlockListSelectedIndex2
    {
      get => ArrowBlockListGet(nameof(DimensionStyle.ArrowBlockId2));
      set => ArrowBlockListSet(nameof(DimensionStyle.ArrowBlockId2), value, nameof(ArrowBlockListSelectedIndex2));
    }

    public int LeaderArrowBlockListSelectedIndex
    {
      get => ArrowBlockListGet(nameof(DimensionStyle.LeaderArrowBlockId));
      set
      {
        // The enabled flag is refreshed only when a new block id was actually written.
        if (ArrowBlockListSet(nameof(DimensionStyle.LeaderArrowBlockId), value, nameof(LeaderArrowBlockListSelectedIndex)))
          RaisePropertyChanged(nameof(LeaderArrowBlockListEnabled));
      }
    }

    /// <summary> A list of "ArrowId" entities for the UI block list. </summary>
    private Collection<InsertInstanceOptions> m_arrow_blocklist;
    /// <summary>
    /// Supplied from outside through this setter; while it is null every index lookup returns -1
    /// and every index maps to Guid.Empty.
    /// </summary>
    public Collection<InsertInstanceOptions> ArrowBlockList
    {
      get => m_arrow_blocklist;
      set => SetProperty(value, ref m_arrow_blocklist, nameof(ArrowBlockList));
    }

    /// <summary>
    /// Linear search by block id. Guid.Empty always gives -1, even if a list entry has an empty id.
    /// </summary>
    private int ArrowListBlockIndex(Guid blockId)
    {
      if (null == ArrowBlockList)
        return -1;

      if (blockId == Guid.Empty)
        return -1;

      for (int i = 0; i < ArrowBlockList.Count; i++)
      {
        var item = ArrowBlockList[i];
        if (item.BlockId == blockId)
          return i;
      }

      return -1;
    }

    /// <summary>
    /// Out-of-range or negative indices, including -1, give Guid.Empty, which clears the block.
    /// </summary>
    private Guid ArrowBlockId(int index)
    {
      if (null == ArrowBlockList)
        return Guid.Empty;

      if (0 > index || index >= ArrowBlockList.Count)
        return Guid.Empty;

      return ArrowBlockList[index].BlockId;
    }

    /// <summary>
    /// Gets whether to show the LeaderArrowBlockList.
    /// </summary>
    public bool LeaderArrowBlockListEnabled => DimensionStyle.ArrowType.UserBlock == LeaderArrowheadType;

    /// <summary>
    /// Gets whether to show the ArrowBlockList1.
    /// </summary>
    public bool ArrowBlockList1Enabled => DimensionStyle.ArrowType.UserBlock == ArrowheadType1;

    /// <summary>
    /// Gets whether to show the ArrowBlockList2.
    /// </summary>
    public bool ArrowBlockList2Enabled => DimensionStyle.ArrowType.UserBlock == ArrowheadType2;

    /// <summary>
    /// Gets whether the instance definition name marks it as hidden.
    /// </summary>
    private bool IsHiddenIDef(InstanceDefinition idef)
      => null != idef && !string.IsNullOrEmpty(idef.Name) && idef.Name.StartsWith("*");

    /// <summary>
    /// Gets whether the instance definition can be listed as an arrow block.
    /// </summary>
    private bool IncludeIDefInList(InstanceDefinition idef)
    {
      // Deleted, tenuous or reference definitions, ones with an empty id or a null name, and ones
      // whose name starts with "*" are left out.
      if (null == idef || idef.IsDeleted || idef.Id == Guid.Empty || null == idef.Name || idef.IsTenuous || idef.IsReference)
        return false;

      if (IsHiddenIDef(idef))
        return false;

      return true;
    }

    /// <summary>
    /// Gets or sets the dim text location.
    /// </summary>
    public DimensionStyle.TextLocation DimTextLocation
    {
      // Without a style, linear dimension text reads as above the dimension line.
      get => DimensionStyleGet?.DimTextLocation ?? DimensionStyle.TextLocation.AboveDimLine;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.DimTextLocation)
          return;

        DimensionStyleSet.DimTextLocation = value;
        RaisePropertyChanged(nameof(DimTextLocation));
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets the text location for radial dims.
    /// </summary>
    public DimensionStyle.TextLocation DimRadialTextLocation
    {
      // Without a style, radial dimension text reads as in the dimension line.
      get => DimensionStyleGet?.DimRadialTextLocation ?? DimensionStyle.TextLocation.InDimLine;
      set
      {
        if (!IsSafeToModify || value == DimensionStyleGet.DimRadialTextLocation)
          return;
        DimensionStyleSet.DimRadialTextLocation = value;
        RaisePropertyChanged(nameof(DimRadialTextLocation));
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets the value for the attachment of the leaders text to the leader.
    /// </summary>
    public TextVerticalAlignment LeaderTextVerticalAlignment
    {
      // Without a style the leader text attaches at the middle.
      get => DimensionStyleGet?.LeaderTextVerticalAlignment ?? TextVerticalAlignment.Middle;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.LeaderTextVerticalAlignment)
          return;

        DimensionStyleSet.LeaderTextVerticalAlignment = value;
        RaisePropertyChanged(nameof(LeaderTextVerticalAlignment));
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets how the text for the linear and ordinate dimension will be aligned, 
    /// if text is aligned parallel to the extension lines.
    /// </summary>
    public DimensionStyle.LeaderContentAngleStyle DimTextAlignment
    {
      // Without a style, linear text alignment reads as aligned.
      get => DimensionStyleGet?.DimTextAngleType ?? DimensionStyle.LeaderContentAngleStyle.Aligned;
      set
      {
        if (!IsSafeToModify || value == DimensionStyleGet.DimTextAngleType)
          return;

        DimensionStyleSet.DimTextAngleType = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets how the text for the radial dimension will be aligned.
    /// </summary>
    public DimensionStyle.LeaderContentAngleStyle DimRadialTextAlignment
    {
      // Without a style, radial text alignment reads as horizontal.
      get => DimensionStyleGet?.DimRadialTextAngleType ?? DimensionStyle.LeaderContentAngleStyle.Horizontal;
      set
      {
        if (!IsSafeToModify || value == DimensionStyleGet.DimRadialTextAngleType)
          return;

        DimensionStyleSet.DimRadialTextAngleType = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets how leader's text will be aligned.
    /// </summary>
    public DimensionStyle.LeaderContentAngleStyle LeaderTextAlignment
    {
      // Reads and writes LeaderContentAngleType, the same property as LeaderContentAlignment, but
      // defaults to Horizontal when there is no style.
      get => DimensionStyleGet?.LeaderContentAngleType ?? DimensionStyle.LeaderContentAngleStyle.Horizontal;
      set
      {
        if (!IsSafeToModify || value == DimensionStyleGet.LeaderContentAngleType)
          return;

        DimensionStyleSet.LeaderContentAngleType = value;
        StyleModified(true);
      }
    }

    public double ExtensionLineExtension
    {
      get => DimensionStyleGet?.ExtensionLineExtension ?? 1;
      set
      {
        // Here the unchanged check comes before clamping, so a negative entry is compared as is
        // and then stored as 0.
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.ExtensionLineExtension))
          return;

        if (0 > value)
          value = 0;

        DimensionStyleSet.ExtensionLineExtension = value;
        StyleModified(true);
      }
    }

    public double ExtensionLineOffset
    {
      get => DimensionStyleGet?.ExtensionLineOffset ?? 0;
      set
      {
        // Negative offsets are clamped to 0 before the unchanged check.
        if (0 > value)
          value = 0;

        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.ExtensionLineOffset))
          return;

        DimensionStyleSet.ExtensionLineOffset = value;
        StyleModified(true);
      }
    }
    public double DimensionLineExtension
    {
      get => DimensionStyleGet?.DimensionLineExtension ?? 1;
      set
      {
        // Same clamp-then-compare order as ExtensionLineOffset.
        if (0 > value)
          value = 0;

        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.DimensionLineExtension))
          return;

        DimensionStyleSet.DimensionLineExtension = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets the distance between successive baseline dimension lines.
    /// </summary>
    public double BaselineSpacing
    {
      get => DimensionStyleGet?.BaselineSpacing ?? 1;
      set
      {
        // Negative spacing is clamped to 0 before the unchanged check.
        if (0 > value)
          value = 0;

        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.BaselineSpacing))
          return;

        DimensionStyleSet.BaselineSpacing = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets whether to use fixed length extension lines.
    /// </summary>
    public bool FixedLengthExtension
    {
      // Switches fixed-length extension lines; the length itself is FixedExtensionLength.
      get => DimensionStyleGet?.FixedExtensionOn ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.FixedExtensionOn))
          return;

        DimensionStyleSet.FixedExtensionOn = value;
        StyleModified(true);
      }
    }

    public double FixedExtensionLength
    {
      // No clamping is applied to the fixed extension length.
      get => DimensionStyleGet?.FixedExtensionLength ?? 1;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.FixedExtensionLength))
          return;

        DimensionStyleSet.FixedExtensionLength = value;
        StyleModified(true);
      }
    }

    public bool SuppressExtension1
    {
      // Hides the first extension line; the preview is regenerated on change.
      get => DimensionStyleGet?.SuppressExtension1 ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.SuppressExtension1))
          return;

        DimensionStyleSet.SuppressExtension1 = value;
        StyleModified(true);
      }
    }
    public bool SuppressExtension2
    {
      // Hides the second extension line; the preview is regenerated on change.
      get => DimensionStyleGet?.SuppressExtension2 ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.SuppressExtension2))
          return;

        DimensionStyleSet.SuppressExtension2 = value;
        StyleModified(true);
      }
    }

    public double ArrowSize
    {
      get => DimensionStyleGet?.ArrowLength ?? 1;
      set
      {
        // The unchanged check comes first and a negative size is then stored as 0.
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.ArrowLength))
          return;

        if (0 > value)
          value = 0;

        DimensionStyleSet.ArrowLength = value;
        StyleModified(true);
      }
    }
    public double LeaderArrowSize
    {
      get => DimensionStyleGet?.LeaderArrowLength ?? 1;
      set
      {
        // The leader arrow size clamps negatives to 0 before the unchanged check.
        if (0 > value)
          value = 0;

        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.LeaderArrowLength))
          return;

        DimensionStyleSet.LeaderArrowLength = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Writes the same property as LeaderTextVerticalAlignment but has no unchanged check, so
    /// setting the current value still marks the style modified.
    /// </summary>
    public TextVerticalAlignment LeaderAttachStyle
    {
      get => DimensionStyleGet?.LeaderTextVerticalAlignment ?? TextVerticalAlignment.Middle;
      set
      {
        if (!IsSafeToModify)
          return;

        DimensionStyleSet.LeaderTextVerticalAlignment = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets how leader's text will be aligned.
    /// </summary>
    public DimensionStyle.LeaderContentAngleStyle LeaderContentAlignment
    {
      // Shares LeaderContentAngleType with LeaderTextAlignment but defaults to Aligned when there
      // is no style.
      get => DimensionStyleGet?.LeaderContentAngleType ?? DimensionStyle.LeaderContentAngleStyle.Aligned;
      set
      {
        if (!IsSafeToModify || value == DimensionStyleGet.LeaderContentAngleType)
          return;

        DimensionStyleSet.LeaderContentAngleType = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets whether a landing on the leader should be drawn.
    /// </summary>
    public bool LeaderHasLanding
    {
      // Without a style no landing is reported.
      get => DimensionStyleGet?.LeaderHasLanding ?? false;
      set
      {
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.LeaderHasLanding))
          return;

        DimensionStyleSet.LeaderHasLanding = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets or sets the landing length.
    /// </summary>
    public double LeaderLandingLength
    {
      get => DimensionStyleGet?.LeaderLandingLength ?? 0;
      set
      {
        // Zero or negative lengths are ignored rather than clamped.
        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.LeaderLandingLength))
          return;

        if (0 >= value)
          return;

        DimensionStyleSet.LeaderLandingLength = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Gets leader content alignment descriptions look up.
    /// </summary>
    public static Dictionary<DimensionStyle.LeaderContentAngleStyle, string> LeaderContentAlignmentDescriptions =>
      Names.LeaderContentAlignmentDescriptions;

    /// <summary> Gets or sets the style's center mark size. </summary>
    public double CentermarkSize
    {
      get => DimensionStyleGet?.CentermarkSize ?? 0;
      set
      {
        // Negative center mark sizes are clamped to 0 before the unchanged check.
        if (0 > value)
          value = 0;

        if (!IsSafeToModify || 
            value.Equals(DimensionStyleGet.CentermarkSize))
          return;

        DimensionStyleSet.CentermarkSize = value;
        StyleModified(true);
      }
    }

    /// <summary> Gets or sets the style's center mark style. </summary>
    public DimensionStyle.CenterMarkStyle CentermarkStyle
    {
      // Without a style the center mark reads as None.
      get => DimensionStyleGet?.CenterMarkType ?? DimensionStyle.CenterMarkStyle.None;
      set
      {
        if (!IsSafeToModify || value == DimensionStyleGet.CenterMarkType)
          return;

        DimensionStyleSet.CenterMarkType = value;
        StyleModified(true);
      }
    }

    /// <summary> Get the description of LeaderCurveType look up. </summary>
    public static Dictionary<DimensionStyle.LeaderCurveStyle, string> LeaderCurveStyleDescriptions =>
      Names.LeaderCurveStyleDescriptions;

    /// <summary> Gets the translated center mark style descriptions. </summary>
    public static Dictionary<DimensionStyle.CenterMarkStyle, string> CentermarkStyleDescriptions
    {
      get
      {
        // Built again on each read: every member starts with its enum name, and then the three
        // members named here get localized text.
        var descriptions = Enum.GetValues(typeof(DimensionStyle.CenterMarkStyle))
          .Cast<DimensionStyle.CenterMarkStyle>()
          .ToDictionary(s => s, s => Convert.ToString(s));

        descriptions[DimensionStyle.CenterMarkStyle.Mark] = Localization.LocalizeString("Mark", 646);
        descriptions[DimensionStyle.CenterMarkStyle.MarkAndLines] = Localization.LocalizeString("Mark and Lines", 647);
        descriptions[DimensionStyle.CenterMarkStyle.None] = Localization.LocalizeString("None", 648);

        return descriptions;
      }
    }

    /// <summary> Gets or sets the linear dimension style decimal separator type. </summary>
    public int DecimalSeparatorIndex
    {
      // A period maps to 0 and any other separator to 1; the setter writes a comma for 1 and a
      // period for anything else.
      get => (DimensionStyleGet?.DecimalSeparator ?? '.') == '.' ? 0 : 1;
      set
      {
        if (!IsSafeToModify ||
            value == DecimalSeparator)
          return;

        DecimalSeparator = value == 1 ? ',' : '.';
      }
    }

    /// <summary> Gets or sets the style's decimal separator. </summary>
    public char DecimalSeparator
    {
      // Without a style the separator reads as a period.
      get => DimensionStyleGet?.DecimalSeparator ?? '.';
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.DecimalSeparator)
          return;

        DimensionStyleSet.DecimalSeparator = value;
        StyleModified(true);
        // The index view is raised after the character changes, so both bindings stay in step.
        RaisePropertyChanged(nameof(DecimalSeparatorIndex));
      }
    }

    private List<DimensionLengthDisplayInfo> m_dimension_length_display_infos;
    /// <summary>
    /// Copied from Names once, on first read, and then reused.
    /// </summary>
    public List<DimensionLengthDisplayInfo> DimensionLengthDisplayInfos =>
      m_dimension_length_display_infos ?? (m_dimension_length_display_infos = Names.DimensionLengthDisplayInfos.ToList());

    /// <summary> Returns true if neither is fractional inches or feet and inches. </summary>
    /// <remarks>Useful for determining if the ZeroSuppressionOption should be ignored.</remarks>
    private static bool AreBothDecimalFormats(DimensionStyle.LengthDisplay first, DimensionStyle.LengthDisplay second)
      => first != DimensionStyle.LengthDisplay.InchesFractional &&
        first != DimensionStyle.LengthDisplay.FeetAndInches &&
        second != DimensionStyle.LengthDisplay.InchesFractional &&
        second != DimensionStyle.LengthDisplay.FeetAndInches;

    /// <summary>
    /// The display is exchanged as the enum member's name; the setter parses it case-sensitively,
    /// and Enum.Parse throws for a name that is not a member.
    /// </summary>
    public string PrimaryDimensionLengthDisplay
    {
      get => DimensionStyleGet is null ? "" : Convert.ToString(DimensionStyleGet.DimensionLengthDisplay);
      set
      {
        if (value is null)
          return;

        if (Convert.ToString(DimensionStyleGet.DimensionLengthDisplay) == value)
          return;

        var lengthDisplay = (DimensionStyle.LengthDisplay)Enum.Parse(typeof(DimensionStyle.LengthDisplay), value, false);
        // Worked case: Millimeters to Centimeters keeps zero suppression, while Millimeters to
        // FeetAndInches, or back, resets it to None, because the option lists differ between
        // decimal and non-decimal formats.
        var same = AreBothDecimalFormats(DimensionStyleGet.DimensionLengthDisplay, lengthDisplay);

        // set the values
        DimensionStyleSet.DimensionLengthDisplay = lengthDisplay;

        // Resolutions, zero suppression options and the flags that depend on the display format
        // are all raised so the panel rebuilds its lists.
        RaisePropertyChanged(nameof(PrimaryLinearResolutions));
        RaisePropertyChanged(nameof(PrimaryDimensionLengthDisplay));

        RaisePropertyChanged(nameof(ZeroSuppressionOptions));
        if (!same)
          DimensionStyleSet.ZeroSuppress = DimensionStyle.ZeroSuppression.None;

        RaisePropertyChanged(nameof(LengthSuppressionOption));
        RaisePropertyChanged(nameof(PrimaryDimensionLengthDisplayCanBeZeroSuppressed));
        RaisePropertyChanged(nameof(PrimaryDimensionLengthDisplayIsDecimal));

        RaisePropertyChanged(nameof(LengthResolution));
      }
    }

    /// <summary>
    /// Decimal means neither fractional inches nor feet and inches.
    /// </summary>
    public bool PrimaryDimensionLengthDisplayIsDecimal =>
      (DimensionStyleGet.DimensionLengthDisplay != DimensionStyle.LengthDisplay.InchesFractional)
      && (DimensionStyleGet.DimensionLengthDisplay != DimensionStyle.LengthDisplay.FeetAndInches);

    /// <summary>
    /// Feet and inches can also be zero suppressed, so only fractional inches are excluded.
    /// </summary>
    public bool PrimaryDimensionLengthDisplayCanBeZeroSuppressed =>
      PrimaryDimensionLengthDisplayIsDecimal
      || (DimensionStyleGet.DimensionLengthDisplay == DimensionStyle.LengthDisplay.FeetAndInches);

    public double LengthFactor
    {
      get => DimensionStyleGet?.LengthFactor ?? 0;
      set
      {
        // Differences within RhinoMath.ZeroTolerance count as unchanged, so typing the same factor
        // again does not mark the style modified.
        if (!IsSafeToModify || RhinoMath.EpsilonEquals(DimensionStyleGet.LengthFactor, value, RhinoMath.ZeroTolerance))
          return;

        DimensionStyleSet.LengthFactor = value;
        StyleModified(true);
      }
    }

    /// <summary>
    /// Alternate counterpart of PrimaryDimensionLengthDisplay; the zero suppression reset depends
    /// on whether the primary display and the new alternate display are both decimal.
    /// </summary>
    public string AltDimensionLengthDisplay
    {
      get => Convert.ToString(DimensionStyleGet.AlternateDimensionLengthDisplay);
      set
      {
        if (value is null)
          return;

        if (Convert.ToString(DimensionStyleGet.AlternateDimensionLengthDisplay) == value)
          return;

        var lengthDisplay = (DimensionStyle.LengthDisplay)Enum.Parse(typeof(DimensionStyle.LengthDisplay), value, false);
        var same = AreBothDecimalFormats(DimensionStyleGet.DimensionLengthDisplay, lengthDisplay);

        // set the values
        DimensionStyleSet.AlternateDimensionLengthDisplay = lengthDisplay;

        RaisePropertyChanged(nameof(AlternateLinearResolutions));
        RaisePropertyChanged(nameof(AltDimensionLengthDisplay));

        RaisePropertyChanged(nameof(AltZeroSuppressionOptions));
        if (!same)
          DimensionStyleSet.AlternateZeroSuppress = DimensionStyle.ZeroSuppression.None;

        RaisePropertyChanged(nameof(LengthAlternateSuppressionOption));
        RaisePropertyChanged(nameof(AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay));
        RaisePropertyChanged(nameof(AltLengthResolution));
      }
    }

    /// <summary>
    /// Only fractional inches excludes alternate zero suppression.
    /// </summary>
    public bool AltDimensionLengthDisplayCanBeZeroSuppressed =>
      (DimensionStyleGet.AlternateDimensionLengthDisplay != DimensionStyle.LengthDisplay.InchesFractional);

    /// <summary>
    /// Combined with AltUnitsDisplay, so the control is enabled only when alternate units are
    /// shown; AltUnitsDisplay raises it on change.
    /// </summary>
    public bool AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay =>
      AltDimensionLengthDisplayCanBeZeroSuppressed && AltUnitsDisplay;

    public double AltLengthFactor
    {
      get => DimensionStyleGet?.AlternateLengthFactor ?? 0;
      set
      {
        // Same tolerance comparison as LengthFactor, for the alternate factor.
        if (!IsSafeToModify || 
            RhinoMath.EpsilonEquals(DimensionStyleGet.AlternateLengthFactor, value, RhinoMath.ZeroTolerance))
          return;

        DimensionStyleSet.AlternateLengthFactor = value;
        StyleModified(true);
      }
    }

    public bool AlternateBelowLine
    {
      get => DimensionStyleGet?.AlternateBelowLine ?? false;
      set
      {
        // Written and marked modified without an unchanged check.
        DimensionStyleSet.AlternateBelowLine = value;
        RaisePropertyChanged(nameof(AlternateBelowLine));
        StyleModified(true);
      }
    }

    public DimensionStyle.StackDisplayFormat StackFormat
    {
      // Without a style, stacked fractions read as not stacked.
      get => DimensionStyleGet?.StackFractionFormat ?? DimensionStyle.StackDisplayFormat.None;
      set
      {
        if (!IsSafeToModify || DimensionStyleGet.StackFractionFormat == value)
          return;

        DimensionStyleSet.StackFractionFormat = value;
        StyleModified(true);
      }
    }

    public double StackHeightScale
    {
      get => DimensionStyleGet?.StackHeightScale ?? 0.7;
      set
      {
        // Clamped to the range 0.001 to 1, for example 1.5 becomes 1 and 0 becomes 0.001.
        if (0.001 > value)
          value = 0.001;

        if (1 < value)
          value = 1;

        if (!IsSafeToModify ||
            value.Equals(DimensionStyleGet.StackHeightScale))
          return;

        DimensionStyleSet.StackHeightScale = value;
        StyleModified(false);
      }
    }

    /// <summary>
    /// Depends on the primary display format, so the PrimaryDimensionLengthDisplay setter raises it
    /// again.
    /// </summary>
    public IEnumerable<string> PrimaryLinearResolutions =>
      Names.GetLinearResolutions(DimensionStyleGet.DimensionLengthDisplay);

    public IEnumerable<string> AlternateLinearResolutions =>
      Names.GetLinearResolutions(DimensionStyleGet.AlternateDimensionLengthDisplay);

    /// <summary>
    /// Tolerance resolutions always use the model-units list, whatever the display format.
    /// </summary>
    public static IEnumerable<string> ToleranceLinearResolutions =>
      Names.GetLinearResolutions(DimensionStyle.LengthDisplay.ModelUnits);

    public double LengthRoundOff
    {
      get => DimensionStyleGet?.Roundoff ?? 0;
      set
      {
        // Unchanged values are skipped; otherwise the round-off goes to the pending copy and the
        // preview is regenerated.
        if (!IsSafeToModify || value.Equals(DimensionStyleGet.Roundoff))
          return;

        DimensionStyleSet.Roundoff = value;
        StyleModified(true);
      }
    }

    public string Prefix
    {
      get => DimensionStyleGet?.Prefix ?? string.Empty;
      set
      {
        // Compared ordinally, so a change in case alone counts as a change.
        if (!IsSafeToModify ||
            string.Equals(value, DimensionStyleGet.Prefix, StringComparison.Ordinal))
          return;

        DimensionStyleSet.Prefix = value;
        StyleModified(true);
      }
    }

    public string Suffix
    {
      get => DimensionStyleGet?.Suffix ?? string.Empty;
      set
      {
        // Compared ordinally, like Prefix.
        if (!IsSafeToModify ||
            string.Equals(value, DimensionStyleGet.Suffix, StringComparison.Ordinal))
          return;

        DimensionStyleSet.Suffix = value;
        StyleModified(true);
      }
    }

    /// <summary> Gets or sets zero suppression options for show leading or trailing zero. </summary>
    public class ZeroSuppressionOption
    {
      /// <summary>
      /// Id exposes the enum member's name, the same string form that LengthSuppressionOption reads
      /// and parses, so a selected option binds directly to it.
      /// </summary>
      private readonly DimensionStyle.ZeroSuppression m_id;

      public ZeroSuppressionOption(DimensionStyle.ZeroSuppression id, string description)
      {
        m_id = id;
        Description = description;
      }

      public string Id => Convert.ToString(m_id);
      public string Description { get; }
    }
    /// <summary>
    /// Options depend on the primary display format and are re-raised when that format changes.
    /// </summary>
    public IEnumerable<ZeroSuppressionOption> ZeroSuppressionOptions =>
     Names.GetZeroSuppressionOptions(DimensionStyleGet.DimensionLengthDisplay).Select((kvp) => new ZeroSuppressionOption(kvp.Key, kvp.Value));

    /// <summary>
    /// Same as ZeroSuppressionOptions, built from the alternate display format.
    /// </summary>
    public IEnumerable<ZeroSuppressionOption> AltZeroSuppressionOptions =>
      Names.GetZeroSuppressionOptions(DimensionStyleGet.AlternateDimensionLengthDisplay).Select((kvp) => new ZeroSuppressionOption(kvp.Key, kvp.Value));

    public int PlusMinusToleranceResolutionDecimalPlaces
    {
      get
      {
        // Non-decimal formats report 0 decimal places; a missing style reports -1.
        if (!PrimaryDimensionLengthDisplayIsDecimal)
          return 0;

        return DimensionStyleGet?.ToleranceResolution ?? -1;
      }
    }

    public double PlusMinusToleranceResolutionIncrement
    {
      get
      {
        if (!PrimaryDimensionLengthDisplayIsDecimal)
          return 0;

        // The increment is five times the model-units resolution at position LengthResolution; for
        // example an entry of "0.01" gives 0.05.
        var resolutions = Names.GetLinearResolutions(DimensionStyle.LengthDisplay.ModelUnits);
        if (null == resolutions)
        {
          RhinoApp.WriteLine($"PlusMinusToleranceResolutionIncrement resolutions list is empty or null, returning {0.0}");
          return 0.0;
        }

        // i tracks the position compared with LengthResolution and n counts entries visited for
        // the log message when no entry is found.
        int i = 0, n = 0;
        string result = null;
        foreach (string s in resolutions)
        {
          n++;
          if (i == LengthResolution)
          {
            result = s;
            break;
          }
          i++;
        }

        if (string.IsNullOrWhiteSpace(result))
        {
          RhinoApp.WriteLine($"PlusMinusToleranceResolutionIncrement LengthResolution {LengthResolution} not found in resolution list, list length '{n}', returning {0.0}");
          return 0.0;
        }

        // Parsed with the invariant culture, so a period is the decimal point whatever the user's
        // locale.
        if (double.TryParse(result, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double res))
        {
          return res * 5;
        }
        else
        {
          RhinoApp.WriteLine($"PlusMinusToleranceResolutionIncrement invalid double value '{result}', returning {0.0}");
          return 0.0;
        }
      }
    }

    public int LengthResolution
    {
      get => DimensionStyleGet?.LengthResolution ?? -1;
      set
      {
        if (!IsSafeToModify || 
            DimensionStyleGet.LengthResolution == value)
          return;

        DimensionStyleSet.LengthResolution = value;

        // Tolerance values are checked only for decimal displays, against the model-units
        // resolution list.
        if (PrimaryDimensionLengthDisplayIsDecimal)
        {
          // Keep linear tolerance up and down values rounded off.
          var resolutions = Names.GetLinearResolutions(DimensionStyle.LengthDisplay.ModelUnits);

          foreach (var resolution in resolutions)
          {
            if (double.TryParse(resolution, NumberStyles.Float, CultureInfo.InvariantCulture, out double res))
            {
              // The entry whose parsed value equals the new resolution is used; for example with a
              // resolution of 0.5, an upper tolerance of 1.25 gives 2.5, whose fraction 0.5 is not
              // zero, so it is reset to 0.
              if (res == value)
              {
                // round off 
                var result = Convert.ToDecimal(ToleranceUpperValue / res) % decimal.One;
                if (result != 0)
                  // no remainder allowed, reset
                  ToleranceUpperValue = 0.0;

                result = Convert.ToDecimal(ToleranceLowerValue / res) % decimal.One;
                if (result != 0)
                  // no remainder allowed, reset
                  ToleranceLowerValue = 0.0;
                break;
              }
            }
          }
        }

        // Tolerance properties are raised after the style change, since either may have just been
        // reset to 0.
        StyleModified(true);

        // Commit tweakables.
        RaisePropertyChanged(nameof(ToleranceUpperValue));
        RaisePropertyChanged(nameof(ToleranceLowerValue));
      }
    }

    public string LengthSuppressionOption
    {
      // Exchanged as the enum member's name; the constructor already normalized undefined values
      // to None, so the name always parses back.
      get => Convert.ToString(DimensionStyleGet?.ZeroSuppress ?? DimensionStyle.ZeroSuppression.None);
      set
      {
        if (!IsSafeToModify || null == value)
          return;

        // A differing name is parsed and written; an unchanged one only re-raises the property so
        // the control shows the stored value again.
        if (value != Convert.ToString(DimensionStyleGet.ZeroSuppress))
        {
          DimensionStyleSet.ZeroSuppress = (DimensionStyle.ZeroSuppression)
                              Enum.Parse(typeof(DimensionStyle.ZeroSuppression), value);
          StyleModified(true);
        }
        else
          RaisePropertyChanged(nameof(LengthSuppressionOption));
      }
    }

    public string LengthAlternateSuppressionOption
    {
      // Same as LengthSuppressionOption, for the alternate zero suppression.
      get => Convert.ToString(DimensionStyleGet?.AlternateZeroSuppress ?? DimensionStyle.ZeroSuppression.None);
      set
      {
        if (!IsSafeToModify || null == value)
          return;

        if (value != Convert.ToString(DimensionStyleGet.AlternateZeroSuppress))
        {
          DimensionStyleSet.AlternateZeroSuppress = (DimensionStyle.ZeroSuppression)
                              Enum.Parse(typeof(DimensionStyle.ZeroSuppression), value);
          StyleModified(true);
        }
        else
          RaisePropertyChanged(nameof(LengthAlternateSuppressionOption));
      }
    }

    public int ZeroSuppress
    {
      get => (int)(DimensionStyleGet?.ZeroSuppress ?? DimensionStyle.ZeroSuppression.None);
      set
      {
        // The integer is narrowed to a byte before the enum cast, so for example 256 becomes 0.
        if (!IsSafeToModify || value == (int)DimensionStyleGet.ZeroSuppress)
          return;

        DimensionStyleSet.ZeroSuppress = (DimensionStyle.ZeroSuppression)(byte)value;
        StyleModified(true);
      }
    }

    public DimensionStyle.AngleDisplayFormat AngleFormat
    {
      get => DimensionStyleGet?.AngleFormat ?? DimensionStyle.AngleDisplayFormat.DecimalDegrees;
      set
      {
        if (!IsSafeToModify || DimensionStyleGet.AngleFormat == value)
          return;

        // Refresh the angle resolutions only if degrees minutes seconds mode is affected.
        var old = DimensionStyleSet.AngleFormat;

        DimensionStyleSet.AngleFormat = value;
        StyleModified(true);

        // Resolution lists differ only for degrees-minutes-seconds; DecimalDegrees to Radians
        // returns early, while DecimalDegrees to DegMinSec refreshes both resolution bindings.
        if (DimensionStyle.AngleDisplayFormat.DegMinSec != value
            && DimensionStyle.AngleDisplayFormat.DegMinSec != old)
        {
          return;
        }
        RaisePropertyChanged(nameof(AngleResolutions));
        RaisePropertyChanged(nameof(AngleResolution));
      }
    }

    /// <summary> Gets the AngleUnit resolutions. </summary>
    public IEnumerable<string> AngleResolutions => Names.AngleResolutions(AngleFormat);

    public int AngleResolution
    {
      // The index into AngleResolutions; without a style it reads as 0.
      get => DimensionStyleGet?.AngleResolution ?? 0;
      set
      {
        if (!IsSafeToModify ||
            value == DimensionStyleGet.AngleResolution)
          return;

        DimensionStyleSet.AngleResolution = value;
        StyleModified(true);
      }
    }

    public double AngleRoundOff
    {
      get => DimensionStyleGet?.AngleRoundoff ?? 0;
      set
      {
        // Unchanged values are skipped; the preview is regenerated on change.
        if (!IsSafeToModify || value.Equals(DimensionStyleGet.AngleRoundoff))
          return;

        DimensionStyleSet.AngleRoundoff = value;
        StyleModified(true);
      }
    }

    public DimensionStyle.ZeroSuppression AngleZeroSuppress
    {
      // Without a style, angle zero suppression reads as None.
      get => DimensionStyleGet?.AngleZeroSuppress ?? DimensionStyle.ZeroSuppression.None;
      set
      {
        if (!IsSafeToModify || value == DimensionStyleGet.AngleZeroSuppress)
          return;

        DimensionStyleSet.AngleZeroSuppress = value;
        StyleModified(true);
      }
    }
    #endregion

    #region Tolerance/Limit Controls
    public DimensionStyle.ToleranceDisplayFormat ToleranceFormat
    {
      get => DimensionStyleGet?.ToleranceFormat ?? DimensionStyle.ToleranceDisplayFormat.None;
      set
      {
        // The derived tolerance flags are raised after the change so the panel can enable or hide
        // tolerance controls.
        if (!IsSafeToModify || value == DimensionStyleGet.ToleranceFormat)
          return;

        DimensionStyleSet.ToleranceFormat = value;
        StyleModified(false);

        RaisePropertyChanged(nameof(IsToleranceDefined));
        RaisePropertyChanged(nameof(IsToleranceDefinedAndIsNotSymmetrical));
      }
    }
    /// <summary>
    /// Tolerances count as defined only for decimal primary displays with a format other than None.
    /// </summary>
    public bool IsToleranceDefined => PrimaryDimensionLengthDisplayIsDecimal && (DimensionStyle.ToleranceDisplayFormat.None != ToleranceFormat);

    /// <summary>
    /// Symmetrical tolerances have one value, so this flag drives the controls for a separate lower
    /// value.
    /// </summary>
    public bool IsToleranceDefinedAndIsNotSymmetrical => IsToleranceDefined && DimensionStyle.ToleranceDisplayFormat.Symmetrical != ToleranceFormat;

    public int ToleranceResolution
    {
      get => DimensionStyleGet?.ToleranceResolution ?? 0;
      set
      {
        // Tolerance settings call StyleModified(false), so they do not regenerate the preview.
        if (!IsSafeToModify || value == DimensionStyleGet.ToleranceResolution)
          return;

        DimensionStyleSet.ToleranceResolution = value;
        StyleModified(false);
      }
    }

    public int AltToleranceResolution
    {
      get => DimensionStyleGet?.AlternateToleranceResolution ?? 0;
      set
      {
        if (!IsSafeToModify || value == DimensionStyleGet.AlternateToleranceResolution)
          return;

        DimensionStyleSet.AlternateToleranceResolution = value;
        StyleModified(false);
      }
    }

    public double ToleranceUpperValue
    {
      // Without a style the upper tolerance reads as 1 and the lower one as -1.
      get => DimensionStyleGet?.ToleranceUpperValue ?? 1;
      set
      {
        if (!IsSafeToModify || value.Equals(DimensionStyleGet.ToleranceUpperValue))
          return;

        DimensionStyleSet.ToleranceUpperValue = value;
        StyleModified(false);
      }
    }

    public double ToleranceLowerValue
    {
      get => DimensionStyleGet?.ToleranceLowerValue ?? -1;
      set
      {
        if (!IsSafeToModify || value.Equals(DimensionStyleGet.ToleranceLowerValue))
          return;

        DimensionStyleSet.ToleranceLowerValue = value;
        StyleModified(false);
      }
    }

    public double ToleranceHeightScale
    {
      get => DimensionStyleGet?.ToleranceHeightScale ?? 0.7;
      set
      {
        // Clamped to 0.001 to 1, like StackHeightScale.
        if (0.001 > value)
          value = 0.001;

        if (1 < value)
          value = 1;

        if (!IsSafeToModify || value.Equals(DimensionStyleGet.ToleranceHeightScale))
          return;

        DimensionStyleSet.ToleranceHeightScale = value;
        StyleModified(false);
      }
    }

    public bool AltUnitsDisplay
    {
      get => DimensionStyleGet?.AlternateUnitsDisplay ?? false;
      set
      {
        if (!IsSafeToModify || value.Equals(DimensionStyleGet.AlternateUnitsDisplay))
          return;

        DimensionStyleSet.AlternateUnitsDisplay = value;
        StyleModified(false);
        // The combined zero-suppression flag depends on this one, so it is raised here.
        RaisePropertyChanged(nameof(AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay));
      }
    }

    public int AltLengthResolution
    {
      get => DimensionStyleGet?.AlternateLengthResolution ?? 0;
      set
      {
        // -1 is ignored along with unchanged values.
        if (!IsSafeToModify || -1 == value || value == DimensionStyleGet.AlternateLengthResolution)
          return;

        DimensionStyleSet.AlternateLengthResolution = value;
        StyleModified(false);
      }
    }

    public double AltLengthRoundOff
    {
      get => DimensionStyleGet?.AlternateRoundoff ?? 0;
      set
      {
        // Unchanged values are skipped; alternate settings do not regenerate the preview.
        if (!IsSafeToModify || value.Equals(DimensionStyleGet.AlternateRoundoff))
          return;

        DimensionStyleSet.AlternateRoundoff = value;
        StyleModified(false);
      }
    }

    public string AltPrefix
    {
      get => DimensionStyleGet?.AlternatePrefix ?? string.Empty;
      set
      {
        // Compared ordinally, like Prefix.
        if (!IsSafeToModify ||
            string.Equals(value, DimensionStyleGet.AlternatePrefix, StringComparison.Ordinal))
          return;

        DimensionStyleSet.AlternatePrefix = value;
        StyleModified(false);
      }
    }

    public string AltSuffix
    {
      get => DimensionStyleGet?.AlternateSuffix ?? string.Empty;
      set
      {
        if (!IsSafeToModify ||
            string.Equals(value, DimensionStyleGet.AlternateSuffix, StringComparison.Ordinal))
          return;

        DimensionStyleSet.AlternateSuffix = value;
        StyleModified(false);
      }
    }

    public int AltZeroSuppress
    {
      get => (int)(DimensionStyleGet?.AlternateZeroSuppress ?? 0);
      set
      {
        // Narrowed to a byte before the enum cast, like ZeroSuppress.
        if (!IsSafeToModify || value == (int)DimensionStyleGet.AlternateZeroSuppress)
          return;

        DimensionStyleSet.AlternateZeroSuppress = (DimensionStyle.ZeroSuppression)(byte)value;
        StyleModified(false);
      }
    }
    #endregion

    /// <summary>
    /// Lists that show this object display the style name, or the localized deleted-style text once
    /// the style is gone.
    /// </summary>
    public override string ToString() => Name;

    public void OnDimensionStyleTableEvent(object sender, DimStyleTableEventArgs dimStyleTableEventArgs)
    {
      DimensionStyle oldDimStyle = dimStyleTableEventArgs.OldState;
      DimensionStyle newDimStyle = dimStyleTableEventArgs.NewState;

      // We don't handle delete in this case yet.
      if (null == newDimStyle || null == oldDimStyle)
        return;

      // Only events that carry both an old and a new state refresh the name.
      RaisePropertyChanged(nameof(Name));
    }

    #region Style Actions

    /// <summary>
    /// Get the document. This property might return null!
    /// </summary>
    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);

    /// <summary>
    /// Gets the Id of the dimension style.
    /// </summary>
    public Guid Id { get; private set; }

    /// <summary>
    /// Gets whether this style is a new unsaved style.
    /// </summary>
    public bool IsNewStyle { get; private set; }

    /// <summary>
    /// Gets or sets the name of dimension style.
    /// </summary>
    public string Name
    {
      get
      {
        // When the style can no longer be found, a localized placeholder is shown instead of a
        // name.
        return DimensionStyleGet?.Name ?? Localization.LocalizeString("deleted style", 938);
      }
      set
      {
        // Input is trimmed and " : " collapsed to ":", for example "Arch : 1" becomes "Arch:1";
        // null or blank names are ignored.
        value = value?.Trim();
        value = value?.Replace(" : ", ":");
        if (!IsSafeToModify || string.IsNullOrWhiteSpace(value))
          return;
        if (value.Equals(Name, StringComparison.Ordinal))
          return;

        // A name used by a different style is rejected with a message; a match with this style's
        // own Id is allowed.
        var oldsStyle = Document.DimStyles.FindName(value);
        if (oldsStyle is not null && (oldsStyle.Id != Id))
        {
          ErrorMessage(Localization.LocalizeString("Annotation style name " + value + " already exists, use a different name", this, 939), null);
          return;
        }

        // Leading spaces and bracket characters are stripped, for example "(Draft)" becomes
        // "Draft)"; an InvalidOperationException from the setter is swallowed, and the steps below
        // still run.
        try { DimensionStyleSet.Name = value.TrimStart(new[] { ' ', '(', ')', '[', ']', '{', '}'}); }
        catch (System.InvalidOperationException) { }
        catch (Exception ex) { DumpException(ex); }

        StyleModified(false);
        RaisePropertyChanged(nameof(Name));
        try
        {
          // Exceptions thrown by NameChanged handlers are caught so the rename itself completes.
          NameChanged?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex) { DumpException(ex); }
      }
    }
    private void DumpException(Exception exception)
    {
      var ex = exception;
      while (ex != null)
      {
        ex = ex.InnerException;
      }
    }

    /// <summary>
    /// Gets notified when the name changes.
    /// </summary>
    public event EventHandler<EventArgs> NameChanged;

    /// <summary>
    /// Set from outside; only this view model's own flag is stored, and the style is not touched.
    /// </summary>
    private bool m_is_current_style;

    /// <summary>
    /// Gets or sets whether this style is the document's current style.
    /// </summary>
    public bool IsCurrentStyle
    {
      get => m_is_current_style;
      set
      {
        // SetProperty reports whether the value changed, so IsCurrentStyleChanged fires only on a
        // real change.
        if (SetProperty(value, ref m_is_current_style, nameof(IsCurrentStyle)))
          IsCurrentStyleChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Gets notified when the current style changes.
    /// </summary>
    public event EventHandler IsCurrentStyleChanged;
    #endregion

    #region Private fields & methods

    private const double EPSILON = 1e-08;
    /// <summary>
    /// Smallest text height the TextHeight setter accepts; smaller input is ignored.
    /// </summary>
    private const double MIN_TEXT_HEIGHT = 1e-05;
    /// <summary>
    /// Cached display name for the font, possibly tagged with the not-installed marker; FontName
    /// and FontQuartets share it.
    /// </summary>
    private string _quartetName;
    private readonly uint m_doc_sn;
    /// <summary>
    /// Current preview bitmap; null until built or after RegeneratePreview.
    /// </summary>
    private Eto.Drawing.Bitmap m_preview_bitmap;
    /// <summary>
    /// The bitmap replaced most recently, kept alive until the next replacement so a viewer still
    /// showing it is not left with a disposed image.
    /// </summary>
    private Eto.Drawing.Bitmap m_preview_bitmap_to_dispose;
    /// <summary>
    /// The pending edit copy: owned by this view model, disposed or handed to the table by
    /// UpdateStyleTable, ReplaceWith or DeleteStyleFromDocument, and null when no edit is pending.
    /// </summary>
    private DimensionStyle m_set_style;

    /// <summary>
    /// Disposes the bitmap queued by the previous call and queues this one, so each bitmap is
    /// disposed one replacement late; a null argument just empties the queue.
    /// </summary>
    private void DisposeOfPreviewBitmap(Eto.Drawing.Bitmap bitmap)
    {
      m_preview_bitmap_to_dispose?.Dispose();
      m_preview_bitmap_to_dispose = bitmap;
    }
    #endregion
  }
}
