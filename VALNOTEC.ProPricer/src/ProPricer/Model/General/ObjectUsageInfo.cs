using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.General
{

// ObjectUsageInfo ///////////////////////////////////////////////////////////

[DebuggerDisplay( "Target: \"{TargetTitle}\" IsUsed: {IsUsed}" )]
public abstract class ObjectUsageInfo : IComponentContextProvider
{
	/// <summary>
	/// The area set is a struct, so its Parent is assigned here, after the field already exists,
	/// before any Load can build areas that need that parent.
	/// </summary>
	internal ObjectUsageInfo( BusinessEntity target, Proposal proposal = null )
	{
		Target = target;
		Proposal = proposal;
		areaInfo.Parent = this;
	}

	/// <summary>
	///   Gets the target object that is the subject of the reference query.
	/// </summary>
	/// <value>The target <see cref="BusinessEntity"/>.</value>
	public BusinessEntity Target
	{
		get;
		private set;
	}

	/// <summary>
	///   Gets the title of the <see cref="Target"/> object.
	/// </summary>
	/// <value>The dependency report title.</value>
	public string TargetTitle
	{
		get { return ObjectUsageTargetDescriptor.GetTitle( Target ); }
	}

	/// <summary>
	///   Gets the proposal to which the references of the <see cref="Target"/> object
	///   are limited.
	/// </summary>
	/// <value>The proposal, or <see langword="null"/> if the references are not limited
	/// to a proposal.</value>
	/// <remarks>
	///   This property is set at construction time and cannot be changed later.
	/// </remarks>
	public Proposal Proposal
	{
		get;
		private set;
	}

	/// <summary>
	///   Gets a value indicating whether the <see cref="Target"/> object has any reference.
	/// </summary>
	/// <value>
	///   <see langword="true"/> if the <see cref="Target"/> object has one or more
	///   references; otherwise, <see langword="false"/>.
	/// </value>
	public bool IsUsed
	{
		get;
		protected set;
	}

	public IComponentContext Context
	{
		// A proposal-limited query takes its context from the proposal; otherwise it falls back to
		// the target's own context.
		get { return (IComponentContext) Proposal ?? Target.ComponentContext; }
	}

	/// <summary>
	///   Returns the <see cref="ObjectUsageAreaSet"/> value that represents the areas
	///   of the location types that contain the <see cref="Target"/> object. If the area
	///   information is not loaded yet, it will be loaded automatically.
	/// </summary>
	/// <returns>A <see cref="ObjectUsageAreaSet"/> that contains area information objects.</returns>
	public ObjectUsageAreaSet GetAreaInfo()
	{
		// Loading runs inside the target's synchronization scope, so concurrent callers do not
		// load the area set twice.
		using ( Target.OpenSynchronizationScope() )
		{
			// Areas are loaded on demand only when usage exists; an unused target keeps whatever
			// was loaded in the constructor.
			if ( IsUsed && !areaInfo.IsLoaded )
				Load();

			return areaInfo;
		}
	}

	#region [代] Helpers ([i])

	protected void LoadSynchronized()
	{
		using ( Target.OpenSynchronizationScope() )
		{
			Load();
		}
	}

	protected void Load()
	{
		DequeBuffer<ObjectUsageAreaInfo> dataSet = GetInfoCore();
		areaInfo.Load( dataSet );
		// IsUsed is recomputed from the loaded areas, replacing any earlier value; zero areas
		// means unused.
		IsUsed = areaInfo.Count != 0;
	}

	#endregion // Helpers

	protected abstract DequeBuffer<ObjectUsageAreaInfo> GetInfoCore();

	/// <summary>
	///   Gets the detailed information matching the specified child proposal.
	/// </summary>
	/// <param name="proposal">The proposal to filter the references of the <see cref="Target"/>
	/// object.</param>
	/// <returns>A <see cref="ObjectUsageInfo"/> value that represents the reference of
	/// a specified proposal object.</returns>
	/// <exception cref="NotSupportedException">
	///   This kind of usage information does not provide detailed information.
	/// </exception>
	internal virtual ObjectUsageInfo GetDetailInfo( Proposal proposal )
	{
		// Only subclasses that support per-proposal detail override this.
		throw new NotSupportedException();
	}

	internal static bool AnyUsage( ObjectUsageInfo info )
	{
		// A null info counts as no usage.
		return info != null && info.IsUsed;
	}

	internal static void EnsureNoUsage( ObjectUsageInfo info )
	{
		if ( AnyUsage( info ) )
			throw new ObjectUsedException( info );
	}

	#region [代] Sub-types ([t])

	protected sealed class StringField : IDataField<string>
	{
		public string Value { get; set; }
		/// <summary>
		/// An empty string counts as having no value, the same as null.
		/// </summary>
		public bool HasValue { get { return !String.IsNullOrEmpty( Value ); } }
	}

	protected sealed class GuidField : IDataField<Guid>
	{
		public Guid Value { get; set; }
		/// <summary>
		/// Always reports a value, even for Guid.Empty.
		/// </summary>
		public bool HasValue { get { return true; } }
	}

	#endregion // Sub-types

	#region [代] Variables ([v])

	ObjectUsageAreaSet areaInfo;

	#endregion // Variables
}

// ServerObjectUsageInfo //////////////////////////////////////////////////

abstract class ServerObjectUsageInfo : ObjectUsageInfo
{
	#region [代] Constructors ([c])

	internal ServerObjectUsageInfo( BusinessEntity target, Proposal proposal = null )
		: base( target, proposal )
	{
	}

	#endregion // Constructors

	#region [代] Overrides ([o])

	sealed protected override DequeBuffer<ObjectUsageAreaInfo> GetInfoCore()
	{
		// A target that was never stored cannot be referenced on the server, so this returns null
		// and nothing is queried.
		if ( !Target.IsPersistent() )
			return null;

		DequeBuffer<ObjectUsageAreaInfo> info =
			Target.DataManager.ExecuteServerCommand( GetCommand() ).Items;

		// Lets subclasses filter or replace the server result before it is loaded into the area
		// set.
		PostProcess( ref info );

		return info;
	}

	#endregion // Overrides

	internal abstract ObjectUsageFunction GetCommand();

	protected virtual void PostProcess( ref DequeBuffer<ObjectUsageAreaInfo> info )
	{
	}
}

// StandardObjectUsageInfo ///////////////////////////////////////////////

class StandardObjectUsageInfo : ServerObjectUsageInfo
{
	#region [代] Constructors ([c])

	internal StandardObjectUsageInfo( BusinessEntity target )
		: base( target, null )
	{
		using ( target.OpenSynchronizationScope() )
		{
			// During a delete only references that block deletion count; otherwise any active
			// reference counts.
			IsUsed = target.StateIs( StateFlags.Deleting )
				? target.HasNonDeletableReferences()
				: target.HasActiveReferences();

			// The filter is client-side.
			filter = EditClient.Current.GetService<IObjectUsageFilter>();
			// Areas are loaded now when a client filter is present or when there is no usage; a
			// used target without a filter loads lazily through GetAreaInfo.
			if ( filter != null || !IsUsed )
				Load();

			// The filter is cleared after the constructor, so later lazy loads are not filtered.
			filter = null;
		}
	}

	StandardObjectUsageInfo( BusinessEntity target, Proposal proposal )
		: base( target, proposal )
	{
		// Detail info for one proposal is loaded immediately and with no client filter.
		LoadSynchronized();
	}

	#endregion // Constructors

	#region [代] Overrides ([o])

	protected override void PostProcess( ref DequeBuffer<ObjectUsageAreaInfo> info )
	{
		base.PostProcess( ref info );

		if ( filter != null )
			filter.Process( Target, ref info );
	}

	#endregion // Overrides

	#region [代] Commands ([m])

	internal override sealed ObjectUsageFunction GetCommand()
	{
		// The query uses the service type of the target's component type and limits results to the
		// proposal when one is set.
		return new GetObjectUsageInfo(
			ObjectUsageTargetDescriptor.GetServiceType( CoreComponentDescriptor.GetComponentType( Target ) ),
			Target.Id, Proposal?.Id );
	}

	#endregion // Commands

	internal override ObjectUsageInfo GetDetailInfo( Proposal proposal )
	{
		return new StandardObjectUsageInfo( Target, proposal );
	}

	#region [代] Variables ([v])

	IObjectUsageFilter filter;

	#endregion // Variables
}

}
