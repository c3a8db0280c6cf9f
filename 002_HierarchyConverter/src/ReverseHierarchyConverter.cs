using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace HierarchyConverter
{
    /// <summary>
    /// This ReverseHierarchy converts a flat collection into a reverse hierarchical collection, i.e. instead of defining for each node
    /// its children, a flat listing can be converted into a list of root nodes with a children collection, containing their respective
    /// children, which can contain a children collection itself.
    /// </summary>
    /// <typeparam name="TItem">Node item type</typeparam>
    /// <typeparam name="TId">Node ID type</typeparam>
    public partial class ReverseHierarchyConverter<TItem, TId> : IValueConverter, INotifyPropertyChanged, IHierarchyBaseCollection<TItem>
    {
        //This is the original collection, provided as flat collection
        private IEnumerable<TItem> originalItemsSource;

        /// <summary>
        /// Function which returns the parent ID for a given item
        /// </summary>
        private Func<TItem, TId> getParentId;

        /// <summary>
        /// Function which sets the parent ID for a given item
        /// </summary>
        private Action<TItem, TId> setParentId;

        /// <summary>
        /// Function which returns the ID for a given item
        /// </summary>
        private Func<TItem, TId> getId;

        /// <summary>
        /// Set of children, ids as keys
        /// </summary>
        private Dictionary<TId, NodeCollection<TItem>> childrenById;

        /// <summary>
        /// Set of children, items as keys
        /// </summary>
        private Dictionary<TItem, NodeCollection<TItem>> childrenByItem;

        /// <summary>
        /// Holds the item whose change notifications are being suspended; it is reset to null
        /// before the change loop and set to the last source item in the finally block.
        /// </summary>
        private object suspendChangesOnItem;
        private bool suspendUnassign;
        private bool idChangeInProgress;

        /// <summary>
        /// Raised through NotifyPropertyChanged whenever one of the configuration properties below
        /// actually changes value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private string getParentIdFunctionString;
        private string getIdFunctionString;
        private TId undefinedId;
        private TId rootId;
        private bool initInProgress;

        /// <summary>
        /// Flattens every children collection in key order, so an item that sits in more than one
        /// collection is yielded once for each.
        /// </summary>
        private IEnumerable<TItem> allChildren
        {
            get
            {
                foreach (var children in childrenById.Values)
                    foreach (TItem item in children)
                        yield return item;
            }
        }

        /// <summary>
        /// Function which returns the parent ID for a given item
        /// </summary>
        public string GetParentIdFunction
        {
            get { return getParentIdFunctionString; }
            set
            {
                // An unchanged value returns early, so the delegate is not rebuilt and no
                // PropertyChanged event is raised.
                if (getParentIdFunctionString == value)
                    return;
                getParentIdFunctionString = value;
                // A null or empty string clears the delegate; Convert rejects only a null string,
                // so an empty one gets through validation and leaves getParentId null.
                if (string.IsNullOrEmpty(getParentIdFunctionString))
                    getParentId = null;
                else
                    getParentId = (Func<TItem, TId>)getParentIdFunctionString.StaticMethod(typeof(TItem), typeof(TId));
                NotifyPropertyChanged("GetParentIdFunction");
            }
        }

        /// <summary>
        /// Function which returns the ID for a given item
        /// </summary>
        public string GetIdFunction
        {
            get { return getIdFunctionString; }
            set
            {
                // An unchanged value returns early, so the delegate is not rebuilt and no event is
                // raised.
                if (getIdFunctionString == value)
                    return;
                getIdFunctionString = value;
                // A null or empty string clears getId, matching the rule for GetParentIdFunction.
                if (string.IsNullOrEmpty(getIdFunctionString))
                    getId = null;
                else
                    getId = (Func<TItem, TId>)getIdFunctionString.StaticMethod(typeof(TItem), typeof(TId));
                NotifyPropertyChanged("GetIdFunction");
            }
        }

        /// <summary>
        /// Value of undefined ID
        /// </summary>
        public TId UndefinedId
        {
            get { return undefinedId; }
            set
            {
                // The static Equals also copes with a null value of a reference TId.
                if (Equals(undefinedId, value))
                    return;
                undefinedId = value;
                NotifyPropertyChanged("UndefinedId");
            }
        }

        /// <summary>
        /// Value of the root node (where undefined ID is pointing to)
        /// </summary>
        public TId RootId
        {
            get { return rootId; }
            set
            {
                // The static Equals copes with null, as for UndefinedId.
                if (Equals(rootId, value))
                    return;
                rootId = value;
                NotifyPropertyChanged("RootId");
            }
        }


        /// <summary>
        /// sets the itemsSource of the ReverseHierarchyConverter
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if a parameter is null, where required</exception>
        /// <exception cref="ArgumentException">Thrown if getParentIdFunction or getIdFunction equal default(TId)</exception>
        /// <exception cref="InvalidOperationException">Thrown if a cycle is detected</exception>
        /// <param name="value">Original set of items as a flat collection</param>
        /// <returns>A reverse hierarchical collection.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Validate input
            if (value == null)
                throw new ArgumentNullException("value");
            if (getParentIdFunctionString == null)
                throw new ArgumentNullException("GetParentIdFunction");
            if (getParentIdFunctionString.Equals(default(TId)))
                throw new ArgumentException("getParentIdFunction cannot be default(TId)");
            if (getIdFunctionString == null)
                throw new ArgumentNullException("GetIdFunction");
            if (getIdFunctionString.Equals(default(TId)))
                throw new ArgumentException("getIdFunctionString cannot be default(TId)");
            // The previous source is unhooked, so only the current one reports its changes.
            if (originalItemsSource is INotifyCollectionChanged)
                ((INotifyCollectionChanged)originalItemsSource).CollectionChanged -= itemsSource_CollectionChanged;
            // A typed enumerable is used directly; a non-generic one is wrapped with Cast, which
            // throws during enumeration if an element is not a TItem.
            originalItemsSource = value as IEnumerable<TItem>;
            if (originalItemsSource == null)
            {
                var enumerable = value as IEnumerable;
                if (enumerable != null)
                    originalItemsSource = enumerable.Cast<TItem>();
            }
            //Initialize children collections
            childrenById = new Dictionary<TId, NodeCollection<TItem>>();
            // Both maps are rebuilt on every Convert call, so an earlier result keeps its own
            // collections and does not share them with the new one.
            childrenByItem = new Dictionary<TItem, NodeCollection<TItem>>();
            //Search for cycles in the set
            detectCycles(childrenById);
            //Create dictionaries
            initCollections();
            //Return the root node collection
            var start = childrenById.FirstOrDefault(i => i.Value.Parent == null);
            return start.Value;
        }

        /// <summary>
        /// Detects cycles in the hierarchy.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if list contains less than 1 item
        /// or if a cycle is detected.</exception>
        private void detectCycles
            (Dictionary<TId, NodeCollection<TItem>> childIds)
        {
            // An empty source, or one whose first element is null, is rejected before any grouping
            // work.
            if (originalItemsSource == null ||
                originalItemsSource.FirstOrDefault() == null)
                throw new InvalidOperationException("OriginalItemsSource must contain a valid item");
            // newChildIds records only the collections created in this pass, so a lookup never
            // picks up a collection left over from an earlier call.
            var newChildIds = new Dictionary<TId, NodeCollection<TItem>>();
            //Iterate all Parent Ids
            foreach (var grouping in originalItemsSource.GroupBy(getParentId))
            {

                NodeCollection<TItem> itemsWithThatParentId;
                // Each parent id gets one collection. Its Parent stays null unless the key equals
                // UndefinedId.
                if (!newChildIds.TryGetValue(grouping.Key, out itemsWithThatParentId))
                {
                    childIds[grouping.Key] = itemsWithThatParentId = new NodeCollection<TItem>();
                    itemsWithThatParentId.Parent = null;
                    itemsWithThatParentId.BaseCollection = this;
                    newChildIds[grouping.Key] = itemsWithThatParentId;
                }
                //Iterate the item collection for the current Parent ID
                foreach (var item in grouping)
                {

                    NodeCollection<TItem> itemsWithThatId;

                    TId value = getId(item);
                    // An item whose id equals its own parent id is a direct self-reference and is
                    // rejected at once.
                    if (value.Equals(grouping.Key))
                        throw new InvalidOperationException(String.Format("Detected a self reference with Id {0}, it is not a tree.", value));
                    // A placeholder collection is created for each item id, so later groups keyed
                    // by that id reuse it and its Parent becomes the item.
                    if (!newChildIds.TryGetValue(value, out itemsWithThatId))
                    {
                        childIds[value] = itemsWithThatId = new NodeCollection<TItem>();
                        itemsWithThatId.BaseCollection = this;
                        itemsWithThatId.Parent = item;
                        newChildIds[value] = itemsWithThatId;
                    }

                    if (grouping.Key.Equals(undefinedId))
                        itemsWithThatParentId.Parent = item;
                    itemsWithThatParentId.Add(item);
                    // A RootId that is already set means this id's collection was completed by an
                    // earlier group, which is reported as a cycle.
                    if (itemsWithThatId.RootId != null)
                        throw new InvalidOperationException(String.Format("Detected a cycle above id {0}.", value));
                }

                //complete
                if (itemsWithThatParentId.RootId != null)
                    continue;
                //Is a pure parent, complete it
                itemsWithThatParentId.RootId = grouping.Key;
                // Marks the children's collections with the same RootId, so a later group that
                // reaches them trips the cycle check above.
                foreach (var item in grouping)
                {
                    NodeCollection<TItem> itemsWithThatId = newChildIds[getId(item)];
                    itemsWithThatId.RootId = grouping.Key;
                }
            }

            // Any grouped item creates at least one entry, so this is reached only when grouping
            // yielded nothing.
            if (!newChildIds.Any())
                throw new InvalidOperationException("OriginalItemsSource must contain a valid item");

            //Complete the set
            completeHierarchySet(childIds[rootId], rootId, rootId);
        }

        /// <summary>
        /// Recursively completes the hierarchy set
        /// </summary>
        /// <param name="node">Current node in the set</param>
        /// <param name="rootId">Current id</param>
        /// <param name="parentId"></param>
        /// <exception cref="InvalidOperationException">Thrown if a cycle is detected</exception>
        private void completeHierarchySet(NodeCollection<TItem> node, TId rootId, TId parentId)
        {
            // A node that already carries a different RootId belongs to another branch, so it is
            // skipped; this stops the recursion from running round a loop.
            if (node.RootId != null && !node.RootId.Equals(rootId))
                return;
            node.RootId = rootId;
            foreach (var item in node)
            {
                TId value = getId(item);
                // The default TId is kept for the root level, so no item may use it as its own id.
                if (value.Equals(default(TId)))
                    throw new InvalidOperationException("Detected undefined Id 0, it is not allowed");
                NodeCollection<TItem> newNode;
                if (!childrenById.TryGetValue(value, out newNode))
                {
                    newNode = new NodeCollection<TItem>();
                    newNode.Parent = item;
                    newNode.Add(item);
                    newNode.RootId = rootId;
                    childrenById[value] = newNode;

                    newNode.BaseCollection = this;
                }
                else
                {
                    // An item already in the collection is not added twice.
                    if (!newNode.Contains(item)
                        && (!Equals(newNode.Parent, value) || newNode.RootId == null || !newNode.RootId.Equals(rootId)))
                        newNode.Add(item);
                    if (newNode.RootId != null && !newNode.RootId.Equals(rootId))
                        continue;
                    newNode.RootId = rootId;
                }
                // Recurses with the item's id as the new root id; the third argument is not read
                // by this method.
                completeHierarchySet(newNode, value, getParentId(item));
            }
        }

        /// <summary>
        /// Returns the children associated with a given ID
        /// </summary>
        /// <param name="id">Id whose children should be returned</param>
        /// <returns>Collection of children</returns>
        internal NodeCollection<TItem> GetChildren(TId id)
        {
            NodeCollection<TItem> children;
            // TryGetValue leaves the result null for an unknown id, so callers must handle null.
            childrenById.TryGetValue(id, out children);
            return children;
        }

        /// <summary>
        /// Returns the children associated with a given item
        /// </summary>
        /// <param name="item">Item whose children should be returned</param>
        /// <returns>Collection of children</returns>
        internal NodeCollection<TItem> GetChildren(TItem item)
        {
            NodeCollection<TItem> children;
            childrenByItem.TryGetValue(item, out children);
            return children;
        }

        /// <summary>
        /// Protected handler of all propertychanged handlers (view-model-notification)
        /// </summary>
        /// <param name="name">Name of the Property that is currently notifying a change</param>
        protected virtual void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Handler which is called when the item source has changed
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if Parameter is null</exception>
        /// <param name="args">EventArgs containing the parameters from the collection changed event (notify collection changed)</param>
        private void onItemSourceChanged(NotifyCollectionChangedEventArgs args)
        {
            //Validate parameters
            if (args == null)
                throw new ArgumentNullException("args");
            if (args.Action == NotifyCollectionChangedAction.Move)
                return;
            // Only changes in which every new item has a default parent id reach the root level;
            // any other change returns here.
            if (args.NewItems != null && args.NewItems.OfType<TItem>().Select(getParentId).Any(j => !j.Equals(default(TId))))
                return;
            //Initialize root children
            NodeCollection<TItem> rootChildren;
            // The root level is kept under the default TId key, which initCollections required to
            // exist.
            childrenById.TryGetValue(default(TId), out rootChildren);
            if (rootChildren == null)
                throw new ArgumentNullException("RootNodesSource");


            //Source item used for change initiation
            TItem sourceItem = default(TItem);
            //Just suspend for now
            suspendChangesOnItem = sourceItem;
            if (originalItemsSource != null)
                sourceItem = originalItemsSource.FirstOrDefault();
            suspendChangesOnItem = null;
            try
            {
                // Extended event arguments can chain further changes through Next, so a whole
                // batch is applied in a single pass.
                while (args != null)
                {
                    switch (args.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            // Each action checks the same parent-id rule again, because chained
                            // arguments are not covered by the check at the start.
                            if (args.NewItems.OfType<TItem>().Select(x => getParentId(x)).Any(j => !j.Equals(default(TId))))
                                break;
                            rootChildren.AddRange(args.NewItems.OfType<TItem>());
                            sourceItem = args.NewItems.OfType<TItem>().FirstOrDefault();
                            break;
                        case NotifyCollectionChangedAction.Remove:
                            if (args.OldItems.OfType<TItem>().Select(x => getParentId(x)).Any(j => !j.Equals(default(TId))))
                                break;
                            foreach (var item in args.OldItems.OfType<TItem>().ToList())
                            {
                                sourceItem = item;
                                rootChildren.Remove(item);
                            }
                            break;
                        case NotifyCollectionChangedAction.Replace:
                            if (args.OldItems.OfType<TItem>().Select(x => getParentId(x)).Any(j => !j.Equals(default(TId))))
                                break;
                            if (args.NewItems.OfType<TItem>().Select(x => getParentId(x)).Any(j => !j.Equals(default(TId))))
                                break;
                            foreach (var item in args.OldItems.OfType<TItem>().ToList())
                            {
                                sourceItem = item;
                                rootChildren.Remove(item);
                            }
                            rootChildren.AddRange(args.NewItems.OfType<TItem>());
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            // Reset refills the root level with only the source items whose
                            // parent id is the default one.
                            rootChildren.Clear();
                            rootChildren.AddRange(originalItemsSource.Where(x => Equals(getParentId(x), default(TId))));
                            break;
                    }
                    if (args is INotifyCollectionChangedEventArgsExtended)
                        args = ((INotifyCollectionChangedEventArgsExtended)args).Next;
                    else
                        args = null;
                }
            }
            finally
            {
                // Runs even if applying a change throws, so the suspended item always ends as the
                // last item touched.
                suspendChangesOnItem = sourceItem;
            }
        }

        /// <summary>
        /// Handler which is called when the children collections have been initialised.
        /// </summary>
        private void initCollections()
        {
            //There must be at least one undefined item (IDs of 0)
            NodeCollection<TItem> rootChildren;
            // A source with no item whose parent id equals default(TId) fails here, because the
            // root level is required.
            childrenById.TryGetValue(default(TId), out rootChildren);
            if (rootChildren == null)
                throw new NullReferenceException("childrenById");
            //Check whether bidirectional binding wants to be enabled
            if (!(originalItemsSource is INotifyCollectionChanged))
                return;
            //Hook for changes
            initInProgress = true;
            ((INotifyCollectionChanged)originalItemsSource).CollectionChanged += itemsSource_CollectionChanged;
        }
    }
}
