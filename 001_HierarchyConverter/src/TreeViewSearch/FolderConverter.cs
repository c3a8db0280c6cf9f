/*
 * Configures folder hierarchy conversion by Id and ParentId, where 0 and -1 match the root value
 * and the Remove value that FolderViewModel uses.
 */
using HierarchyConverter;
using HierarchyConverter.Wpf.Sample.ViewModels;

namespace TreeViewSearch
{
    public class FolderConverter : ReverseHierarchyConverter<FolderViewModel, int>
    {
        public FolderConverter()
        {
            this.Initialize(f => f.Id, f => f.ParentId, 0, -1);
        }
    }
}
