/*
 * Contract for view models that offer commands to the context menu.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace HierarchyConverter.Wpf.Sample
{
    public interface IContextMenuProvider
    {
        IEnumerable<ICommand> ProvideCommands();
    }
}
