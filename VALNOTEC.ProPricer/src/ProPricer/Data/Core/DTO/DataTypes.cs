/*
 * Data-transfer types for settings, change-log auditing, access tags, roles, archive jobs and
 * default three-point estimates; each moves its fields through DataUnitWriter and DataUnitReader.
 * The two settings classes expose typed properties over the XML held in `settings`, each property
 * addressed by a section path and key, and they send that XML as the single Settings string when
 * the Master flag is set. ProposalDefaultsData also stores a list of text-field definitions under
 * a ProposalFields element, using the struct's XML conversion instead of DataUnit serialization.
 * Every ReadContent reads the same values, in the same order and under the same flag tests, as its
 * WriteContent writes them, so the two must be changed together.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using VALNOTEC;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	#region ProposalDefaultsData

	/// <summary>
	/// Proposal default settings: most values live as keys inside the settings XML, while the three
	/// id fields and Autogroups are real fields serialized next to it.
	/// </summary>
	[Serializable]
	public sealed class ProposalDefaultsData : CoreSystemSettingsData
	{
		#region Master Fields
		
		#region Defaults

		internal EntityId? CerTableId;
		internal EntityId? CurveId;
		/// <summary>
		/// The DataColumnName attribute keeps the stored column name MatPricingRuleSetId even
		/// though the field has a different name.
		/// </summary>
		[DataColumnName("MatPricingRuleSetId")] internal EntityId? MaterialCostRuleSetId;

		/// <summary>
		/// Tagged Detail1, and WriteContent and ReadContent only send it when that flag is set, so
		/// with Master alone it is neither written nor read.
		/// </summary>
		[DataFlags(CoreDataFlags.Detail1)]
		internal DataContainer<DefaultAutogroupData> Autogroups;

		#region -- Proposal --
		
		#region --- General
		
		/// <summary>
		/// The XML key is ResDecimals, not the property name, so renaming the property does not
		/// move the stored value; the getter's `!.Value` assumes a value comes back whenever a
		/// non-null default is supplied.
		/// </summary>
		internal byte ResourceDecimals
		{
			get { return XMLData.ReadByteValue(settings, "Proposal/General", "ResDecimals", (byte)0)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "ResDecimals", value, (byte)0); }
		}

		/// <summary>
		/// Unlike its neighbours this one is nullable and has no `!.Value`, so callers may get
		/// null; it also sits in the General section rather than Proposal/General, with a default
		/// of 2.
		/// </summary>
		internal byte? ScheduledRateDecimals
		{
			get { return XMLData.ReadByteValue(settings, "General", "ScheduledRateDecimals", 2); }
			set { XMLData.WriteValue(settings, "General", "ScheduledRateDecimals", value, 2); }
		}

		/// <summary>
		/// The enum travels as a byte in both directions, so its values must fit in 0..255 to
		/// round-trip.
		/// </summary>
		internal ContractType ContractType
		{
			get { return (ContractType)XMLData.ReadByteValue(settings, "Proposal/General", "ContractType", (byte)default(ContractType))!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "ContractType", (byte)value, (byte)default(ContractType)); }
		}

		internal ProfitType FeeBase
		{
			get { return (ProfitType)XMLData.ReadByteValue(settings, "Proposal/General", "FeeBase", (byte)ProfitType.Cost)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "FeeBase", (byte)value, (byte)ProfitType.Cost); }
		}

		internal bool EnableActivities
		{
			get { return XMLData.ReadBoolValue(settings, "Proposal/General", "EnableActivities", false)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "EnableActivities", value, false); }
		}
		
		internal bool ActivitiesLimitToLabor
		{
			get { return XMLData.ReadBoolValue(settings, "Proposal/General", "ActivitiesLimitToLabor", false)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "ActivitiesLimitToLabor", value, false); }
		}

		internal bool ApplyTaskSecurity
		{
			get { return XMLData.ReadBoolValue(settings, "Proposal/General", "ApplyTaskSecurity", false)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "ApplyTaskSecurity", value, false); }
		}
		
		internal bool EnableProcessLog
		{
			get { return XMLData.ReadBoolValue(settings, "Proposal/General", "EnableProcessLog", false)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "EnableProcessLog", value, false); }
		}
		
		internal bool EnableProcessLogCopy
		{
			get { return XMLData.ReadBoolValue(settings, "Proposal/General", "EnableProcessLogCopy", false)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "EnableProcessLogCopy", value, false); }
		}
		
		internal LaborResDisplay LaborResDisplay
		{
			get { return (LaborResDisplay)XMLData.ReadByteValue(settings, "Proposal/General", "LaborResDisplay", (byte)Defaults.Proposal.General.LaborResDisplay)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "LaborResDisplay", (byte)value, (byte)Defaults.Proposal.General.LaborResDisplay); }
		}

		/// <summary>
		/// Stored in the General section, like ScheduledRateDecimals, not under Proposal/General.
		/// </summary>
		internal bool IgnoreDefaultCurve
		{
			get { return XMLData.ReadBoolValue(settings, "General", "IgnoreDefaultCurve", Defaults.General.IgnoreDefaultCurve)!.Value; }
			set { XMLData.WriteValue(settings, "General", "IgnoreDefaultCurve", value, Defaults.General.IgnoreDefaultCurve); }
		}

		#endregion

		#region ---- Labour Tasks
		
		internal string TaskIdLabel
		{
			get { return XMLData.ReadStringValue(settings, "Proposal/TaskFields", "TaskIdLabel", Defaults.Proposal.TaskFields.TaskIdLabel); }
			set { XMLData.WriteValue(settings, "Proposal/TaskFields", "TaskIdLabel", value, Defaults.Proposal.TaskFields.TaskIdLabel); }
		}
		
		public NameType TaskIdType
		{
			get { return (NameType)XMLData.ReadByteValue(settings, "Proposal/TaskFields", "TaskIdType", (byte)NameType.AutoNumber)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/TaskFields", "TaskIdType", (byte)value, (byte)NameType.AutoNumber); }
		}

		/// <summary>
		/// Persisted under the key TaskIdWBSOrder, so the property name and the stored key differ.
		/// </summary>
		internal SummaryFieldSortType TaskIdSortType
		{
			get { return (SummaryFieldSortType)XMLData.ReadByteValue(settings, "Proposal/TaskFields", "TaskIdWBSOrder", (byte)Defaults.Proposal.TaskFields.TaskIdWBSOrder)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/TaskFields", "TaskIdWBSOrder", (byte)value, (byte)Defaults.Proposal.TaskFields.TaskIdWBSOrder); }
		}

		/// <summary>
		/// Persisted under the key TaskIdLength.
		/// </summary>
		internal byte TaskIdMaxLength
		{
			get { return XMLData.ReadByteValue(settings, "Proposal/TaskFields", "TaskIdLength", Defaults.Proposal.TaskFields.TaskIdLength)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/TaskFields", "TaskIdLength", value, Defaults.Proposal.TaskFields.TaskIdLength); }
		}

		#endregion

		#region ---- Resources
		
		/// <summary>
		/// Lives under Proposal/General, not Proposal/TaskFields where TaskIdType is kept.
		/// </summary>
		public NameType ResourceIdType
		{
			get { return (NameType)XMLData.ReadByteValue(settings, "Proposal/General", "ResourceIdType", (byte)default(NameType))!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/General", "ResourceIdType", (byte)value, (byte)default(NameType)); }
		}

		#endregion

		#region ---- Travels

		internal bool AutoProtectTripEdits
		{
			get { return XMLData.ReadBoolValue(settings, "Travels", "AutoProtectTripEdits", false)!.Value; }
			set { XMLData.WriteValue(settings, "Travels", "AutoProtectTripEdits", value, false); }
		}
		
		/// <summary>
		/// Defaults to 1 when the key is absent.
		/// </summary>
		internal byte PeoplePerCar
		{
			get { return XMLData.ReadByteValue(settings, "Travels", "PeoplePerCar", (byte)1)!.Value; }
			set { XMLData.WriteValue(settings, "Travels", "PeoplePerCar", value, (byte)1); }
		}

		internal TravelMiscQtyFormula MiscQtyFormula
		{
			get { return (TravelMiscQtyFormula)XMLData.ReadByteValue(settings, "Travels", "MiscQtyFormula", (byte)default(TravelMiscQtyFormula))!.Value; }
			set { XMLData.WriteValue(settings, "Travels", "MiscQtyFormula", (byte)value, (byte)default(TravelMiscQtyFormula)); }
		}
		
		/// <summary>
		/// The getter passes the int literal 1 and the setter 1.0d; both are the same default of
		/// 1.0 in the Travels section, under a key ending in Percent.
		/// </summary>
		internal double PerDiemSingleDay
		{
			get { return XMLData.ReadDoubleValue(settings, "Travels", "PerDiemSingleDayPercent", 1)!.Value; }
			set { XMLData.WriteValue(settings, "Travels", "PerDiemSingleDayPercent", value, 1.0d); }
		}
		
		internal double PerDiemFirstDay
		{
			get { return XMLData.ReadDoubleValue(settings, "Travels", "PerDiemFirstDayPercent", 1)!.Value; }
			set { XMLData.WriteValue(settings, "Travels", "PerDiemFirstDayPercent", value, 1.0d); }
		}
		
		internal double PerDiemLastDay
		{
			get { return XMLData.ReadDoubleValue(settings, "Travels", "PerDiemLastDayPercent", 1)!.Value; }
			set { XMLData.WriteValue(settings, "Travels", "PerDiemLastDayPercent", value, 1.0d); }
		}
		#endregion


		#region ---- Materials
		
		/// <summary>
		/// Persisted in the Materials section under the key ConsolidationRuleId, defaulting to
		/// None.
		/// </summary>
		internal MaterialCostRuleNameType MaterialCostRuleName
		{
			get { return (MaterialCostRuleNameType)XMLData.ReadByteValue(settings, "Materials", "ConsolidationRuleId", (byte)MaterialCostRuleNameType.None)!.Value; }
			set { XMLData.WriteValue(settings, "Materials", "ConsolidationRuleId", (byte)value, (byte)MaterialCostRuleNameType.None); }
		}

		#endregion
		#region ---- Formula

		internal FormulaDifferenceValidation FormulaDifferenceValidation
		{
			get { return (FormulaDifferenceValidation)XMLData.ReadByteValue(settings, "Formula", "FormulaDifferenceValidation", (byte)FormulaDifferenceValidation.Prompt)!.Value; }
			set { XMLData.WriteValue(settings, "Formula", "FormulaDifferenceValidation", (byte)value, (byte)FormulaDifferenceValidation.Prompt); }
		}

		#endregion
		
		#region ---- Three-Point-Estimate
				
		internal bool EnableThreePointEstimate
		{
			get { return XMLData.ReadBoolValue(settings, "Proposal/ThreePointEstimate", "EnableThreePointEstimate", Defaults.Proposal.ThreePointEstimate.EnableThreePointEstimate)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/ThreePointEstimate", "EnableThreePointEstimate", value, Defaults.Proposal.ThreePointEstimate.EnableThreePointEstimate); }
		}

		internal double TPEBestCaseFactor
		{
			get { return XMLData.ReadDoubleValue(settings, "Proposal/ThreePointEstimate", "BestCaseFactor", Defaults.Proposal.ThreePointEstimate.BestCaseFactor)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/ThreePointEstimate", "BestCaseFactor", value, Defaults.Proposal.ThreePointEstimate.BestCaseFactor); }
		}

		internal double TPEWorstCaseFactor
		{
			get { return XMLData.ReadDoubleValue(settings, "Proposal/ThreePointEstimate", "WorstCaseFactor", Defaults.Proposal.ThreePointEstimate.WorstCaseFactor)!.Value; }
			set { XMLData.WriteValue(settings, "Proposal/ThreePointEstimate", "WorstCaseFactor", value, Defaults.Proposal.ThreePointEstimate.WorstCaseFactor); }
		}

		#endregion
		#endregion

		#endregion

		#endregion

		#region Forms

		/// <summary>
		/// Replaces the whole ProposalFields block. Each item is written with its one-based
		/// position (item 0 becomes Index 1). The container is created lazily, so if every item is
		/// default no block is added, and the old one is still removed, which clears the stored
		/// list.
		/// </summary>
		internal void SetTextFieldsContent(DataContainer<ProposalTextFieldDefinitionData> items)
		{
			XmlNode? container = null;
			
			for(int i = 0; i < items.Count; i++)
			{
				var element = items[i].GetXmlContent(settings, i + 1);
				
				// Items whose GetXmlContent returns null (all-default entries) are skipped, which
				// leaves gaps in the Index sequence that GetTextFieldsContent restores as default
				// slots.
				if(element != null) (container ?? (container = settings.CreateElement("ProposalFields"))).AppendChild(element);
			}
			
			XmlNode? old = settings.SelectSingleNode("ProposalFields"); // may already exist, let's remove it
				
			// Removing before appending ensures the settings never hold two ProposalFields blocks.
			if(old != null) settings.RemoveChild(old);
				
			if(container != null) settings.AppendChild(container); // and update the settings
		}

		/// <summary>
		/// Rebuilds a fixed 20-slot list from the stored Item elements; slots with no Item stay
		/// default. Example: an Item with Index 3 fills result[2], and slots 0, 1 and 3..19 keep
		/// empty name, false, empty value.
		/// </summary>
		internal DataContainer<ProposalTextFieldDefinitionData> GetTextFieldsContent()
		{
			var result = new ProposalTextFieldDefinitionData[20]; // forms text fields counter
			
			foreach(var item in settings.SelectNodes("ProposalFields/Item").Cast<XmlElement>())
			{
				// Index must be 1..20 to land in the array. Initialize is called on the array
				// element itself, which is a variable, so the struct is changed in place rather
				// than as a copy.
				result[item.ReadIntAttribute("Index").Value - 1].Initialize(item);
			}
			
			return new DataContainer<ProposalTextFieldDefinitionData>(result);
		}

		#endregion

		internal ProposalDefaultsData() {}

		#region CoreSystemSettingsData

		/// <summary>
		/// The base class writes first; then Master sends the settings XML string and the three
		/// ids, and Detail1 sends Autogroups. The XML-backed properties above are not written one
		/// by one.
		/// </summary>
		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			if(dataFlags[CoreDataFlags.Master])
			{
				writer.Write(Settings);
				writer.Write(CerTableId);
				writer.Write(CurveId);
				writer.Write(MaterialCostRuleSetId);
			}

			if(dataFlags[CoreDataFlags.Detail1])
			{
				writer.Write(Autogroups);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			if(dataFlags[CoreDataFlags.Master])
			{
				// A property cannot be passed as an out argument, so Settings is assigned from
				// ReadString while the fields use Read(out ...).
				Settings = reader.ReadString();
				reader.Read(out CerTableId);
				reader.Read(out CurveId);
				reader.Read(out MaterialCostRuleSetId);
			}

			if(dataFlags[CoreDataFlags.Detail1])
			{
				reader.Read(out Autogroups);
			}
		}

		#endregion
	}
	#endregion

	#region ChangeLogEntryData

	/// <summary>
	/// One audit record of a change: which process and target, the old and new name and location,
	/// and who made it.
	/// </summary>
	[Serializable]
	public sealed class ChangeLogEntryData : IDataUnit
	{
		internal DateTime Time;
		
		internal ChangeLogProcess Process;
		
		internal ChangeLogTarget Target;
		
		/// <summary>
		/// Name and Location hold the state before the change, NewName and NewLocation the state
		/// after it, as the examples show.
		/// </summary>
		internal string? Name; // i.e. WOR11111:1.1.1
		
		internal string? Location; // i.e. Root.WBS 1.WBS 1.1.WBS 1.1.1
		
		internal string? NewName; // i.e. WOR22222:2.0.0
		
		internal string? NewLocation; // i.e. Root.WBS 2.WBS 2.0.WBS 2.0.0

		internal EntityId? UserId; // the modifying user

		internal string? UserName; // the modifying user

		internal string? UserDescription; // the modifying user
		
		/// <summary>
		/// Left empty because ReadContent fills every field.
		/// </summary>
		internal ChangeLogEntryData()
		{
			// Called when Reading from server
		}

		/// <summary>
		/// Sets only what was done and to what; Prepare must be called afterwards to stamp the time
		/// and user.
		/// </summary>
		internal ChangeLogEntryData(ChangeLogProcess process, ChangeLogTarget target)
		{
			Process = process;
			Target = target;
		}

		/// <summary>
		/// Stamps the entry with the current UTC time and copies the user's id, name and
		/// description; calling it again overwrites all four.
		/// </summary>
		internal void Prepare(User user)
		{
			Time = DateTime.UtcNow;

			UserId = user.Id;
			UserName = user.Name;
			UserDescription = user.Description;
		}

		#region DataUnit

		public void WriteContent(DataUnitWriter writer)
		{
			writer.Write(Time);
			// The two enums go through DataUnitSerializer rather than writer.Write, and
			// ReadContent mirrors this with DataUnitSerializer.Read.
			DataUnitSerializer.Write(writer, Process);
			DataUnitSerializer.Write(writer, Target);
			writer.Write(Name);
			writer.Write(Location);
			writer.Write(NewName);
			writer.Write(NewLocation);
			writer.Write(UserId);
			writer.Write(UserName);
			writer.Write(UserDescription);
		}

		public void ReadContent(DataUnitReader reader)
		{
			 reader.Read(out Time);
			 DataUnitSerializer.Read(reader, out Process);
			 DataUnitSerializer.Read(reader, out Target);
			 reader.Read(out Name);
			 reader.Read(out Location);
			 reader.Read(out NewName);
			 reader.Read(out NewLocation);
			 reader.Read(out UserId);
			 reader.Read(out UserName);
			 reader.Read(out UserDescription);
		}

		#endregion
	}
	#endregion
	
	#region ChangeLogEntryFilterData

	/// <summary>
	/// Criteria for querying change-log entries, with fields matching those of ChangeLogEntryData
	/// plus a time range and lists of processes and targets.
	/// </summary>
	[Serializable]
	sealed class ChangeLogEntryFilterData : IDataUnit
	{
		/// <summary>
		/// Both ends are nullable, so either side of the range can be left open.
		/// </summary>
		public DateTime? StartTime, EndTime;
		
		public DequeBuffer<ChangeLogProcess> Processes;

		public DequeBuffer<ChangeLogTarget> Targets;

		public string? Name;

		public string? Location;

		public string? NewName;

		public string? NewLocation;

		public string? UserName;
		
		public string? UserDescription;

		public ChangeLogEntryFilterData() {}

		#region DataUnit

		public void WriteContent(DataUnitWriter writer)
		{
			writer.Write(StartTime);
			writer.Write(EndTime);
			// Each list is written with a per-item callback that serializes the enum through
			// DataUnitSerializer, matching the lambdas used in ReadContent.
			writer.Write(Processes, item => DataUnitSerializer.Write(writer, item));
			writer.Write(Targets, item => DataUnitSerializer.Write(writer, item));
			writer.Write(Name);
			writer.Write(Location);
			writer.Write(NewName);
			writer.Write(NewLocation);
			writer.Write(UserName);
			writer.Write(UserDescription);
		}

		public void ReadContent(DataUnitReader reader)
		{
			reader.Read(out StartTime);
			reader.Read(out EndTime);
			// The lambda takes an out parameter so the reader can fill each element as it builds
			// the buffer.
			reader.Read(out Processes, (out ChangeLogProcess item) => DataUnitSerializer.Read(reader, out item));
			reader.Read(out Targets, (out ChangeLogTarget item) => DataUnitSerializer.Read(reader, out item));
			reader.Read(out Name);
			reader.Read(out Location);
			reader.Read(out NewName);
			reader.Read(out NewLocation);
			reader.Read(out UserName);
			reader.Read(out UserDescription);
		}

		#endregion
	}
	#endregion
	#region ProposalTextFieldDefinitionData

	/// <summary>
	/// A text-field definition stored only as XML in the proposal settings; both IDataUnit methods
	/// throw, so it must never be sent through DataUnitWriter or DataUnitReader.
	/// </summary>
	public struct ProposalTextFieldDefinitionData : IDataUnit // no need to serialize this
	{
		internal string? Name;
		internal bool Enabled;
		internal string? Value;

		/// <summary>
		/// True when nothing worth storing is set; a null and an empty string count the same here,
		/// so both Name and Value are treated as absent.
		/// </summary>
		internal bool IsDefault()
		{
			return string.IsNullOrEmpty(Name) && !Enabled && string.IsNullOrEmpty(Value);
		}

		#region Validation

		// no DataUnit serialization

		void IDataUnit.WriteContent(DataUnitWriter writer)
		{
			// Any attempt to serialize this struct as a DataUnit fails at once instead of writing
			// partial data.
			throw new InvalidOperationException();
		}

		void IDataUnit.ReadContent(DataUnitReader reader)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Returns null for a default entry so SetTextFieldsContent can skip it. The element is
		/// created in root's owner document so it can be appended under that document's nodes. Only
		/// non-empty attributes are set, so an entry with Name set, Enabled false and Value empty
		/// produces an Item with just Index and Name.
		/// </summary>
		internal XmlElement? GetXmlContent(XmlElement root, int index)
		{
			if(IsDefault()) return null;
			
			var element = root.OwnerDocument.CreateElement("Item");
			
			element.SetAttribute("Index", XMLUtils.Format(index));
			
			if(!string.IsNullOrEmpty(Name)) element.SetAttribute("Name", Name);
			
			if(Enabled) element.SetAttribute("Enabled", XMLUtils.Format(true));
			
			// Value is persisted as the DefaultValue attribute, which Initialize reads back.
			if(!string.IsNullOrEmpty(Value)) element.SetAttribute("DefaultValue", Value);
			
			return element; 
		}
		
		/// <summary>
		/// Reverses GetXmlContent: missing Name or DefaultValue attributes give null, and a missing
		/// Enabled attribute reads as false, so an omitted attribute returns the value that led
		/// GetXmlContent to omit it.
		/// </summary>
		internal void Initialize(XmlElement itemNode)
		{
			Name = itemNode.Attributes["Name"]?.Value;
			
			Enabled = XMLUtils.ReadBoolAttribute(itemNode, "Enabled", false)!.Value;

			Value = itemNode.Attributes["DefaultValue"]?.Value;
		}
		#endregion
	}
	#endregion

	#region AccessTagData

	/// <summary>
	/// An access tag entity that adds only a sort position to the standard entity fields.
	/// </summary>
	[Serializable]
	public sealed class AccessTagData : StandardEntityData
	{
		#region Master Fields

		/// <summary>Gets the internal index (to sort the access table).</summary>
		[AutoNumber, DataScope(DataScope.Read)] public int InternalPosition;

		#endregion

		internal AccessTagData() {}

		#region CoreEntityData

		/// <summary>
		/// InternalPosition comes after the base fields in both directions, so the order matches
		/// WriteContent.
		/// </summary>
		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			reader.Read(out InternalPosition);
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			writer.Write(InternalPosition);
		}

		#endregion
	}
	#endregion

	#region RoleData

	/// <summary>
	/// A role entity carrying the access level it grants to the proposal tree.
	/// </summary>
	[Serializable]
	public sealed class RoleData : StandardEntityData
	{
		#region Master Fields

		/// <summary>Gets the current access level to the Proposal Tree associated with this Role.</summary>
		internal ProposalAccessLevel ProposalAccess;

		#endregion

		internal RoleData() {}

		#region CoreEntityData

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			// The enum goes through DataUnitSerializer, mirrored by DataUnitSerializer.Read in
			// ReadContent.
			DataUnitSerializer.Write(writer, ProposalAccess);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			DataUnitSerializer.Read(reader, out ProposalAccess);
		}

		#endregion
	}
	#endregion
	
	#region ReportDefaultsData

	/// <summary>
	/// Report default settings; every property reads or writes a key in the settings XML, and only
	/// the Settings string travels when Master is set.
	/// </summary>
	[Serializable]
	public sealed class ReportDefaultsData : CoreSystemSettingsData
	{
		#region Master Fields
		
		#region General
		#region -- Headers

		/// <summary>
		/// Persisted under the key PrintBaseDollars, so the stored key differs from the property
		/// name.
		/// </summary>
		internal bool PrintBurRateAndBases
		{
			get { return XMLData.ReadBoolValue(settings, "Reports/General", "PrintBaseDollars", false)!.Value; }
			set { XMLData.WriteValue(settings, "Reports/General", "PrintBaseDollars", value, false); }
		}

		/// <summary>
		/// Defaults to 6 decimals when the key is absent.
		/// </summary>
		internal byte AverageBurRateDecimals
		{
			get { return XMLData.ReadByteValue(settings, "Reports/General", "BurRateDecimals", (byte)6)!.Value; }
			set { XMLData.WriteValue(settings, "Reports/General", "BurRateDecimals", value, (byte)6); }
		}

		#endregion
		#region -- Templates

		/// <summary>
		/// Nullable with a null default and no `!`, so callers must handle a missing script file
		/// name.
		/// </summary>
		internal string? ScriptFileName
		{
			get { return XMLData.ReadStringValue(settings, "Reports/General", "ScriptFileName", null); }
			set { XMLData.WriteValue(settings, "Reports/General", "ScriptFileName", value, (string?)null); }
		}
		#endregion
		#endregion
		#region Report Options 
		#region ---- Footer

		/// <summary>
		/// Each access builds a new RptHeaders wrapper over the same settings; the false here and
		/// the true in RptCompHeadLines are the only difference between the two.
		/// </summary>
		internal RptHeaders RptHeadLines
		{
			get { return new RptHeaders(settings, false); }
		}

		internal RptHeaders RptCompHeadLines
		{
			get { return new RptHeaders(settings, true); }
		}

		internal string RptFooter
		{
			// The `!` assumes the read returns a value when the non-null default "Company Private"
			// is supplied.
			get { return XMLData.ReadStringValue(settings, "Reports", "Footer", "Company Private")!; }
			set { XMLData.WriteValue(settings, "Reports", "Footer", value, "Company Private"); }
		}

		#endregion
		#endregion
		#region CRW Interface

		internal bool CRWFullPricing
		{
			get { return XMLData.ReadBoolValue(settings, "CRW", "FullPricing", false)!.Value; }
			set { XMLData.WriteValue(settings, "CRW", "FullPricing", value, false); }
		}
		
		internal bool CRWUseBidCurrency
		{
			get { return XMLData.ReadBoolValue(settings, "CRW", "UseBidCurrency", false)!.Value; }
			set { XMLData.WriteValue(settings, "CRW", "UseBidCurrency", value, false); }
		}

		#endregion

		#region Compare
		#region ---- Worksheets
				
		/// <summary>
		/// Builds a fresh WorksheetNames over the current settings on every access, so it reflects
		/// later changes to the XML.
		/// </summary>
		internal WorksheetNames Worksheet
		{
			get { return new WorksheetNames(settings); }
		}
		#endregion
		#region ---- Extra Options

		internal string ComparisonWorksheetPrefix
		{
			// Defaults to "C" when the key is absent; the separator below defaults to "-".
			get { return XMLData.ReadStringValue(settings, "Reports/Comparison", "WorksheetPrefix", "C")!; }
			set { XMLData.WriteValue(settings, "Reports/Comparison", "WorksheetPrefix", value, "C"); }
		}

		internal string ComparisonWorksheetPrefixSeparator
		{
			get { return XMLData.ReadStringValue(settings, "Reports/Comparison", "WorksheetPrefixSeparator", "-")!; }
			set { XMLData.WriteValue(settings, "Reports/Comparison", "WorksheetPrefixSeparator", value, "-"); }
		}
		#endregion
		#endregion
		#endregion

		internal ReportDefaultsData() {}

		#region CoreSystemSettingsData

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			if(dataFlags[CoreDataFlags.Master])
			{
				writer.Write(Settings);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			if(dataFlags[CoreDataFlags.Master])
			{
				Settings = reader.ReadString();
			}
		}

		#endregion
	}
	#endregion

	#region ArchiveJobData

	/// <summary>
	/// An archive job built on SelectionData, adding what to do when a file already exists and
	/// which proposal archive options to apply.
	/// </summary>
	[Serializable]
	public class ArchiveJobData : SelectionData
	{
		internal ArchiveJobData() {}

		/// <summary>
		/// DataColumnName maps these fields to the columns ActionOptions and ProposalFlags.
		/// </summary>
		[DataColumnName("ActionOptions")]
		internal ExistingFileAction ExistingFileAction;
		[DataColumnName("ProposalFlags")]
		internal ProposalDataArchiveOptions Options;
		
		#region SelectionData

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			
			// Both enums are appended after the base content, and ReadContent reads them back in
			// the same order.
			DataUnitSerializer.Write(writer, ExistingFileAction);
			DataUnitSerializer.Write(writer, Options);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			DataUnitSerializer.Read(reader, out ExistingFileAction);
			DataUnitSerializer.Read(reader, out Options);
		}

		#endregion
	}
	#endregion

	#region DefaultThreePointEstimateData

	/// <summary>
	/// A default best-case and worst-case factor rule that applies to a single resource, a resource
	/// type or a resource class, as selected by Type.
	/// </summary>
	[Serializable]
	public sealed class DefaultThreePointEstimateData : CoreEntityData
	{
		#region Master Fields

		internal ThreePointEstimateFilterItemType Type;

		internal EntityId? ResourceId;

		/// <summary>
		/// Only one of ResourceId, ResourceType and ResourceClassId is meaningful at a time; Type
		/// decides which one is serialized.
		/// </summary>
		internal ResourceType? ResourceType;
		
		internal EntityId? ResourceClassId;
	
		internal ResourceFieldDataContainer ResourceFields;

		/// <summary>
		/// Tagged Detail, and sent only when the Detail flag is set.
		/// </summary>
		[DataFlags(CoreDataFlags.Detail)]
		internal DataContainer<ResourceFieldFilterText> TextResourceFields;

		internal double? BestCaseFactor;
		
		internal double? WorstCaseFactor;

		[Clob]
		internal string? BestCaseComment;

		[Clob]
		internal string? WorstCaseComment;

		/// <summary>
		/// AutoNumber with read scope; it is still written and read under Master.
		/// </summary>
		[AutoNumber, DataScope(DataScope.Read)]
		internal int Priority;

		#endregion

		internal DefaultThreePointEstimateData() {}

		#region CoreEntityData

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			if(dataFlags[CoreDataFlags.Master])
			{
				DataUnitSerializer.Write(writer, Type);

				// Exactly one identifier follows Type on the wire, chosen by the same branch order
				// that ReadContent uses. ResourceId and ResourceType must be non-null for their
				// kinds because `!.Value` writes the bare value, while ResourceClassId is written
				// as a nullable. If Type matches none of the branches, no identifier is written.
				if(Type.IsResource())
				{
					writer.Write(ResourceId!.Value);
				}
				else if(Type.IsType())
				{
					DataUnitSerializer.Write(writer, ResourceType!.Value);
				}
				else if(Type.IsClass())
				{
					writer.Write(ResourceClassId);
				}
				
				writer.Write(BestCaseFactor);
				writer.Write(WorstCaseFactor);
				writer.Write(BestCaseComment);
				writer.Write(WorstCaseComment);
				writer.Write(Priority);
			}
			
			// ResourceFields has its own flag, separate from Master, so it can be sent without the
			// master fields.
			if(dataFlags[CoreDataFlags.ResourceFields])
			{
				writer.Write(ResourceFields);
			}
			
			if(dataFlags[CoreDataFlags.Detail])
			{
				writer.Write(TextResourceFields);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			if(dataFlags[CoreDataFlags.Master])
			{
				DataUnitSerializer.Read(reader, out Type);
				
				if(Type.IsResource())
				{
					// ResourceId was written as a bare value, so it is read back as a Guid and
					// cast; the identifiers of the other two kinds keep whatever values they held
					// before the read.
					ResourceId = (EntityId)reader.ReadGuid();
				}
				else if(Type.IsType())
				{
					// The enum is read into a local first because a nullable field cannot receive
					// the non-nullable out argument directly.
					DataUnitSerializer.Read(reader, out ResourceType type);
					
					ResourceType = type;
				}
				else if(Type.IsClass())
				{
					reader.Read(out ResourceClassId);
				}

				// The factors, comments and Priority are read after the identifier, in the same
				// order WriteContent writes them.
				reader.Read(out BestCaseFactor);
				reader.Read(out WorstCaseFactor);
				reader.Read(out BestCaseComment);
				reader.Read(out WorstCaseComment);
				reader.Read(out Priority);
			}

			if(dataFlags[CoreDataFlags.ResourceFields])
			{
				reader.Read(out ResourceFields);
			}

			if(dataFlags[CoreDataFlags.Detail])
			{
				reader.Read(out TextResourceFields);
			}
		}
		#endregion
	}
	#endregion
}
