using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Ixmebex.Time
{
	/// <summary>
	/// The dictionary Add and Remove that .NET Framework keeps behind IDictionary: Add throws when
	/// the key is already there.
	/// </summary>
	internal static class ConcurrentDictionaryExtensions
	{
		internal static void Add<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> d, TKey key, TValue value)
		{
			((IDictionary<TKey, TValue>)d).Add(key, value);
		}

		internal static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> d, TKey key)
		{
			return ((IDictionary<TKey, TValue>)d).Remove(key);
		}
	}
}
