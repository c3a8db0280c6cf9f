/*
 * Checks the folder sample end to end: FolderConverter gets FolderViewModel.Generate()'s folders,
 * and the test asserts ten roots with Ids 1 to 10, a total of 199 folders reachable from those
 * roots through Convert, and the id path of one search match.
 */
using HierarchyConverter.Wpf.Sample;
using HierarchyConverter.Wpf.Sample.ViewModels;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace HierarchyConverter.Wpf.Tests
{
    [TestClass]
    public class FolderSampleTests
    {
        [TestMethod]
        public void GeneratedFoldersAllHangFromTenRoots()
        {
            var converter = new FolderConverter();
            converter.ItemsSource = FolderViewModel.Generate();

            CollectionAssert.AreEqual(Enumerable.Range(1, 10).ToArray(), converter.RootItems.Select(f => f.Id).OrderBy(id => id).ToArray());
            // Any generated folder that no root reaches through Convert is missing from this
            // total.
            Assert.AreEqual(199, CountBranch(converter, converter.RootItems));

            // TreeViewSearch's 4th match for "se".
            var match = converter.ItemsSource.Where(f => f.Name.ToLower().StartsWith("se")).Skip(3).First();
            // The path lists ids from the root down, joined by backslashes: root 1, then folder
            // 18.
            Assert.AreEqual(@"1\18", converter.GetItemIdPath(match));
        }

        private static int CountBranch(FolderConverter converter, IEnumerable<FolderViewModel> folders)
        {
            // Each folder counts as 1 plus the size of its own branch, which is found by recursing
            // into the children that Convert returns for it.
            return folders.Sum(f => 1 + CountBranch(converter, (IEnumerable<FolderViewModel>)converter.Convert(f, typeof(IEnumerable), null, null)));
        }
    }
}
