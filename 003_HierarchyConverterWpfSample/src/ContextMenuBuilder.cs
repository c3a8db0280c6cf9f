/*
 * Builds a context menu by bubbling a routed event up from the clicked element and letting each
 * control whose DataContext implements IContextMenuProvider add commands. OpenContextMenu raises
 * the event, then turns each gathered command and provider into a MenuItem. The command serves as
 * both the header and the Command, and the provider becomes the CommandParameter. The menu opens
 * at the mouse position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HierarchyConverter.Wpf.Sample
{
    public class ContextMenuBuilder
    {

        static ContextMenuBuilder()
        {
            // Register an attached event
            BuildContextMenu = EventManager.RegisterRoutedEvent("BuildContextMenu", RoutingStrategy.Bubble, typeof(BuildContextMenuEventHandler), typeof(ContextMenuBuilder));
            // Every Control gets this handler, also for handled events, so each element on the
            // bubble path whose DataContext is a provider adds its commands.
            EventManager.RegisterClassHandler(typeof(Control), ContextMenuBuilder.BuildContextMenu, new BuildContextMenuEventHandler(OnControlBuildContextMenu), true);
        }
        
        public static RoutedEvent BuildContextMenu;
        private static void OnControlBuildContextMenu(object sender, BuildContextMenuEventArgs e)
        {
            var control = sender as Control;
            var provider = control.DataContext as IContextMenuProvider;

            if (provider != null)
            {
                foreach (var command in provider.ProvideCommands())
                {
                    // The first provider on the bubble path wins. If the clicked item's view model
                    // and its parent's view model both offer command C, C keeps the item's view
                    // model as its parameter.
                    if (!e.CommandsAndParameters.ContainsKey(command))
                        e.CommandsAndParameters[command] = provider;
                }
                // Marks the event handled; the class handler above still runs on parents, since
                // it is registered with handledEventsToo.
                e.Handled = true;
            }
        }

        internal static void OpenContextMenu(UIElement sourceUIElement)
        {
            var contextMenu = new ContextMenu
            {
                PlacementTarget = sourceUIElement,
                Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint
            };
            var routedEventArgs = new BuildContextMenuEventArgs(sourceUIElement);
            sourceUIElement.RaiseEvent(routedEventArgs);

            foreach (var commandAndParameter in routedEventArgs.CommandsAndParameters)
            {
                // A missing resource key gives null here, which leaves the default header
                // rendering.
                var headerTemplate = Application.Current.Resources["AppContextMenuItemTemplate"] as DataTemplate;

                var menuItem = new MenuItem();
                contextMenu.Items.Add(menuItem);
                menuItem.Header = commandAndParameter.Key;
                menuItem.CommandParameter = commandAndParameter.Value;
                menuItem.Command = commandAndParameter.Key;
                menuItem.HeaderTemplate = headerTemplate;
            }
            contextMenu.IsOpen = true;
            // Queued on the dispatcher, so the requery runs after the menu has been opened.
            contextMenu.Dispatcher.BeginInvoke(new Action(() =>
            {
                CommandManager.InvalidateRequerySuggested();
            }));
        }
    }
}
