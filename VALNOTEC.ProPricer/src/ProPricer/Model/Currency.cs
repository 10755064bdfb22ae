/*
 * Defines the Currency business object, whose values live in dataBuffer and are read and written
 * through one shared descriptor per property. Descriptor maps property ids to those descriptors,
 * and GetValidationRules supplies one static rule array. The type field is kept outside the
 * buffer: UpdateContent loads it from a CurrencyData, PushContent writes it back, and
 * OnInitializeNew sets it for new objects. Edits are tracked by comparing the buffer with the edit
 * context's original buffer. System currencies have a read-only name and cannot be deleted or
 * referenced, and the workspace global library's currency can be neither disabled nor deleted.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.Core.Managers;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;

	//*****************************************************************************
	//  Project      : ProPricer
	//  Component    : Model
	//  Class Name   : Currency
	//
	//  Description  : Business model generated for ProPricer from static data model.
	//
	//*****************************************************************************

	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.List))]
	public sealed class Currency : UniqueNamedEntity<Workspace, CurrencyCollection, Currency, CurrencyData, CurrencyDataBuffer, BOEditContext<CurrencyDataBuffer>>.BMObject,
		IStandardObject, VALNOTEC.ProPricer.Data.INameProvider
	{
		/// <summary>
		/// One static array is returned by GetValidationRules for every Currency; it requires Name,
		/// Description, Symbol and Enabled, and requires Name to be unique.
		/// </summary>
		private static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
			new BORequiredPropertyRule(Properties.DescriptionProperty.GetDescriptor()),
			new BORequiredPropertyRule(Properties.SymbolProperty.GetDescriptor()),
			new BORequiredPropertyRule(Properties.EnabledProperty.GetDescriptor()),
			new BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
		};

		#region Properties

		/// <summary>
		/// Reads and writes go through the shared NameProperty descriptor, whose CoreGetValue and
		/// CoreSetValue use dataBuffer.Name, so the descriptor's read-only override sits on this
		/// path.
		/// </summary>
		public string Name
		{
			get
			{
				return Properties.NameProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				Properties.NameProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public string Description
		{
			get
			{
				return Properties.DescriptionProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				Properties.DescriptionProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public string Symbol
		{
			get
			{
				return Properties.SymbolProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				Properties.SymbolProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Decimals has no setter and no descriptor; it changes only in OnInitializeNew, where it
		/// is set to 2, and in UpdateContent.
		/// </summary>
		public byte Decimals
		{
			get
			{
				// The using block disposes the synchronization scope both on return and when
				// EnsureIsAccessible throws.
				using (var scope = Core.Extensions.OpenSynchronizationScope(this))
				{
					EnsureIsAccessible();
					return dataBuffer.Decimals;
				}
			}
		}

		public bool Enabled
		{
			get
			{
				return Properties.EnabledProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				Properties.EnabledProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Type is read from the private field, not from the buffer, so DataEquals does not compare
		/// it and changing it does not set the Master modification flag.
		/// </summary>
		public CurrencyType Type { get { return type; } }

		#endregion

		#region Component Navigation Properties

		#endregion

		#region Constructors

		#endregion

		#region Property Descriptors

		public abstract class Properties : BusinessObject.Properties
		{
			public sealed class NameProperty : BONamePropertyDescriptor<Currency>
			{
				/// <summary>
				/// Each descriptor class keeps one static instance behind a private constructor,
				/// and GetDescriptor hides the base method to return that typed instance.
				/// </summary>
				private static readonly NameProperty sharedDescriptor = new NameProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static new NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private NameProperty() : base(PropertyIds.Name)
				{
					// do nothing
				}

				//---------------------------------------

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					// At context level the name is reported as editable; the per-instance override
					// below makes it read-only for System currencies.
					return BOPropertyAttribute.Dynamic<bool>(false);
				}

				protected override bool CoreIsReadOnly(Currency component)
				{
					return (component.type == CurrencyType.System);
				}

				protected override BOPropertyValue<string> CoreGetValue(Currency component)
				{
					return component.dataBuffer.Name;
				}

				protected override void CoreSetValue(Currency component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Name = value.Value;
				}
			}

			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Currency>
			{
				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static new DescriptionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private DescriptionProperty() : base(PropertyIds.Description)
				{
					// do nothing
				}

				//---------------------------------------

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					// Description is marked required here, and the rules array also carries a
					// required rule for it.
					return true;
				}

				protected override BOPropertyValue<string> CoreGetValue(Currency component)
				{
					return component.dataBuffer.Description;
				}

				protected override void CoreSetValue(Currency component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Description = value.Value;
				}
			}

			public sealed class SymbolProperty : BOPlainTextPropertyDescriptor<Currency>
			{
				private static readonly SymbolProperty sharedDescriptor = new SymbolProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static new SymbolProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private SymbolProperty() : base(PropertyIds.Symbol)
				{
					// do nothing
				}

				//---------------------------------------

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override int CoreGetMaxLength(IComponentContext context)
				{
					// The symbol may hold at most 6 characters.
					return 6;
				}

				protected override BOPropertyValue<string> CoreGetValue(Currency component)
				{
					return component.dataBuffer.Symbol;
				}

				protected override void CoreSetValue(Currency component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Symbol = value.Value;
				}
			}

			public sealed class EnabledProperty : BOBooleanPropertyDescriptor<Currency>
			{
				private static readonly EnabledProperty sharedDescriptor = new EnabledProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static new EnabledProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private EnabledProperty() : base(PropertyIds.Enabled)
				{
					// do nothing
				}

				//---------------------------------------

				protected override BOPropertyValue<bool> CoreGetValue(Currency component)
				{
					return component.dataBuffer.Enabled;
				}

				protected override void CoreSetValue(Currency component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.Enabled = value.Value;
				}

				/// <summary>
				/// Only disabling is checked after the base validation, while enabling passes
				/// unchanged. Disabling the global library's currency throws
				/// Currency_CannotDisableSystem; any other currency must pass EnsureIsNotUsed
				/// before the value is accepted.
				/// </summary>
				protected override void EnsureValidValue(Currency component, BOPropertyValue<bool> value)
				{
					base.EnsureValidValue(component, value);

					if (!value.Value)
					{
						if (component.ParentWorkspace.GlobalLibrary.Currency == component)
							throw new ProPricerException(BOExceptionMessage.Currency_CannotDisableSystem);
						component.EnsureIsNotUsed();
					}
				}
			}
		}

		#endregion

		#region Class Descriptor

		/// <summary>
		/// Registered through the BODescriptorType attribute, it resolves the four ids below to
		/// their shared descriptors and passes every other id to the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			//---------------------------------------

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return Properties.NameProperty.GetDescriptor();
				if (propertyId == PropertyIds.Description)
					return Properties.DescriptionProperty.GetDescriptor();
				if (propertyId == PropertyIds.Symbol)
					return Properties.SymbolProperty.GetDescriptor();
				if (propertyId == PropertyIds.Enabled)
					return Properties.EnabledProperty.GetDescriptor();
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		/// <summary>
		/// User for new currencies and otherwise the value loaded from CurrencyData; only User
		/// currencies can be deleted or referenced.
		/// </summary>
		private CurrencyType type;

		//---------------------------------------

		private Currency() 
		{
			// do nothing
		}

		//---------------------------------------

		#region Overridden

		protected override PermissionSet GetPermissionsCore()
		{
			// The workspace's system-settings permissions are masked to the Component bits, and
			// Delete is added only when editing is allowed, so the result is (permissions &
			// Component) | Delete when editing is allowed and permissions & Component otherwise.
			PermissionSet permissions = SecurityManager.GetPermissions(this.ParentWorkspace.SystemSettings);

			PermissionSet ps = (permissions & PermissionSet.Component);
			if (permissions.AllowEdit())
				ps |= PermissionSet.Delete;
			return ps;
		}

		internal override bool IsReferenceable()
		{
			// System currencies cannot be referenced; only User ones can.
			return (type == CurrencyType.User);
		}

		protected override bool IsDeletableCore()
		{
			return (type == CurrencyType.User);
		}

		/// <summary>
		/// Base initialization runs first, then a new currency becomes a User type with 2 decimals
		/// and is enabled.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			type = CurrencyType.User;
			dataBuffer.Decimals = 2;
			dataBuffer.Enabled = true;
		}

		/// <summary>
		/// Standard fields are copied by BOStandardDataBuffer, then the currency fields.
		/// PushContent mirrors this, so a new field must be added to both and to DataEquals.
		/// </summary>
		protected override void UpdateContent(CurrencyData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
			dataBuffer.Symbol = source.Symbol;
			dataBuffer.Decimals = source.Decimals;
			dataBuffer.Enabled = source.Enabled;
			type = source.Type;
		}

		protected override void PushContent(CurrencyData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);
			target.Symbol = dataBuffer.Symbol;
			target.Decimals = dataBuffer.Decimals;
			target.Enabled = dataBuffer.Enabled;
			target.Type = type;
		}

		/// <summary>
		/// The comparison covers the standard fields, Symbol, Decimals and Enabled, but not type.
		/// </summary>
		private static Boolean DataEquals(CurrencyDataBuffer x, CurrencyDataBuffer y)
		{
			return
				BOStandardDataBuffer.Equals(x, y)
				&& x.Symbol == y.Symbol
				&& x.Decimals == y.Decimals
				&& x.Enabled == y.Enabled;
		}

		protected override void UpdateModificationFlags()
		{
			// The Master flag reflects whether the buffer differs from the original. For example,
			// changing Symbol from "$" to "US$" sets it, and changing it back to "$" clears it.
			editContext.SetModificationFlags(VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master, !DataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		internal override void EnsureCanDelete()
		{
			base.EnsureCanDelete();
			// Even though a User currency passes IsDeletableCore, the global library's currency is
			// refused here after the base checks.
			if (ParentWorkspace.GlobalLibrary.Currency == this)
				throw new ProPricerException(BOExceptionMessage.Currency_CannotDeleteSystem);
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion
	}
}
