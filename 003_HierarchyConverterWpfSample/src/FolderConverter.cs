/*
 * Sets up a ReverseHierarchyConverter for folder view models, using each folder's Id as its key
 * and ParentId as the link to its parent.
 */
using HierarchyConverter.Wpf.Sample.ViewModels;

namespace HierarchyConverter.Wpf.Sample
{
  public class FolderConverter : ReverseHierarchyConverter<FolderViewModel, int>
  {
    public FolderConverter()
    {
      Initialize(f => f.Id, f => f.ParentId, 0, -1);
    }
  }
}
