using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace SyreBex.Common.VirtualizingCollection.Interfaces
{
	/// <summary>
	/// This non-generic base lets code add, remove and clear items without knowing the element
	/// type, so items arrive as object.
	/// </summary>
	public interface IObservableCollection : ICollection, INotifyCollectionChanged
	{
		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <param name="item">The object to add to the collection.</param>
		/// <exception cref="NotSupportedException">The collection is read-only.</exception>
		void Add(object item);

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		/// <exception cref="NotSupportedException">The collection is read-only.</exception>
		void Clear();

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="item">The object to remove from the collection.</param>
        /// <exception cref="NotSupportedException">The collection is read-only.</exception>
        /// <returns>true if item was successfully removed from the collection; otherwise, false. </returns>
        bool Remove(object item);
	}

	/// <summary>
	/// Count and Remove(object) are redeclared with new. Otherwise a call through this interface is
	/// ambiguous between ICollection, ICollection&lt;T&gt; and IObservableCollection. One public
	/// member can satisfy all of them, or each can be implemented explicitly.
	/// </summary>
	public interface IObservableCollection<T> : INotifyCollectionChanged, ICollection<T>, IObservableCollection
	{

		/// <summary>
		/// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
		/// </summary>
		/// <returns>
		/// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
		/// </returns>
		new int Count { get; }

		/// <summary>
		/// Removes the first occurrence of a specific object from the collection.
		/// </summary>
		/// <param name="item">The object to remove from the collection.</param>
		/// <exception cref="NotSupportedException">The collection is read-only.</exception>
		/// <returns>true if item was successfully removed from the collection; otherwise, false. </returns>
		new bool Remove(object item);
	}
}
