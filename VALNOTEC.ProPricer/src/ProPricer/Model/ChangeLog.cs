/*
 * Records and queries an audit trail of changes made in a workspace. Reading goes through
 * ChangeLog.GetEntries: it converts a ChangeLogEntryFilter to its data form, runs a server command
 * under the workspace's synchronization scope, and wraps each returned record as a ChangeLogEntry,
 * looking up the user in the workspace's user list. Writing goes through the public Add* methods.
 * Each one picks a process code and passes the target to a private overload. That overload maps
 * the target's type to a ChangeLogTarget, returns early when logging is disabled, works out a name
 * and location, and commits one entry in its own transaction. AddEntry is the shared last step: it
 * stamps the current user and pushes the creation into a transaction that the caller supplies.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Read-only view of one stored log entry, filled once from its data record in the constructor.
	/// </summary>
	public sealed class ChangeLogEntry
	{
		internal ChangeLogEntry(Workspace workspace, ChangeLogEntryData data)
		{
			// The stored time is converted to local time for display, and
			// ChangeLogEntryFilter.ToData converts the other way to UTC before querying.
			Time = data.Time.ToLocalTime();
			// When the entry carries a user id and Find returns a user, that user's current name
			// and description are shown. When there is no id, or Find returns null, the name and
			// description saved in the entry itself are used instead.
			User user = data.UserId.HasValue ? workspace.Users.Find(data.UserId.Value) : null;
			UserName = user != null ? user.Name : data.UserName;
			UserDescription = user != null ? user.Description : data.UserDescription;
			Process = data.Process;
			Target = data.Target;
			Name = data.Name;
			Location = data.Location;
			NewName = data.NewName;
			NewLocation = data.NewLocation;
		}

		public DateTime Time { get; }
		public string UserName { get; }
		public string UserDescription { get; }
		public ChangeLogProcess Process { get; }
		public ChangeLogTarget Target { get; }
		public string Name { get; }
		public string Location { get; }
		public string NewName { get; }
		public string NewLocation { get; }
	}

	/// <summary>
	/// Mutable query criteria set by callers. ToData copies each field unchanged into
	/// ChangeLogEntryFilterData, except the two times, which are converted to UTC, and the two
	/// sets, which are passed into new DequeBuffer instances.
	/// </summary>
	public sealed class ChangeLogEntryFilter
	{
		public DateTime? StartTime;
		public DateTime? EndTime;
		public string UserName;
		public string UserDescription;
		public SetBuffer<ChangeLogProcess> Processes = new SetBuffer<ChangeLogProcess>(0);
		public SetBuffer<ChangeLogTarget> Targets = new SetBuffer<ChangeLogTarget>(0);
		public string Name;
		public string Location;
		public string NewName;
		public string NewLocation;

		internal ChangeLogEntryFilterData ToData()
		{
			ChangeLogEntryFilterData data = new ChangeLogEntryFilterData();
			// The null-conditional operator keeps an unset bound null instead of converting it.
			data.StartTime = StartTime?.ToUniversalTime();
			data.EndTime = EndTime?.ToUniversalTime();
			data.UserName = UserName;
			data.UserDescription = UserDescription;
			data.Processes = new DequeBuffer<ChangeLogProcess>(Processes);
			data.Targets = new DequeBuffer<ChangeLogTarget>(Targets);
			data.Name = Name;
			data.Location = Location;
			data.NewName = NewName;
			data.NewLocation = NewLocation;
			return data;
		}
	}

	/// <summary>
	/// Per-workspace entry point for reading and writing change log entries; every operation goes
	/// through the owning workspace's scopes, settings, data manager and transactions.
	/// </summary>
	public sealed class ChangeLog
	{
		private Workspace owner;

		internal ChangeLog(Workspace owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// This is an iterator, so nothing runs until enumeration starts. The synchronization scope
		/// then stays open until enumeration finishes or the enumerator is disposed, so callers
		/// should not hold a partly read sequence. A null filter fails at the first MoveNext, not
		/// at the call.
		/// </summary>
		public IEnumerable<ChangeLogEntry> GetEntries(ChangeLogEntryFilter filter)
		{
			using (owner.OpenSynchronizationScope())
			{
				foreach (DataRecord<ChangeLogEntryData> entry in owner.DataManager.ExecuteServerCommand(new ServerCommand.GetChangeLogEntries(filter.ToData())))
					yield return new ChangeLogEntry(owner, entry.Data);
			}
		}

		/// <summary>
		/// Read from the workspace's system settings on every access. The private Add overloads
		/// check it inside an accessible scope and silently skip logging when it is false.
		/// </summary>
		internal bool IsEnabled => owner.SystemSettings.IsChangeLogEnabled();

		/// <summary>
		/// Does not check IsEnabled and does not commit. The caller owns the transaction and
		/// decides when, or whether, to commit. The entry is prepared with the current user before
		/// it becomes a record with a freshly generated id.
		/// </summary>
		internal void AddEntry(Transaction transaction, ChangeLogEntryData entry)
		{
			entry.Prepare(owner.CurrentUser);
			transaction.Push(new Modification.CreateChangeLogEntry(entry.ToDataRecord(EntityId.NewId())), owner);
		}

		/// <summary>
		/// These typed overloads tie each entity class to its ChangeLogTarget value. Overload
		/// resolution uses the static type of the argument, so a Proposal is always logged as
		/// ChangeLogTarget.Proposal, and so on.
		/// </summary>
		private void Add(ChangeLogProcess action, Proposal target)
		{
			Add(action, target, ChangeLogTarget.Proposal);
		}

		private void Add(ChangeLogProcess action, Library target)
		{
			Add(action, target, ChangeLogTarget.Library);
		}

		private void Add(ChangeLogProcess action, BandRateTable target)
		{
			Add(action, target, ChangeLogTarget.BandRateTable);
		}

		private void Add(ChangeLogProcess action, BurdenRateTable target)
		{
			Add(action, target, ChangeLogTarget.BurdenRateTable);
		}

		private void Add(ChangeLogProcess action, DirectRateTable target)
		{
			Add(action, target, ChangeLogTarget.DirectRateTable);
		}

		private void Add(ChangeLogProcess action, FactorRateTable target)
		{
			Add(action, target, ChangeLogTarget.FactorRateTable);
		}

		private void Add(ChangeLogProcess action, ScheduledRateTable target)
		{
			Add(action, target, ChangeLogTarget.ScheduledRateTable);
		}

		private void Add(ChangeLogProcess action, TravelRateTable target)
		{
			Add(action, target, ChangeLogTarget.TravelRateTable);
		}

		/// <summary>
		/// The null check comes before the enabled check, so a null target throws even when logging
		/// is disabled. Name and location come from the entity's own GetLogName and GetLogLocation.
		/// </summary>
		private void Add(ChangeLogProcess action, BusinessEntity target, ChangeLogTarget targetType)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			using (owner.OpenAccessibleScope())
			{
				if (!IsEnabled)
					return;

				Add(action, targetType, target.GetLogName(), target.GetLogLocation());
			}
		}

		private void Add(ChangeLogProcess action, IResourceFieldDefinition target)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			using (owner.OpenAccessibleScope())
			{
				if (!IsEnabled)
					return;

				// A resource field's location comes from its parent. If the parent is a Proposal,
				// the proposal's log name is used. Any other parent is cast to Library and its log
				// location is used, so a parent of another type throws InvalidCastException.
				string location = target.Parent is Proposal proposal ? proposal.GetLogName() : ((Library)target.Parent).GetLogLocation();
				Add(action, ChangeLogTarget.ResourceField, target.Name, location);
			}
		}

		private void Add(ChangeLogProcess action, SummaryFieldDefinition target)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			using (owner.OpenAccessibleScope())
			{
				if (!IsEnabled)
					return;

				// A summary field is logged under its own name, with its parent's log name as the
				// location.
				Add(action, ChangeLogTarget.SummaryField, target.Name, target.Parent.GetLogName());
			}
		}

		/// <summary>
		/// Each call opens, fills and commits a separate transaction holding exactly one entry. If
		/// AddEntry throws, Commit is skipped and the using block disposes the uncommitted
		/// transaction.
		/// </summary>
		private void Add(ChangeLogProcess action, ChangeLogTarget targetType, string name, string location)
		{
			using (Transaction transaction = owner.BeginTransaction())
			{
				AddEntry(transaction, new ChangeLogEntryData(action, targetType) { Name = name, Location = location });
				transaction.Commit();
			}
		}

		/// <summary>
		/// The proposal process is translated to its ChangeLogProcess value, then logged like any
		/// other proposal-targeted entry.
		/// </summary>
		public void Add(ProposalProcess process, Proposal target)
		{
			Add(process.ToChangeLogProcess(), target);
		}

		/// <summary>
		/// Each AddImportAscii method below fixes one process code. The static type of its
		/// parameter selects the target overload, which decides the ChangeLogTarget value.
		/// </summary>
		public void AddImportAsciiActivities(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_Activities, target);
		}

		public void AddImportAsciiActivityResources(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ActivityResources, target);
		}

		public void AddImportAsciiAssemblyElements(Library target)
		{
			Add(ChangeLogProcess.ImportAscii_AssemblyElements, target);
		}

		public void AddImportAsciiAssemblyLibrary(Library target)
		{
			Add(ChangeLogProcess.ImportAscii_AssemblyLibrary, target);
		}

		public void AddImportAsciiBandRates(BandRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_BandRates, target);
		}

		public void AddImportAsciiBandRateDiscrete(BandRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_BandRateDiscrete, target);
		}

		public void AddImportAsciiProposalBandRateElement(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalBandRateElement, target);
		}

		public void AddImportAsciiProposalBandRateEscalation(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalBandRateEscalation, target);
		}

		public void AddImportAsciiProposalBandRateDiscrete(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalBandRateDiscrete, target);
		}

		public void AddImportAsciiBurdenRates(BurdenRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_BurdenRates, target);
		}

		public void AddImportAsciiProposalBurdenRateElement(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalBurdenRateElement, target);
		}

		public void AddImportAsciiProposalBurdenRates(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalBurdenRates, target);
		}

		public void AddImportAsciiDirectRateDiscrete(DirectRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_DirectRateDiscrete, target);
		}

		public void AddImportAsciiDirectRateEscalations(DirectRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_DirectRateEscalations, target);
		}

		public void AddImportAsciiDirectRatesUsingRateBands(DirectRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_DirectRatesUsingRateBands, target);
		}

		public void AddImportAsciiProposalDirectRateElement(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalDirectRateElement, target);
		}

		public void AddImportAsciiProposalDirectRateEscalation(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalDirectRateEscalation, target);
		}

		public void AddImportAsciiProposalDirectRateDiscrete(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalDirectRateDiscrete, target);
		}

		public void AddImportAsciiFactorRates(FactorRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_FactorRates, target);
		}

		public void AddImportAsciiProposalFactorRateElement(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalFactorRateElement, target);
		}

		public void AddImportAsciiProposalFactorRates(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalFactorRates, target);
		}

		public void AddImportAsciiMaterialDetailCosts(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_MaterialDetailCosts, target);
		}

		public void AddImportAsciiMaterialDistribution(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_MaterialDistribution, target);
		}

		public void AddImportAsciiPartLibrary(Library target)
		{
			Add(ChangeLogProcess.ImportAscii_PartLibrary, target);
		}

		public void AddImportAsciiResourceActuals(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ResourceActuals, target);
		}

		/// <summary>
		/// Resource field imports are logged as ChangeLogTarget.ResourceField, with the location
		/// taken from the field's proposal or library.
		/// </summary>
		public void AddImportAsciiLibraryResourceFieldValues(IResourceFieldDefinition target)
		{
			Add(ChangeLogProcess.ImportAscii_LibraryResourceFieldValues, target);
		}

		public void AddImportAsciiProposalResourceFieldValues(IResourceFieldDefinition target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalResourceFieldValues, target);
		}

		public void AddImportAsciiResourceHoursCost(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ResourceHoursCost, target);
		}

		public void AddImportAsciiScheduledRateDefinitions(ScheduledRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_ScheduledRateDefinitions, target);
		}

		public void AddImportAsciiScheduledRateDiscrete(ScheduledRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_ScheduledRateDiscrete, target);
		}

		public void AddImportAsciiScheduledRateEscalations(ScheduledRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_ScheduledRateEscalations, target);
		}

		public void AddImportAsciiProposalScheduledRateElement(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalScheduledRateElement, target);
		}

		public void AddImportAsciiProposalScheduledRateEscalation(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalScheduledRateEscalation, target);
		}

		public void AddImportAsciiProposalScheduledRateDiscrete(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_ProposalScheduledRateDiscrete, target);
		}

		public void AddImportAsciiTaskData(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_TaskData, target);
		}

		public void AddImportAsciiTaskNotes(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_TaskNotes, target);
		}

		public void AddImportAsciiTaskText(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_TaskText, target);
		}

		public void AddImportAsciiSOWTextTemplateLibrary(Library target)
		{
			Add(ChangeLogProcess.ImportAscii_SOWTextTemplateLibrary, target);
		}

		public void AddImportAsciiBOETextTemplateLibrary(Library target)
		{
			Add(ChangeLogProcess.ImportAscii_BOETextTemplateLibrary, target);
		}

		public void AddImportAsciiTitleTables(Library target)
		{
			Add(ChangeLogProcess.ImportAscii_TitleTables, target);
		}

		public void AddImportAsciiTravelRates(TravelRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_TravelRates, target);
		}

		public void AddImportAsciiTravelRateEscalations(TravelRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_TravelRateEscalations, target);
		}

		public void AddImportAsciiTravelRateDiscrete(TravelRateTable target)
		{
			Add(ChangeLogProcess.ImportAscii_TravelRateDiscrete, target);
		}

		public void AddImportAsciiTravelDetailTrips(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_TravelDetailTrips, target);
		}

		public void AddImportAsciiTripDistribution(Proposal target)
		{
			Add(ChangeLogProcess.ImportAscii_TripDistribution, target);
		}

		public void AddImportAsciiSummaryFieldValues(SummaryFieldDefinition target)
		{
			Add(ChangeLogProcess.ImportAscii_SummaryFieldValues, target);
		}

		/// <summary>
		/// At least one target is required, or InvalidOperationException is thrown, even when
		/// logging is disabled. If both are given, two entries are written in two separate
		/// transactions, library first. For example, importing into a library and a proposal gives
		/// one Library entry and one Proposal entry, both with process ImportXml.
		/// </summary>
		public void AddImportXml(Library targetLibrary, Proposal targetProposal)
		{
			if (targetLibrary == null && targetProposal == null)
				throw new InvalidOperationException();

			using (owner.OpenAccessibleScope())
			{
				if (!IsEnabled)
					return;

				if (targetLibrary != null)
					Add(ChangeLogProcess.ImportXml, ChangeLogTarget.Library, targetLibrary.GetLogName(), targetLibrary.GetLogLocation());

				if (targetProposal != null)
					Add(ChangeLogProcess.ImportXml, ChangeLogTarget.Proposal, targetProposal.GetLogName(), targetProposal.GetLogLocation());
			}
		}

		/// <summary>
		/// The remaining import and restore methods follow the same single-target pattern as the
		/// ASCII imports.
		/// </summary>
		public void AddImportMSProject(Proposal target)
		{
			Add(ChangeLogProcess.ImportMSProject, target);
		}

		public void AddImportSubcontractor(Proposal target)
		{
			Add(ChangeLogProcess.ImportSubcontractor, target);
		}

		public void AddImportInterdivisional(Proposal target)
		{
			Add(ChangeLogProcess.ImportInterdivisional, target);
		}

		public void AddRestoreGlobal(Library target)
		{
			Add(ChangeLogProcess.RestoreGlobal, target);
		}

		public void AddRestoreProposal(Proposal target)
		{
			Add(ChangeLogProcess.RestoreProposal, target);
		}
	}
}
