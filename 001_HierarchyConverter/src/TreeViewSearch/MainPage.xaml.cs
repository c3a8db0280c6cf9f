/*
 * Loads generated folders into the page's converter and searches their names by prefix, ignoring
 * case. skipCount selects which match to show. Typing resets it, Prev and Next move it, and each
 * change reruns SearchForItem, which finds the match's id path through the converter to expand and
 * select it in the tree.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TreeViewSearch;

namespace TreeViewSearch
{
    public partial class MainPage : UserControl
    {
        private FolderConverter hierarchy;
        private int skipCount;
        private String searchText;

        public MainPage()
        {
            InitializeComponent();

            // The converter is a page resource, so it can be looked up only after
            // InitializeComponent has run.
            hierarchy = Resources["folderHierarchyConverter"] as FolderConverter;
            hierarchy.ItemsSource=HierarchyConverter.Wpf.Sample.ViewModels.FolderViewModel.Generate();
        }

        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = sender as TextBox;
            skipCount = 0;
            searchText = box.Text;

            SearchForItem();
        }

        private void SearchForItem()
        {
            // Empty text returns early and leaves the previous result text and selection
            // unchanged.
            if (string.IsNullOrEmpty(searchText))
            {
                return;
            }

            searchText = searchText.ToLower();
            var source = hierarchy.ItemsSource.Where(item => item.Name.ToLower().StartsWith(searchText));
            // source is a deferred query, so it runs once for Count and again for Skip.
            var matchedItemsCount = source.Count();
            // Next stops at the last match, so Prev steps back from there at once.
            skipCount = Math.Min(skipCount, Math.Max(matchedItemsCount - 1, 0));
            // After the clamp, 3 matches with skipCount 5 become skipCount 2, which shows the
            // third match; 0 matches give skipCount 0 and a null item.
            var item = source.Skip(skipCount).FirstOrDefault();

            searchResults.Text = String.Format("Found {0} mathces, viewing {1}th.", matchedItemsCount, skipCount + 1);

            if (item != null)
            {
                // The converter's id path locates the tree item, and the same path expands its
                // ancestors before the item is selected.
                var path = hierarchy.GetItemIdPath(item);
                var treeViewItem = treeView.GetItemByPath(path);
                treeView.ExpandItemByPath(path);
                treeViewItem.IsSelected = true;
            }
        }

        private void OnPrevClick(object sender, RoutedEventArgs e)
        {
            // Prev never goes below the first match.
            skipCount = Math.Max(skipCount - 1, 0);
            SearchForItem();
        }

        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            ++skipCount;
            SearchForItem();
        }
    }
}
