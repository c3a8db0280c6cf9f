/*
 * Builds a tree view over a flat list of items by grouping them into child collections keyed by
 * parent id, and keeps that grouping in step with the source in both directions. Changes to the
 * source list, to an item's id or parent id property, and edits made to the child collections all
 * arrive here and are applied to the other side. When a collection is edited, the compiled setter
 * writes the new parent id back into the item. Initialize must run, through the selector
 * constructor or a derived type, before ItemsSource or Convert are used. A filter swaps the parent
 * id selector so that hidden items sit in the unassigned collection while their properties stay
 * untouched. The flags suspendUnassign, suspendChangesOnItem and idChangeInProgress are shared
 * state that keep these reentrant callbacks from undoing one another.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Windows.Data;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.ComponentModel;

namespace HierarchyConverter
{
    /// <summary>
    /// Converts a collection of items into a hierarchical list type structure. 
    /// This converter uses two member property of type TId to define the hierarhcy. An Id property which uniquely identifies an item and a 
    /// Parent Id property which defines the parent item.
    /// </summary>
    /// <typeparam name="TItem">The type of items to convert, should implement INotifyPropertyChanged</typeparam>
    /// <typeparam name="TId">The type of property used as an id and parent Id property, should implement reliable comparison methods like IComparable or 
    /// IEquatable.</typeparam>
    public class ReverseHierarchyConverter<TItem, TId> : IValueConverter, INotifyPropertyChanged, IHierarchyBaseCollection<TItem>
    {
        // The children dictionary
        Dictionary<TId, NodeCollection<TItem>> childrenById = new Dictionary<TId, NodeCollection<TItem>>(128);

        // The reversed children dictionary by parent item
        Dictionary<TItem, NodeCollection<TItem>> childrenByItem = new Dictionary<TItem, NodeCollection<TItem>>(128);

        // The original items source.
        private IEnumerable<TItem> originalItemsSource;

        // The selector used to get the original parent id from and item.
        Func<TItem, TId> getOriginalParentId;

        // The selector used to get the parent id from an item.
        Func<TItem, TId> getParentId;

        // The setter used to set the parent id of an item.
        Action<TItem, TId> setParentId;

        // The selector used to get the id from an item.
        Func<TItem, TId> getId;

        // Used to suspend acting on item changes, for example when reparenting items.
        object suspendChangesOnItem;

        // Used to suspend acting on unassigned items, for example when the item is already removed from the list.
        bool suspendUnassign;

        // True when we are changing the id due to a parent id chage, used to prevent sending these property changes out. 
        bool idChangeInProgress;

        //  When not null, the Func used to filter items.
        private Func<TItem, bool> filter;

        // Used to determine if an item is filtered in or out (only valid when an item filter is active).
        private Dictionary<TItem, bool> filteredItems = new Dictionary<TItem, bool>();

        /// <summary>
        /// Leaves the converter uninitialized, so Initialize must be called before ItemsSource or
        /// Convert, or CheckIsInitialized throws.
        /// </summary>
        public ReverseHierarchyConverter()
        {
        }

        /// <summary>
        /// Validates both selectors and the two sentinel ids and compiles the accessors, so the
        /// instance is ready to use straight away.
        /// </summary>
        public ReverseHierarchyConverter(Expression<Func<TItem, TId>> idSelector, Expression<Func<TItem, TId>> parentIdSelector, TId rootItemParentIdValue, TId unassignedItemParentId)
        {
            Initialize(idSelector, parentIdSelector, rootItemParentIdValue, unassignedItemParentId);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creates the collection keyed by RootParentIdValue on first access, so a binding gets the
        /// same instance that root items are later added to.
        /// </summary>
        public IEnumerable<TItem> RootItems
        {
            get { return EnsureNodeCollection(RootParentIdValue); }
        }

        public string ParentIdPropertyName { get; private set; }

        public string IdPropertyName { get; private set; }

        public TId RootParentIdValue { get; private set; }

        public TId UnassignedParentIdValue { get; private set; }

        /// <summary>
        /// Setting this detaches the old source and drops every collection, then subscribes to the
        /// new source and regroups its items.
        /// </summary>
        public IEnumerable<TItem> ItemsSource
        {
            get { return originalItemsSource; }
            set
            {
                // This is a reference comparison, so assigning the same instance again does
                // nothing.
                if (originalItemsSource != value)
                {
                    // Throws before any state changes when the converter is not initialized.
                    CheckIsInitialized();
                    var oldValue = originalItemsSource;
                    originalItemsSource = value;
                    OnItemsSourceChanged(oldValue, value);
                    OnPropertyChanged("ItemsSource");
                }
            }
        }

        /// <summary>
        /// Items whose parent id equals UnassignedParentIdValue end up here. While filtering, the
        /// items filtered out also end up here.
        /// </summary>
        public IEnumerable<TItem> UnassignedItems
        {
            get { return EnsureNodeCollection(UnassignedParentIdValue); }
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Looks up the children by the parent's current id. For example, an item with id 3 gets
        /// the collection keyed by 3, which is created empty if no item has parent id 3 yet.
        /// </summary>
        public IEnumerable<TItem> GetChildrenForItem(TItem parent)
        {
            TId id = getId(parent);
            NodeCollection<TItem> children = EnsureNodeCollection(id);
            // The reverse map lets an Id property change on the parent re-key this same collection
            // in OnNodeCollectionItemChanged.
            childrenByItem[parent] = children;
            return children;
        }

        /// <summary>
        /// Yields items grouped by parent id in the dictionary's enumeration order, not in source
        /// order. Items that sit in no collection are not returned.
        /// </summary>
        public IEnumerable<TItem> GetOrderedItemsSource()
        {
            foreach (NodeCollection<TItem> children in childrenById.Values)
            {
                foreach (TItem item in children)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Uses a backslash as the separator. For example, item 7 with parent 3, where 3 has a
        /// parent id that matches no item, yields "3\7".
        /// </summary>
        public string GetItemIdPath(TItem item)
        {
            return GetItemIdPath(item, "\\");
        }

        public string GetItemIdPath(TItem item, string separator)
        {
            // The list starts with the item followed by its ancestors nearest first. Reversing it
            // puts the outermost ancestor first and the item last.
            var items = new List<TItem> { item };
            items.AddRange(GetAncestorsByItem(item));
            items.Reverse();
            return string.Join(separator, items.Select(i => getId(i).ToString()).ToArray());
        }

        /// <summary>
        /// Setting a different delegate regroups every collection, and setting null restores the
        /// unfiltered grouping.
        /// </summary>
        public Func<TItem, bool> Filter
        {
            get { return filter; }
            set
            {
                if (filter != value)
                {
                    filter = value;
                    OnFilterChanged(value);
                }
            }
        }

        public bool IsFiltering
        {
            get { return filter != null; }
        }

        /// <summary>
        /// Rebuilds the filtered membership and moves items between their real parent collections
        /// and the unassigned collection. It only moves items between collections and never writes
        /// parent ids back into them.
        /// </summary>
        private void OnFilterChanged(Func<TItem, bool> filter)
        {
            // The selector is swapped first, so the ancestor walk below and every later add see
            // the filtered parent ids.
            getParentId = filter == null ? getOriginalParentId : GetFilteredParentId;
            filteredItems.Clear();

            // Each unassigned item whose own parent id is not the unassigned value returns to its
            // real parent. The index steps back because the removal shifts the next item into slot
            // i.
            if (filter == null)
            {
                NodeCollection<TItem> unassigned = EnsureNodeCollection(UnassignedParentIdValue);
                for (int i = 0; i < unassigned.Count; i++)
                {
                    TItem item = unassigned[i];
                    if (!object.Equals(getOriginalParentId(item), UnassignedParentIdValue))
                    {
                        MoveItem(unassigned, item, getOriginalParentId(item));
                        i--;
                    }
                }
            }
            else
            {
                // Matches are marked true and their ancestors false, and a match is never
                // downgraded. GetAncestorsByItem is lazy: each ancestor is marked before the next
                // step, so GetFilteredParentId then reports that ancestor's real parent and the
                // walk can continue upward.
                foreach (TItem item in originalItemsSource.Where(filter))
                {
                    filteredItems[item] = true;
                    foreach (TItem ancestor in GetAncestorsByItem(item))
                    {
                        if (!filteredItems.ContainsKey(ancestor))
                        {
                            filteredItems[ancestor] = false;
                        }
                    }
                }

                // Make sure the unassigned collection exists before enumerating the collections.
                EnsureNodeCollection(UnassignedParentIdValue);

                // Moves into the unassigned collection only add to an existing entry, so the
                // dictionary keeps its keys while it is enumerated.
                foreach (NodeCollection<TItem> children in childrenById.Values)
                {
                    // An item in a normal collection that is neither a match nor an ancestor of
                    // one is moved to the unassigned collection.
                    if (!object.Equals(children.ParentId, UnassignedParentIdValue))
                    {
                        for (int i = 0; i < children.Count; i++)
                        {
                            TItem item = children[i];
                            if (!filteredItems.ContainsKey(item))
                            {
                                MoveItem(children, item, UnassignedParentIdValue);
                                i--;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < children.Count; i++)
                        {
                            TItem item = children[i];
                            // Kept items that have a real parent leave the unassigned collection.
                            // Items whose own parent id is the unassigned value stay there.
                            if (filteredItems.ContainsKey(item) && !object.Equals(getOriginalParentId(item), UnassignedParentIdValue))
                            {
                                MoveItem(children, item, getOriginalParentId(item));
                                i--;
                            }
                        }
                    }
                }
            }
        }

        // Moves an item to the collection of the given parent id without changing its parent id property.
        private void MoveItem(NodeCollection<TItem> children, TItem item, TId parentId)
        {
            // Keeps the removal callback from writing the unassigned id into the item. The finally
            // block resets the flag even if Remove throws.
            suspendUnassign = true;
            try
            {
                children.Remove(item);
            }
            finally
            {
                suspendUnassign = false;
            }
            // Makes AssignItem skip this item during the add, so its parent id property keeps its
            // original value while it sits in another collection.
            suspendChangesOnItem = item;
            EnsureNodeCollectionAndAdd(item, parentId);
            suspendChangesOnItem = null;
        }

        /// <summary>
        /// Walks upward lazily, nearest parent first, searching ItemsSource for an item whose id
        /// equals the current parent id. The walk stops at the first parent id that no item
        /// carries.
        /// </summary>
        private IEnumerable<TItem> GetAncestorsByItem(TItem item)
        {
            TItem current = item;
            while (current != null)
            {
                TId parentId = getParentId(current);
                // Uses getParentId, so while filtering, an item outside the filtered set reports
                // the unassigned id and yields no ancestors.
                TItem parent = ItemsSource.FirstOrDefault(i => getId(i).Equals(parentId));
                if (parent == null)
                {
                    yield break;
                }
                yield return parent;
                current = parent;
            }
        }

        /// <summary>
        /// For a TItem, returns its child collection, the same instance for the same id on every
        /// call. Any other value, including null, gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TItem)
            {
                CheckIsInitialized();
                IEnumerable<TItem> children = GetChildrenForItem((TItem)value);
                // Items that implement IHierarchyAware also receive their children and this
                // converter.
                IHierarchyAware hierarchyAware = value as IHierarchyAware;
                if (hierarchyAware != null)
                {
                    hierarchyAware.SetChildren(children, this);
                }
                return children;
            }
            return null;
        }

        /// <summary>
        /// Only one-way conversion is supported, so this always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("The ConvertBack method is not supported by the ReverseHierarchyConverter.");
        }

        /// <summary>
        /// Called when an item inside a node collection raises PropertyChanged. It handles the
        /// parent id and the Id property separately.
        /// </summary>
        void IHierarchyBaseCollection<TItem>.OnNodeCollectionItemChanged(NodeCollection<TItem> nodeCollection, TItem item, PropertyChangedEventArgs args)
        {
            string propertyName = args.PropertyName;
            // A parent id set on the item itself moves it. For example, a change from 3 to 5
            // removes it from collection 3 without writing the unassigned id and adds it to
            // collection 5, creating that collection if needed.
            if (string.Equals(propertyName, ParentIdPropertyName) && !idChangeInProgress)
            {
                suspendUnassign = true;
                try
                {
                    nodeCollection.Remove(item);
                }
                finally
                {
                    suspendUnassign = false;
                }
                EnsureNodeCollectionAndAdd(item, getParentId(item));
            }

            // Only items whose children were requested through GetChildrenForItem need re-keying.
            if (string.Equals(propertyName, IdPropertyName))
            {
                NodeCollection<TItem> children;
                if (childrenByItem.TryGetValue(item, out children))
                {
                    // The item already reports its new id, so the old key is found by searching
                    // for this collection instance.
                    TId oldId = childrenById.FirstOrDefault(pair => pair.Value == children).Key;
                    TId newId = getId(item);
                    childrenById.Remove(oldId);
                    children.ParentId = newId;
                    childrenById[newId] = children;
                    List<TItem> childItems = children.ToList();
                    // The child ParentId notifications come back through this method. The flag
                    // stops them from moving children that are already in the re-keyed collection.
                    // For example, an id change from 3 to 8 moves the collection from key 3 to key
                    // 8 and sets each child's ParentId to 8.
                    idChangeInProgress = true;
                    try
                    {
                        foreach (TItem child in childItems)
                        {
                            setParentId(child, newId);
                        }
                    }
                    finally
                    {
                        idChangeInProgress = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the unassigned collection returns false and moves nothing. Clearing any other
        /// collection returns true.
        /// </summary>
        bool IHierarchyBaseCollection<TItem>.OnNodeCollectionClearItems(NodeCollection<TItem> nodeCollection)
        {
            IList<TItem> unassigned = UnassignedItems as IList<TItem>;
            if (nodeCollection == unassigned)
            {
                return false;
            }

            // Outside a suspension, each cleared child gets the unassigned id and is added to the
            // unassigned collection, working from a copy of the children.
            if (!suspendUnassign)
            {
                foreach (TItem child in nodeCollection.ToList())
                {
                    UnassignItem(child);
                    unassigned.Add(child);
                }
            }
            return true;
        }

        /// <summary>
        /// Adding an item to a node collection also adds it to the source when the source is an
        /// IList that lacks it. The item then takes this collection's parent id, so adding to
        /// RootItems sets it to RootParentIdValue.
        /// </summary>
        void IHierarchyBaseCollection<TItem>.OnNodeCollectionInsertItem(NodeCollection<TItem> nodeCollection, int index, TItem item)
        {
            IList items = originalItemsSource as IList;
            if (items != null && !items.Contains(item))
            {
                items.Add(item);
            }
            AssignItem(item, (TId)nodeCollection.ParentId);
        }

        /// <summary>
        /// Writes the unassigned id into the removed item unless a suspension flag covers it.
        /// </summary>
        void IHierarchyBaseCollection<TItem>.OnNodeCollectionRemoveItem(NodeCollection<TItem> nodeCollection, int index, TItem oldItem)
        {
            UnassignItem(oldItem);
        }

        /// <summary>
        /// The replaced item is given the unassigned id and moved to the unassigned collection. The
        /// new item takes this collection's parent id.
        /// </summary>
        void IHierarchyBaseCollection<TItem>.OnNodeCollectionSetItem(NodeCollection<TItem> nodeCollection, int index, TItem oldItem, TItem item)
        {
            UnassignItem(oldItem);
            (UnassignedItems as IList).Add(oldItem);
            AssignItem(item, (TId)nodeCollection.ParentId);
        }

        protected void Initialize(Expression<Func<TItem, TId>> idSelector, Expression<Func<TItem, TId>> parentIdSelector, TId rootItemParentIdValue, TId unassignedItemParentIdValue)
        {
            // A second call is ignored, so the first selectors and sentinel ids stay in effect.
            if (IsInitialized)
            {
                return;
            }

            // The root and unassigned ids key two separate collections, so they must differ.
            if (object.Equals(rootItemParentIdValue, unassignedItemParentIdValue))
            {
                throw new ArgumentException("The rootItemParentIdValue and unassignedItemParenId values should not be equal");
            }
            if (idSelector == null)
            {
                throw new ArgumentNullException("idSelector");
            }
            if (parentIdSelector == null)
            {
                throw new ArgumentNullException("parentIdSelector");
            }

            UnassignedParentIdValue = unassignedItemParentIdValue;
            RootParentIdValue = rootItemParentIdValue;
            GenerateCompiledHelperMethods(idSelector, parentIdSelector);
            // This is set last, so any exception above leaves the converter uninitialized.
            IsInitialized = true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Compiles a delegate that calls the property's public setter directly.
        /// CheckSelectorAndRetrieveProperty has already confirmed that the setter exists.
        /// </summary>
        private static Action<TItem, TId> GenerateSetMethod(PropertyInfo property)
        {
            ParameterExpression item = Expression.Parameter(typeof(TItem), "item");
            ParameterExpression value = Expression.Parameter(typeof(TId), "value");
            MethodCallExpression call = Expression.Call(item, property.GetSetMethod(), value);
            return Expression.Lambda<Action<TItem, TId>>(call, item, value).Compile();
        }

        /// <summary>
        /// Accepts only item =&gt; item.Property on a property with a public setter. This applies
        /// to the id selector too, even though only the parent id setter is ever compiled.
        /// </summary>
        private static PropertyInfo CheckSelectorAndRetrieveProperty(Expression<Func<TItem, TId>> selector)
        {
            // Any other body, such as a conversion like item => (int)item.Value, is not a
            // MemberExpression and is rejected.
            MemberExpression memberExpression = selector.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("Selectors should be given in the form item => item.Property.");
            }

            PropertyInfo property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("Only properties can be selected by the selectors.");
            }

            if (property.GetSetMethod() == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The {0} property does not have a public setter.", property.Name));
            }
            return property;
        }

        /// <summary>
        /// Members of the filtered set keep their real parent id, and every other item reports the
        /// unassigned id, which places it in the unassigned collection.
        /// </summary>
        private TId GetFilteredParentId(TItem item)
        {
            if (filteredItems.ContainsKey(item))
            {
                return getOriginalParentId(item);
            }
            return UnassignedParentIdValue;
        }

        /// <summary>
        /// Gets or creates the collection for an id. Each new collection is given this converter
        /// and the id it represents.
        /// </summary>
        private NodeCollection<TItem> EnsureNodeCollection(TId id)
        {
            NodeCollection<TItem> children;
            if (!childrenById.TryGetValue(id, out children))
            {
                childrenById[id] = children = new NodeCollection<TItem>(this, id);
            }
            return children;
        }

        private void CheckIsInitialized()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("The HierarchyConverter must be initialized before it is used.");
            }
        }

        /// <summary>
        /// The old source is detached before the new one is attached. Both property notifications
        /// follow because the collections were dropped and new instances are created.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable<TItem> oldValue, IEnumerable<TItem> newValue)
        {
            if (oldValue != null)
            {
                OnItemsSourceCleared(oldValue);
            }
            if (newValue != null)
            {
                OnItemsSourceAssigned(newValue);
            }
            OnPropertyChanged("RootItems");
            OnPropertyChanged("UnassignedItems");
        }

        /// <summary>
        /// Both selectors are validated before anything is compiled, so an invalid pair leaves
        /// every accessor unset.
        /// </summary>
        private void GenerateCompiledHelperMethods(Expression<Func<TItem, TId>> idSelector, Expression<Func<TItem, TId>> parentIdSelector)
        {
            PropertyInfo idProperty = CheckSelectorAndRetrieveProperty(idSelector);
            PropertyInfo parentIdProperty = CheckSelectorAndRetrieveProperty(parentIdSelector);
            getId = idSelector.Compile();
            getParentId = parentIdSelector.Compile();
            // Keeps the unfiltered selector so that Filter can swap getParentId and later restore
            // it.
            getOriginalParentId = getParentId;
            setParentId = GenerateSetMethod(parentIdProperty);
            ParentIdPropertyName = parentIdProperty.Name;
            IdPropertyName = idProperty.Name;
        }

        /// <summary>
        /// Adds each source item, in source order, to the collection of its current parent id.
        /// </summary>
        private void CreateAllCollections()
        {
            foreach (TItem item in originalItemsSource)
            {
                TId parentId = getParentId(item);
                EnsureNodeCollectionAndAdd(item, parentId);
            }
        }

        /// <summary>
        /// Duplicate-safe: an item that is already present is not added a second time.
        /// </summary>
        private void EnsureNodeCollectionAndAdd(TItem item, TId id)
        {
            NodeCollection<TItem> children;
            if (!childrenById.TryGetValue(id, out children))
            {
                childrenById[id] = children = new NodeCollection<TItem>(this, id);
            }
            if (!children.Contains(item))
            {
                children.Add(item);
            }
        }

        private void ClearAllCollections()
        {
            // Every collection is cleared, with unassign suspended so items keep their parent id
            // values and are no longer tracked, and then every collection is dropped.
            suspendUnassign = true;
            try
            {
                foreach (NodeCollection<TItem> children in childrenById.Values.ToList())
                {
                    children.Clear();
                }
            }
            finally
            {
                suspendUnassign = false;
            }
            // Bound views keep the old, now empty instances until they read RootItems or
            // UnassignedItems again.
            childrenById.Clear();
            childrenByItem.Clear();
        }

        /// <summary>
        /// Only sources that implement INotifyCollectionChanged are tracked after this. Any other
        /// source is read just once here.
        /// </summary>
        private void OnItemsSourceAssigned(IEnumerable newValue)
        {
            INotifyCollectionChanged notifyCollection = newValue as INotifyCollectionChanged;
            if (notifyCollection != null)
            {
                notifyCollection.CollectionChanged += OnItemsSourceCollectionChanged;
            }
            CreateAllCollections();
        }

        private void OnItemsSourceCleared(IEnumerable oldValue)
        {
            INotifyCollectionChanged notifyCollection = oldValue as INotifyCollectionChanged;
            if (notifyCollection != null)
            {
                notifyCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
            }
            ClearAllCollections();
        }

        /// <summary>
        /// Only the first item of NewItems or OldItems is handled for each change.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Debug.Assert(sender == originalItemsSource, "This method should only eb called for chnages in the original items collection.");
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                OnItemsChangedItemAdd((TItem)e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                OnItemsChangedItemRemove((TItem)e.OldItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // A replace adds the new item before removing the old one.
                OnItemsChangedItemAdd((TItem)e.NewItems[0]);
                OnItemsChangedItemRemove((TItem)e.OldItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset rebuilds every collection from the current contents of the source, and
                // bound views are told to read the new root and unassigned collections.
                ClearAllCollections();
                CreateAllCollections();
                OnPropertyChanged("RootItems");
                OnPropertyChanged("UnassignedItems");
            }
        }

        /// <summary>
        /// Finds the item through its current parent id and does nothing if that collection is
        /// missing.
        /// </summary>
        private void OnItemsChangedItemRemove(TItem item)
        {
            TId parentId = getParentId(item);
            // While the source list drives the change, AssignItem and UnassignItem are suppressed
            // for this item, so its parent id is not written back.
            suspendChangesOnItem = item;
            NodeCollection<TItem> children;
            if (childrenById.TryGetValue(parentId, out children))
            {
                children.Remove(item);
            }
            suspendChangesOnItem = null;
        }

        /// <summary>
        /// Places the added item by its own parent id. The suspension stops AssignItem from writing
        /// that same value back.
        /// </summary>
        private void OnItemsChangedItemAdd(TItem item)
        {
            TId parentId = getParentId(item);
            suspendChangesOnItem = item;
            EnsureNodeCollectionAndAdd(item, parentId);
            suspendChangesOnItem = null;
        }

        /// <summary>
        /// Writes the parent id unless the item is the one being moved by the source or by
        /// MoveItem.
        /// </summary>
        private void AssignItem(TItem item, TId id)
        {
            if (!object.Equals(item, suspendChangesOnItem))
            {
                setParentId(item, id);
            }
        }

        /// <summary>
        /// Writes the unassigned id unless removals are suspended or this item is the one being
        /// moved.
        /// </summary>
        private void UnassignItem(TItem item)
        {
            if (!suspendUnassign && !object.Equals(item, suspendChangesOnItem))
            {
                setParentId(item, UnassignedParentIdValue);
            }
        }
    }
}
