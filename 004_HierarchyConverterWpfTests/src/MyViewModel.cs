/*
 * A test view model with an Id, a ParentId, a Title derived from both, and property change
 * notifications; Generate returns a fixed set of twelve items as an ObservableCollection. It
 * implements IHierarchyAware by forwarding SetChildren to a replaceable callback, so tests can see
 * which children and which sender a converter passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace HierarchyConverter.Wpf.Tests
{
    public class MyViewModel : IHierarchyAware, INotifyPropertyChanged
    {
        private int parentId;

        public int ParentId
        {
            get { return parentId; }
            set
            {
                if (parentId != value)
                {
                    parentId = value;
                    OnPropertyChanged("ParentId");
                    // Title is computed from Id and ParentId, so it is announced whenever either
                    // changes; without this, bindings to Title would show stale text.
                    OnPropertyChanged("Title");
                }
            }
        }

        private int id;
        public int Id
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    OnPropertyChanged("Id");
                    OnPropertyChanged("Title");
                }
            }
        }
        public string Title { get { return String.Format("Id: {0}, Parent: {1}", Id, ParentId); } }

        protected void OnPropertyChanged(string propertyName)
        {
            // Null or empty names are ignored, so this method never raises an all-properties
            // notification.
            if (String.IsNullOrEmpty(propertyName))
                return;

            // Copying the delegate to a local keeps the null check and the call on the same value,
            // even if the last subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static IList<MyViewModel> Generate()
        {
            // Items 1 and 2 have parent 0 and items 9 and 10 use -1, the two values the test
            // passes to the converter; item 4, for example, is the parent of 7, 8, 11 and 12.
            var r = new System.Collections.ObjectModel.ObservableCollection<MyViewModel>
                {
                    new MyViewModel {Id = 1, ParentId = 0},
                    new MyViewModel {Id = 2, ParentId = 0},
                    new MyViewModel {Id = 3, ParentId = 1},
                    new MyViewModel {Id = 4, ParentId = 1},
                    new MyViewModel {Id = 5, ParentId = 2},
                    new MyViewModel {Id = 6, ParentId = 2},
                    new MyViewModel {Id = 7, ParentId = 4},
                    new MyViewModel {Id = 8, ParentId = 4},
                    new MyViewModel {Id = 9, ParentId = -1},
                    new MyViewModel {Id = 10, ParentId = -1},
                    new MyViewModel {Id = 11, ParentId = 4},
                    new MyViewModel {Id = 12, ParentId = 4}
                };
            foreach (var myViewModel in r)
            {
                myViewModel.TimesPropertyChanged = 0;
            }

            return r;
        }

        public int wrongId;

        // Add fake property for testing
        public int WrongParentId { get; private set; }

        private Action<IEnumerable, object> onSetChildren;

        public Action<IEnumerable, object> OnSetChildren
        {
            get { return onSetChildren; }
            set { onSetChildren = value; }
        }

        #region Implementation of IHierarchyAware

        /// <summary>
        /// With no callback set, this call does nothing, so items the test does not hook stay
        /// silent.
        /// </summary>
        public void SetChildren(IEnumerable children, object converter)
        {
            if (OnSetChildren != null)
            {
                OnSetChildren(children, converter);
            }
        }

        private int timesPropertyChanged;
        public int TimesPropertyChanged { get => timesPropertyChanged; set => timesPropertyChanged = value; }


        #endregion
    }
}
