/*
 * Observable list of child items under one parent id that reports each insert, removal,
 * replacement and clear to its owning collection and relays item property changes to it. Items
 * implementing INotifyPropertyChanged are subscribed while in the list. The owner is held weakly,
 * so this list does not keep it alive.
 */
using System;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace HierarchyConverter {
	internal class NodeCollection<TItem> : ObservableCollection<TItem> {
		WeakReference baseCollectionReference;

		internal NodeCollection(IHierarchyBaseCollection<TItem> baseCollection, object nodeParentId) {
			baseCollectionReference = new WeakReference(baseCollection);
			ParentId = nodeParentId;
		}

		object parentId;
		internal object ParentId {
			get { return parentId; }
			set { parentId = value; }
		}

		internal IHierarchyBaseCollection<TItem> BaseCollection {
			get { return baseCollectionReference.Target as IHierarchyBaseCollection<TItem>; }
		}


		protected override void ClearItems() {
			foreach (TItem item in this)
				StopTrackingItem(item);

			// Handlers are detached from every item first, so if the owner returns false the items
			// stay in the list but are no longer tracked.
			if (BaseCollection.OnNodeCollectionClearItems(this))
				base.ClearItems();  // do this *after* we're no longer tracking the items
		}

		protected override void InsertItem(int index, TItem item) {
			base.InsertItem(index, item);
			// The owner is notified after the item is already in the list, and tracking starts
			// only after that call returns.
			BaseCollection.OnNodeCollectionInsertItem(this, index, item);
			StartTrackingItem(item);
		}

		protected override void RemoveItem(int index) {
			TItem item = this[index];
			StopTrackingItem(item);
			base.RemoveItem(index);
			BaseCollection.OnNodeCollectionRemoveItem(this, index, item);
		}

		protected override void SetItem(int index, TItem item) {
			TItem oldItem = this[index];
			// The old item's handler is detached before the swap, and the new item is tracked only
			// after the owner has seen the replacement.
			StopTrackingItem(oldItem);
			base.SetItem(index, item);
			BaseCollection.OnNodeCollectionSetItem(this, index, oldItem, item);
			StartTrackingItem(item);
		}



		void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// Null once the base collection has been collected; the change then goes nowhere.
			IHierarchyBaseCollection<TItem> baseCollection = BaseCollection;
			if (baseCollection != null)
				baseCollection.OnNodeCollectionItemChanged(this, (TItem)sender, e);
		}

		void StopTrackingItem(TItem item) {
			INotifyPropertyChanged implementor = item as INotifyPropertyChanged;
			if (implementor != null)
				implementor.PropertyChanged -= OnItemPropertyChanged;
		}

		void StartTrackingItem(TItem item) {
			INotifyPropertyChanged implementor = item as INotifyPropertyChanged;
			if (implementor != null)
				implementor.PropertyChanged += OnItemPropertyChanged;
		}
	}
}
