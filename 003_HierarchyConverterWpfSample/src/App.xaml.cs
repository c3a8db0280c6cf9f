using System.Windows;

namespace HierarchyConverter.Wpf.Sample
{
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
