/*
 * Holds the plug-in count, progress value and progress text for a plug-in loading progress
 * display, and each setter passes its value through the base SetProperty.
 */
using System.Runtime.CompilerServices;
using Rhino.UI;

namespace Commands.ViewModels
{
  internal class LoadingPlugInSettingsViewModel : ViewModel
  {
    public LoadingPlugInSettingsViewModel()
    {
    }

    public int PlugInCount
    {
      get => m_count;
      set => SetProperty(value, ref m_count);
    }
    public int ProgressBarValue
    {
      get => m_progress_value;
      set => SetProperty(value, ref m_progress_value);
    }
    public string ProgressText
    {
      get => m_progress_text;
      set => SetProperty(value, ref m_progress_text);
    }

    #region members

    /// <summary>
    /// These are the starting values, shown as 5 of 10 with a generic label until they are set.
    /// </summary>
    private int m_count = 10;
    private int m_progress_value = 5;
    private string m_progress_text = "Loading plug-ins";

    #endregion
  }
}
