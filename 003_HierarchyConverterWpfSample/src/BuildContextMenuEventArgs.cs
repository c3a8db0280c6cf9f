/*
 * Carries the BuildContextMenu routed event and collects each command offered along its route,
 * paired with the parameter its menu item will pass.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;

namespace HierarchyConverter.Wpf.Sample
{
    public class BuildContextMenuEventArgs : RoutedEventArgs
    {
        public BuildContextMenuEventArgs(object source)
            : base(ContextMenuBuilder.BuildContextMenu,source)
        {
            // Starts empty so handlers can add to it; keys are commands, so a command appears at
            // most once.
            CommandsAndParameters = new Dictionary<ICommand, object>();
        }

        private System.Collections.Generic.IDictionary<ICommand, object> commandsAndParameters;
        public System.Collections.Generic.IDictionary<ICommand, object> CommandsAndParameters
        {
            get { return commandsAndParameters; }
            set { commandsAndParameters = value; }
        }
    }
}
