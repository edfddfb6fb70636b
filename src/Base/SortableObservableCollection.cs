/*
 * ObservableCollection that can reorder itself in place by a key selector. It moves items one at a
 * time, so bound views get Move notifications rather than a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorroRix.Base
{
    [Serializable]
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection() : base() { }
        public SortableObservableCollection(List<T> l) : base(l) { }
        public SortableObservableCollection(IEnumerable<T> l) : base(l) { }

        /// <summary>
        /// Appends the items in order, one Add (and change notification) each; null adds nothing.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null) return;
            foreach (var item in items) Add(item);
        }

        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            InternalSort(this.Items.OrderBy(keySelector));
        }

        public void SortDescending<TKey>(Func<T, TKey> keySelector)
        {
            InternalSort(this.Items.OrderByDescending(keySelector));
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            InternalSort(this.Items.OrderBy(keySelector, comparer));
        }

        /// <summary>
        /// The order is turned into a list first because OrderBy is lazy over Items, which Move
        /// changes. Each item is then moved from its current index to its sorted index. E.g.
        /// [c,a,b]: a moves 1→0 giving [a,c,b], b moves 2→1 giving [a,b,c], and c is already at 2.
        /// </summary>
        private void InternalSort(IEnumerable<T> sortedItems)
        {
            var sortedItemsList = sortedItems.ToList();

            foreach (var item in sortedItemsList)
            {
                Move(base.IndexOf(item), sortedItemsList.IndexOf(item));
            }
        }
    }
}
