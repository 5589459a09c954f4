namespace PrisaZa.BriteFen.Objects
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A sorted dictionary that several threads can read and write at once. Every member takes
	/// one lock; enumeration, Keys and Values work on a snapshot, so a reader never sees the
	/// collection change under it.
	/// </summary>
	public class ConcurrentSortedList<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly SortedList<TKey, TValue> _items = new SortedList<TKey, TValue>();
		private readonly object _lock = new object();

		/// <summary>
		/// Getting a missing key throws KeyNotFoundException; setting adds or replaces.
		/// </summary>
		public TValue this[TKey key]
		{
			get { lock (_lock) { return _items[key]; } }
			set { lock (_lock) { _items[key] = value; } }
		}

		public int Count
		{
			get { lock (_lock) { return _items.Count; } }
		}

		public IList<TKey> Keys
		{
			get { lock (_lock) { return _items.Keys.ToList(); } }
		}

		public IList<TValue> Values
		{
			get { lock (_lock) { return _items.Values.ToList(); } }
		}

		/// <summary>
		/// Throws ArgumentException when the key is already present.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			lock (_lock) { _items.Add(key, value); }
		}

		public bool Remove(TKey key)
		{
			lock (_lock) { return _items.Remove(key); }
		}

		public bool ContainsKey(TKey key)
		{
			lock (_lock) { return _items.ContainsKey(key); }
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			lock (_lock) { return _items.TryGetValue(key, out value); }
		}

		public void Clear()
		{
			lock (_lock) { _items.Clear(); }
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			List<KeyValuePair<TKey, TValue>> snapshot;
			lock (_lock) { snapshot = _items.ToList(); }
			return snapshot.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
