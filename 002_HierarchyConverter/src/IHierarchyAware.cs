/*
 * Lets an implementer receive a children sequence plus the converter supplying it.
 */
using System.Collections;

namespace HierarchyConverter
{
    public interface IHierarchyAware
    {
        void SetChildren(IEnumerable children, object converter);
    }
}
