/*
 * Adds a RemoveAll extension for ObservableCollection that removes every item matching a predicate
 * and returns how many matched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreBex.Gallery.ViewModel
{
    public static class ExtensionMethods
    {
        public static int RemoveAll<T>(this ObservableCollection<T> coll, Func<T, bool> condition)
        {
            // Matches are copied to a list first, because removing items while Where is
            // enumerating the collection would invalidate the enumerator.
            var itemsToRemove = coll.Where(condition).ToList();

            foreach (var itemToRemove in itemsToRemove)
            {
                coll.Remove(itemToRemove);
            }

            return itemsToRemove.Count;
        }
    }
}
