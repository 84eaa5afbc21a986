// Stand-in for the host SDK's annotation style: its name, id, font, sizes, units, arrows, text placement and tolerances,
// kept as plain values; its preview is a blank bitmap (nothing draws annotations here).
using System;
using System.Drawing;

namespace Rhino.DocObjects
{
  public class DimensionStyle : IDisposable
  {
    public enum ArrowType
    {
      None = 0,
      UserBlock = 1,
      SolidTriangle = 2,
      Dot = 3,
      Tick = 4,
      ShortTriangle = 5,
      OpenArrow = 6,
      Rectangle = 7,
      LongTriangle = 8,
      LongerTriangle = 9
    }

    public enum LeaderCurveStyle
    {
      None = 0,
      Polyline = 1,
      Spline = 2
    }

    public enum LeaderContentAngleStyle
    {
      Horizontal = 0,
      Aligned = 1,
      Rotated = 2
    }

    public enum ArrowFit { Auto = 0, ArrowsInside = 1, ArrowsOutside = 2 }

    public enum TextFit { Auto = 0, TextInside = 1, TextRight = 2, TextLeft = 3, TextHintRight = 4, TextHintLeft = 5 }

    public enum TextLocation { AboveDimLine = 0, InDimLine = 1, BelowDimLine = 2 }

    public enum CenterMarkStyle { None = 0, Mark = 1, MarkAndLines = 2 }

    public enum AngleDisplayFormat { DecimalDegrees = 0, DegMinSec = 1, Radians = 2, Grads = 3 }

    public enum LengthDisplay
    {
      ModelUnits = 0, Millmeters = 3, Centimeters = 4, Meters = 5, Kilometers = 6, InchesDecimal = 7, InchesFractional = 1,
      FeetDecimal = 8, FeetAndInches = 2, Miles = 9
    }

    public enum StackDisplayFormat { None = 0, StackHorizontal = 1, StackDiagonal = 2 }

    public enum ToleranceDisplayFormat { None = 0, Symmetrical = 1, Deviation = 2, Limits = 3 }

    public enum ZeroSuppression
    {
      None = 0, SuppressLeadingZeros = 1, SuppressTrailingZeros = 2, SuppressLeadingAndTrailingZeros = 3, SuppressZeroFeet = 4,
      SuppressZeroInches = 8, SuppressZeroFeetAndZeroInches = 12, SuppressFeetAndInches = 12, SuppressNone = 0
    }

    public enum MaskType { BackgroundColor = 0, MaskColor = 1 }

    public enum MaskFrame { NoFrame = 0, RectFrame = 1 }

    public DimensionStyle() { }

    public string Name { get; set; } = "";

    public Guid Id { get; internal set; } = Guid.NewGuid();

    /// <summary>Its index in the document's style table; -1 while it is in none.</summary>
    public int Index { get; internal set; } = -1;

    public Font Font { get; set; } = UI.Annotations.Functions.DefaultRhinoFont;

    public double TextHeight { get; set; } = 1;

    /// <summary>Model-space scale of the style's sizes.</summary>
    public double DimensionScale { get; set; } = 1;

    /// <summary>Decimal places of lengths.</summary>
    public int LengthResolution { get; set; } = 2;

    /// <summary>Decimal places of angles.</summary>
    public int AngleResolution { get; set; } = 2;

    public bool DrawForward { get; set; } = true;

    public TextHorizontalAlignment TextHorizontalAlignment { get; set; } = TextHorizontalAlignment.Left;

    public TextVerticalAlignment TextVerticalAlignment { get; set; } = TextVerticalAlignment.Top;

    public ArrowType LeaderArrowType { get; set; } = ArrowType.SolidTriangle;

    public Guid LeaderArrowBlockId { get; set; }

    public double LeaderArrowLength { get; set; } = 1;

    public LeaderCurveStyle LeaderCurveType { get; set; } = LeaderCurveStyle.Polyline;

    public LeaderContentAngleStyle LeaderContentAngleType { get; set; } = LeaderContentAngleStyle.Horizontal;

    /// <summary>Styles are the document's own here (no linked files).</summary>
    public bool IsReference => false;

    public double TextGap { get; set; } = 0.25;

    public TextOrientation TextOrientation { get; set; }

    public TextOrientation LeaderTextOrientation { get; set; }

    public TextOrientation DimTextOrientation { get; set; }

    public TextOrientation DimRadialTextOrientation { get; set; }

    public TextHorizontalAlignment LeaderTextHorizontalAlignment { get; set; } = TextHorizontalAlignment.Left;

    public TextVerticalAlignment LeaderTextVerticalAlignment { get; set; } = TextVerticalAlignment.Middle;

    public bool DrawTextMask { get; set; }

    public MaskType MaskColorSource { get; set; }

    public Color MaskColor { get; set; } = Color.White;

    public double MaskOffset { get; set; }

    public MaskFrame MaskFrameType { get; set; }

    public TextFit FitText { get; set; }

    public ArrowFit FitArrow { get; set; }

    public bool ForceDimensionLineBetweenExtensionLines { get; set; }

    public ArrowType ArrowType1 { get; set; } = ArrowType.SolidTriangle;

    public ArrowType ArrowType2 { get; set; } = ArrowType.SolidTriangle;

    public Guid ArrowBlockId1 { get; set; }

    public Guid ArrowBlockId2 { get; set; }

    public double ArrowLength { get; set; } = 1;

    public TextLocation DimTextLocation { get; set; }

    public TextLocation DimRadialTextLocation { get; set; } = TextLocation.InDimLine;

    public LeaderContentAngleStyle DimTextAngleType { get; set; } = LeaderContentAngleStyle.Aligned;

    public LeaderContentAngleStyle DimRadialTextAngleType { get; set; }

    public double ExtensionLineExtension { get; set; } = 0.5;

    public double ExtensionLineOffset { get; set; } = 0.5;

    public double DimensionLineExtension { get; set; }

    public double BaselineSpacing { get; set; } = 3;

    public bool FixedExtensionOn { get; set; }

    public double FixedExtensionLength { get; set; } = 1;

    public bool SuppressExtension1 { get; set; }

    public bool SuppressExtension2 { get; set; }

    public bool LeaderHasLanding { get; set; }

    public double LeaderLandingLength { get; set; } = 1;

    public double CentermarkSize { get; set; } = 0.5;

    public CenterMarkStyle CenterMarkType { get; set; } = CenterMarkStyle.Mark;

    public char DecimalSeparator { get; set; } = '.';

    public double LengthFactor { get; set; } = 1;

    public double AlternateLengthFactor { get; set; } = 25.4;

    public bool AlternateUnitsDisplay { get; set; }

    public bool AlternateBelowLine { get; set; }

    public LengthDisplay DimensionLengthDisplay { get; set; }

    public LengthDisplay AlternateDimensionLengthDisplay { get; set; }

    public StackDisplayFormat StackFractionFormat { get; set; }

    public double StackHeightScale { get; set; } = 0.7;

    public double Roundoff { get; set; }

    public double AlternateRoundoff { get; set; }

    public double AngleRoundoff { get; set; }

    public string Prefix { get; set; } = "";

    public string Suffix { get; set; } = "";

    public string AlternatePrefix { get; set; } = " [";

    public string AlternateSuffix { get; set; } = "]";

    public int AlternateLengthResolution { get; set; } = 2;

    public ZeroSuppression ZeroSuppress { get; set; }

    public ZeroSuppression AlternateZeroSuppress { get; set; }

    public AngleDisplayFormat AngleFormat { get; set; }

    public ZeroSuppression AngleZeroSuppress { get; set; }

    public ToleranceDisplayFormat ToleranceFormat { get; set; }

    public int ToleranceResolution { get; set; } = 2;

    public int AlternateToleranceResolution { get; set; } = 2;

    public double ToleranceUpperValue { get; set; }

    public double ToleranceLowerValue { get; set; }

    public double ToleranceHeightScale { get; set; } = 1;

    /// <summary>Page length per model length, as the scale's two lengths in millimetres.</summary>
    public double ScaleLeftLengthMillimeters { get; set; } = 1;

    public double ScaleRightLengthMillimeters { get; set; } = 1;

    /// <summary>The model-space scale as a value of two lengths (page = model × left / right).</summary>
    public ScaleValue DimensionScaleValue
    {
      get => ScaleValue.Create(new LengthValue(ScaleLeftLengthMillimeters), new LengthValue(ScaleRightLengthMillimeters), ScaleValue.ScaleStringFormat.EquationFormat);
      set
      {
        ScaleLeftLengthMillimeters = value.LeftLengthValue().Length;
        ScaleRightLengthMillimeters = value.RightLengthValue().Length;
        DimensionScale = ScaleLeftLengthMillimeters > 0 ? ScaleRightLengthMillimeters / ScaleLeftLengthMillimeters : DimensionScale;
      }
    }

    /// <summary>Multiplies the style's lengths (text, arrows, gaps, extensions, landing, centre mark) by the scale.</summary>
    public void ScaleLengthValues(double scale)
    {
      TextHeight *= scale; TextGap *= scale; ArrowLength *= scale; LeaderArrowLength *= scale; ExtensionLineExtension *= scale;
      ExtensionLineOffset *= scale; DimensionLineExtension *= scale; BaselineSpacing *= scale; FixedExtensionLength *= scale;
      LeaderLandingLength *= scale; CentermarkSize *= scale; MaskOffset *= scale;
    }

    /// <summary>Takes every value of the other style but its name, id, index, parent and deletion.</summary>
    public void CopyFrom(DimensionStyle source)
    {
      if (source == null)
        return;
      var (name, id, index, deleted, parent) = (Name, Id, Index, IsDeleted, ParentId);
      foreach (var property in typeof(DimensionStyle).GetProperties())
        if (property.CanRead && property.GetSetMethod(true) != null && property.GetIndexParameters().Length == 0)
          property.SetValue(this, property.GetValue(source));
      (Name, Id, Index, IsDeleted, ParentId) = (name, id, index, deleted, parent);
    }

    /// <summary>A picture of the style's annotations: blank here, as nothing draws annotations.</summary>
    public Bitmap CreatePreviewBitmap(int width, int height) => new Bitmap(Math.Max(1, width), Math.Max(1, height));

    public void Dispose() { }

    /// <summary>The table the style is in; none until added to a document's.</summary>
    internal Tables.DimStyleTable Table { get; set; }

    /// <summary>Whether the style is a document's (in its style table).</summary>
    public bool IsDocumentControlled => Table != null;

    public bool IsDeleted { get; internal set; }

    /// <summary>The style a child style overrides (a style of one annotation's own changes); empty for a style of the table.</summary>
    public Guid ParentId { get; internal set; }

    public bool IsChild => ParentId != Guid.Empty;

    /// <summary>The values a child style can override of its parent's.</summary>
    public enum Field { TextHeight }

    int m_field_overrides;

    /// <summary>Marks the value as this style's own, overriding its parent's.</summary>
    public void SetFieldOverride(Field field) => m_field_overrides |= 1 << (int)field;

    /// <summary>A copy under a new name, id and parent (not in a table).</summary>
    public DimensionStyle Duplicate(string newName, Guid newId, Guid newParentId)
    {
      var copy = Duplicate();
      copy.Name = newName ?? "";
      copy.Id = newId;
      copy.ParentId = newParentId;
      return copy;
    }

    public DimensionStyle Duplicate()
    {
      var copy = (DimensionStyle)MemberwiseClone();
      copy.Id = Guid.NewGuid();
      copy.Index = -1;
      copy.Table = null;
      copy.IsDeleted = false;
      return copy;
    }
  }
}
