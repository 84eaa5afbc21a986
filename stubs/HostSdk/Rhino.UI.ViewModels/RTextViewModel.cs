// Stand-in for the host SDK's text view model: the text, its style, height, rotation and wrap width, and the text-object
// options (kept as plain values for the command that reads them).
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.UI.ViewModels
{
  public class RTextViewModel : AnnotationViewModel
  {
    readonly AnnotationBase m_text;
    double m_height;

    public RTextViewModel(uint documentSerialNumber, RhinoDoc doc, TextEntity text, DimensionStyle style) : base(documentSerialNumber, doc, text, style)
    {
      m_text = text;
      m_height = text?.TextHeight ?? style?.TextHeight ?? 1;
      SelectedFontQuartetName = text?.Font?.QuartetName ?? style?.Font?.QuartetName;
    }

    public RTextViewModel(uint documentSerialNumber, RhinoDoc doc, IEnumerable<TextObject> objects, Cep editPart) : base(documentSerialNumber, doc, objects)
    {
      m_text = objects?.FirstOrDefault()?.TextGeometry;
      m_height = m_text?.TextHeight ?? 1;
      SelectedFontQuartetName = m_text?.Font?.QuartetName;
    }

    public double TextHeight
    {
      get => m_height;
      set
      {
        m_height = value;
        IsTextHeightOverridden = value != ParentDimensionStyle?.TextHeight;
        Change(a => a.TextHeight = value);
        RaisePropertyChanged(nameof(TextHeight));
      }
    }

    public bool IsTextHeightOverridden { get; private set; }

    public double TextRotationDegrees
    {
      get => RhinoMath.ToDegrees(m_text?.TextRotationRadians ?? 0);
      set => Change(a => a.TextRotationRadians = RhinoMath.ToRadians(value));
    }

    /// <summary>The width text wraps at: the text's own width until it is set.</summary>
    public double WrapWidth
    {
      get => m_wrap_width ?? m_text?.TextModelWidth ?? 0;
      set => m_wrap_width = value;
    }
    double? m_wrap_width;

    public string SelectedFontQuartetName { get; set; }

    /// <summary>The font quartets a text may use: the font families installed here.</summary>
    public IEnumerable<FontQuartet> FontQuartets => Annotations.Functions.FontQuartets;

    public TextHorizontalAlignment? HorizontalAlignment { get; set; }

    public TextVerticalAlignment? VerticalAlignment { get; set; }

    public int SelectedMaskTypeIndex { get; set; }

    public double MaskOffset { get; set; }

    public Eto.Drawing.Color EtoMaskColor { get; set; } = Eto.Drawing.Colors.White;

    public bool TextObjectScriptedBold { get; set; }

    public bool TextObjectScriptedItalic { get; set; }

    public int TextObjectType { get; set; }

    public double TextObjectThickness { get; set; }

    public bool TextObjectGrouping { get; set; }

    public bool TextObjectAllowSingleStroke { get; set; }

    public bool TextObjectMakeSmallCaps { get; set; }

    public double TextObjectSmallCapsScale { get; set; }

    public bool TextObjectAddSpacing { get; set; }

    public double TextObjectSpacing { get; set; }

    public bool TextObjectUseTextCenterToPosition { get; set; }
  }
}
