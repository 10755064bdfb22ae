/*
 * Holds a library's small business codes, each of which carries only a name. A new code starts
 * with an empty name, UpdateContent and PushContent copy only the name, and the Master flag is
 * raised when the name differs from the original buffer. Validation requires a name that is unique
 * within the library, and the descriptor exposes Name as the only property of its own.
 */
using System.Diagnostics;

using DataCore = VALNOTEC.ProPricer.Data.Core;
using Text = VALNOTEC.ProPricer.Data.Core.Text;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class SmallBusinessCodeLibrary : UniqueNamedEntity<Library, SmallBusinessCodeLibrary, SmallBusinessCode, SmallBusinessCodeData, SmallBusinessCodeDataBuffer, BOEditContext<SmallBusinessCodeDataBuffer>>.BMCollection
	{
	    SmallBusinessCodeLibrary () { }
	}

	[BODescriptorType(typeof(SmallBusinessCode.Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Library))]
	[BMCollectionSupportsPartialContent(false)]
	public sealed class SmallBusinessCode : UniqueNamedEntity<Library, SmallBusinessCodeLibrary, SmallBusinessCode, SmallBusinessCodeData, SmallBusinessCodeDataBuffer, BOEditContext<SmallBusinessCodeDataBuffer>>.BMObject, IEditableNameProvider
	{
		#region Construction and Destruction

		SmallBusinessCode() { }

		#endregion // Construction and Destruction

		/// <summary>
		/// The name is set after base initialization, so a new code starts with an empty string
		/// rather than null.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			this.dataBuffer.Name = string.Empty;
		}

		/// <summary>
		/// Copies only the name, with no base call and no data flag check.
		/// </summary>
		protected override void UpdateContent(SmallBusinessCodeData source)
		{
			this.dataBuffer.Name = source.Name;
	    }

		protected override void PushContent(SmallBusinessCodeData target)
		{
			// The buffer's string is converted to the data layer's Text type by an explicit cast.
			target.Name = (Text)dataBuffer.Name;
	    }

		#region Modified Management

		static bool MasterDataEquals(SmallBusinessCodeDataBuffer x, SmallBusinessCodeDataBuffer y)
		{
			return x.Name == y.Name;
		}

		protected override void UpdateModificationFlags()
		{
			// Only the name is compared, and unlike the rule set no base flag update follows.
			editContext.SetModificationFlags(DataCore.CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		#endregion // Modified Management

		#region Validation

		/// <summary>
		/// Shared by all codes: the name is required and must be unique.
		/// </summary>
		static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor()),
		};

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion // Validation

		#region Properties

		public string Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
				{
					return NameProperty.GetDescriptor();
				}
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public sealed class NameProperty : BONamePropertyDescriptor<SmallBusinessCode>
		{
			[DebuggerStepThrough]
			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private NameProperty() { }

			protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
			{
				// The name's description text uses the Description entry rather than a
				// name-specific one.
				return (BOPropertyAttribute<string>)BOPropertyDescription.Description.Value;
			}

			protected override BOPropertyValue<string> CoreGetValue(SmallBusinessCode component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(SmallBusinessCode component, BOPropertyValue<string> value)
			{
				// Writes the buffer directly; modification tracking is left to
				// UpdateModificationFlags.
				component.dataBuffer.Name = value.Value;
			}

			private static readonly NameProperty sharedDescriptor = new NameProperty();
		}

        #endregion // Properties
    }
}
