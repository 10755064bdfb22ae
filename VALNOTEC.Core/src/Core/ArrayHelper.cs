using System;

namespace VALNOTEC.Core
{
	/// <summary>
	/// One shared empty array per item type.
	/// </summary>
	public static class Array<T>
	{
		public static readonly T[] Empty = new T[0];
	}

	public static class ArrayHelper
	{
		/// <summary>
		/// A size of 0 gives the shared empty array.
		/// </summary>
		public static T[] Create<T>(int size)
		{
			return size == 0 ? Array<T>.Empty : new T[size];
		}

		public static T[] Create<T>(int size, T value)
		{
			var array = Create<T>(size);
			Fill(array, value);
			return array;
		}

		public static void Initialize<T>(out T[] array, int size)
		{
			array = Create<T>(size);
		}

		public static void Fill<T>(T[] array, T value)
		{
			for (int i = 0; i < array.Length; i++)
				array[i] = value;
		}

		public static void Clear<T>(T[] array)
		{
			Array.Clear(array, 0, array.Length);
		}

		/// <summary>
		/// Joins the arrays in order into one new array.
		/// </summary>
		public static T[] Combine<T>(params T[][] arrays)
		{
			int length = 0;
			foreach (var array in arrays)
				length += array.Length;
			var result = Create<T>(length);
			int index = 0;
			foreach (var array in arrays)
			{
				Array.Copy(array, 0, result, index, array.Length);
				index += array.Length;
			}
			return result;
		}
	}

	public static class CloneHelper
	{
		/// <summary>
		/// A shallow copy; null stays null.
		/// </summary>
		public static T[] CloneArray<T>(T[] array)
		{
			return array == null ? null : (T[])array.Clone();
		}
	}

	public static class DisposeHelper
	{
		/// <summary>
		/// Clears the reference first, then disposes what it held; a null reference is left alone.
		/// </summary>
		public static void Dispose<T>(ref T value) where T : class
		{
			var disposable = value as IDisposable;
			value = null;
			if (disposable != null)
				disposable.Dispose();
		}
	}
}
