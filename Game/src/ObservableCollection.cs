/*
 * Wraps a List of value types and raises ListModified after changes. The indexer setter, Insert,
 * RemoveAt, Add, Remove, Clear and ReplaceList report through OnListModified, while reads pass
 * straight to the wrapped list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ObservableCollection<T> : IList<T>
	where T : struct
{
	private List<T> items = new List<T>();

	public ObservableCollection(List<T> initialList = null)
	{
		if (initialList != null)
		{
			// The passed list is kept, not copied, so changes made to it directly raise no event.
			items = initialList;
		}
	}

	public event Action ListModified;

	#region IList<T> implementation

	IEnumerator<T> IEnumerable<T>.GetEnumerator ()
	{
		return items.GetEnumerator();
	}

	public void ReplaceList(List<T> newList, bool suppressEvent = false)
	{
		var prevList = items;
		items = newList;

		// Compares references only, so passing the same list instance raises nothing even if its
		// contents changed.
		if (items != prevList && !suppressEvent)
		{
			OnListModified();
		}
	}

	private void OnListModified()
	{
		if (ListModified != null)
		{
			ListModified();
		}
	}

	#endregion

	#region IList implementation

	public T this[int index] {
		get {
			return items[index];
		}
		set {
			var prevValue = items[index];
			items[index] = value;

			// Setting an equal value raises no event.
			if (!items[index].Equals(prevValue))
			{
				OnListModified();
			}
		}
	}

	public void Insert (int index, T item)
	{
		items.Insert(index, item);
		OnListModified();
	}

	public void RemoveAt (int index)
	{
		items.RemoveAt(index);
		OnListModified();
	}

	#endregion

	#region ICollection implementation

	public void Add (T item)
	{
		items.Add(item);
		OnListModified();
	}

	public bool Remove (T item)
	{
		bool didChange = items.Remove(item);
		// The event is raised only when an element was actually removed.
		if (didChange)
		{
			OnListModified();
		}
		return didChange;
	}

	public void Clear ()
	{
		items.Clear();
		// The event is raised even when the list was already empty.
		OnListModified();
	}

	public bool IsReadOnly {
		get {
			return false;
		}
	}

	#endregion

	#region IEnumerator implementation

	public IEnumerator GetEnumerator ()
	{
		return items.GetEnumerator();
	}

	#endregion

	#region IList implementation

	public int IndexOf (T item)
	{
		return items.IndexOf(item);
	}

	#endregion

	#region ICollection implementation

	public bool Contains (T item)
	{
		return items.Contains(item);
	}

	public void CopyTo (T[] array, int arrayIndex)
	{
		items.CopyTo(array, arrayIndex);
	}

	public int Count {
		get {
			return items.Count;
		}
	}

	#endregion
}
