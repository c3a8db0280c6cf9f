/*
 * Callbacks through which a node collection reports each insert, removal, replacement, clear and
 * item property change to the collection that owns it.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;

namespace HierarchyConverter {
	internal interface IHierarchyBaseCollection<TItem> {
		void OnNodeCollectionItemChanged(NodeCollection<TItem> nodeCollection, TItem item, PropertyChangedEventArgs args);

		/// <summary>
		/// Returning false stops the node collection from clearing its own items.
		/// </summary>
		bool OnNodeCollectionClearItems(NodeCollection<TItem> nodeCollection);

		void OnNodeCollectionInsertItem(NodeCollection<TItem> nodeCollection, int index, TItem item);

		void OnNodeCollectionRemoveItem(NodeCollection<TItem> nodeCollection, int index, TItem oldItem);

		void OnNodeCollectionSetItem(NodeCollection<TItem> nodeCollection, int index, TItem oldItem, TItem item);

		Func<TItem, bool> Filter { get; }
	}
}
