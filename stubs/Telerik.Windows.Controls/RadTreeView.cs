// Stand-in for Telerik's RadControls for WPF, which no package registry serves: it maps the
// Telerik XAML namespace to this assembly and holds only the members the WPF sample uses, built
// on WPF's own TreeView.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadTreeView : TreeView
    {
    }
}
