/*
 * Checks that converting an item through a ReverseHierarchyConverter reports children to that item
 * exactly once, with the converter as sender. The test builds the converter from Id and ParentId
 * selectors, assigns generated items as ItemsSource, hooks a counting callback on the first item,
 * then calls Convert.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace HierarchyConverter.Wpf.Tests
{
    [TestClass]
    public class IHierarchyAwareTests
    {
        [TestMethod]
       public void ChildrenAreSetForItem()
        {

            var converter = new ReverseHierarchyConverter<MyViewModel, int>(m => m.Id, m => m.ParentId, 0, -1);

            var source = MyViewModel.Generate();
            converter.ItemsSource = source;
            var item = source.First();
            
            // The callback is hooked after ItemsSource is assigned, so only calls made during
            // Convert are counted.
            int called = 0;
            item.OnSetChildren = (items, sender) =>
                {
                    Assert.AreEqual(sender, converter);
                    called++;
                };

            converter.Convert(item, typeof (IEnumerable), null, null);

            Assert.AreEqual(1, called);
        }
    }
}
