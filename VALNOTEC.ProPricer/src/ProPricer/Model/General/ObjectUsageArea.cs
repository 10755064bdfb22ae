using System;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.General
{
[DebuggerDisplay( "Type: {Type}" )]
public sealed class ObjectUsageArea
{
	#region [代] Constructors ([c])

	internal ObjectUsageArea( ObjectUsageInfo parent, ObjectUsageAreaInfo info )
	{
		Parent = parent;
		this.info = info;
		// The column layout is looked up by area type, so property indices come from this set.
		LocationProperties = ObjectUsageLocationDescriptor.GetProperties( info.Type );
	}

	#endregion // Constructors

	#region [代] Properties ([p])

	public ObjectUsageInfo Parent { get; private set; }

	public CoreComponentType Type
	{
		get { return info.Type; }
	}

	public ObjectUsageLocationPropertySet LocationProperties { get; private set; }

	public int LocationCount
	{
		get
		{
			// A missing location table counts as zero rows.
			return info.LocationInfo == null ? 0 : info.LocationInfo.ItemCount;
		}
	}

	#endregion // Properties

	public object GetValue( int locationIndex, int propertyIndex )
	{
		return info.LocationInfo[ locationIndex, propertyIndex ];
	}

	public string GetText( int locationIndex, int propertyIndex )
	{
		object value = GetValue( locationIndex, propertyIndex );

		// A property with a formatter gets the row context; otherwise null becomes an empty string
		// and other values use ToString.
		ValueFormatter formatter = LocationProperties[ propertyIndex ].Formatter;
		if ( formatter != null )
			return formatter( new LocationInfo { Area = this, Index = locationIndex }, value );

		return value == null ? String.Empty : value.ToString();
	}

	/// <summary>
	///   Determines whether the specified row of this application area has any
	///   detailed information, which has been referenced to the proposal type
	///   object or its descendant object(s).
	/// </summary>
	/// <param name="locationIndex">The zero-based index of the location item in
	/// which the detailed information is found.</param>
	/// <returns><see langword="true"/> if the specified row of this area has any detailed
	/// information; otherwise, <see langword="false"/>.</returns>
	public bool HasDetailInfo( int locationIndex )
	{
		// Only proposal areas have detail; the "HasDetails" column must exist and hold a bool, or
		// the cast throws.
		return Type == CoreComponentType.Proposal &&
			(bool) GetValue( locationIndex, LocationProperties.IndexOf( "HasDetails" ) );
	}

	/// <summary>
	///   Gets the detailed information indicated by the specified row.
	/// </summary>
	/// <param name="locationIndex">The row of the <see cref="ObjectUsageAreaInfo.LocationInfo"/>
	/// for which to get the detailed information.</param>
	/// <returns>A <see cref="ObjectUsageInfo"/> value that represents the reference of
	/// a specified proposal object, or <see langword="null"/> if the row has no detailed
	/// information or the proposal is not found.</returns>
	public ObjectUsageInfo GetDetailInfo( int locationIndex )
	{
		if ( !HasDetailInfo( locationIndex ) )
			return null;

		// The "Id" column is read as a Guid and must not be null.
		Guid proposalId = (Guid) GetValue(
			locationIndex, LocationProperties.IndexOf( "Id" ) );

		// Returns null when the proposal is not found in the current workspace.
		Proposal proposal = Parent.Context.Workspace.Proposals.Find( (EntityId) proposalId );

		return proposal == null ? null : Parent.GetDetailInfo( proposal );
	}

	#region [代] Sub-types ([t])

	// ValueFormatter /////////////////////////////////////////////////////

	internal struct LocationInfo
	{
		public ObjectUsageArea Area;
		public int Index;

		public IComponentContext Context
		{
			get { return Area.Parent.Context; }
		}
	}

	internal delegate string ValueFormatter( LocationInfo source, object value );

	#endregion Sub-types

	#region [代] Variables ([v])

	ObjectUsageAreaInfo info;

	#endregion // Variables
}

}
