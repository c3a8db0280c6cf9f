/*
 * Subclasses ReverseHierarchyConverter for MyViewModel with int keys and makes two base members
 * callable from tests as public methods: PublicInitialize passes its selectors and both parent-id
 * values unchanged to Initialize, and AnnouncePropertyChange raises a notification through
 * OnPropertyChanged.
 */
using System;
using System.Linq.Expressions;

namespace HierarchyConverter.Wpf.Tests
{
    public class WrongConverter : ReverseHierarchyConverter<MyViewModel, int>
    {
        public void PublicInitialize(Expression<Func<MyViewModel, int>> idSelector,
            Expression<Func<MyViewModel, int>> parentIdSelector, int rootItemParentIdValue,
            int unassignedItemParentId)
        {
            base.Initialize(idSelector, parentIdSelector, rootItemParentIdValue, unassignedItemParentId);
        }

        public void AnnouncePropertyChange(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }


    }
}
