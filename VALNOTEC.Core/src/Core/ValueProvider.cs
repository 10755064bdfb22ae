/*
 * Mirrors KeyProvider for items that expose a Value. It offers a cached stateless extractor that
 * reads Value through a mapper, and an Adapter struct that wraps any value, converts implicitly to
 * and from it and prints {null} for null.
 */
using VALNOTEC.Core.Collections;
using System;

namespace VALNOTEC.Core
{
	public static class ValueProvider
	{
		#region Extractor
		[Serializable]
		private sealed class Extractor<TValue, TProvider> : IMapper<TProvider, TValue>
			where TProvider : IValueProvider<TValue>
		{
			/// <summary>
			/// One shared Instance per closed type pair, and GetExtractor returns it rather than a
			/// new object.
			/// </summary>
			internal static readonly Extractor<TValue, TProvider> Instance = new Extractor<TValue, TProvider>();

			private Extractor() { }

			public TValue Map(TProvider source)
			{
				return source.Value;
			}
		}

		public static IMapper<TProvider, TValue> GetExtractor<TValue, TProvider>()
			where TProvider : IValueProvider<TValue>
		{
			return Extractor<TValue, TProvider>.Instance;
		}
		#endregion

		#region Adapter
		[Serializable]
		public struct Adapter<T> : IValueProvider<T>
		{
			private T value;

			public Adapter(T value)
			{
				this.value = value;
			}

			public T Value { get { return this.value; } }

			public override string ToString()
			{
				return (this.value == null) ? "{null}" : this.value.ToString();
			}

			/// <summary>
			/// Lets a T and its Adapter be used in each other's place without explicit calls.
			/// </summary>
			public static implicit operator Adapter<T>(T value) { return new Adapter<T>(value); }
			public static implicit operator T(Adapter<T> value) { return value.value; }
		}

		public static Adapter<T> CreateAdapter<T>(T value)
		{
			return new Adapter<T>(value);
		}
		#endregion
	}
}
