// Stand-in for the host SDK's WPF command: runs its action when enabled and its condition (if any) holds.
using System;
using System.Windows.Input;

namespace RhinoWindows.Input
{
  public class DelegateCommand : ICommand
  {
    readonly Action m_execute;
    readonly Func<bool> m_canExecute;
    bool m_enabled = true;

    public DelegateCommand(Action execute) : this(execute, null) { }

    public DelegateCommand(Action execute, Func<bool> canExecute)
    {
      m_execute = execute;
      m_canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public bool Enabled
    {
      get { return m_enabled; }
      set
      {
        m_enabled = value;
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public bool CanExecute(object parameter) => m_enabled && (m_canExecute == null || m_canExecute());

    public void Execute(object parameter)
    {
      if (CanExecute(parameter))
        m_execute();
    }
  }
}
