/*
 * Code-behind for the tutorials window. It localizes the title and buttons, starts loading topics
 * when the window is shown, and forwards tree selection and double-clicks to
 * TutorialsWindowViewModel.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Tutorials.ViewModels;
using Rhino.UI;
using Localization = Rhino.UI.Localization;

namespace Tutorials.Windows
{
  public partial class TutorialsWindow
  {
    public TutorialsWindow()
    {
      InitializeComponent();
      Title = Localization.LocalizeString("Tutorials", 7);
      OkButton.Content = Localization.LocalizeString("OK", 9);
      CancelButton.Content = Localization.LocalizeString("Cancel", 10);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      var vm = DataContext as TutorialsWindowViewModel;
      if (vm != null)
        vm.PopulateTopics();
    }

    private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      var vm = DataContext as TutorialsWindowViewModel;
      if (vm == null)
        return;

      // Selecting a topic node rather than an item gives null, which disables opening.
      vm.SelectedItem = e.NewValue as ItemViewModel;
    }

    private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      var vm = DataContext as TutorialsWindowViewModel;
      if( vm == null )
        return;
      
      // A double-click opens the selection only when the command allows it, so a topic, or an item
      // without a file name, is ignored.
      if( vm.OpenFileCommand.CanExecute(null) )
        vm.OpenFileCommand.Execute(null);
    }
  }
}
