/*
 * Declares the handler type for BuildContextMenu and the interface through which view models offer
 * context-menu commands.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace HierarchyConverter.Wpf.Sample
{
    public delegate void BuildContextMenuEventHandler(object sender, BuildContextMenuEventArgs e);

    public interface IContextMenuProvider
    {
        IEnumerable<ICommand> ProvideCommands();
    }
}
