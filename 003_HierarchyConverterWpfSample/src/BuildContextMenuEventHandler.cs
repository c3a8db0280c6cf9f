/*
 * Handler signature used when registering the BuildContextMenu routed event.
 */
namespace HierarchyConverter.Wpf.Sample
{
    public delegate void BuildContextMenuEventHandler(object sender, BuildContextMenuEventArgs e);
}
