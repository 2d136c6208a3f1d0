using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RalviDex
{
	/// <summary>
	/// List of key and value pairs kept in key order. Unlike the framework's sorted list, equal keys
	/// are allowed: a new entry goes after the entries whose keys equal its own.
	/// </summary>
	public class SortedList<TKey, TValue>
	{
		#region Fields
		private readonly IComparer<TKey> _comparer = Comparer<TKey>.Default;
		private readonly List<TKey> _keys = new List<TKey>();
		private readonly List<TValue> _values = new List<TValue>();
		private readonly ReadOnlyCollection<TValue> _readOnlyValues;
		#endregion

		#region Constructors
		public SortedList()
		{
			this._readOnlyValues = this._values.AsReadOnly();
		}
		#endregion

		#region Properties
		public int Count
		{
			get { return this._keys.Count; }
		}

		/// <summary>
		/// The values in their keys' order, as a read only view that follows later additions.
		/// </summary>
		public IList<TValue> Values
		{
			get { return this._readOnlyValues; }
		}
		#endregion

		#region Methods
		public void Add(TKey key, TValue value)
		{
			// Binary search for the first key greater than the new one, so entries with equal keys
			// keep their order of addition.
			int low = 0;
			int high = this._keys.Count;
			while (low < high)
			{
				int middle = (low + high) / 2;
				if (this._comparer.Compare(this._keys[middle], key) <= 0)
				{
					low = middle + 1;
				}
				else
				{
					high = middle;
				}
			}

			this._keys.Insert(low, key);
			this._values.Insert(low, value);
		}
		#endregion
	}
}
