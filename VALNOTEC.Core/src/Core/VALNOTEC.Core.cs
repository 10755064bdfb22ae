/*
 * Small shared contracts: provider interfaces that each expose one Id, Index, Key, Value, Version
 * or property, plus a typed clone, a variant mapper and a value decorator. A scale-factor enum and
 * delegates that pass or return by reference round out the set. Nothing here holds state; each
 * type only defines a shape.
 */
#region Using

using System;

#endregion

namespace VALNOTEC.Core
{
	#region ICloneable<T>

	/// <summary>
	/// Clone() hides ICloneable.Clone, which returns object, so an implementer must supply both,
	/// and one of them has to be an explicit implementation.
	/// </summary>
	public interface ICloneable<T> : ICloneable
	{
		T Clone();
	}

	#endregion

	#region IIdProvider<T>

	public interface IIdProvider<T>
	{
		T Id { get; }
	}

	#endregion

	#region IIndexProvider<T>

	public interface IIndexProvider<T>
	{
		T Index { get; }
	}

	#endregion

	#region IKeyProvider<T>

	public interface IKeyProvider<T>
	{
		T Key { get; }
	}

	#endregion

	#region IKeyValueProvider<TKey,TValue>

	public interface IKeyValueProvider<TKey, TValue> : IKeyProvider<TKey>, IValueProvider<TValue>
	{
	}

	#endregion

	#region IMapper<T,R>

	/// <summary>
	/// Variance lets an IMapper&lt;object, string&gt; be used where an IMapper&lt;string,
	/// object&gt; is expected.
	/// </summary>
	public interface IMapper<in TInput, out TOutput>
	{
		TOutput Map(TInput source);
	}

	#endregion

	#region IPropertyProvider<T>

	public interface IPropertyProvider<T>
	{
		T GetProperty();
	}

	#endregion

	#region IPropertyService

	public interface IPropertyService
	{
		Optional<T> GetProperty<T>() where T : class;
	}

	#endregion

	#region IReferenceProvider<TObject>

	public interface IReferenceProvider<TObject>
	{
		ref TObject GetReference();
	}

	#endregion

	#region IValueDecorator

	public interface IValueDecorator
	{
		Type ValueType { get; }
		Type DecoratorType { get; }
		object Value { get; }
	}

	#endregion

	#region IValueProvider<T>

	public interface IValueProvider<T>
	{
		T Value { get; }
	}

	#endregion

	#region IVersionProvider

	public interface IVersionProvider
	{
		int Version { get; }
	}

	#endregion

	#region NumberScaleFactor

	/// <summary>
	/// Each value n matches the exponent of 1000^n; for example, Million = 2 for 1000^2.
	/// </summary>
	public enum NumberScaleFactor
	{
		None = 0,
		Thousand = 1,
		Million = 2,
		Billion = 3
	}

	#endregion

	#region OutAction<T>

	public delegate void OutAction<T>(out T arg);

	#endregion

	#region RefAction<T>

	public delegate void RefAction<T>(ref T arg);

	#endregion

	#region RefFunc<T,R>

	public delegate ref R RefFunc<T, R>(T arg);

	#endregion
}
