/*
 * Builds one static table that maps each component type which can be the target of a usage query
 * to two things: how its title is produced and which component type is sent to the server as the
 * service type. The static constructor fills the table through Initialize and then trims it.
 * IsUsageTarget checks whether a type is in the table, GetServiceType is read when a usage command
 * is built, and GetTitle supplies the target title shown for a usage report. Entries use the name
 * of the entity itself unless they are registered with their own title selector.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{

internal static class ObjectUsageTargetDescriptor
{
	#region [代] Sub-types ([t])
	
	/// <summary>
	/// The entry is keyed by Type through IKeyProvider, so the keyed set buffer can look up entries
	/// directly by component type.
	/// </summary>
	struct TargetInfo : IKeyProvider<CoreComponentType>
	{
		/// <summary>
		/// Uses DefaultTitleSelector, which casts the entity to INameProvider, so this overload
		/// fits only types whose entities implement that interface.
		/// </summary>
		public TargetInfo( CoreComponentType type )
			: this( type, DefaultTitleSelector )
		{
		}

		public TargetInfo( CoreComponentType type, Func<BusinessEntity, string> titleSelector )
			: this()
		{
			// ServiceType starts equal to Type, so the server is queried for the target's own type
			// unless an object initializer replaces it afterwards.
			ServiceType = Type = type;
			TitleSelector = titleSelector;
		}

		public CoreComponentType Type { get; private set; }
		/// <summary>
		/// Unlike Type, this has a public setter so the rate table helpers can redirect it in an
		/// object initializer.
		/// </summary>
		public CoreComponentType ServiceType { get; set; }
		public Func<BusinessEntity, string> TitleSelector { get; private set; }

		CoreComponentType IKeyProvider<CoreComponentType>.Key
		{
			get { return Type; }
		}
	}
	
	#endregion // Sub-types

	#region [代] Variables ([v])

	/// <summary>
	/// Entries are added only from Initialize during static construction.
	/// </summary>
	static KeyedSetBuffer<CoreComponentType, TargetInfo> targetInfo = KeyProvider.CreateKeyedSetBuffer<CoreComponentType, TargetInfo>();
	/// <summary>
	/// Static field initializers run in textual order before the static constructor body, so this
	/// selector is already assigned when Initialize builds entries that use it.
	/// </summary>
	static readonly Func<BusinessEntity, string> DefaultTitleSelector = item => ( (INameProvider) item ).Name;

	#endregion // Variables

	static ObjectUsageTargetDescriptor()
	{
		Initialize();

		// Trimming is safe here because the Add helpers are private and nothing adds entries after
		// Initialize returns.
		targetInfo.TrimToSize();
	}

	static void Add( TargetInfo item )
	{
		targetInfo.Add( item );
	}

	static void Add( CoreComponentType type )
	{
		Add( new TargetInfo( type ) );
	}

	static void Add( CoreComponentType type, Func<BusinessEntity, string> titleSelector )
	{
		Add( new TargetInfo( type, titleSelector ) );
	}

	internal static bool IsUsageTarget( CoreComponentType type )
	{
		return targetInfo.Contains( type );
	}

	/// <summary>
	/// For example, DirectRateTable is registered through AddResourceRateTable, so this returns
	/// ResourceRateTable rather than DirectRateTable.
	/// </summary>
	internal static CoreComponentType GetServiceType( CoreComponentType type )
	{
		return targetInfo[ type ].ServiceType;
	}

	internal static string GetTitle( BusinessEntity item )
	{
		// The entity's own component type selects the entry, and that entry's selector builds the
		// title from the entity.
		return targetInfo[ CoreComponentDescriptor.GetComponentType( item ) ].TitleSelector( item );
	}
	
	/// <summary>
	/// The direct, composite and T&amp;M rate tables share one server service type while each keeps
	/// its own key.
	/// </summary>
	static void AddResourceRateTable( CoreComponentType type )
	{
		Add( new TargetInfo( type ) { ServiceType = CoreComponentType.ResourceRateTable } );
	}

	static void AddResourceRateTableElement(CoreComponentType type)
	{
		// Element titles come from the name of the element's resource, and the service type is the
		// shared element type.
		Add( new TargetInfo( type, item => ( (IResourceRateTableElement) item ).Resource.Name ) { ServiceType = CoreComponentType.ResourceRateTableElement } );
	}

	/// <summary>
	/// A Text field returns its text value. A Number field is formatted with the "n" format and the
	/// field's decimal count: with Decimals 2 the format is "n2", so 1234.5 becomes "1,234.50"
	/// under a culture that uses comma grouping. Any other data type throws
	/// InvalidOperationException.
	/// </summary>
	static string GetResourceFieldStandardValueTitle( BusinessEntity item )
	{
		IResourceFieldStandardValue info = (IResourceFieldStandardValue) item;

		switch ( info.Parent.DataType )
		{
			case ResourceFieldDataType.Text:
				return info.TextValue;

			case ResourceFieldDataType.Number:
				double value = info.NumericValue;
				return value.ToString( "n" + info.Parent.Decimals.ToString() );
		}

		throw new InvalidOperationException();
	}

	static void Initialize()
	{
		Add( CoreComponentType.AccountingCalendar );
		Add( CoreComponentType.Algorithm );
		Add( CoreComponentType.BurdenPool );
		Add( CoreComponentType.AssetTable );
		Add( CoreComponentType.BurdenRateTable );
		// Element types take their title from the name of a related object, because the element
		// itself is not registered with the default name selector.
		Add( CoreComponentType.BurdenRateTableElement, item => ( (BurdenRateTableElement) item ).BurdenPool.Name );
		Add( CoreComponentType.BandRateTable );
		Add( CoreComponentType.BandRateTableElement, item => ( (BandRateTableElement) item ).RateBand.Name );
		AddResourceRateTable( CoreComponentType.DirectRateTable );
		AddResourceRateTableElement( CoreComponentType.DirectRateTableElement );
		AddResourceRateTable( CoreComponentType.CompositeRateTable );
		AddResourceRateTableElement( CoreComponentType.CompositeRateTableElement );
		AddResourceRateTable( CoreComponentType.TMRateTable );
		AddResourceRateTableElement( CoreComponentType.TMRateTableElement );
		Add( CoreComponentType.RateBand );
		Add( CoreComponentType.Resource );
		Add( CoreComponentType.ResourceClass );
		Add( CoreComponentType.TravelExpenseDefinition );
		Add( CoreComponentType.Travel );
		Add( CoreComponentType.Curve );
		Add( CoreComponentType.ResourceFieldDefinition );
		Add( CoreComponentType.ResourceFieldStandardValue, GetResourceFieldStandardValueTitle );
		Add( CoreComponentType.TitleTable );
		Add( CoreComponentType.Title );
		Add( CoreComponentType.SOWTextTemplate );
		Add( CoreComponentType.BOETextTemplate );
		Add( CoreComponentType.ResourceGroup );
		Add( CoreComponentType.ResourceSet );
		Add( CoreComponentType.TaskSelection );
		Add( CoreComponentType.Factor );
		Add( CoreComponentType.FactorRateTable );
		Add( CoreComponentType.FactorRateTableElement, item => ((FactorRateTableElement)item).Factor.Name);
		Add( CoreComponentType.Quote );
		Add( CoreComponentType.PurchaseOrder );
		Add( CoreComponentType.OtherCost );
		Add( CoreComponentType.Assembly );
		Add( CoreComponentType.Part );
		Add( CoreComponentType.MaterialFieldDefinition );
		Add( CoreComponentType.MaterialFieldStandardValue );
		Add( CoreComponentType.MaterialCostSourceFieldDefinition );
		Add( CoreComponentType.MaterialCostSourceFieldStandardValue );
		Add( CoreComponentType.VendorFieldDefinition );
		Add( CoreComponentType.VendorFieldStandardValue );
		Add( CoreComponentType.Vendor );
		Add( CoreComponentType.SmallBusinessCode );
		Add( CoreComponentType.Product );
		Add( CoreComponentType.EscalationRateTable );
		Add( CoreComponentType.EscalationRateTableElement );
		Add( CoreComponentType.RegularReport );
		Add( CoreComponentType.ReportCategory );

		// Scheduled rate tables.
		Add( CoreComponentType.ScheduledRateTable );
		Add( CoreComponentType.ScheduledRateTableElement );

		// Exchange rate tables.
		Add( CoreComponentType.ExchangeRateTable );
		Add( CoreComponentType.ExchangeRateTableElement, item => ( (ExchangeRateTableElement) item ).Currency.Name );
		Add( CoreComponentType.Currency );

		// Travel rate tables.
		Add( CoreComponentType.TravelRateTable );
		Add( CoreComponentType.TravelRateTableElement, item => ( (TravelRateTableElement) item ).Travel.Name );

		// Work schedules.
		Add( CoreComponentType.WorkSchedule );
		Add( CoreComponentType.WorkScheduleTable );
		Add( CoreComponentType.WorkScheduleTableElement, item => ( (WorkScheduleTableElement) item ).WorkSchedule.Name );
		
		// CER tables.
		Add( CoreComponentType.CerTable );
		Add( CoreComponentType.CerTableElement, item => ( (CerTableElement) item ).ResourceGroup.Name );

		// Resources tables.
		Add( CoreComponentType.ResourceSetTable );
		Add( CoreComponentType.ResourceSetTableElement, item => ( (ResourceSetTableElement) item ).ResourceSet.Name );
		
		// Access Tag
		Add( CoreComponentType.AccessTag );

		// Material cost rule
		Add( CoreComponentType.MaterialCostRule, item => ( (MaterialCostRule)item).GetUniqueId() );

		// Material cost rule set
		Add(CoreComponentType.MaterialCostRuleSet);
	}
}

}
