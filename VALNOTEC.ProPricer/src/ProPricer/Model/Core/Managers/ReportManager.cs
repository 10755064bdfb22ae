/*
 * Presents the regular and batch reports of a Workspace as one IReport manager by delegating to
 * two sub-managers. Loading reads one report data set and routes each record by report type.
 * Lookups ask the regular manager first and the batch manager second, and listing joins their
 * items in that order. The sub-managers come from the parent SystemEntityManager and are cached in
 * this manager's fields.
 */
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class ReportManager: BOManager<Workspace, ReportCollection, IReport>
	{
		#region Sub-Managers
		RegularReportManager regularReportManager;
		BatchReportManager batchReportManager;
		#endregion

		#region Constructor(s)
		ReportManager() {}
		#endregion

		#region Properties
		/// <summary>
		/// Explicit cast: a parent manager of any other type throws InvalidCastException here.
		/// </summary>
		internal new SystemEntityManager ParentManager { get { return (SystemEntityManager)base.ParentManager; } }
		#endregion

		#region Methods
		internal override IEnumerable<IReport> GetItems()
		{
			// Reads the fields, not the properties, so only sub-managers already obtained
			// contribute and none is created here. With both null, the chain yields null and the
			// empty sequence is returned instead.
			return Concat(Concat((IEnumerable<IReport>)null, this.regularReportManager), this.batchReportManager) ?? Enumerable.Empty<IReport>();
		}
		static IEnumerable<IReport> Concat<T>(IEnumerable<IReport> target, BOManager<T> source)
			where T: class, IReport
		{
			if (source != null)
				return target != null ? target.Concat(source.GetItems()) : source.GetItems();
			else
				return target;  
		}
		#endregion


		#region Abstraction Implementation
		protected override ReportCollection GetCollectionValue(Workspace parent)
		{
			return parent.reports;
		}
		protected override void SetCollectionValue(Workspace parent, ReportCollection value)
		{
			parent.reports = value;
		}
		protected override void InitializeCollection(ReportCollection target, Workspace parent)
		{
			target.Initialize(parent, this);
		}
		#endregion

		#region Loader
		internal void LoadCollection(ReportCollection target)
		{
			DataContainer<DataRecord<ReportData>> dataSet = DataManager.GetEntityDataSet<Report, ReportData>(Null.Value, CoreDataFlags.Master | CoreDataFlags.AccessTags);
			foreach (DataRecord<ReportData> item in dataSet)
			{
				// Batch records go to the batch manager. Other records load as regular reports
				// unless they are system-sourced and have no match in SystemReport.Items, in which
				// case they are skipped.
				if (item.Data.ReportType == ReportType.Batch)
					this.BatchReport.LoadItem(target.BatchReports, item);
				else if (item.Data.SourceType != SourceType.System || SystemReport.Items.Find(item.Id) != null)
					this.RegularReport.LoadItem(target.RegularReports, item);
			}
		}
		#endregion

		#region Custom Finder
		/// <summary>
		/// Like GetItems, this checks only sub-managers already obtained, so an id held by one not
		/// yet created is not found.
		/// </summary>
		internal override IReport FindCore(EntityId id)
		{
			if (this.regularReportManager != null)
			{
				RegularReport item = this.regularReportManager.FindCore(id);
				if (item != null)
					return item;
			}
			if (this.batchReportManager != null)
			{
				BatchReport item = this.batchReportManager.FindCore(id);
				if (item != null)
					return item;
			}
			return null;
		}
		protected override IReport TryResolve(EntityId id)
		{
			return TryResolveCore(id);
		}
		IReport TryResolveCore(EntityId id)
		{
			// Uses the properties, which go through GetSubManager, so resolving can bring both
			// sub-managers into use. The regular manager is tried with true, the batch manager
			// with false.
			var item = this.RegularReport.TryResolve(id, true);
			if (item != null)
				return item;
			else
			{
				var batch = this.BatchReport.TryResolve(id, false);
				if (batch != null)
					return batch;
			}
			return null;
		}
		#endregion

		#region Sub-Managers
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal RegularReportManager RegularReport { get { return this.ParentManager.GetSubManager<RegularReportManager>(ref this.regularReportManager); } }
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal BatchReportManager BatchReport { get { return this.ParentManager.GetSubManager<BatchReportManager>(ref this.batchReportManager); } }
		#endregion
	}
}
