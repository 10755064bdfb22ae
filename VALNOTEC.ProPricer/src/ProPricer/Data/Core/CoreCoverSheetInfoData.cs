/*
 * Holds offeror name, location and point of contact, the contract administration office's name,
 * location and phone, and a set of contract flags, and round-trips them through an XML string.
 * GetXml builds a Data root and adds Offeror, ContractAdministrationOffice and Contract sections.
 * SetXml parses a string and loads the same three sections. Nested locations and contacts are
 * delegated to LocationInfoData and ContactInfoData. Reset goes through SetXml with no text, so
 * clearing and loading share one path.
 */
using VALNOTEC.ProPricer.Data.Core;
using System.Xml;
using VALNOTEC.ProPricer.General;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data.Core
{
	internal struct CoreCoverSheetInfoData
	{
		internal string OfferorName;
		internal LocationInfoData OfferorLocation;
		internal ContactInfoData OfferorPOC;

		internal string CAOName;
		internal LocationInfoData CAOLocation;
		internal string CAOPhone;

		internal ContractActionType ContractActionType;
		internal bool PricingDataIncluded;
		internal bool GovernmentPropertyRequired;
		internal bool CASBRegulationsSubject;
		internal bool CASBDisclosureStatementSubmitted;
		internal bool CASBDisclosureStatementAdequate;
		internal bool CASBRequirementNoncomplianceNotified;
		internal bool EAPConsistent;

		/// <summary>
		/// Loading from null makes CreateData supply an empty Data root, so every field is set
		/// exactly as when a stored document lacks all three sections.
		/// </summary>
		internal void Reset()
		{
			SetXml(null);
		}

		/// <summary>
		/// Compares all fourteen fields, the nested location and contact values through their own
		/// == operators; this is an overload, not an override, so object.Equals and GetHashCode
		/// keep the default value-type behavior.
		/// </summary>
		internal bool Equals(CoreCoverSheetInfoData other)
		{
			return
				OfferorName == other.OfferorName &&
				OfferorLocation == other.OfferorLocation &&
				OfferorPOC == other.OfferorPOC &&
				CAOName == other.CAOName &&
				CAOLocation == other.CAOLocation &&
				CAOPhone == other.CAOPhone &&
				ContractActionType == other.ContractActionType &&
				PricingDataIncluded == other.PricingDataIncluded &&
				GovernmentPropertyRequired == other.GovernmentPropertyRequired &&
				CASBRegulationsSubject == other.CASBRegulationsSubject &&
				CASBDisclosureStatementSubmitted == other.CASBDisclosureStatementSubmitted &&
				CASBDisclosureStatementAdequate == other.CASBDisclosureStatementAdequate &&
				CASBRequirementNoncomplianceNotified == other.CASBRequirementNoncomplianceNotified &&
				EAPConsistent == other.EAPConsistent;
		}

		/// <summary>
		/// Offeror and ContractAdministrationOffice share the same Name attribute and are told
		/// apart only by their parent element.
		/// </summary>
		internal static class XNames
		{
			// parent elements
			internal const string OfferorInfo = "Offeror";
			internal const string PointOfContactInfo = "PointOfContact";
			internal const string ContractAdministrationOfficeInfo = "ContractAdministrationOffice";
			internal const string ContractInfo = "Contract";

			// attributes
			internal const string Name = "Name";
			internal const string ContractActionType = "ActionType";
			internal const string PricingDataIncluded = "PricingDataIncluded";
			internal const string GovernmentPropertyRequired = "GovernmentPropertyRequired";
			internal const string CASBRegulationsSubject = "CASBRegulationsSubject";
			internal const string CASBDisclosureStatementSubmitted = "CASBDisclosureStatementSubmitted";
			internal const string CASBDisclosureStatementAdequate = "CASBDisclosureStatementAdequate";
			internal const string CASBRequirementNoncomplianceNotified = "CASBRequirementNoncomplianceNotified";
			internal const string EAPConsistent = "EAPConsistent";
		}

		/// <summary>
		/// Each constant is passed both to the write in SaveContractInfo and to the read in
		/// LoadContractInfo for the same attribute, so changing a value affects both saving and
		/// loading of that attribute.
		/// </summary>
		internal static class Defaults
		{
			internal const ContractActionType ContractActionType = Data.ContractActionType.Undefined;
			internal const bool PricingDataIncluded = false;
			internal const bool GovernmentPropertyRequired = false;
			internal const bool CASBRegulationsSubject = true;
			internal const bool CASBDisclosureStatementSubmitted = true;
			internal const bool CASBDisclosureStatementAdequate = true;
			internal const bool CASBRequirementNoncomplianceNotified = false;
			internal const bool EAPConsistent = true;
		}

		/// <summary>
		/// Sections are added in Offeror, ContractAdministrationOffice, Contract order; the result
		/// is null, not a bare Data root, when XMLUtils.HasContent reports the root empty, so
		/// callers must handle a null string.
		/// </summary>
		internal string GetXml()
		{
			var data = CreateData(null);

			SaveOfferorInfo(data);
			SaveContractAdministrationOfficeInfo(data);
			SaveContractInfo(data);

			return XMLUtils.HasContent(data) ? data.OuterXml : null;
		}

		internal void SetXml( string xml )
		{
			var data = CreateData(xml);

			LoadOfferorInfo(data);
			LoadContractAdministrationOfficeInfo(data);
			LoadContractInfo(data);
		}

		/// <summary>
		/// Null or empty text yields a fresh Data root; any other text is parsed as given and its
		/// document element is returned whatever its name, and XmlDocument.LoadXml throws
		/// XmlException if the text is not well-formed.
		/// </summary>
		private static XmlElement CreateData(string xml = null)
		{
			var xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(TextUtils.IsNullOrEmpty(xml) ? "<Data/>" : xml);
			return xmlDocument.DocumentElement;
		}

		private void SaveOfferorInfo(XmlElement data)
		{
			var offerorData = XMLUtils.CreateElement(data, XNames.OfferorInfo);

			XMLUtils.WriteAttribute(offerorData, OfferorName, XNames.Name);
			// The location element takes LocationInfoData's own element name, while the contact is
			// stored under PointOfContact instead of ContactInfoData's default tag, so
			// LoadOfferorInfo must pass the same two names.
			OfferorLocation.SaveContent(offerorData, LocationInfoData.XNames.Element);
			OfferorPOC.SaveContent(offerorData, XNames.PointOfContactInfo);

			XMLUtils.AppendChildIfNotEmpty(data, offerorData);
		}

		private void LoadOfferorInfo(XmlElement data)
		{
			var offerorData = XMLUtils.FindElement(data, XNames.OfferorInfo);

			XMLUtils.ReadAttribute(offerorData, out OfferorName, XNames.Name);
			OfferorLocation.LoadContent(offerorData, LocationInfoData.XNames.Element);
			OfferorPOC.LoadContent(offerorData, XNames.PointOfContactInfo);
		}

		private void SaveContractAdministrationOfficeInfo(XmlElement data)
		{
			var caoData = XMLUtils.CreateElement(data, XNames.ContractAdministrationOfficeInfo);

			XMLUtils.WriteAttribute(caoData, CAOName, XNames.Name);
			CAOLocation.SaveContent(caoData, LocationInfoData.XNames.Element);
			// The office phone is kept as a plain attribute on the office element rather than as a
			// nested contact element.
			XMLUtils.WriteAttribute(caoData, CAOPhone, ContactInfoData.XNames.Phone);

			XMLUtils.AppendChildIfNotEmpty(data, caoData);
		}

		private void LoadContractAdministrationOfficeInfo(XmlElement data)
		{
			var caoData = XMLUtils.FindElement(data, XNames.ContractAdministrationOfficeInfo);

			XMLUtils.ReadAttribute(caoData, out CAOName, XNames.Name);
			CAOLocation.LoadContent(caoData, LocationInfoData.XNames.Element);
			XMLUtils.ReadAttribute(caoData, out CAOPhone, ContactInfoData.XNames.Phone);
		}

		private void SaveContractInfo(XmlElement data)
		{
			var contractData = XMLUtils.CreateElement(data, XNames.ContractInfo);

			// The enum is written as its byte value, so ContractActionType members must fit in a
			// byte to survive the cast and the matching read in LoadContractInfo.
			XMLUtils.WriteAttribute(contractData, (byte)ContractActionType, XNames.ContractActionType, (byte)Defaults.ContractActionType);
			XMLUtils.WriteAttribute(contractData, PricingDataIncluded, XNames.PricingDataIncluded, Defaults.PricingDataIncluded);
			XMLUtils.WriteAttribute(contractData, GovernmentPropertyRequired, XNames.GovernmentPropertyRequired, Defaults.GovernmentPropertyRequired);
			XMLUtils.WriteAttribute(contractData, CASBRegulationsSubject, XNames.CASBRegulationsSubject, Defaults.CASBRegulationsSubject);
			XMLUtils.WriteAttribute(contractData, CASBDisclosureStatementSubmitted, XNames.CASBDisclosureStatementSubmitted, Defaults.CASBDisclosureStatementSubmitted);
			XMLUtils.WriteAttribute(contractData, CASBDisclosureStatementAdequate, XNames.CASBDisclosureStatementAdequate, Defaults.CASBDisclosureStatementAdequate);
			XMLUtils.WriteAttribute(contractData, CASBRequirementNoncomplianceNotified, XNames.CASBRequirementNoncomplianceNotified, Defaults.CASBRequirementNoncomplianceNotified);
			XMLUtils.WriteAttribute(contractData, EAPConsistent, XNames.EAPConsistent, Defaults.EAPConsistent);

			XMLUtils.AppendChildIfNotEmpty(data, contractData);
		}

		private void LoadContractInfo(XmlElement data)
		{
			var contractData = XMLUtils.FindElement(data, XNames.ContractInfo);

			// The nullable byte from ReadByteAttribute is unwrapped with Value and cast back to
			// the enum, mirroring the byte written in SaveContractInfo.
			ContractActionType = (ContractActionType)XMLUtils.ReadByteAttribute(contractData, XNames.ContractActionType, (byte)Defaults.ContractActionType).Value;
			XMLUtils.ReadAttribute(contractData, out PricingDataIncluded, XNames.PricingDataIncluded, Defaults.PricingDataIncluded);
			XMLUtils.ReadAttribute(contractData, out GovernmentPropertyRequired, XNames.GovernmentPropertyRequired, Defaults.GovernmentPropertyRequired);
			XMLUtils.ReadAttribute(contractData, out CASBRegulationsSubject, XNames.CASBRegulationsSubject, Defaults.CASBRegulationsSubject);
			XMLUtils.ReadAttribute(contractData, out CASBDisclosureStatementSubmitted, XNames.CASBDisclosureStatementSubmitted, Defaults.CASBDisclosureStatementSubmitted);
			XMLUtils.ReadAttribute(contractData, out CASBDisclosureStatementAdequate, XNames.CASBDisclosureStatementAdequate, Defaults.CASBDisclosureStatementAdequate);
			XMLUtils.ReadAttribute(contractData, out CASBRequirementNoncomplianceNotified, XNames.CASBRequirementNoncomplianceNotified, Defaults.CASBRequirementNoncomplianceNotified);
			XMLUtils.ReadAttribute(contractData, out EAPConsistent, XNames.EAPConsistent, Defaults.EAPConsistent);
		}
	}
}
