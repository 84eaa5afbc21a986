using System;
using System.Runtime.InteropServices;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  /// <summary>
  /// View model of the two-colour texture section (any two-colour texture, so no type of its own): whether the selected
  /// textures swap their colours and super sample (null where they differ); a change is written to each of them.
  /// </summary>
  [Guid("C3E5A7B9-1D2F-4A6C-8E0B-2F4D6A8C0E66")]
  internal class RdkTwoColorViewModel : RdkSectionViewModel
  {
    bool? m_superSample;
    public bool? SuperSample
    {
      get => m_superSample;
      set
      {
        if (Equals(m_superSample, value))
          return;
        m_superSample = value;
        OnPropertyChanged();
      }
    }

    bool? m_swapColors;
    public bool? SwapColors
    {
      get => m_swapColors;
      set
      {
        if (Equals(m_swapColors, value))
          return;
        m_swapColors = value;
        OnPropertyChanged();
      }
    }

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        SwapColors = GetValue<bool>("swap-colors", false, "", false);
        SuperSample = GetValue<bool>("super-sample", false, "", false);
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }

    protected override void UpdateDataSource(string memberName)
    {
      var value = memberName == nameof(SwapColors) ? SwapColors : memberName == nameof(SuperSample) ? SuperSample : null;
      if (!value.HasValue)
        return;
      using (var it = ContentSelectionForSetParamsWriter.Iterator())
        for (var rc = it.First(); rc != null; rc = it.Next())
          rc.SetParameter(memberName == nameof(SwapColors) ? "swap-colors" : "super-sample", value.Value);
      Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
    }
  }
}
