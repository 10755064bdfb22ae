/*
 * Defines one nested descriptor class per CoverSheetInfo property, each a singleton that maps a
 * property id to a field of the entity's data buffer. Every descriptor reads and writes
 * component.dataBuffer.Data directly: offeror and CAO address parts go through the OfferorLocation
 * and CAOLocation objects, point-of-contact parts go through OfferorPOC, and the rest are
 * top-level fields. Each field gets a base descriptor class suited to its kind (plain text,
 * address, city, state, zip, country, enum or boolean), so type-specific behaviour comes from that
 * base. Only OfferorName overrides the required flag and the maximum length. The entity's property
 * accessors and its Descriptor lookup both reach these classes through GetDescriptor.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
	partial class CoverSheetInfo
	{
		/// <summary>
		/// Exposes descriptors for each of the entity's properties.
		/// </summary>
		public new abstract class Properties : BusinessObject.Properties
		{
			/// <summary>
			/// A private constructor on an abstract class means Properties can never be
			/// instantiated; it only groups the nested descriptor types, and 'new' hides the
			/// Properties container inherited from BusinessObject.
			/// </summary>
			private Properties() { }

			#region OfferorName

			/// <summary>
			/// Descriptor for the offeror name, a plain-text field stored at the top level of the
			/// data object. It is the only descriptor in this class that overrides the required
			/// flag and the maximum length.
			/// </summary>
			public sealed class OfferorNameProperty :
				BOPlainTextPropertyDescriptor<CoverSheetInfo>
			{
				/// <summary>
				/// Returns the single shared instance; with the constructor private, every caller
				/// and the Descriptor lookup receive the same object.
				/// </summary>
				public static OfferorNameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				/// <summary>
				/// The id passed to the base is the same one Descriptor.GetPropertyDescriptor tests
				/// for when it returns this instance.
				/// </summary>
				private OfferorNameProperty() : base(PropertyIds.OfferorName) { }

				/// <summary>
				/// Reports the field as required whatever context is passed. CoverSheetInfo's rules
				/// array pairs this with a BORequiredPropertyRule built on this same descriptor.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				/// <summary>
				/// A fixed limit of 100 that ignores the context argument.
				/// </summary>
				protected override int CoreGetMaxLength(IComponentContext context)
				{
					return 100;
				}

				/// <summary>
				/// Reads the raw string from the entity's data buffer; the string is converted
				/// implicitly to BOPropertyValue&lt;string&gt; on return.
				/// </summary>
				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.OfferorName;
				}

				/// <summary>
				/// Unwraps value.Value and stores it as given; this method itself checks neither
				/// the required flag nor the 100-character limit.
				/// </summary>
				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorName = value.Value;
				}

				/// <summary>
				/// Created once during type initialisation, before GetDescriptor can read it, and
				/// never reassigned.
				/// </summary>
				private static readonly OfferorNameProperty sharedDescriptor = new OfferorNameProperty();
			}

			#endregion

			#region OfferorAddress

			/// <summary>
			/// First address line of the offeror, kept inside the OfferorLocation object of the
			/// data rather than as a top-level field. Nothing is overridden here, so its required
			/// flag and length come from BOAddressPropertyDescriptor.
			/// </summary>
			public sealed class OfferorAddressProperty :
				BOAddressPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorAddressProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorAddressProperty() : base(PropertyIds.OfferorAddress) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					// Reads through OfferorLocation, the same object that UpdateContent replaces
					// with the company's location when a new cover sheet starts with no XML.
					return component.dataBuffer.Data.OfferorLocation.Address;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					// Writes into whatever object OfferorLocation refers to at the time of the
					// call, so a location assigned in UpdateContent receives this edit.
					component.dataBuffer.Data.OfferorLocation.Address = value.Value;
				}

				private static readonly OfferorAddressProperty sharedDescriptor = new OfferorAddressProperty();
			}

			#endregion

			#region OfferorAddress2

			/// <summary>
			/// Second offeror address line, stored beside Address in OfferorLocation and using the
			/// same address base descriptor.
			/// </summary>
			public sealed class OfferorAddress2Property :
				BOAddressPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorAddress2Property GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorAddress2Property() : base(PropertyIds.OfferorAddress2) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					// Same OfferorLocation path as OfferorAddressProperty, differing only in the
					// Address2 member.
					return component.dataBuffer.Data.OfferorLocation.Address2;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorLocation.Address2 = value.Value;
				}

				private static readonly OfferorAddress2Property sharedDescriptor = new OfferorAddress2Property();
			}

			#endregion

			#region OfferorCity

			/// <summary>
			/// Offeror city, held in OfferorLocation and described by the city-specific base class.
			/// </summary>
			public sealed class OfferorCityProperty :
				BOCityPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorCityProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorCityProperty() : base(PropertyIds.OfferorCity) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.OfferorLocation.City;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorLocation.City = value.Value;
				}

				private static readonly OfferorCityProperty sharedDescriptor = new OfferorCityProperty();
			}

			#endregion

			#region OfferorState

			/// <summary>
			/// Offeror state, kept as a plain string in OfferorLocation, with state-specific
			/// behaviour inherited from BOStatePropertyDescriptor.
			/// </summary>
			public sealed class OfferorStateProperty :
				BOStatePropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorStateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorStateProperty() : base(PropertyIds.OfferorState) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.OfferorLocation.State;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorLocation.State = value.Value;
				}

				private static readonly OfferorStateProperty sharedDescriptor = new OfferorStateProperty();
			}

			#endregion

			#region OfferorZip

			/// <summary>
			/// Offeror postal code, a string in OfferorLocation handled by the zip base descriptor.
			/// </summary>
			public sealed class OfferorZipProperty :
				BOZipPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorZipProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorZipProperty() : base(PropertyIds.OfferorZip) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.OfferorLocation.Zip;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorLocation.Zip = value.Value;
				}

				private static readonly OfferorZipProperty sharedDescriptor = new OfferorZipProperty();
			}

			#endregion

			#region OfferorCountry

			/// <summary>
			/// Unlike the other location parts, the country is typed as CountryCode, so the getter
			/// and setter wrap and unwrap BOPropertyValue&lt;CountryCode&gt; instead of a string.
			/// </summary>
			public sealed class OfferorCountryProperty :
				BOCountryPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorCountryProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorCountryProperty() : base(PropertyIds.OfferorCountry) { }

				protected override BOPropertyValue<CountryCode> CoreGetValue(CoverSheetInfo component)
				{
					// Returns the CountryCode held in OfferorLocation, converted implicitly to the
					// wrapper type.
					return component.dataBuffer.Data.OfferorLocation.Country;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<CountryCode> value)
				{
					// Only the unwrapped CountryCode is kept in the data object.
					component.dataBuffer.Data.OfferorLocation.Country = value.Value;
				}

				private static readonly OfferorCountryProperty sharedDescriptor = new OfferorCountryProperty();
			}

			#endregion

			#region OfferorPOCName

			/// <summary>
			/// Point-of-contact name, read from the OfferorPOC object rather than from the
			/// location. The point-of-contact fields all use the plain-text base with no overrides.
			/// </summary>
			public sealed class OfferorPOCNameProperty :
				BOPlainTextPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorPOCNameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorPOCNameProperty() : base(PropertyIds.OfferorPOCName) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					// The OfferorPOC path is shared by the name, title, phone and email
					// descriptors that follow.
					return component.dataBuffer.Data.OfferorPOC.Name;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorPOC.Name = value.Value;
				}

				private static readonly OfferorPOCNameProperty sharedDescriptor = new OfferorPOCNameProperty();
			}

			#endregion

			#region OfferorPOCTitle

			/// <summary>
			/// Title of the offeror's point of contact, stored in OfferorPOC as plain text.
			/// </summary>
			public sealed class OfferorPOCTitleProperty :
				BOPlainTextPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorPOCTitleProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorPOCTitleProperty() : base(PropertyIds.OfferorPOCTitle) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.OfferorPOC.Title;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorPOC.Title = value.Value;
				}

				private static readonly OfferorPOCTitleProperty sharedDescriptor = new OfferorPOCTitleProperty();
			}

			#endregion

			#region OfferorPOCPhone

			/// <summary>
			/// Point-of-contact phone, kept as plain text; this descriptor adds no format check of
			/// its own.
			/// </summary>
			public sealed class OfferorPOCPhoneProperty :
				BOPlainTextPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorPOCPhoneProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorPOCPhoneProperty() : base(PropertyIds.OfferorPOCPhone) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.OfferorPOC.Phone;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorPOC.Phone = value.Value;
				}

				private static readonly OfferorPOCPhoneProperty sharedDescriptor = new OfferorPOCPhoneProperty();
			}

			#endregion

			#region OfferorPOCEmail

			/// <summary>
			/// Point-of-contact email, also plain text in OfferorPOC, with no format check in this
			/// class.
			/// </summary>
			public sealed class OfferorPOCEmailProperty :
				BOPlainTextPropertyDescriptor<CoverSheetInfo>
			{
				public static OfferorPOCEmailProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private OfferorPOCEmailProperty() : base(PropertyIds.OfferorPOCEmail) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.OfferorPOC.Email;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.OfferorPOC.Email = value.Value;
				}

				private static readonly OfferorPOCEmailProperty sharedDescriptor = new OfferorPOCEmailProperty();
			}

			#endregion
			
			#region CAOName

			/// <summary>
			/// CAO name is a top-level data field like OfferorName, but it has neither the required
			/// flag nor the 100-character cap that OfferorName overrides.
			/// </summary>
			public sealed class CAONameProperty :
				BOPlainTextPropertyDescriptor<CoverSheetInfo>
			{
				public static CAONameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CAONameProperty() : base(PropertyIds.CAOName) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CAOName;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.CAOName = value.Value;
				}

				private static readonly CAONameProperty sharedDescriptor = new CAONameProperty();
			}
			#endregion

			#region CAOAddress

			/// <summary>
			/// The CAO address parts mirror the offeror ones but go through CAOLocation instead of
			/// OfferorLocation, and UpdateContent seeds nothing here.
			/// </summary>
			public sealed class CAOAddressProperty :
				BOAddressPropertyDescriptor<CoverSheetInfo>
			{
				public static CAOAddressProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CAOAddressProperty() : base(PropertyIds.CAOAddress) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CAOLocation.Address;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.CAOLocation.Address = value.Value;
				}

				private static readonly CAOAddressProperty sharedDescriptor = new CAOAddressProperty();
			}

			#endregion

			#region CAOAddress2

			/// <summary>
			/// Second CAO address line, kept in CAOLocation under the address base descriptor.
			/// </summary>
			public sealed class CAOAddress2Property :
				BOAddressPropertyDescriptor<CoverSheetInfo>
			{
				public static CAOAddress2Property GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CAOAddress2Property() : base(PropertyIds.CAOAddress2) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CAOLocation.Address2;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.CAOLocation.Address2 = value.Value;
				}

				private static readonly CAOAddress2Property sharedDescriptor = new CAOAddress2Property();
			}

			#endregion

			#region CAOCity

			/// <summary>
			/// CAO city in CAOLocation, using the city base descriptor.
			/// </summary>
			public sealed class CAOCityProperty :
				BOCityPropertyDescriptor<CoverSheetInfo>
			{
				public static CAOCityProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CAOCityProperty() : base(PropertyIds.CAOCity) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CAOLocation.City;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.CAOLocation.City = value.Value;
				}

				private static readonly CAOCityProperty sharedDescriptor = new CAOCityProperty();
			}

			#endregion

			#region CAOState

			/// <summary>
			/// CAO state in CAOLocation, a string handled by the state base descriptor.
			/// </summary>
			public sealed class CAOStateProperty :
				BOStatePropertyDescriptor<CoverSheetInfo>
			{
				public static CAOStateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CAOStateProperty() : base(PropertyIds.CAOState) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CAOLocation.State;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.CAOLocation.State = value.Value;
				}

				private static readonly CAOStateProperty sharedDescriptor = new CAOStateProperty();
			}

			#endregion

			#region CAOZip

			/// <summary>
			/// CAO postal code in CAOLocation, handled by the zip base descriptor.
			/// </summary>
			public sealed class CAOZipProperty :
				BOZipPropertyDescriptor<CoverSheetInfo>
			{
				public static CAOZipProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CAOZipProperty() : base(PropertyIds.CAOZip) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CAOLocation.Zip;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.CAOLocation.Zip = value.Value;
				}

				private static readonly CAOZipProperty sharedDescriptor = new CAOZipProperty();
			}

			#endregion

			#region CAOCountry

			/// <summary>
			/// Typed as CountryCode, like OfferorCountryProperty, but read from and written to
			/// CAOLocation.
			/// </summary>
			public sealed class CAOCountryProperty :
				BOCountryPropertyDescriptor<CoverSheetInfo>
			{
				public static CAOCountryProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CAOCountryProperty() : base(PropertyIds.CAOCountry) { }

				protected override BOPropertyValue<CountryCode> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CAOLocation.Country;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<CountryCode> value)
				{
					component.dataBuffer.Data.CAOLocation.Country = value.Value;
				}

				private static readonly CAOCountryProperty sharedDescriptor = new CAOCountryProperty();
			}

			#endregion

			#region CAOPhone

			/// <summary>
			/// CAO phone is a top-level field of the data, not part of CAOLocation, and is treated
			/// as plain text.
			/// </summary>
			public sealed class CAOPhoneProperty :
				BOPlainTextPropertyDescriptor<CoverSheetInfo>
			{
				public static CAOPhoneProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CAOPhoneProperty() : base(PropertyIds.CAOPhone) { }

				protected override BOPropertyValue<string> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CAOPhone;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Data.CAOPhone = value.Value;
				}

				private static readonly CAOPhoneProperty sharedDescriptor = new CAOPhoneProperty();
			}

			#endregion

			#region ContractActionType

			/// <summary>
			/// Enum-valued descriptor; the second type argument fixes the value type to
			/// ContractActionType, which the getter and setter wrap in BOPropertyValue.
			/// </summary>
			public sealed class ContractActionTypeProperty :
				BOEnumPropertyDescriptor<CoverSheetInfo, ContractActionType>
			{
				public static ContractActionTypeProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private ContractActionTypeProperty() : base(PropertyIds.ContractActionType) { }

				protected override BOPropertyValue<ContractActionType> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.ContractActionType;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<ContractActionType> value)
				{
					component.dataBuffer.Data.ContractActionType = value.Value;
				}

				private static readonly ContractActionTypeProperty sharedDescriptor = new ContractActionTypeProperty();
			}

			#endregion

			#region PricingDataIncluded

			/// <summary>
			/// First of several boolean flags. Each one is a top-level bool field wrapped in
			/// BOPropertyValue&lt;bool&gt; and described by BOBooleanPropertyDescriptor.
			/// </summary>
			public sealed class PricingDataIncludedProperty :
				BOBooleanPropertyDescriptor<CoverSheetInfo>
			{
				public static PricingDataIncludedProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private PricingDataIncludedProperty() : base(PropertyIds.PricingDataIncluded) { }

				protected override BOPropertyValue<bool> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.PricingDataIncluded;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.Data.PricingDataIncluded = value.Value;
				}

				private static readonly PricingDataIncludedProperty sharedDescriptor = new PricingDataIncludedProperty();
			}

			#endregion

			#region GovernmentPropertyRequired

			/// <summary>
			/// Boolean flag stored directly on the data object and wrapped like the other flags.
			/// </summary>
			public sealed class GovernmentPropertyRequiredProperty :
				BOBooleanPropertyDescriptor<CoverSheetInfo>
			{
				public static GovernmentPropertyRequiredProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private GovernmentPropertyRequiredProperty() : base(PropertyIds.GovernmentPropertyRequired) { }

				protected override BOPropertyValue<bool> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.GovernmentPropertyRequired;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.Data.GovernmentPropertyRequired = value.Value;
				}

				private static readonly GovernmentPropertyRequiredProperty sharedDescriptor = new GovernmentPropertyRequiredProperty();
			}

			#endregion

			#region CASBRegulationsSubject

			/// <summary>
			/// Boolean flag read and written at the top level of the data object.
			/// </summary>
			public sealed class CASBRegulationsSubjectProperty :
				BOBooleanPropertyDescriptor<CoverSheetInfo>
			{
				public static CASBRegulationsSubjectProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CASBRegulationsSubjectProperty() : base(PropertyIds.CASBRegulationsSubject) { }

				protected override BOPropertyValue<bool> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CASBRegulationsSubject;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.Data.CASBRegulationsSubject = value.Value;
				}

				private static readonly CASBRegulationsSubjectProperty sharedDescriptor = new CASBRegulationsSubjectProperty();
			}

			#endregion

			#region CASBDisclosureStatementSubmitted

			/// <summary>
			/// Boolean flag with the same top-level storage as the other CASB flags.
			/// </summary>
			public sealed class CASBDisclosureStatementSubmittedProperty :
				BOBooleanPropertyDescriptor<CoverSheetInfo>
			{
				public static CASBDisclosureStatementSubmittedProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CASBDisclosureStatementSubmittedProperty() : base(PropertyIds.CASBDisclosureStatementSubmitted) { }

				protected override BOPropertyValue<bool> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CASBDisclosureStatementSubmitted;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.Data.CASBDisclosureStatementSubmitted = value.Value;
				}

				private static readonly CASBDisclosureStatementSubmittedProperty sharedDescriptor = new CASBDisclosureStatementSubmittedProperty();
			}

			#endregion

			#region CASBDisclosureStatementAdequate

			/// <summary>
			/// Boolean flag, independent of CASBDisclosureStatementSubmitted; nothing here links
			/// the two values.
			/// </summary>
			public sealed class CASBDisclosureStatementAdequateProperty :
				BOBooleanPropertyDescriptor<CoverSheetInfo>
			{
				public static CASBDisclosureStatementAdequateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CASBDisclosureStatementAdequateProperty() : base(PropertyIds.CASBDisclosureStatementAdequate) { }

				protected override BOPropertyValue<bool> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CASBDisclosureStatementAdequate;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.Data.CASBDisclosureStatementAdequate = value.Value;
				}

				private static readonly CASBDisclosureStatementAdequateProperty sharedDescriptor = new CASBDisclosureStatementAdequateProperty();
			}

			#endregion

			#region CASBRequirementNoncomplianceNotified

			/// <summary>
			/// Boolean flag stored directly on the data object.
			/// </summary>
			public sealed class CASBRequirementNoncomplianceNotifiedProperty :
				BOBooleanPropertyDescriptor<CoverSheetInfo>
			{
				public static CASBRequirementNoncomplianceNotifiedProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CASBRequirementNoncomplianceNotifiedProperty() : base(PropertyIds.CASBRequirementNoncomplianceNotified) { }

				protected override BOPropertyValue<bool> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.CASBRequirementNoncomplianceNotified;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.Data.CASBRequirementNoncomplianceNotified = value.Value;
				}

				private static readonly CASBRequirementNoncomplianceNotifiedProperty sharedDescriptor = new CASBRequirementNoncomplianceNotifiedProperty();
			}

			#endregion

			#region EAPConsistent

			/// <summary>
			/// Last descriptor. A new property needs a class like this, a line in
			/// Descriptor.GetPropertyDescriptor and an accessor in CoverSheetInfo; otherwise an id
			/// lookup for it falls through to the base descriptor.
			/// </summary>
			public sealed class EAPConsistentProperty :
				BOBooleanPropertyDescriptor<CoverSheetInfo>
			{
				public static EAPConsistentProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private EAPConsistentProperty() : base(PropertyIds.EAPConsistent) { }

				protected override BOPropertyValue<bool> CoreGetValue(CoverSheetInfo component)
				{
					return component.dataBuffer.Data.EAPConsistent;
				}

				protected override void CoreSetValue(CoverSheetInfo component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.Data.EAPConsistent = value.Value;
				}

				private static readonly EAPConsistentProperty sharedDescriptor = new EAPConsistentProperty();
			}

			#endregion
		}
	}
}
