// Stand-in for the host SDK's WPF view-model base: ShowDialog makes the named window class of the view-model's
// assembly, binds it to the view-model and shows it modally; OK and Cancel close it with their result.
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Rhino.Commands;
using RhinoWindows.Input;

namespace RhinoWindows.ViewModels
{
  public abstract class ViewModelBase : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    // Kept as object so that a view-model loads where WPF does not (Mono); only showing a window needs it.
    object m_window;

    /// <summary>The window showing this view-model; null while none is open.</summary>
    public Window Window
    {
      get { return (Window)m_window; }
      private set { m_window = value; }
    }

    public ICommand OK => new DelegateCommand(() => Close(true));

    public ICommand Cancel => new DelegateCommand(() => Close(false));

    void Close(bool result)
    {
      if (Window != null)
        Window.DialogResult = result;
    }

    public Result ShowDialog(string windowName) => ShowDialog(windowName, null);

    public Result ShowDialog(string windowName, Window owner)
    {
      var type = GetType().Assembly.GetTypes().First(t => t.Name == windowName && typeof(Window).IsAssignableFrom(t));
      Window = (Window)Activator.CreateInstance(type);
      try
      {
        Window.DataContext = this;
        Window.Owner = owner;
        return Window.ShowDialog() == true ? Result.Success : Result.Cancel;
      }
      finally
      {
        Window = null;
      }
    }

    protected void SetProperty<T>(T value, ref T field, string propertyName)
    {
      if (Equals(value, field))
        return;
      field = value;
      RaisePropertyChanged(propertyName);
    }

    protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected void RaisePropertyChanged<T>(Expression<Func<T>> property) => RaisePropertyChanged((property.Body as MemberExpression)?.Member.Name);
  }
}
