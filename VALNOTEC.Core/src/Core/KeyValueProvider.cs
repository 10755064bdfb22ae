/*
 * Provides Adapter, a serializable struct that carries a key and a value as an IKeyValueProvider
 * and converts implicitly to and from KeyValuePair. Factory methods build one from a key and a
 * value or from an existing pair.
 */
using VALNOTEC.Core.Collections;
using System;
using System.Collections.Generic;

namespace VALNOTEC.Core
{
	public static class KeyValueProvider
	{
		#region Adapter
		[Serializable]
		public struct Adapter<TKey, TValue> : IKeyValueProvider<TKey, TValue>
		{
			private TKey key;
			private TValue value;

			public Adapter(TKey key, TValue value)
			{
				this.key = key;
				this.value = value;
			}
			public Adapter(KeyValuePair<TKey, TValue> pair)
			{
				this.key = pair.Key;
				this.value = pair.Value;
			}

			public TKey Key { get { return this.key; } }
			public TValue Value { get { return this.value; } }

			/// <summary>
			/// Either part that is null prints as {null}, so ToString does not throw on null
			/// members.
			/// </summary>
			public override string ToString()
			{
				return string.Format("Key: {0} Value: {1}", (this.key != null) ? this.key.ToString() : "{null}", (this.value != null) ? this.value.ToString() : "{null}");
			}

			/// <summary>
			/// Both conversions copy the key and the value field by field, so a round trip through
			/// KeyValuePair keeps both.
			/// </summary>
			public static implicit operator KeyValuePair<TKey, TValue>(Adapter<TKey, TValue> value) { return new KeyValuePair<TKey, TValue>(value.key, value.value); }
			public static implicit operator Adapter<TKey, TValue>(KeyValuePair<TKey, TValue> value) { return new Adapter<TKey, TValue>(value); }
		}

		public static Adapter<TKey, TValue> CreateAdapter<TKey, TValue>(TKey key, TValue value)
		{
			return new Adapter<TKey, TValue>(key, value);
		}
		public static Adapter<TKey, TValue> CreateAdapter<TKey, TValue>(KeyValuePair<TKey, TValue> pair)
		{
			return new Adapter<TKey, TValue>(pair);
		}
		#endregion
	}
}
