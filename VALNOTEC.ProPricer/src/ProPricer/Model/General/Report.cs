/*
 * Abstract base for report entities. Its property descriptors read and write Name, Description,
 * Category and Definition in the ReportDataBuffer behind an IReport component. The nested
 * Descriptor routes these property ids to the shared descriptors. Rules supplies validation rules
 * that require a name and a category and require the name to be unique.
 */
using System.Runtime.CompilerServices;
using VALNOTEC;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
public abstract class Report : BusinessEntity 
{
	#region [代] Internals ([i])

	internal Report()
	{
	}

	/// <summary>
	/// Every property descriptor reaches the data through this cast, so the component's buffer must
	/// be a ReportDataBuffer, or the cast throws InvalidCastException.
	/// </summary>
	static ReportDataBuffer GetDataBuffer( IReport target )
	{
		return (ReportDataBuffer) target.Component.DataBuffer;
	}

	#endregion // Internals

	#region [代] Sub-types ([t])

	internal new class DataFlags : BusinessEntity.DataFlags
	{
		internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
		/// <summary>
		/// All combines the master data with the access tags of the report.
		/// </summary>
		internal const CoreDataFlags All        = CoreDataFlags.Master | AccessTags;

		public DataFlags()
		{
		}
	}

	internal new class Descriptor : BODescriptor
	{
		/// <summary>
		/// Four ids map to the shared report descriptors, and every other id falls through to the
		/// base descriptor.
		/// </summary>
		public override IBOPropertyDescriptor GetPropertyDescriptor( BOPropertyId propertyId )
		{
			if ( propertyId == PropertyIds.Name )
				return Properties.NameProperty.GetDescriptor();

			if ( propertyId == PropertyIds.Description )
				return Properties.DescriptionProperty.GetDescriptor();

			if ( propertyId == PropertyIds.Category )
				return Properties.CategoryProperty.GetDescriptor();

			if ( propertyId == PropertyIds.Definition )
				return Properties.DefinitionProperty.GetDescriptor();

			return base.GetPropertyDescriptor( propertyId );
		}
	}

	#endregion // Sub-types

	#region [代] Properties ([p])

	#pragma warning disable 436
	#pragma warning disable 1591

	/// <summary>
	/// Each nested descriptor is a singleton: a private constructor and a static readonly instance
	/// returned by GetDescriptor.
	/// </summary>
	public abstract class Properties : BusinessObject.Properties
	{
		private protected Properties() { }

		/// <summary>
		/// Name and Description are stored directly in the buffer and are constructed without
		/// passing a property id, unlike Category and Definition.
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<IReport>
		{
			public static NameProperty GetDescriptor() { return sharedDescriptor; }
			static readonly NameProperty sharedDescriptor = new NameProperty();

			private NameProperty() { }

			protected override BOPropertyValue<string> CoreGetValue( IReport component )
			{
				return GetDataBuffer( component ).Name;
			}

			protected override void CoreSetValue( IReport component, BOPropertyValue<string> value )
			{
				GetDataBuffer( component ).Name = value.Value;
			}
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<IReport>
		{
			public static DescriptionProperty GetDescriptor() { return sharedDescriptor; }
			static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

			private DescriptionProperty() { }

			protected override BOPropertyValue<string> CoreGetValue( IReport component )
			{
				return GetDataBuffer( component ).Description;
			}

			protected override void CoreSetValue( IReport component, BOPropertyValue<string> value )
			{
				GetDataBuffer( component ).Description = value.Value;
			}
		}

		public sealed class CategoryProperty : BOReferencePropertyDescriptor<IReport, ReportCategory>
		{
			public static CategoryProperty GetDescriptor() { return sharedDescriptor; }
			static readonly CategoryProperty sharedDescriptor = new CategoryProperty();

			private CategoryProperty() : base( PropertyIds.Category ) { }

			/// <summary>
			/// Marking Category as required matches the BORequiredPropertyRule for Category in
			/// Rules.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsRequired( IComponentContext context )
			{
				return true;
			}

			protected override BOPropertyValue<ReportCategory> CoreGetValue( IReport component )
			{
				return GetDataBuffer( component ).Category;
			}

			protected override void CoreSetValue( IReport component, BOPropertyValue<ReportCategory> value )
			{
				GetDataBuffer( component ).Category = value.Value;
			}
		}

		public sealed class DefinitionProperty : BOPlainTextPropertyDescriptor<IReport>
		{
			public static DefinitionProperty GetDescriptor() { return sharedDescriptor; }
			static readonly DefinitionProperty sharedDescriptor = new DefinitionProperty();

			private DefinitionProperty() : base( PropertyIds.Definition ) { }

			protected override BOPropertyAttribute<bool> CoreIsRequired( IComponentContext context )
			{
				return true;
			}

			protected override int CoreGetMaxLength( IComponentContext context )
			{
				// The limit is 2097152, which is 2 × 1024 × 1024.
				return 2097152;
			}

			protected override BOPropertyValue<string> CoreGetValue( IReport component )
			{
				return GetDataBuffer( component ).Definition;
			}

			protected override void CoreSetValue( IReport component, BOPropertyValue<string> value )
			{
				GetDataBuffer( component ).Definition = value.Value;
			}
		}
	}

	#pragma warning restore 1591 // Enable warning for missing XML comments
	#pragma warning restore 436 // Enable duplicate definition warning
	#endregion // Properties

	#region [代] Rules ([r])

	#pragma warning disable 436
	#pragma warning disable 1591

	public abstract class Rules
	{
		internal Rules() {}

		/// <summary>
		/// The array is built once when Rules is first used, and GetRules returns this same
		/// instance to every caller.
		/// </summary>
		static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new BORequiredPropertyRule( Properties.NameProperty.GetDescriptor() ),
				new BORequiredPropertyRule( Properties.CategoryProperty.GetDescriptor() ),
				new BOUniqueNameRule( Properties.NameProperty.GetDescriptor() ),
			};

		internal static BOValidationRule[] GetRules()
		{
			return rules;
		}
	}

	#pragma warning restore 1591 // Enable warning for missing XML comments
	#pragma warning restore 436 // Enable duplicate definition warning
	#endregion // Rules
}

}
