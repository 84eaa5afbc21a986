// Stand-in for the host SDK's view-model base: raises PropertyChanged for the property an expression names.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Rhino.UI
{
  public abstract class ViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
    {
      var name = (property.Body as MemberExpression)?.Member.Name;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
  }
}
