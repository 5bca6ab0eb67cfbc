using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// An implementation of the Object Pool design pattern which offers configurable initial and secondary pool sizes. Works well with <b>Reset()</b> functions to revert object to a fresh state.
/// </summary>
public class GameObjectPool<T> : IDisposable where T : MonoBehaviour, IResetable
{
	private List<T> used;
	private List<T> free;

	private T sourceObject;
	private Transform poolParent;
	private int PoolSize { get { return used.Count + free.Count; } }
	private int? maxPoolSize;

	/// <param name="sourceObject">The object whose parent all objects in the pool will be parented to.</param>
	/// <param name="initialPoolSize">The initial size of the pool</param>
	/// <param name="maxPoolSize">If the pool is wished to be bounded by a maximum size, specify it here.</param>
	public GameObjectPool(T sourceObject, int initialPoolSize, int? maxPoolSize = null)
	{
		used = new List<T>();
		free = new List<T>();

		this.sourceObject = sourceObject;
		this.maxPoolSize = maxPoolSize;
		poolParent = sourceObject.transform.parent;
		// The source object is pooled itself, counting as the first free slot.
		sourceObject.Reset();

		free.Add(sourceObject);

		// A max of 5 with an initial size of 8 is clamped to 5 objects, source included.
		if (maxPoolSize != null && initialPoolSize > maxPoolSize)
		{
			initialPoolSize = (int)maxPoolSize;
			Debug.LogWarning("You've specified a larger initial pool size than that the max size of the pool. Objects will only be created up to the pool size.");
		}

		// Runs initialPoolSize - 1 times because the source already fills one slot.
		for (int i = 0; i < initialPoolSize - 1; i++)
		{
			CreateNewPooledObject();
		}
	}
	/// <summary>
	/// Gets an available object from the <i>free</i> list, creating a new object if it's empty. Is set as <i>used</i> immedietly after calling.
	/// </summary>
	/// <returns><paramref name="default(T)"/> if the pool is full</returns>
	public T GetFree()
	{
		// The limit only matters once the free list is empty; reused objects never grow the pool.
		bool isPoolMaxReached = maxPoolSize != null && PoolSize == maxPoolSize;
		if (free.Count == 0)
		{
			if (isPoolMaxReached)
			{
				return default(T);
			}
			else
			{
				CreateNewPooledObject();
			}
		}

		// Takes from the front, which Recycle refills, so the most recently returned object is
		// handed out first.
		T obj = free[0];
		free.RemoveAt(0);
		used.Add(obj);

		return obj;
	}

	public void Recycle(ref T obj)
	{
		if (obj == null)
		{
			return;
		}

		// Objects not handed out by this pool are refused, so a pool never takes in another pool's
		// objects.
		int index = used.IndexOf(obj);
		if (index != -1)
		{
			if (obj.transform.parent != poolParent)
			{
				obj.transform.parent = poolParent;
			}
			// The object is reparented and reset before it becomes free again.
			obj.Reset();
			used.RemoveAt(index);
			free.Insert(0, obj);
			// Clears the caller's reference so the recycled object is not used by mistake.
			obj = default(T);
		}
		else
		{
			Debug.LogError("Attempting to recycle an object into a pool it's not being used by.");
		}
	}

	public void RecycleAll()
	{
		// Walks backwards so RemoveAt does not shift items still to be visited.
		for (int i = used.Count - 1; i >= 0; i--)
		{
			if (used[i].transform.parent != poolParent)
			{
				used[i].transform.parent = poolParent;
			}
			used[i].Reset();
			free.Add(used[i]);
			used.RemoveAt(i);
		}
	}

	/// <summary>
	/// Destroys all objects in this pool, excluding the source object.
	/// </summary>
	public void Dispose()
	{
		for (int i = used.Count - 1; i >= 0; i--)
		{
			// The source object is skipped because it belongs to the scene, not the pool.
			if (used[i] != sourceObject)
			{
				UnityEngine.Object.Destroy(used[i].gameObject);
			}
		}
		used.Clear();

		for (int i = free.Count - 1; i >= 0; i--)
		{
			if (free[i] != sourceObject)
			{
				UnityEngine.Object.Destroy(free[i].gameObject);
			}
		}
		free.Clear();

		// After Dispose the pool has no source, so it must not be used again.
		sourceObject.Reset();
		sourceObject = default(T);
		poolParent = null;
	}

	/// <summary>
	/// Adds a new object at the specified poolParent-defined location to the free list.
	/// </summary>
	private void CreateNewPooledObject()
	{
		// The copy is a clone of the source in its current state, then placed at the pool parent's
		// origin.
		T newPooledObject = (T)UnityEngine.Object.Instantiate(sourceObject);
		newPooledObject.transform.parent = poolParent;
		newPooledObject.transform.localPosition = Vector3.zero;
		newPooledObject.transform.localScale = Vector3.one;
		newPooledObject.transform.localRotation = Quaternion.identity;
		// The suffix is the pool size before adding, so the first clone made during construction
		// is named with 1.
		newPooledObject.name = $"{ sourceObject.name } { used.Count + free.Count }";
		newPooledObject.Reset();
		free.Add(newPooledObject);
	}
}
