using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.Render;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  /// <summary>
  /// View model of the picture material section: the picture's file, its object transparency (percent) and colour-mask
  /// tolerance, and whether it uses a colour mask or its alpha channel, shows grey scale and is self-illuminated, read from
  /// the selected picture materials (null where they differ); a change is written to each of them.
  /// </summary>
  [Guid("E7A9C1D3-5B4F-4E8A-9C2D-4F6B8D0A2C77")]
  internal class RdkPictureMaterialViewModel : RdkSectionViewModel
  {
    /// <summary>The properties and the material parameters they stand for.</summary>
    static readonly (string Property, string Parameter)[] Parameters =
    {
      (nameof(FileName), "filename"), (nameof(ObjectTransparency), "transparency"), (nameof(Tolerance), "tolerance"),
      (nameof(ColorMask), "use-color-mask"), (nameof(AlphaChannel), "use-alpha-channel"), (nameof(GreyScale), "grayscale"),
      (nameof(SelfIlluminated), "self-illuminated"),
    };

    public RdkPictureMaterialViewModel()
    {
      m_type_id = ContentUuids.PictureMaterialType;
    }

    double m_objectTransparency;
    public double ObjectTransparency { get => m_objectTransparency; set => Set(ref m_objectTransparency, value); }

    string m_fileName;
    public string FileName { get => m_fileName; set => Set(ref m_fileName, value); }

    double? m_tolerance;
    public double? Tolerance { get => m_tolerance; set => Set(ref m_tolerance, value); }

    bool? m_colorMask;
    public bool? ColorMask { get => m_colorMask; set => Set(ref m_colorMask, value); }

    bool? m_alphaChannel;
    public bool? AlphaChannel { get => m_alphaChannel; set => Set(ref m_alphaChannel, value); }

    bool? m_greyScale;
    public bool? GreyScale { get => m_greyScale; set => Set(ref m_greyScale, value); }

    bool? m_selfIlluminated;
    public bool? SelfIlluminated { get => m_selfIlluminated; set => Set(ref m_selfIlluminated, value); }

    void Set<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string property = null)
    {
      if (Equals(field, value))
        return;
      field = value;
      OnPropertyChanged(property);
    }

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        FileName = GetValue<string>("filename");
        // Transparency is kept as 0 to 1 and shown in percent.
        ObjectTransparency = (GetValue<double>("transparency") ?? 0.0) * 100.0;
        Tolerance = GetValue<double>("tolerance");
        ColorMask = GetValue<bool>("use-color-mask");
        AlphaChannel = GetValue<bool>("use-alpha-channel");
        GreyScale = GetValue<bool>("grayscale");
        SelfIlluminated = GetValue<bool>("self-illuminated");
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }

    protected override void UpdateDataSource(string memberName)
    {
      var parameter = Parameters.FirstOrDefault(p => p.Property == memberName).Parameter;
      var value = memberName == nameof(ObjectTransparency) ? ObjectTransparency / 100.0 : GetType().GetProperty(memberName)?.GetValue(this);
      if (parameter == null || value == null)
        return;
      using (var it = ContentSelectionForSetParamsWriter.Iterator())
        for (var rc = it.First(); rc != null; rc = it.Next())
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter(parameter, value);
      Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
    }
  }
}
