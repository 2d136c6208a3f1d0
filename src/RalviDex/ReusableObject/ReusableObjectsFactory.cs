using System.Collections.Generic;

namespace RalviDex.ReusableObject
{
	/// <summary>
	/// Pool of reusable objects keyed by kind: each kind has a queue of idle objects and a list of
	/// objects handed out. An object is in at most one of the two at a time.
	/// </summary>
	public class ReusableObjectsFactory<T>
	{
		#region Fields
		private ICreateReusableObject<T> _createReusableObject;
		private IDictionary<T, Queue<IReusableObject<T>>> _reusableObjectsPool = new Dictionary<T, Queue<IReusableObject<T>>>();
		private IDictionary<T, IList<IReusableObject<T>>> _liveObjects = new Dictionary<T, IList<IReusableObject<T>>>();
		#endregion

		#region Constructors
		public ReusableObjectsFactory(ICreateReusableObject<T> createReusableObject)
		{
			this._createReusableObject = createReusableObject;
		}
		#endregion

		#region Methods
		public void Create(T type)
		{
			if(!this._reusableObjectsPool.ContainsKey(type))
			{
				this._reusableObjectsPool[type] = new Queue<IReusableObject<T>>();
			}
			
			if(!this._liveObjects.ContainsKey(type))
			{
				this._liveObjects[type] = new List<IReusableObject<T>>();
			}

			// Both containers for the kind exist before this, so later lookups by this kind never
			// miss.
			this._reusableObjectsPool[type].Enqueue(this._createReusableObject.Create(type));
		}

		/**
		 * @return the number of objects of the given type that are currently in use.
		 */
		public int GetLiveNumberOfObjects(T type)
		{
			return GetLiveObjects(type).Count;
		}

		/**
		 * Get the list of objects of the given type that are currently in use.
		 * @return list of the live objects.
		 */
		public IList<IReusableObject<T>> GetLiveObjects(T type)
		{
			if(!this._liveObjects.ContainsKey(type))
			{
				this._liveObjects[type] = new List<IReusableObject<T>>();
			}

			return this._liveObjects[type];
		}

		/**
		 * Rise obtains an object from the pool (creating one if the pool is empty),
		 * stores it in the list of live objects and then returns it.
		 */
		public IReusableObject<T> RiseReusableObject(T type)
		{
			if(!this._reusableObjectsPool.ContainsKey(type) || this._reusableObjectsPool[type].Count == 0)
			{
				// Create also registers the live list, which the Add below relies on.
				Create(type);
			}

			IReusableObject<T> reusableObject = this._reusableObjectsPool[type].Dequeue();
			this._liveObjects[type].Add(reusableObject);
			return reusableObject;
		}

		/**
		 * Make sure the object falls back in the pool and is not live anymore
		 */
		public void DownReusableObject(IReusableObject<T> reusableObject)
		{
			// Throws if no object of this kind was ever created here, because both lookups index
			// the dictionaries directly.
			this._liveObjects[reusableObject.Type].Remove(reusableObject);
			this._reusableObjectsPool[reusableObject.Type].Enqueue(reusableObject);
		}

		/**
		 * Deactivate all live objects. 
		 * This means that all of them will be transferred from live back into the pool.
		 */
		public void DeactivateAll()
		{
			foreach(KeyValuePair<T, IList<IReusableObject<T>>> kv in _liveObjects)
			{
				while(GetLiveObjects(kv.Key).Count > 0)
				{
					// Each pass expects Deactivate to call back into DownReusableObject and remove
					// the object from this list. Otherwise this loop never ends.
					GetLiveObjects(kv.Key)[0].Deactivate();
				}
			}
		}

		/// <summary>
		/// Drains every queue, so the returned objects are no longer in the pool.
		/// </summary>
		public IList<IReusableObject<T>> GetNotUsedObjects()
		{
			IList<IReusableObject<T>> objects = new List<IReusableObject<T>>();
			foreach(KeyValuePair<T, Queue<IReusableObject<T>>> kv in _reusableObjectsPool)
			{
				while(kv.Value.Count > 0)
				{
					objects.Add(kv.Value.Dequeue());
				}
			}

			return objects;
		}
		#endregion
	}
}
