/*
 * Observable list of sibling items that also carries a weak reference and an untyped root id.
 */
using System;
using System.Collections.ObjectModel;

namespace HierarchyConverter
{
    internal partial class NodeCollection<TItem> : ObservableCollection<TItem>
    {
        private WeakReference baseCollectionReference;
        private object rootId;
    }
}
