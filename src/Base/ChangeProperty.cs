/*
 * Base of the observable DAO classes: SetProperty stores a value and raises PropertyChanged for
 * the calling property, but only when the value really changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace XamarinDatalayerPCL.Base
{
  public class ChangeProperty : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
      {
        return false;
      }
      field = value;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      return true;
    }
  }
}
