/*
 * Base for objects recycled through ObjectPool, keyed by the game object's name. AddSelfToPool
 * registers a factory that clones this object under a parent, initialises the clone and restores
 * its name. It also wires callbacks to OnLeavePool, OnEnterPool and destroy. Copies are fetched
 * and returned by that same name.
 */
using UnityEngine;

public abstract class PoolableItem : MonoBehaviour {
	
	public bool isEnabled { get; set; }

	public Segment parentSegment { get; set; }

	public virtual void OnLeavePool() {
		this.isEnabled = true;
	}

	public virtual void OnEnterPool() {
		this.isEnabled = false;
	}

	public abstract void Init();

	public void AddSelfToPool(GameObject parent, int capacity, int increment, bool expandable = true) {
		AddSelfToPool<PoolableItem>(parent, capacity, increment, expandable);
	}

	public void AddSelfToPool<T>(GameObject parent, int capacity, int increment, bool expandable = true) where T : PoolableItem {
		ObjectPool.Instance.PoolNewObject<T>(this.gameObject.name, () => {
			T copy = NGUITools.AddChild(parent, this.gameObject).GetComponent<T>();
			copy.Init();
			// Instantiate renames clones, so the name is restored to match the pool key that
			// GetCopyFromPool and ReturnCopyToPool use.
			copy.gameObject.name = this.gameObject.name;
			return copy;
		},
		(item) => {
			item.OnLeavePool();
		},
		(item) => {
			item.OnEnterPool();
		},
		(item) => {
			NGUITools.Destroy(item.gameObject);
		},
		capacity,
		increment,
		expandable);
	}

	public PoolableItem GetCopyFromPool() {
		return GetCopyFromPool<PoolableItem>();
	}

	public virtual T GetCopyFromPool<T>() where T : PoolableItem {
		return ObjectPool.Instance.GetObject<T>(this.gameObject.name);
	}

	public static void ReturnCopyToPool(PoolableItem copy) {
		ReturnCopyToPool<PoolableItem>(copy);
	}

	public static void ReturnCopyToPool<T>(T copy) where T : PoolableItem {
		// The pool is looked up by the copy's game object name.
		ObjectPool.Instance.ReturnObject<T>(copy.name, copy);
	}
}
