/*
 * Builds a RadContextMenu from commands gathered along the element tree. A static constructor
 * registers a bubbling BuildContextMenu routed event and a class handler for every Control.
 * OpenContextMenu clears the menu, raises the event from the source element, and turns the
 * command-to-parameter map that handlers fill in into menu items. A control adds commands only
 * when its DataContext implements IContextMenuProvider.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace HierarchyConverter.Wpf.Sample
{
    public class ContextMenuBuilder
    {
        /// <summary>
        /// Set by the static constructor, which the language runs before this field is first read,
        /// including when BuildContextMenuEventArgs passes it to its base.
        /// </summary>
        public static Telerik.Windows.RoutedEvent BuildContextMenu;

        static ContextMenuBuilder()
        {
            BuildContextMenu = EventManager.RegisterRoutedEvent("BuildContextMenu", RoutingStrategy.Bubble,
                                                                typeof (BuildContextMenuEventHandler),
                                                                typeof (ContextMenuBuilder));
            // The class handler makes every Control on the route a candidate as the event bubbles
            // up from the source element.
            EventManager.RegisterClassHandler(typeof(Control), BuildContextMenu, new BuildContextMenuEventHandler(OnControlBuildContextMenu));
        }

        static void OnControlBuildContextMenu(object sender, BuildContextMenuEventArgs e)
        {
            Control control = sender as Control;
            // The DataContext serves both as the command source and, below, as the parameter
            // stored for each command.
            IContextMenuProvider provider = control.DataContext as IContextMenuProvider;
            if (provider != null)
            {
                foreach (var command in provider.ProvideCommands())
                {
                    // ContainsKey keeps the first provider recorded for a command, so a handler
                    // reached later cannot replace it.
                    if (!e.CommandsAndParameters.ContainsKey(command))
                    {
                        e.CommandsAndParameters[command] = provider;
                    }
                }

                // Set only when a provider was found; a control without one leaves the event
                // unhandled, so it goes on bubbling to its ancestors.
                e.Handled = true;
            }
        }

        internal static void OpenContextMenu(RadContextMenu contextMenu, UIElement sourceUIElement, Point p)
        {
            contextMenu.Placement = PlacementMode.Relative;
            // A zero-size rectangle at p, with Relative placement, anchors the menu at that point.
            contextMenu.PlacementRectangle = new Rect(p, new Size());
            // Clearing first drops the items left from the previous opening.
            contextMenu.Items.Clear();
            BuildContextMenuEventArgs buildContextMenuEventArgs = new BuildContextMenuEventArgs(sourceUIElement);
            sourceUIElement.RaiseEvent(buildContextMenuEventArgs);


            DataTemplate template= Application.Current.Resources["AppContextMenuItemTemplate"] as DataTemplate;

            foreach (KeyValuePair<ICommand, object> keyValuePair in buildContextMenuEventArgs.CommandsAndParameters)
            {
                RadMenuItem menuItem = new RadMenuItem();
                menuItem.Header = keyValuePair.Key;
                // The provider becomes the parameter, and DelegateCommand<T> runs only when that
                // parameter is a T.
                menuItem.CommandParameter = keyValuePair.Value;
                menuItem.Command = keyValuePair.Key;
                menuItem.HeaderTemplate = template;
                contextMenu.Items.Add(menuItem);
            }

            // An empty map leaves the menu closed.
            contextMenu.IsOpen = contextMenu.HasItems;
        }
    }

    public class BuildContextMenuEventArgs : RadRoutedEventArgs
    {
        public BuildContextMenuEventArgs(object source) : base(ContextMenuBuilder.BuildContextMenu, source)
        {
            // Starts empty, and handlers fill it while the event is routed.
            CommandsAndParameters = new Dictionary<ICommand, object>();
        }

        public IDictionary<ICommand, object> CommandsAndParameters { get; set; }
    }
}
