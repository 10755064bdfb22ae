/*
 * Binds the cover-sheet entity to its XML-backed data buffer and exposes each field as a typed
 * property routed through the descriptors in Properties. UpdateContent loads the stored XML into
 * the buffer and marks it default when none is stored. If no default XML is supplied either, it
 * seeds the offeror name and location from the workspace company. PushContent writes XML back only
 * for non-default buffers. The IsDefault flag links these steps: OnChanged clears it during edits,
 * and UpdateModificationFlags combines it with a data comparison to set the Master flag.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// A tightened component binding to the data entity CoverSheetInfoData.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	[BMRedirectParent]
	public abstract partial class CoverSheetInfo :
		BusinessEntity<CoverSheetInfoData, CoverSheetInfoDataBuffer, BOEditContext<CoverSheetInfoDataBuffer>>, IParentContent, INotifyChanged
	{
		/// <summary>
		/// An internal constructor on an abstract class lets only types in this assembly derive
		/// from it.
		/// </summary>
		internal CoverSheetInfo() { }

		/// <summary>
		/// Hides the inherited static GetDescriptor and returns the descriptor for CoverSheetInfo;
		/// the BODescriptorType attribute above names the nested Descriptor class.
		/// </summary>
		public static new BODescriptor GetDescriptor()
		{
			return BODescriptor.GetDescriptor<CoverSheetInfo>();
		}

		/// <summary>
		/// Instance route to the same descriptor, so code holding a base-typed reference still
		/// reaches the CoverSheetInfo property lookup.
		/// </summary>
		protected override BODescriptor GetComponentDescriptor()
		{
			return GetDescriptor();
		}

		/// <summary>
		/// New instances need no setup here; content for an empty record is produced in
		/// UpdateContent.
		/// </summary>
		protected override void OnInitializeNew()
		{
		}

		/// <summary>
		/// Example: source.Data is null and GetDefaultData returns null. IsDefault becomes true,
		/// SetXml receives null, and the second check then copies the company's name and location
		/// into the offeror fields.
		/// </summary>
		protected override void UpdateContent(CoverSheetInfoData source)
		{
			var xml = source.Data;

			// Detect whether this is default output and process accordingly
			if ((dataBuffer.IsDefault = TextUtils.IsNullOrEmpty(xml)))
			{
				// IsDefault was already set by the assignment in the condition, so XML supplied by
				// a subclass here still leaves the buffer marked default, and PushContent will not
				// save it.
				xml = GetDefaultData();
			}

			// Called on every path, with the stored XML, the subclass default, or an empty value
			// when neither exists.
			dataBuffer.Data.SetXml(xml);

			// If we are just starting a new Pricing Proposal creation, fill in some of the cover sheet data.
			if (TextUtils.IsNullOrEmpty(xml))
			{
				// Reached only when both the stored and the default XML are empty. It reads
				// company info from the parent workspace, so the entity must already be attached
				// to one.
				var companyInfo = ParentWorkspace.CompanyInfo.DataBuffer;

				// These writes go straight to the buffer, bypassing the descriptors, and come
				// after SetXml so the parsed XML cannot overwrite them.
				dataBuffer.Data.OfferorName = companyInfo.Name;
				dataBuffer.Data.OfferorLocation = companyInfo.Location;
			}
		}

		/// <summary>
		/// Subclasses may return default XML; the base null result leads to the company-seeded
		/// values in UpdateContent.
		/// </summary>
		protected virtual string GetDefaultData() { return null; }

		protected override void PushContent(CoverSheetInfoData target)
		{
			// We wish to receive null content in the event this configuration corresponds to the
			// default value of the attribute.
			if (!dataBuffer.IsDefault)
			{
				// Skipped for a default buffer, so target.Data keeps whatever it held and the
				// default or seeded content is not written out.
				target.Data = dataBuffer.Data.GetXml();
			}
		}

		protected override void UpdateModificationFlags()
		{
			// bufferA is the current state and bufferB is the state captured when editing began.
			var bufferA = dataBuffer;
			var bufferB = editContext.OriginalDataBuffer;

			// Master is set only when the current buffer is non-default and differs from the
			// original. If the current buffer is default, the result is false. If it was edited
			// while the original was default, the result is true even when the data are equal. If
			// both are non-default with equal data, the result is false.
			editContext.SetModificationFlags(
				CoreDataFlags.Master,
				!bufferA.IsDefault &&
				(bufferB.IsDefault || !(bufferA.Data.Equals(bufferB.Data))));
		}

		/// <summary>
		/// Raised at the end of OnChanged, after base.OnChanged has run.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// The first change made while editing clears IsDefault, so PushContent and
		/// UpdateModificationFlags then treat the content as user data. Changes made outside
		/// editing leave the flag as it is.
		/// </summary>
		protected override void OnChanged()
		{
			// If this instance's value is currently the default and a change has been made, alert it
			// that it should no longer be considered so.
			if (dataBuffer.IsDefault && IsEditing())
			{
				dataBuffer.IsDefault = false;
			}

			base.OnChanged();

			// Checked for null because no handler may be attached; SafeInvoke receives this entity
			// as the sender.
			if (Changed != null)
			{
				Changed.SafeInvoke(this);
			}
		}

		/// <summary>
		/// One static rule shared by every instance; it pairs with the required flag on
		/// OfferorNameProperty, and no other field is validated here.
		/// </summary>
		private static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(Properties.OfferorNameProperty.GetDescriptor()),
		};

		/// <summary>
		/// Returns the same static array on each call, so changing its contents would affect every
		/// instance.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#region Properties

		/// <summary>
		/// Each accessor forwards to its descriptor's GetValue or SetValue instead of touching
		/// dataBuffer, so reads and writes pass through the descriptor base classes.
		/// </summary>
		public string OfferorName
		{
			get { return Properties.OfferorNameProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorNameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorAddress
		{
			get { return Properties.OfferorAddressProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorAddressProperty.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorAddress2
		{
			get { return Properties.OfferorAddress2Property.GetDescriptor().GetValue(this); }
			set { Properties.OfferorAddress2Property.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorCity
		{
			get { return Properties.OfferorCityProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorCityProperty.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorState
		{
			get { return Properties.OfferorStateProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorStateProperty.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorZip
		{
			get { return Properties.OfferorZipProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorZipProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// CountryCode-typed, matching OfferorCountryProperty's value type.
		/// </summary>
		public CountryCode OfferorCountry
		{
			get { return Properties.OfferorCountryProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorCountryProperty.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorPOCName
		{
			get { return Properties.OfferorPOCNameProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorPOCNameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorPOCTitle
		{
			get { return Properties.OfferorPOCTitleProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorPOCTitleProperty.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorPOCPhone
		{
			get { return Properties.OfferorPOCPhoneProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorPOCPhoneProperty.GetDescriptor().SetValue(this, value); }
		}

		public string OfferorPOCEmail
		{
			get { return Properties.OfferorPOCEmailProperty.GetDescriptor().GetValue(this); }
			set { Properties.OfferorPOCEmailProperty.GetDescriptor().SetValue(this, value); }
		}

		public string CAOName
		{
			get { return Properties.CAONameProperty.GetDescriptor().GetValue(this); }
			set { Properties.CAONameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string CAOAddress
		{
			get { return Properties.CAOAddressProperty.GetDescriptor().GetValue(this); }
			set { Properties.CAOAddressProperty.GetDescriptor().SetValue(this, value); }
		}

		public string CAOAddress2
		{
			get { return Properties.CAOAddress2Property.GetDescriptor().GetValue(this); }
			set { Properties.CAOAddress2Property.GetDescriptor().SetValue(this, value); }
		}

		public string CAOCity
		{
			get { return Properties.CAOCityProperty.GetDescriptor().GetValue(this); }
			set { Properties.CAOCityProperty.GetDescriptor().SetValue(this, value); }
		}

		public string CAOState
		{
			get { return Properties.CAOStateProperty.GetDescriptor().GetValue(this); }
			set { Properties.CAOStateProperty.GetDescriptor().SetValue(this, value); }
		}
		
		public string CAOZip
		{
			get { return Properties.CAOZipProperty.GetDescriptor().GetValue(this); }
			set { Properties.CAOZipProperty.GetDescriptor().SetValue(this, value); }
		}

		public CountryCode CAOCountry
		{
			get { return Properties.CAOCountryProperty.GetDescriptor().GetValue(this); }
			set { Properties.CAOCountryProperty.GetDescriptor().SetValue(this, value); }
		}

		public string CAOPhone
		{
			get { return Properties.CAOPhoneProperty.GetDescriptor().GetValue(this); }
			set { Properties.CAOPhoneProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// The property has the same name as its enum type; in the declaration the type name refers
		/// to the enum.
		/// </summary>
		public ContractActionType ContractActionType
		{
			get { return Properties.ContractActionTypeProperty.GetDescriptor().GetValue(this); }
			set { Properties.ContractActionTypeProperty.GetDescriptor().SetValue(this, value); }
		}
		
		public bool PricingDataIncluded
		{
			get { return Properties.PricingDataIncludedProperty.GetDescriptor().GetValue(this); }
			set { Properties.PricingDataIncludedProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool GovernmentPropertyRequired
		{
			get { return Properties.GovernmentPropertyRequiredProperty.GetDescriptor().GetValue(this); }
			set { Properties.GovernmentPropertyRequiredProperty.GetDescriptor().SetValue(this, value); }
		}
		
		public bool CASBRegulationsSubject
		{
			get { return Properties.CASBRegulationsSubjectProperty.GetDescriptor().GetValue(this); }
			set { Properties.CASBRegulationsSubjectProperty.GetDescriptor().SetValue(this, value); }
		}
		
		public bool CASBDisclosureStatementSubmitted
		{
			get { return Properties.CASBDisclosureStatementSubmittedProperty.GetDescriptor().GetValue(this); }
			set { Properties.CASBDisclosureStatementSubmittedProperty.GetDescriptor().SetValue(this, value); }
		}
		
		public bool CASBDisclosureStatementAdequate
		{
			get { return Properties.CASBDisclosureStatementAdequateProperty.GetDescriptor().GetValue(this); }
			set { Properties.CASBDisclosureStatementAdequateProperty.GetDescriptor().SetValue(this, value); }
		}
		
		public bool CASBRequirementNoncomplianceNotified
		{
			get { return Properties.CASBRequirementNoncomplianceNotifiedProperty.GetDescriptor().GetValue(this); }
			set { Properties.CASBRequirementNoncomplianceNotifiedProperty.GetDescriptor().SetValue(this, value); }
		}
		
		public bool EAPConsistent
		{
			get { return Properties.EAPConsistentProperty.GetDescriptor().GetValue(this); }
			set { Properties.EAPConsistentProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region Descriptor

		/// <summary>
		/// Maps property ids to the descriptor singletons in Properties; the BODescriptorType
		/// attribute on CoverSheetInfo names this class.
		/// </summary>
		internal new sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Tests ids one after another and returns on the first match. Each id appears once, so
			/// the order only affects how many comparisons a lookup takes.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.OfferorName) return Properties.OfferorNameProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorAddress) return Properties.OfferorAddressProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorAddress2) return Properties.OfferorAddress2Property.GetDescriptor();
				if (propertyId == PropertyIds.OfferorCity) return Properties.OfferorCityProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorState) return Properties.OfferorStateProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorZip) return Properties.OfferorZipProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorCountry) return Properties.OfferorCountryProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorPOCName) return Properties.OfferorPOCNameProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorPOCTitle) return Properties.OfferorPOCTitleProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorPOCPhone) return Properties.OfferorPOCPhoneProperty.GetDescriptor();
				if (propertyId == PropertyIds.OfferorPOCEmail) return Properties.OfferorPOCEmailProperty.GetDescriptor();
				if (propertyId == PropertyIds.CAOName) return Properties.CAONameProperty.GetDescriptor();
				if (propertyId == PropertyIds.CAOAddress) return Properties.CAOAddressProperty.GetDescriptor();
				if (propertyId == PropertyIds.CAOAddress2) return Properties.CAOAddress2Property.GetDescriptor();
				if (propertyId == PropertyIds.CAOCity) return Properties.CAOCityProperty.GetDescriptor();
				if (propertyId == PropertyIds.CAOState) return Properties.CAOStateProperty.GetDescriptor();
				if (propertyId == PropertyIds.CAOZip) return Properties.CAOZipProperty.GetDescriptor();
				if (propertyId == PropertyIds.CAOCountry) return Properties.CAOCountryProperty.GetDescriptor();
				if (propertyId == PropertyIds.CAOPhone) return Properties.CAOPhoneProperty.GetDescriptor();
				if (propertyId == PropertyIds.ContractActionType) return Properties.ContractActionTypeProperty.GetDescriptor();
				if (propertyId == PropertyIds.PricingDataIncluded) return Properties.PricingDataIncludedProperty.GetDescriptor();
				if (propertyId == PropertyIds.GovernmentPropertyRequired) return Properties.GovernmentPropertyRequiredProperty.GetDescriptor();
				if (propertyId == PropertyIds.CASBRegulationsSubject) return Properties.CASBRegulationsSubjectProperty.GetDescriptor();
				if (propertyId == PropertyIds.CASBDisclosureStatementSubmitted) return Properties.CASBDisclosureStatementSubmittedProperty.GetDescriptor();
				if (propertyId == PropertyIds.CASBDisclosureStatementAdequate) return Properties.CASBDisclosureStatementAdequateProperty.GetDescriptor();
				if (propertyId == PropertyIds.CASBRequirementNoncomplianceNotified) return Properties.CASBRequirementNoncomplianceNotifiedProperty.GetDescriptor();
				if (propertyId == PropertyIds.EAPConsistent) return Properties.EAPConsistentProperty.GetDescriptor();

				// Any id not listed above, including one for a descriptor that was never added to
				// this chain, is handed to BODescriptor.
				return base.GetPropertyDescriptor(propertyId);
			}

		}

		#endregion
	}
}
