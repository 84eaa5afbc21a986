// Stand-in for the host SDK's view-model base: raises PropertyChanged for the property an expression names.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Rhino.UI
{
  public abstract class ViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>Sets the field and raises PropertyChanged when the value changes; true when it changed.</summary>
    protected bool SetProperty<T>(T value, ref T field, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      if (Equals(value, field))
        return false;
      field = value;
      RaisePropertyChanged(propertyName);
      return true;
    }

    protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
    {
      var name = (property.Body as MemberExpression)?.Member.Name;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
  }
}
