/*
 * Exercises ReverseHierarchyConverter over MyViewModel.Generate()'s items, keyed by Id and
 * ParentId. CreateConverter gives every test a fresh source and converter, so edits made in one
 * test never reach another. The helpers read children through Convert and compare sorted ids. The
 * tests cover the initial tree, how the tree follows Id, ParentId and source-list changes, edits
 * made through child collections, filtering, id paths, and refused misuse.
 */
using HierarchyConverter.Wpf.Sample;
using HierarchyConverter.Wpf.Sample.ViewModels;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace HierarchyConverter.Wpf.Tests
{
    [TestClass]
    public class ReverseHierarchyConverterTests
    {
        private IList<MyViewModel> source;
        private ReverseHierarchyConverter<MyViewModel, int> converter;

        [TestInitialize]
        public void CreateConverter()
        {
            source = MyViewModel.Generate();
            // The fourth argument, -1, is the ParentId written into items that are moved out of a
            // child collection. Passing the same value for the last two arguments is refused.
            converter = new ReverseHierarchyConverter<MyViewModel, int>(m => m.Id, m => m.ParentId, 0, -1);
            converter.ItemsSource = source;
        }

        private MyViewModel Item(int id)
        {
            // Single throws when no item or more than one item has this id, so after item 4 is
            // renamed it can only be found as 40.
            return source.Single(m => m.Id == id);
        }

        private IList<MyViewModel> Children(int id)
        {
            // The cast to IList lets tests add to and clear a child collection directly.
            return (IList<MyViewModel>)converter.Convert(Item(id), typeof(IEnumerable), null, null);
        }

        private static int[] Ids(IEnumerable<MyViewModel> items)
        {
            // The ids are sorted so asserts compare membership, whatever order the converter
            // keeps.
            return items.Select(m => m.Id).OrderBy(id => id).ToArray();
        }

        [TestMethod]
        public void ItemsSourceBuildsRootsChildrenAndUnassigned()
        {
            CollectionAssert.AreEqual(new[] { 1, 2 }, Ids(converter.RootItems));
            CollectionAssert.AreEqual(new[] { 7, 8, 11, 12 }, Ids(Children(4)));
            CollectionAssert.AreEqual(new[] { 9, 10 }, Ids(converter.UnassignedItems));
        }

        [TestMethod]
        public void ParentIdAndIdChangesKeepTheTreeInStep()
        {
            // Only the item is changed here, yet item 7 moves from 4's children to 2's, so the
            // converter follows the item's own changes.
            Item(7).ParentId = 2;
            CollectionAssert.AreEqual(new[] { 8, 11, 12 }, Ids(Children(4)));
            CollectionAssert.AreEqual(new[] { 5, 6, 7 }, Ids(Children(2)));

            // These children are captured before the rename so the same objects can be checked
            // afterwards.
            var children = Children(4);
            Item(4).Id = 40;
            CollectionAssert.AreEqual(new[] { 8, 11, 12 }, Ids(Children(40)));
            // Renaming 4 to 40 rewrites each child's ParentId to 40.
            Assert.IsTrue(children.All(m => m.ParentId == 40));

            // A change without a name stands for all properties.
            var folder = new RefreshedFolder();
            var folders = new FolderConverter { ItemsSource = new[] { folder } };
            // Refresh raises PropertyChanged with a null name, and the folder must still be a root
            // afterwards.
            folder.Refresh();
            CollectionAssert.Contains(folders.RootItems.ToList(), folder);

            // An item outlives the converter that tracked it.
            var orphan = ItemOfADroppedConverter();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The test passes if this change throws nothing once the converter is unreferenced and
            // a collection has run.
            orphan.ParentId = 2;
        }

        private class RefreshedFolder : FolderViewModel
        {
            public void Refresh()
            {
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// NoInlining confines the converter to this frame, so the caller holds no reference to it
        /// when GC.Collect runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MyViewModel ItemOfADroppedConverter()
        {
            var item = new MyViewModel { Id = 1 };
            new ReverseHierarchyConverter<MyViewModel, int>(m => m.Id, m => m.ParentId, 0, -1).ItemsSource = new[] { item };
            return item;
        }

        [TestMethod]
        public void SourceListChangesReachTheTree()
        {
            var item = new MyViewModel { Id = 13, ParentId = 3 };
            // Adding to the source makes 13 a child of 3, which had no children before.
            source.Add(item);
            CollectionAssert.AreEqual(new[] { 13 }, Ids(Children(3)));

            var removed = Item(7);
            source.Remove(removed);
            CollectionAssert.AreEqual(new[] { 8, 11, 12 }, Ids(Children(4)));
            // Removing an item from the source leaves its ParentId at 4, unlike clearing a child
            // collection, which writes -1.
            Assert.AreEqual(4, removed.ParentId);

            var changed = new List<string>();
            converter.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            source.Clear();
            // AreEquivalent requires exactly one notification for RootItems and one for
            // UnassignedItems, and no others.
            CollectionAssert.AreEquivalent(new[] { "RootItems", "UnassignedItems" }, changed);
        }

        [TestMethod]
        public void EditsThroughChildrenCollectionsReachItemsAndSource()
        {
            var item = new MyViewModel { Id = 13 };
            // Adding through 3's children sets the item's ParentId to 3 and also appends the item
            // to the source.
            Children(3).Add(item);
            Assert.AreEqual(3, item.ParentId);
            Assert.IsTrue(source.Contains(item));
            CollectionAssert.AreEqual(new[] { 13 }, Ids(Children(3)));
            CollectionAssert.AreEqual(new[] { 1, 2 }, Ids(converter.RootItems));

            Children(4).Clear();
            // Items 7, 8, 11 and 12 join 9 and 10, and each cleared item gets ParentId -1.
            CollectionAssert.AreEqual(new[] { 7, 8, 9, 10, 11, 12 }, Ids(converter.UnassignedItems));
            Assert.AreEqual(-1, Item(7).ParentId);
        }

        [TestMethod]
        public void FilterParksOtherItemsAndNullRestoresThem()
        {
            // Only 7 matches, but its ancestors 4 and 1 stay in the tree to keep a path to it, and
            // every other item goes to UnassignedItems.
            converter.Filter = m => m.Id == 7;
            CollectionAssert.AreEqual(new[] { 1 }, Ids(converter.RootItems));
            CollectionAssert.AreEqual(new[] { 4 }, Ids(Children(1)));
            CollectionAssert.AreEqual(new[] { 7 }, Ids(Children(4)));
            CollectionAssert.AreEqual(new[] { 2, 3, 5, 6, 8, 9, 10, 11, 12 }, Ids(converter.UnassignedItems));
            // Filtered-out items keep their ParentId, as 8 still shows 4.
            Assert.AreEqual(4, Item(8).ParentId);

            // Clearing the filter restores the tree from Generate.
            converter.Filter = null;
            CollectionAssert.AreEqual(new[] { 1, 2 }, Ids(converter.RootItems));
            CollectionAssert.AreEqual(new[] { 7, 8, 11, 12 }, Ids(Children(4)));
            CollectionAssert.AreEqual(new[] { 9, 10 }, Ids(converter.UnassignedItems));
        }

        [TestMethod]
        public void GetItemIdPathReadsFromTheTop()
        {
            Assert.AreEqual(@"1\4\7", converter.GetItemIdPath(Item(7)));
        }

        [TestMethod]
        public void MisuseIsRefused()
        {
            // Equal values for the last two arguments are refused.
            Assert.ThrowsExactly<ArgumentException>(() => new WrongConverter().PublicInitialize(m => m.Id, m => m.ParentId, 0, 0));
            Assert.ThrowsExactly<ArgumentException>(() => new WrongConverter().PublicInitialize(m => m.Id, m => m.wrongId, 0, -1));
            Assert.ThrowsExactly<ArgumentException>(() => new WrongConverter().PublicInitialize(m => m.Id, m => m.WrongParentId, 0, -1));
            // A WrongConverter that was never given its selectors refuses an ItemsSource.
            Assert.ThrowsExactly<InvalidOperationException>(() => new WrongConverter().ItemsSource = source);
            Assert.ThrowsExactly<NotSupportedException>(() => converter.ConvertBack(source, typeof(MyViewModel), null, null));
            // Convert returns null for a value that is not an item.
            Assert.IsNull(converter.Convert("not an item", typeof(IEnumerable), null, null));
        }
    }
}
