// Stand-in for WPF's System.Windows.Data.IValueConverter, the one WPF type the library uses.
// WPF's assemblies cannot load on Linux, so the tests compile the library's sources against this.
using System;
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
