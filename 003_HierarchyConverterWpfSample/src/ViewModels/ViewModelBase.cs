/*
 * Base for view models that raises PropertyChanged through SetProperty only when a field's value
 * really changes.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace HierarchyConverter.Wpf.Sample.ViewModels
{
  public class ViewModelBase : INotifyPropertyChanged
  {
    protected void SetProperty<T>(string propertyName, ref T field, T value)
    {
      // Object.Equals accepts null on either side, so assigning null over null raises nothing.
      if (!Object.Equals(field, value))
      {
        field = value;
        OnPropertyChanged(propertyName);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
