/*
 * Presents a workspace's regular and batch reports as one IReport collection. Initialize stores
 * the workspace and manager, then runs pre-initialize, begin, load and end in that order. The two
 * typed sub-collections are resolved through the manager on each access, and counting, lookup and
 * enumeration combine them with regular reports first. The collection reports Editing when either
 * sub-collection is editing. Opening opens both sub-collections and, if a step fails, closes
 * whichever were opened. AdhocReportLayoutCollection and RegularReportCollection are also defined
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class ReportCollection : CoreCollection<IReport>
	{
		private Workspace parent;
		private ReportManager manager;
		internal RegularReportCollection regularReports;
		internal BatchReportCollection batchReports;

		private ReportCollection()
		{
		}

		internal void Initialize(Workspace parent, ReportManager manager)
		{
			this.parent = parent;
			this.manager = manager;

			this.OnPreInitialize();
			this.BeginInitialize();
			this.Load();
			this.EndInitialize();
		}

		internal ReportManager Manager => this.manager;

		public Workspace Parent => this.parent;

		/// <inheritdoc />
		protected override CoreObject GetParentObject() => this.parent;

		/// <inheritdoc />
		internal override StateFlags GetStateFlags(StateFlags flags)
		{
			StateFlags result = base.GetStateFlags(flags);

			if ((flags & StateFlags.Editing) != 0)
			{
				// The fields are null-checked because they may not be set yet; an Editing state on
				// either sub-collection adds Editing to the result.
				if ((this.regularReports != null && this.regularReports.IsEditing())
					|| (this.batchReports != null && this.batchReports.IsEditing()))
				{
					result |= StateFlags.Editing;
				}
			}

			return result;
		}

		/// <inheritdoc />
		protected override bool SupportsPartialContent() => false;

		/// <inheritdoc />
		protected override void OnOpen()
		{
			RegularReportCollection regular = this.RegularReports;
			BatchReportCollection batch = this.BatchReports;
			// Counts how many sub-collections opened, so a failure closes only those.
			int openedCount = 0;

			try
			{
				regular.CoreOpen();
				openedCount++;

				batch.CoreOpen();
				openedCount++;

				this.Load();
			}
			catch
			{
				// For example, if batch.CoreOpen throws, the count is 1 and only regular is
				// closed; if Load throws, the count is 2 and both are closed.
				if (openedCount > 1)
					batch.CoreClose();

				if (openedCount > 0)
					regular.CoreClose();

				throw;
			}
		}

		private void Load()
		{
			// Returns early once the collection is loaded, so calls from both Initialize and
			// OnOpen do not load twice.
			if (this.IsLoaded())
				return;

			if (this.IsPersistent())
			{
				this.SetStateFlags(StateFlags.Loading, true);

				try
				{
					this.Manager.LoadCollection(this);
				}
				finally
				{
					// The finally block clears Loading even when the manager throws; Loaded is
					// then not set, because the exception leaves the method.
					this.SetStateFlags(StateFlags.Loading, false);
				}
			}

			// Collections that are not persistent are marked loaded without going to the manager.
			this.SetStateFlags(StateFlags.Loaded, true);
		}

		/// <inheritdoc />
		protected override void OnDispose()
		{
			// Disposes the fields directly rather than through the resolving properties; batch
			// reports are disposed before regular ones.
			CoreComponent.Dispose(this.batchReports);
			CoreComponent.Dispose(this.regularReports);

			base.OnDispose();
		}

		/// <inheritdoc />
		internal override int CoreCount => this.RegularReports.Count + this.BatchReports.Count;

		public IReport Find(EntityId id)
		{
			using (Workspace.SynchronizationScope synchronized = this.OpenSynchronizationScope())
			{
				// Regular reports are searched first, so a batch report is returned only when no
				// regular report matches.
				return this.RegularReports.AsReport<RegularReport>().Find(id)
					?? this.BatchReports.AsReport<BatchReport>().Find(id);
			}
		}

		public IReport Find(String name)
		{
			using (Workspace.SynchronizationScope synchronized = this.OpenSynchronizationScope())
			{
				return this.RegularReports.AsReport<RegularReport>().Find(name)
					?? this.BatchReports.AsReport<BatchReport>().Find(name);
			}
		}

		/// <inheritdoc />
		public override IEnumerable<IReport> Items(bool unrestricted = false, bool includeHidden = false)
		{
			IEnumerable<IReport> regular = ((ICoreCollection<IReport>)this.RegularReports.AsReport<RegularReport>()).Items(unrestricted, includeHidden);

			// Regular reports come first in the enumeration, followed by batch reports, with the
			// same flags passed to both.
			return regular.Concat<IReport>(this.BatchReports.Items(unrestricted, includeHidden));
		}

		internal IReport Resolve(EntityId id) => this.manager.Resolve(id);

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public RegularReportCollection RegularReports => this.Manager.RegularReport.ResolveCollection(this.Parent);

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public BatchReportCollection BatchReports => this.Manager.BatchReport.ResolveCollection(this.Parent);
	}

	public sealed class AdhocReportLayoutCollection : UniqueNamedEntity<RegularReport, AdhocReportLayoutCollection, AdhocReportLayout, AdhocReportLayoutData, AdhocReportLayoutDataBuffer, BOEditContext<AdhocReportLayoutDataBuffer>>.BMCollection
	{
		private AdhocReportLayoutCollection()
			: base()
		{
		}

		/// <inheritdoc />
		protected override PermissionSet GetPermissionsCore() => PermissionSet.Full;

		/// <inheritdoc />
		protected override void OnInitialize()
		{
			// Each new layout collection starts with a default root layout, which is added and
			// remembered as Default before base initialization runs.
			AdhocReportLayout rootLayout = this.CreateItem();
			rootLayout.InitializeDefault();
			this.AddItem(rootLayout);

			this.Default = rootLayout;

			base.OnInitialize();
		}

		public AdhocReportLayout Default { get; private set; }
	}

	/// <summary>
	/// Typed collection of regular reports; it adds only a private constructor to the generic
	/// Report base.
	/// </summary>
	public sealed class RegularReportCollection : Report<RegularReportCollection, RegularReport>.BMCollection
	{
		private RegularReportCollection()
		{
		}
	}
}
