using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{

/// <summary>
///   Represents the set of areas that contain references to the target object.
/// </summary>
/// <remarks>
///   Each <see cref="ObjectUsageArea"/> item has rows of the different objects
///   which refer to the target object.
/// </remarks>
[DebuggerDisplay( "Count: {Count}" )]
public struct ObjectUsageAreaSet : ICountProvider, IEnumerable<ObjectUsageArea>
{
	/// <summary>
	///   Gets the <see cref="ObjectUsageInfo"/> object that created this instance.
	/// </summary>
	/// <value>
	///   The <see cref="ObjectUsageInfo"/> object that created this instance.
	/// </value>
	public ObjectUsageInfo Parent
	{
		get;
		internal set;
	}

	#region [代] Helpers ([i])

	internal bool IsLoaded
	{
		// The items array stays null until Load, so Count and enumeration throw before the first
		// load.
		get { return items != null; }
	}

	internal void Load( DequeBuffer<ObjectUsageAreaInfo> dataSet )
	{
		// The array is sized to the server rows, giving one area per row in the same order.
		ArrayHelper.Initialize( out items, dataSet.Count );
		for ( int i = 0; i < items.Length; i++ )
			items[ i ] = new ObjectUsageArea( Parent, dataSet[ i ] );
	}

	#endregion // Helpers

	#region [代] Collection Methods ([r])

	/// <summary>
	///   Gets the number of areas that contain a reference to the target object.
	/// </summary>
	/// <value>
	///   The number of the items contained in the <c>ObjectUsageAreaSet</c>.
	/// </value>
	public int Count
	{
		// Throws NullReferenceException if the set was never loaded.
		get { return items.Length; }
	}

	/// <summary>
	///   Gets the <see cref="ObjectUsageArea"/> object at the specified index.
	/// </summary>
	/// <value>
	///   The <see cref="ObjectUsageArea"/> object at the specified index in the <c>ObjectUsageAreaSet</c>.
	/// </value>
	/// <param name="index">The zero-based index of the object in the <c>ObjectUsageAreaSet</c> to retrieve.</param>
	public ObjectUsageArea this[ int index ]
	{
		get { return items[ index ]; }
	}

	/// <summary>
	///   Returns an enumerator for the <see cref="ObjectUsageArea"/> objects
	///   that contain a reference to the target object.
	/// </summary>
	/// <returns>An <see cref="IEnumerator{T}"/> object.</returns>
	public IEnumerator<ObjectUsageArea> GetEnumerator()
	{
		// The cast selects the generic enumerator of the array.
		return ((IEnumerable<ObjectUsageArea>) items).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return items.GetEnumerator();
	}
	#endregion // Collection Methods

	#region [代] Variables ([v])

	ObjectUsageArea[] items;

	#endregion // Variables
}

}
