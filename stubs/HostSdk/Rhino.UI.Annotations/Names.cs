// Stand-in for the host SDK's annotation style names: the words the style pages show for each setting's values (the
// host's English), and the resolutions each length or angle format offers.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using S = Rhino.DocObjects.DimensionStyle;

namespace Rhino.UI.Annotations
{
  public static class Names
  {
    /// <summary>"SuppressLeadingZeros" → "Suppress leading zeros": an enum value's name as words.</summary>
    static string Words(object value) =>
      string.Concat(value.ToString().Select((c, i) => i > 0 && char.IsUpper(c) ? " " + char.ToLowerInvariant(c) : c.ToString()));

    static Dictionary<T, string> Described<T>() where T : struct, Enum =>
      Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToDictionary(v => v, v => Words(v));

    public static Dictionary<S.AngleDisplayFormat, string> AngularUnitDescriptions => Described<S.AngleDisplayFormat>();

    public static Dictionary<TextVerticalAlignment, string> LeaderAttachStyleDescriptions => Described<TextVerticalAlignment>();

    public static Dictionary<S.TextFit, string> ForceTextDescriptions => Described<S.TextFit>();

    public static Dictionary<S.ArrowFit, string> ForceArrowDescriptions => Described<S.ArrowFit>();

    public static Dictionary<S.LeaderContentAngleStyle, string> LeaderContentAlignmentDescriptions => Described<S.LeaderContentAngleStyle>();

    public static Dictionary<S.LeaderCurveStyle, string> LeaderCurveStyleDescriptions => Described<S.LeaderCurveStyle>();

    public static List<string> MaskTypes => new List<string> { "None", "Background color", "Mask color" };

    public static IEnumerable<DimensionLengthDisplayInfo> DimensionLengthDisplayInfos =>
      Enum.GetValues(typeof(S.LengthDisplay)).Cast<S.LengthDisplay>().Select(d => new DimensionLengthDisplayInfo(d.ToString(), Words(d)));

    /// <summary>Decimal places 0 to 8 as numbers ("1", "0.1", …), or the fractions of an inch for fractional formats.</summary>
    public static IEnumerable<string> GetLinearResolutions(S.LengthDisplay display) =>
      display == S.LengthDisplay.InchesFractional || display == S.LengthDisplay.FeetAndInches
        ? Enumerable.Range(0, 8).Select(i => i == 0 ? "1" : $"1/{1 << i}")
        : Enumerable.Range(0, 9).Select(i => i == 0 ? "1" : "0." + new string('0', i - 1) + "1");

    /// <summary>The zero suppressions a format allows: decimal ones leading and trailing zeros, feet and inches their zeros.</summary>
    public static Dictionary<S.ZeroSuppression, string> GetZeroSuppressionOptions(S.LengthDisplay display)
    {
      if (display == S.LengthDisplay.InchesFractional)
        return new Dictionary<S.ZeroSuppression, string> { { S.ZeroSuppression.None, "None" } };
      var options = display == S.LengthDisplay.FeetAndInches
        ? new[] { S.ZeroSuppression.None, S.ZeroSuppression.SuppressZeroFeet, S.ZeroSuppression.SuppressZeroInches, S.ZeroSuppression.SuppressZeroFeetAndZeroInches }
        : new[] { S.ZeroSuppression.None, S.ZeroSuppression.SuppressLeadingZeros, S.ZeroSuppression.SuppressTrailingZeros, S.ZeroSuppression.SuppressLeadingAndTrailingZeros };
      return options.ToDictionary(o => o, o => Words(o));
    }

    /// <summary>The resolutions of an angle format: decimal places for decimal degrees, radians and grads; the finest unit shown for degrees, minutes and seconds.</summary>
    public static IEnumerable<string> AngleResolutions(S.AngleDisplayFormat format) =>
      format == S.AngleDisplayFormat.DegMinSec ? new[] { "1°", "1'", "1\"" }
        : Enumerable.Range(0, 7).Select(i => i == 0 ? "1" : "0." + new string('0', i - 1) + "1");
  }
}
