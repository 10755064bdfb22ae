/*
 * Holds work proposal form data, plus a settings struct that reads and writes named values in an
 * XML tree. FWPFormInfoData serializes a field id, line items and a large text value after the
 * base entity content. FWPFormInfoSettings parses an XML string once in its constructor. After
 * that, each property reads or writes one node, found by a section path and a name from Names,
 * with a fallback from Defaults. ToXml turns the edited tree back into a string. Milestones are
 * mapped between a fixed array and indexed child elements under Proposal/Milestones.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	/// <summary>
	/// Like DOEForm4620InfoData, but with an extra large text value, Data, which is written last.
	/// </summary>
	[Serializable]
	public sealed class FWPFormInfoData : CoreEntityData, IOptionalEntityData
	{
		internal EntityId? LineItemFieldId;
		[DataFlags(CoreDataFlags.Master)]
		internal DataContainer<LineItem> LineItems;
		[Clob]
		internal string Data;

		internal FWPFormInfoData()
		{
		}
		#region Public Methods

		/// <summary>
		/// Content exists when the field id is set or Data holds at least one character; an empty
		/// string counts as no content, and LineItems is not checked.
		/// </summary>
		public bool HasContent()
		{
			return LineItemFieldId.HasValue || !string.IsNullOrEmpty(Data);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// The order is base, field id, line items, then Data; ReadContent reads in the same order,
		/// so a change to one side must be made on both.
		/// </summary>
		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			writer.Write(LineItemFieldId);
			writer.Write(LineItems);
			writer.Write(Data);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			reader.Read(out LineItemFieldId);
			reader.Read(out LineItems);
			reader.Read(out Data);
		}

		#endregion

		#region Nested Types

		[Serializable]
		public struct LineItem : IDataUnit
		{
			[DataColumnName("ItemIndex")]
			internal int Index;
			internal EntityId ValueId;

			void IDataUnit.WriteContent(DataUnitWriter writer)
			{
				writer.Write(Index);
				writer.Write(ValueId);
			}

			void IDataUnit.ReadContent(DataUnitReader reader)
			{
				reader.Read(out Index);
				reader.Read(out ValueId);
			}
		}

		#endregion
	}

	/// <summary>
	/// Value-type wrapper over an XML element; copies of the struct share the same element, so a
	/// write through one copy is seen by the others.
	/// </summary>
	internal struct FWPFormInfoSettings
	{
		/// <summary>
		/// Section paths and node names used to locate each value in the XML tree.
		/// </summary>
		internal static class Names
		{
			#region General

			public static class General
			{
				/// <summary>
				/// The General section lives under a node named Default, not General.
				/// </summary>
				public const string Path = "Default";

				public const string WorkProposalNumber = "WorkProposalNumber";
				public const string RevisionNumber = "RevisionNumber";
				public const string WorkProposalTitle = "WorkProposalTitle";
				/// <summary>
				/// Lookups use this string value as it stands, not the constant's name, so editing
				/// it changes which node is read and written.
				/// </summary>
				public const string STARSAccountingFlexField = "STARSAccountingFledField";
				public const string HeadquartersOrganization = "HeadquartersOrganization";
				public const string DOEFieldOrganizationWorkProposalReviewerName = "DOEFieldOrganizationWorkProposalReviewerName";
				public const string DOEFieldOrganizationWorkProposalReviewerPhoneNumber = "DOEFieldOrganizationWorkProposalReviewerPhoneNumber";
				public const string DOEFieldOrganization = "DOEFieldOrganization";
				public const string ContractorName = "ContractorName";
			}

			#endregion

			#region Proposal

			public static class Proposal
			{
				public const string Path = "Proposal";

				public const string HeadquartersProgramManagerName = "HeadquartersProgramManagerName";
				public const string HeadquartersProgramManagerPhoneNumber = "HeadquartersProgramManagerPhoneNumber";
				public const string ContractorWorkProposalManagerName = "ContractorWorkProposalManagerName";
				public const string ContractorWorkProposalManagerPhoneNumber = "ContractorWorkProposalManagerPhoneNumber";
				public const string ProposalDescription = "ProposalDescription";
				public const string ReportingRequirements = "ReportingRequirements";

				public static class Milestone
				{
					/// <summary>
					/// Milestones are stored as Milestone elements under Proposal/Milestones, each
					/// with Index, Name and Proposed attributes; ElementPath is the full path used
					/// to select them all.
					/// </summary>
					public const string ContainerPath = "Proposal/Milestones";
					public const string ContainerName = "Milestones";
					public const string ElementName = "Milestone";
					public const string ElementPath = "Proposal/Milestones/Milestone";
					public const string Index = "Index";
					public const string Name = "Name";
					public const string Proposed = "Proposed";
				}
			}

			#endregion
		}

		#region Private Fields

		/// <summary>
		/// Root element parsed from XML in the constructor; a default-constructed struct leaves it
		/// null.
		/// </summary>
		private System.Xml.XmlElement data;

		#endregion

		#region Internal Properties

		#region General

		/// <summary>
		/// Int values are read from Path/name with the matching Defaults value passed as fallback;
		/// the getter takes .Value, so it expects a non-null result. Setters pass the same default
		/// along with the new value.
		/// </summary>
		internal int WorkProposalNumber
		{
			get { return XMLData.ReadIntValue(data, Names.General.Path, Names.General.WorkProposalNumber, Defaults.General.WorkProposalNumber).Value; }

			set { XMLData.WriteValue(data, Names.General.Path, Names.General.WorkProposalNumber, value, Defaults.General.WorkProposalNumber); }
		}

		internal int RevisionNumber
		{
			get { return XMLData.ReadIntValue(data, Names.General.Path, Names.General.RevisionNumber, Defaults.General.RevisionNumber).Value; }

			set { XMLData.WriteValue(data, Names.General.Path, Names.General.RevisionNumber, value, Defaults.General.RevisionNumber); }
		}

		internal int WorkProposalTitle
		{
			get { return XMLData.ReadIntValue(data, Names.General.Path, Names.General.WorkProposalTitle, Defaults.General.WorkProposalTitle).Value; }

			set { XMLData.WriteValue(data, Names.General.Path, Names.General.WorkProposalTitle, value, Defaults.General.WorkProposalTitle); }
		}

		internal int STARSAccountingFlexField
		{
			get { return XMLData.ReadIntValue(data, Names.General.Path, Names.General.STARSAccountingFlexField, Defaults.General.STARSAccountingFlexField).Value; }

			set { XMLData.WriteValue(data, Names.General.Path, Names.General.STARSAccountingFlexField, value, Defaults.General.STARSAccountingFlexField); }
		}

		internal int HeadquartersOrganization
		{
			get { return XMLData.ReadIntValue(data, Names.General.Path, Names.General.HeadquartersOrganization, Defaults.General.HeadquartersOrganization).Value; }

			set { XMLData.WriteValue(data, Names.General.Path, Names.General.HeadquartersOrganization, value, Defaults.General.HeadquartersOrganization); }
		}

		/// <summary>
		/// String properties follow the same pattern but return the reader's string directly, so
		/// null is possible; every string default here is null.
		/// </summary>
		internal string DOEFieldOrganizationWorkProposalReviewerName
		{
			get { return XMLData.ReadStringValue(data, Names.General.Path, Names.General.DOEFieldOrganizationWorkProposalReviewerName, Defaults.General.DOEFieldOrganizationWorkProposalReviewerName); }

			set { XMLData.WriteValue(data, Names.General.Path, Names.General.DOEFieldOrganizationWorkProposalReviewerName, value, Defaults.General.DOEFieldOrganizationWorkProposalReviewerName); }
		}

		internal string DOEFieldOrganizationWorkProposalReviewerPhoneNumber
		{
			get { return XMLData.ReadStringValue(data, Names.General.Path, Names.General.DOEFieldOrganizationWorkProposalReviewerPhoneNumber, Defaults.General.DOEFieldOrganizationWorkProposalReviewerPhoneNumber); }

			set { XMLData.WriteValue(data, Names.General.Path, Names.General.DOEFieldOrganizationWorkProposalReviewerPhoneNumber, value, Defaults.General.DOEFieldOrganizationWorkProposalReviewerPhoneNumber); }
		}

		internal string DOEFieldOrganization
		{
			get { return XMLData.ReadStringValue(data, Names.General.Path, Names.General.DOEFieldOrganization, Defaults.General.DOEFieldOrganization); }

			set { XMLData.WriteValue(data, Names.General.Path, Names.General.DOEFieldOrganization, value, Defaults.General.DOEFieldOrganization); }
		}

		internal string ContractorName
		{
			get { return XMLData.ReadStringValue(data, Names.General.Path, Names.General.ContractorName, Defaults.General.ContractorName); }
			set { XMLData.WriteValue(data, Names.General.Path, Names.General.ContractorName, value, Defaults.General.ContractorName); }
		}

		#endregion

		#region Proposal

		/// <summary>
		/// Proposal values use Names.Proposal.Path instead of the General section path.
		/// </summary>
		public string HeadquartersProgramManagerName
		{
			get { return XMLData.ReadStringValue(data, Names.Proposal.Path, Names.Proposal.HeadquartersProgramManagerName, Defaults.Proposal.HeadquartersProgramManagerName); }
			set { XMLData.WriteValue(data, Names.Proposal.Path, Names.Proposal.HeadquartersProgramManagerName, value, Defaults.Proposal.HeadquartersProgramManagerName); }
		}

		public string HeadquartersProgramManagerPhoneNumber
		{
			get { return XMLData.ReadStringValue(data, Names.Proposal.Path, Names.Proposal.HeadquartersProgramManagerPhoneNumber, Defaults.Proposal.HeadquartersProgramManagerPhoneNumber); }
			set { XMLData.WriteValue(data, Names.Proposal.Path, Names.Proposal.HeadquartersProgramManagerPhoneNumber, value, Defaults.Proposal.HeadquartersProgramManagerPhoneNumber); }
		}

		public string ContractorWorkProposalManagerName
		{
			get { return XMLData.ReadStringValue(data, Names.Proposal.Path, Names.Proposal.ContractorWorkProposalManagerName, Defaults.Proposal.ContractorWorkProposalManagerName); }
			set { XMLData.WriteValue(data, Names.Proposal.Path, Names.Proposal.ContractorWorkProposalManagerName, value, Defaults.Proposal.ContractorWorkProposalManagerName); }
		}

		public string ContractorWorkProposalManagerPhoneNumber
		{
			get { return XMLData.ReadStringValue(data, Names.Proposal.Path, Names.Proposal.ContractorWorkProposalManagerPhoneNumber, Defaults.Proposal.ContractorWorkProposalManagerPhoneNumber); }
			set { XMLData.WriteValue(data, Names.Proposal.Path, Names.Proposal.ContractorWorkProposalManagerPhoneNumber, value, Defaults.Proposal.ContractorWorkProposalManagerPhoneNumber); }
		}

		public string ProposalDescription
		{
			get { return XMLData.ReadStringValue(data, Names.Proposal.Path, Names.Proposal.ProposalDescription, Defaults.Proposal.ProposalDescription); }
			set { XMLData.WriteValue(data, Names.Proposal.Path, Names.Proposal.ProposalDescription, value, Defaults.Proposal.ProposalDescription); }
		}

		public string ReportingRequirements
		{
			get { return XMLData.ReadStringValue(data, Names.Proposal.Path, Names.Proposal.ReportingRequirements, Defaults.Proposal.ReportingRequirements); }
			set { XMLData.WriteValue(data, Names.Proposal.Path, Names.Proposal.ReportingRequirements, value, Defaults.Proposal.ReportingRequirements); }
		}

		/// <summary>
		/// Year and date pairs for up to 20 milestones, kept by position rather than as a list of
		/// only the filled entries.
		/// </summary>
		public (string year, string date)[] Milestones
		{
			get
			{
				// Always returns 20 slots; slots with no matching element stay (null, null).
				var milestones = new (string year, string date)[20];

				foreach (System.Xml.XmlElement milestone in data.SelectNodes(Names.Proposal.Milestone.ElementPath))
				{
					// Index attributes are 1-based, so Index="3" fills slot 2. An index outside 1
					// to 20 makes the array access throw IndexOutOfRangeException.
					var index = XMLUtils.ReadIntAttribute(milestone, Names.Proposal.Milestone.Index).Value - 1;
					// A ref to the slot lets the attributes be set in place; a missing attribute
					// leaves that part null through the null-conditional access.
					ref var item = ref milestones[index];
					item.year = milestone.Attributes[Names.Proposal.Milestone.Name]?.Value;
					item.date = milestone.Attributes[Names.Proposal.Milestone.Proposed]?.Value;
				}

				return milestones;
			}

			set
			{
				// Reuses or creates the container, then RemoveAll clears its children and
				// attributes, so the new array fully replaces the old milestones.
				var milestones = XMLUtils.GetOrCreateElement(data, Names.Proposal.Milestone.ContainerPath);
				milestones.RemoveAll();

				for (var index = 0; index < value.Length; index++)
				{
					ref var milestoneValue = ref value[index];
					// Entries with an empty or null year are skipped but still use up their
					// position, so the written Index keeps gaps. For example, filled slots 0 and 2
					// become Index="1" and Index="3", and reading back puts them in slots 0 and 2
					// again.
					if (!string.IsNullOrEmpty(milestoneValue.year))
					{
						var newMilestone = XMLUtils.CreateElement(data, Names.Proposal.Milestone.ElementName);
						newMilestone.SetAttribute(Names.Proposal.Milestone.Index, XMLUtils.Format(index + 1));
						newMilestone.SetAttribute(Names.Proposal.Milestone.Name, milestoneValue.year);
						newMilestone.SetAttribute(Names.Proposal.Milestone.Proposed, milestoneValue.date);
						milestones.AppendChild(newMilestone);
					}
				}

				// If nothing was written, the empty container is passed to DropEmptyPath rather
				// than left in the tree.
				if (!milestones.HasChildNodes)
				{
					XMLUtils.DropEmptyPath(milestones);
				}
			}
		}

		#endregion

		#endregion

		#region Public Constructors

		/// <summary>
		/// A null or empty string starts from an empty &lt;Settings/&gt; root, so the properties
		/// always have a tree to work on.
		/// </summary>
		public FWPFormInfoSettings(string xml)
		{
			data = XMLData.FromXml(!string.IsNullOrEmpty(xml) ? xml : "<Settings/>");
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Serializes the current tree, including every property write made since construction.
		/// </summary>
		public string ToXml()
		{
			return XMLData.ToXml(data);
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Fallback values passed with every read and write of the matching property.
		/// </summary>
		internal static class Defaults
		{
			#region General

			public static class General
			{
				public const int WorkProposalNumber = 4;
				public const int RevisionNumber = 1;
				public const int WorkProposalTitle = 0;
				public const int STARSAccountingFlexField = 7;
				public const int HeadquartersOrganization = 6;
				public const string DOEFieldOrganizationWorkProposalReviewerName = null;
				public const string DOEFieldOrganizationWorkProposalReviewerPhoneNumber = null;
				public const string DOEFieldOrganization = null;
				public const string ContractorName = null;
			}

			#endregion

			#region Proposal

			public static class Proposal
			{
				public const string HeadquartersProgramManagerName = null;
				public const string HeadquartersProgramManagerPhoneNumber = null;
				public const string ContractorWorkProposalManagerName = null;
				public const string ContractorWorkProposalManagerPhoneNumber = null;
				public const string ProposalDescription = null;
				public const string ReportingRequirements = null;
				public const string MilestoneScheduleLine = null;
			}

			#endregion
		}

		#endregion
	}
}
