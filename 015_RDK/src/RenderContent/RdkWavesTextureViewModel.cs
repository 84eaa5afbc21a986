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
  /// View model of the waves texture section: the wave type (0 linear, 1 radial), wave width and the two contrasts of
  /// the selected waves textures (null where they differ), each change written to every waves texture of the selection.
  /// </summary>
  [Guid("2F8E4B17-9C3A-4D5E-A6B1-3C7D9E0F1A22")]
  internal class RdkWavesTextureViewModel : RdkSectionViewModel
  {
    /// <summary>The view model's properties and the texture parameters they stand for, in the section's order.</summary>
    internal static readonly (string Property, string Parameter, string Label)[] Parameters =
    {
      ("WaveType", "wave-type", "Wave type"),
      ("WaveWidth", "wave-width", "Wave width"),
      ("Contrast1", "contrast-1", "Contrast 1"),
      ("Contrast2", "contrast-2", "Contrast 2"),
    };

    readonly Dictionary<string, double?> m_values = new Dictionary<string, double?>();

    public RdkWavesTextureViewModel()
    {
      m_type_id = ContentUuids.WavesTextureType;
    }

    public double? WaveType { get => Get(); set => Set(value); }
    public double? WaveWidth { get => Get(); set => Set(value); }
    public double? Contrast1 { get => Get(); set => Set(value); }
    public double? Contrast2 { get => Get(); set => Set(value); }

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
            rc.SetParameter(parameter, memberName == nameof(WaveType) ? (object)(int)value.Value : value.Value);
      Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
    }
  }
}
