namespace PrisaZa.BriteFen
{
	using PrisaZa.BriteFen.Objects;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	/// <summary>
	/// Helpers shared by the objects and the database layer. The namespace encloses both, so
	/// their files see these without a using line.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Drops control characters (line breaks, tabs, NUL, escape codes from the till) and
		/// trims the ends. Null stays null, and a cleaned value comes back unchanged.
		/// </summary>
		public static string RemoveSpecialCharacters(this string value)
		{
			if (value == null)
				return null;

			var result = new StringBuilder(value.Length);
			foreach (var c in value)
			{
				if (!char.IsControl(c))
					result.Append(c);
			}
			return result.ToString().Trim();
		}

		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
				action(item);
		}

		/// <summary>
		/// The items followed, each in turn, by all their descendants (depth first).
		/// </summary>
		public static IEnumerable<T> Flatten<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> children)
		{
			foreach (var item in source)
			{
				yield return item;
				var nested = children(item);
				if (nested == null)
					continue;
				foreach (var child in nested.Flatten(children))
					yield return child;
			}
		}

		public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			return !source.Any(predicate);
		}

		/// <summary>
		/// Keyed by ID; a later object with the same ID replaces an earlier one.
		/// </summary>
		public static ConcurrentSortedList<long, T> AsConcurrentSortedList<T>(this IEnumerable<T> source) where T : DBObject
		{
			var result = new ConcurrentSortedList<long, T>();
			foreach (var item in source)
				result[item.ID] = item;
			return result;
		}

		public static ConcurrentSortedList<long, T> AsConcurrentSortedList<T>(this IEnumerable<KeyValuePair<long, T>> source)
		{
			var result = new ConcurrentSortedList<long, T>();
			foreach (var item in source)
				result[item.Key] = item.Value;
			return result;
		}

		/// <summary>
		/// Keyed by ID; a later object with the same ID replaces an earlier one.
		/// </summary>
		public static SortedList<long, T> AsSortedList<T>(this IEnumerable<T> source) where T : DBObject
		{
			var result = new SortedList<long, T>();
			foreach (var item in source)
				result[item.ID] = item;
			return result;
		}

		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}

		/// <summary>
		/// The messages of the exception and of every inner exception, outermost first.
		/// </summary>
		public static string GetFullExceptionMessage(this Exception exception)
		{
			var messages = new List<string>();
			for (var e = exception; e != null; e = e.InnerException)
				messages.Add(e.Message);
			return string.Join(" ---> ", messages);
		}

		/// <summary>
		/// A new list holding a clone of every item.
		/// </summary>
		public static IEnumerable<T> DeepCopy<T>(this IEnumerable<T> source) where T : System.ICloneable
		{
			return source.Select(item => (T)item.Clone()).ToList();
		}
	}
}
