/*
 * Serves as the base for view models whose SetProperty raises PropertyChanged only when a
 * property's value actually changes.
 */
using System.ComponentModel;

namespace HierarchyConverter.Wpf.Sample.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        protected void SetProperty<T>(string propertyName, ref T field, T value)
        {
            // object.Equals handles nulls and compares boxed values by value, so setting an equal
            // value raises nothing.
            if (!object.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)

            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
