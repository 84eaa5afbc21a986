using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rhino.Render;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  /// <summary>
  /// View model of the wood texture section: the grain thickness, radial and axial noise and the two blurs of the
  /// selected wood textures (null where they differ), each change written to every wood texture of the selection.
  /// </summary>
  [Guid("0B3A7C52-6E3D-4C1E-9B0E-5D5B2F6A8E11")]
  internal class RdkWoodTextureViewModel : RdkSectionViewModel
  {
    /// <summary>The view model's properties and the texture parameters they stand for, in the section's order.</summary>
    internal static readonly (string Property, string Parameter, string Label)[] Parameters =
    {
      ("GrainThickness", "grain-thickness", "Grain thickness"),
      ("RadialNoise", "radial-noise", "Radial noise"),
      ("AxialNoise", "axial-noise", "Axial noise"),
      ("Blur1", "blur-1", "Blur 1"),
      ("Blur2", "blur-2", "Blur 2"),
    };

    readonly Dictionary<string, double?> m_values = new Dictionary<string, double?>();

    public RdkWoodTextureViewModel()
    {
      m_type_id = ContentUuids.WoodTextureType;
    }

    public double? GrainThickness { get => Get(); set => Set(value); }
    public double? RadialNoise { get => Get(); set => Set(value); }
    public double? AxialNoise { get => Get(); set => Set(value); }
    public double? Blur1 { get => Get(); set => Set(value); }
    public double? Blur2 { get => Get(); set => Set(value); }

    internal double? Get([CallerMemberName] string property = null) => m_values.TryGetValue(property, out var value) ? value : null;

    /// <summary>A change of value raises PropertyChanged (and, while hooked, writes the parameter).</summary>
    internal void Set(double? value, [CallerMemberName] string property = null)
    {
      if (Get(property) == value)
        return;
      m_values[property] = value;
      OnPropertyChanged(property);
    }

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        foreach (var p in Parameters)
          Set((double?)GetValue<double>(p.Parameter), p.Property);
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
      var value = Get(memberName);
      if (parameter == null || !value.HasValue)
        return;
      using (var it = ContentSelectionForSetParamsWriter.Iterator())
        for (var rc = it.First(); rc != null; rc = it.Next())
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter(parameter, value.Value);
      Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
    }
  }
}
