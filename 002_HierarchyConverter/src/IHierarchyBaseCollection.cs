/*
 * Callbacks keyed by the NodeCollection they concern, covering item property changes, clearing,
 * insertion, removal and replacement; ReverseHierarchyConverter implements it and sets itself as
 * the BaseCollection of every NodeCollection it builds.
 */
using System.ComponentModel;

namespace HierarchyConverter
{
    internal interface IHierarchyBaseCollection<TItem>
    {
        void OnNodeCollectionItemChanged(NodeCollection<TItem> nodeCollection, TItem item, PropertyChangedEventArgs args);
        bool OnNodeCollectionClearItems(NodeCollection<TItem> nodeCollection);
        void OnNodeCollectionInsertItem(NodeCollection<TItem> nodeCollection, int index, TItem item);
        void OnNodeCollectionRemoveItem(NodeCollection<TItem> nodeCollection, int index, TItem oldItem);
        /// <summary>
        /// Receives both the replaced item and its successor at the same index.
        /// </summary>
        void OnNodeCollectionSetItem(NodeCollection<TItem> nodeCollection, int index, TItem oldItem, TItem item);
    }
}
