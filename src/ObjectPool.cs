/*
 * Keeps named pools of reusable objects behind one lazily created shared instance. Each name maps
 * to a Pool<T> stored as object, so GetObject and ReturnObject must use the same T that
 * PoolNewObject used. A pool is filled to capacity with createFunction when it is made. Pop hands
 * out the top item after resetFunction, Push runs returnFunction and stacks it, and Clear runs
 * destroyFunction on every item still stored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool
{
	private static ObjectPool _instance;

	private Dictionary<string,object> mObjectPools;
	private ObjectPool()
	{
		this.mObjectPools = new Dictionary<string, object>();
	}
	
	public static ObjectPool Instance
	{
		get{
			if( _instance == null )
				_instance = new ObjectPool();

			return _instance;
		}
	}
	
	public void PoolNewObject<T>(string name, Func<T> createFunction, Action<T> resetFunction = null, Action<T> returnFunction = null, Action<T> destroyFunction = null, int capacity = 5, int increment = 1, bool allowGrowth = false) where T:class
	{
		// A name already in use is ignored, so the first pool and its settings stay.
		if( this.mObjectPools.ContainsKey(name) )
		{
			return;
		}

		this.mObjectPools[name] = new Pool<T>(createFunction, resetFunction, returnFunction, destroyFunction, capacity, increment, allowGrowth);
	}
	
	public T GetObject<T>(string name) where T:class
	{
		if( this.mObjectPools.ContainsKey(name) )
		{
			// as yields null when T differs from the pooled type, and the call then returns null
			// just as for an unknown name.
			var pool = (this.mObjectPools[name] as Pool<T>);
			if( pool != null )
			{
				return pool.Pop();
			}
		}

		return null;
	}
	
	public void ReturnObject<T>(string name, T item) where T:class
	{
		if( this.mObjectPools.ContainsKey(name) )
		{
			// An item for an unknown name or a mismatched type is dropped without any callback.
			var pool = (this.mObjectPools[name] as Pool<T>);
			if( pool != null )
				pool.Push(item);
		}
	}
	
	public void ClearPool(string name)
	{
		if( this.mObjectPools.ContainsKey(name) )
		{
			// Reflection reaches Clear without knowing T; only objects currently in the pool get
			// destroyFunction, not ones handed out.
			var method = this.mObjectPools[name].GetType().GetMethod("Clear");
			method.Invoke(this.mObjectPools[name], null);
			
			this.mObjectPools.Remove(name);
		}
	}
	
	public void ClearAllPools()
	{
		foreach(KeyValuePair<string, object> item in this.mObjectPools)
		{
			var method = item.Value.GetType().GetMethod("Clear");
			method.Invoke(item.Value, null);
		}
		
		this.mObjectPools.Clear();
	}
	
	private class Pool<T> where T:class
	{
		private Func<T> createFunction;
		private Action<T> resetFunction;
		private Action<T> returnFunction;
		private Action<T> destroyFunction;
		private Stack<T> pool;
		
		private int capacity;
		private int increment;
		
		private bool allowGrowth;
		
		public Pool(Func<T> createFunction, Action<T> resetFunction, Action<T> returnFunction, Action<T> destroyFunction, int capacity, int increment, bool allowGrowth)
		{
			this.createFunction = createFunction;
			this.resetFunction = resetFunction;
			this.returnFunction = returnFunction;
			this.destroyFunction = destroyFunction;
			
			this.capacity = capacity;
			this.increment = increment;
			
			this.allowGrowth = allowGrowth;
			
			this.InitializePool();
		}
		
		private void InitializePool()
		{
			this.pool = new Stack<T>(this.capacity);
			this.AddNewObjectsToPool(this.capacity);
		}

		private void AddNewObjectsToPool(int count)
		{
			for(int i = 0; i < count; i++)
			{
				var item = this.createFunction();
				this.pool.Push(item);

				// Fresh items also get returnFunction, so every stored item is in the returned
				// state.
				if( this.returnFunction != null )
					this.returnFunction(item);
			}
		}
		
		public T Pop()
		{
			if( this.pool.Count == 0 )
			{
				// Growth adds increment new items and raises capacity with them, so Push's size
				// limit rises too.
				if( this.allowGrowth )
				{
					this.AddNewObjectsToPool(this.increment);
					this.capacity += this.increment;
				}
				else
				{
					return null;
				}
			}

			var item = this.pool.Pop();
			if( this.resetFunction != null )
				this.resetFunction(item);

			return item;
		}
		
		public void Push(T item)
		{
			if( item == null )
			{
				Debug.LogError ("Attempted to add a null value to the Object Pool");
				throw new ArgumentNullException();
			}

			// capacity caps the stack; at the cap with growth off the item is discarded with no
			// callback. With growth, increment - 1 new items plus the returned one are added;
			// increment 3 adds two fresh items and raises capacity by 3.
			if( this.pool.Count == this.capacity )
			{
				if( this.allowGrowth )
				{
					if( this.returnFunction != null )
						this.returnFunction(item);
					
					this.AddNewObjectsToPool(this.increment - 1);
					this.pool.Push(item);
					this.capacity += this.increment;
				}
			}
			else
			{
				if( this.returnFunction != null )
					this.returnFunction(item);

				this.pool.Push(item);
			}
		}
		
		public void Clear()
		{
			while( this.pool.Count > 0 )
			{
				var item = this.pool.Pop();
				if( this.destroyFunction != null )
					this.destroyFunction(item);
			}

			this.pool = null;
		}
	}
}
