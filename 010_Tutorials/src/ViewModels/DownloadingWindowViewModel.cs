/*
 * Downloads one remote file for the downloading window and reports progress to it. StartDownload
 * writes into a .tmp file beside the target. The completion handler then either discards the
 * partial file and runs Cancel, or replaces the target with it and runs OK, so the target only
 * changes after a complete download. OnCancelDownload stops a running transfer, and the window
 * calls it when closing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Windows.Input;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using RhinoWindows.Input;
using RhinoWindows.ViewModels;

namespace Tutorials.ViewModels
{
  class DownloadingWindowViewModel : ViewModelBase
  {
    private ICommand m_canceldownload_command;

    public DownloadingWindowViewModel() { }

    public DownloadingWindowViewModel(string remoteUrl, string localCacheFile ) 
    {
      m_output_file = localCacheFile;
      m_remote_url = remoteUrl;
    }

    public ICommand CancelDowloadCommand
    {
      get { return m_canceldownload_command ?? (m_canceldownload_command = new DelegateCommand(OnCancelDownload)); }
    }

    internal void OnCancelDownload()
    {
      // Does nothing when no download is running, so closing the window after completion has no
      // effect here.
      if (m_web_client != null && m_web_client.IsBusy)
        m_web_client.CancelAsync(); 
    }

    private string TempFileName { get { return m_output_file + ".tmp"; } }

    private void DeleteTempFile()
    {
      try
      {
        if (File.Exists(TempFileName))
          File.Delete(TempFileName);
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    private readonly string m_remote_url;
    private readonly string m_output_file;
    private WebClient m_web_client;

    public void StartDownload()
    {
      // Clears a leftover .tmp file from an earlier run before a fresh one is written.
      DeleteTempFile();

      m_web_client = new WebClient();
      m_web_client.DownloadFileCompleted += WebClientDownloadFileCompleted;
      m_web_client.DownloadProgressChanged += WebClientDownloadProgressChanged;
      // Revalidate lets a cached copy be reused only after the server confirms it is current.
      m_web_client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);

      ProgressValue = 0;
      Uri remote_uri = new Uri(m_remote_url);
      WindowCaption = string.Format(Localization.LocalizeString("Downloading \"{0}\"", 2), Path.GetFileName(remote_uri.LocalPath));
      m_web_client.DownloadFileAsync(remote_uri, TempFileName);
    }

    private void WebClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
      ProgressValue = e.ProgressPercentage;
    }

    private void WebClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
      if (m_web_client != null)
      {
        m_web_client.Dispose();
        m_web_client = null;
      }

      // A missing temp file counts as a failure even when no error was raised.
      if( e.Cancelled || 
          e.Error != null || 
          ! File.Exists(TempFileName))
      {
        DeleteTempFile();
        // A user cancellation is not reported as an exception; only real errors are.
        if( !e.Cancelled && e.Error != null)
            HostUtils.ExceptionReport(e.Error);

        Cancel.Execute(null);
        return;
      }

      // File.Move throws when the destination exists, so an earlier copy of the file is removed
      // first.
      if( File.Exists(m_output_file))
        File.Delete(m_output_file);

      File.Move(TempFileName, m_output_file);

      OK.Execute(null);
    }

    private string m_window_caption=string.Empty;
    public string WindowCaption
    {
      get { return m_window_caption; }
      set { SetProperty(value, ref m_window_caption, "WindowCaption"); }
    }

    public string ProgressTextBlock
    {
      get { return string.Format(Localization.LocalizeString("Download {0}% completed", 3), ProgressValue); }
    }

    private int m_progress_value;
    public int ProgressValue
    {
      get { return m_progress_value; }
      // ProgressTextBlock is derived from this value, so its change is raised as well; at 42 it
      // reads "Download 42% completed".
      set { SetProperty(value, ref m_progress_value,"ProgressValue"); RaisePropertyChanged("ProgressTextBlock"); }
    }
  }
}
