using System.Windows;
using HierarchyConverter.Wpf.Sample.ViewModels;

namespace HierarchyConverter.Wpf.Sample
{
  /// <summary>
  /// Interaction logic for Window1.xaml
  /// </summary>
  public partial class Window1 : Window
  {
    public Window1()
    {
      this.InitializeComponent();
      // The converter comes from the window's resources, so it can only be looked up after
      // InitializeComponent has run.
      var converter = this.Resources["folderHierarchyConverter"] as FolderConverter;
      converter.ItemsSource = FolderViewModel.Generate();
    }

    private void treeView_Opened(object sender, RoutedEventArgs e)
    {

    }

    private void treeView_Opened_1(object sender, RoutedEventArgs e)
    {
      // The menu is built from the element that was right-clicked, so the folder under the mouse
      // provides the commands.
      ContextMenuBuilder.OpenContextMenu((UIElement)e.OriginalSource);
    }
  }
}
