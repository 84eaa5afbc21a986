/*
 * Connects the downloading window to its view model: loading the window starts the download, and
 * closing it cancels any transfer still running.
 */
using System.ComponentModel;
using System.Windows;
using Tutorials.ViewModels;

namespace Tutorials.Windows
{
  public partial class DownloadingWindow
  {
    public DownloadingWindow()
    {
      InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      var vm = DataContext as DownloadingWindowViewModel;
      vm?.StartDownload();
    }

    private void DownloadingWindow_OnClosing(object sender, CancelEventArgs e)
    {
      var vm = DataContext as DownloadingWindowViewModel;
      vm?.OnCancelDownload();
    }
  }
}
