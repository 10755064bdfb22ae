using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a quote to be used as a source of supply when purchasing a material. This class cannot be inherited.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	public sealed class Quote : Core.EntityModels.MaterialCostSource<QuoteCollection, Quote>.BMObject
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="Quote"/> class from being created.
		/// </summary>
		private Quote()
		{
		}

		#endregion

		#region Properties

		#region Core overrides

		/// <summary>
		/// Adds LeadTime to the properties shared by all material cost sources; any other id falls
		/// through to the base descriptor.
		/// </summary>
		private sealed class Descriptor : General.MaterialCostSource.Descriptor
		{
			#region Core override

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.LeadTime)
					return Properties.LeadTimeProperty.GetDescriptor();
				else
					return base.GetPropertyDescriptor(propertyId);
			}

			#endregion
		}

		/// <summary>
		/// Exposes the possible business properties associated with this class.
		/// </summary>
		public abstract class Properties : Core.EntityModels.MaterialCostSource<QuoteCollection, Quote>.BMObject.Properties
		{
			#region Constructors

			/// <summary>
			/// Prevents an instance of the <see cref="Quote.Properties"/> class from being created or inherited by
			/// classes external to this class.
			/// </summary>
			protected Properties()
			{
			}

			#endregion

			#region LeadTime

			/// <summary>
			/// Provides the necessary methods to manage "LeadTime" properties.
			/// This class cannot be inherited.
			/// </summary>
			public sealed class LeadTimeProperty : BOIntegerPropertyDescriptor<Quote, int>
			{
				#region Constructors

				/// <summary>
				/// Gets a unique instance of this class.
				/// </summary>
				/// <returns>The shared instance.</returns>
				[System.Diagnostics.DebuggerStepThrough]
				public static LeadTimeProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				/// <summary>
				/// Prevents a default instance of the <see cref="LeadTimeProperty"/> class from being created.
				/// </summary>
				private LeadTimeProperty()
					: base(PropertyIds.LeadTime)
				{
				}

				#endregion

				#region Property values

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override Data.ValueRange<int> CoreGetRange(IComponentContext context)
				{
					// Zero is allowed, meaning delivery on the same day; negative lead times are
					// rejected and there is no upper limit.
					return Range(0, null, Data.RangeBounds.Inclusive);
				}

				/// <summary>
				/// Read-only status depends on each quote, so the context only marks it as dynamic.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(true);
				}

				protected override bool CoreIsReadOnly(Quote component)
				{
					// A lead time is only editable once a vendor is set, as it is measured from an
					// order issued to that vendor.
					return component.Vendor == null;
				}

				protected override BOPropertyValue<int> CoreGetValue(Quote component)
				{
					return component.dataBuffer.LeadTime;
				}

				protected override void CoreSetValue(Quote component, BOPropertyValue<int> value)
				{
					// Value is used directly because the property is required, so a null value is
					// not expected here.
					component.dataBuffer.LeadTime = value.Value;
				}

				#endregion

				#region Static resources

				/// <summary>
				/// Contains the instance of this class.
				/// </summary>
				private static readonly LeadTimeProperty sharedDescriptor = new LeadTimeProperty();

				#endregion
			}

			#endregion
		}

		#endregion

		#region Other members

		/// <summary>
		/// Indicates the estimated number of days to receive a purchase order issued to the vendor through this quote.
		/// </summary>
		public int LeadTime
		{
			get { return Properties.LeadTimeProperty.GetDescriptor().GetValue(this); }
			set { Properties.LeadTimeProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#endregion
	}
}
