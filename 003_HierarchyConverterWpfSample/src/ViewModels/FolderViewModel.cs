using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace HierarchyConverter.Wpf.Sample.ViewModels
{
  public class FolderViewModel : ViewModelBase
  {
    /// <summary>
    /// A fixed seed builds the same tree on every run.
    /// </summary>
    private static Random generator = new Random(1231);
    private string name;
    private int id;
    private int parentId;

    public static IList<FolderViewModel> Generate()
    {
      var result = new ObservableCollection<FolderViewModel>();
      for (int i = 1; i < 100; i++)
      {
        // Next(i) yields 0..i-1, so a parent Id is always below the folder's own Id, and 0 makes
        // a root; for i = 3 it is 0, 1 or 2.
        result.Add(new FolderViewModel()
        {
          Name = string.Format("Folder {0}", i),
          Id = i,
          ParentId = generator.Next(i)
        });
      }

      // Up to nine more folders become roots with ParentId 0, since random picks may repeat.
      for (int i = 1; i < 10; i++)
        result[generator.Next(result.Count)].ParentId = 0;

      return result;
    }

    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        SetProperty("Name", ref name, value);
      }
    }

    public int Id
    {
      get
      {
        return id;
      }
      set
      {
        SetProperty("Id", ref id, value);
      }
    }

    public int ParentId
    {
      get
      {
        return parentId;
      }
      set
      {
        SetProperty("ParentId", ref parentId, value);
      }
    }
  }
}
