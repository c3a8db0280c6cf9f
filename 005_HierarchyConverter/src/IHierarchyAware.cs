/*
 * Lets an object receive its child items along with a converter object.
 */
using System.Linq.Expressions;
using System.Collections;

namespace HierarchyConverter {
	public interface IHierarchyAware {
		void SetChildren(IEnumerable children, object converter);
	}
}
