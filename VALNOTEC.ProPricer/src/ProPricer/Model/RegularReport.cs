/*
 * Regular report that can be backed by a built-in SystemReport. When loaded content says its
 * source is System, the SystemReport with this id is looked up, and its name, description and
 * category replace the stored values before base initialization runs. SourceType is then derived
 * from whether Source was set. Ad hoc layouts are resolved per report through the sub-entity
 * manager.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class RegularReport : Report<RegularReportCollection, RegularReport>.BMObject
	{
		internal AdhocReportLayoutCollection adhocLayouts;

		private RegularReport()
		{
		}

		internal new RegularReportManager SubEntityManager => (RegularReportManager)base.SubEntityManager;

		public SystemReport Source { get; private set; }

		public override SourceType SourceType => this.Source == null ? SourceType.User : SourceType.System;

		/// <inheritdoc />
		protected override void OnInitialize(ReportData content)
		{
			if (content.SourceType == SourceType.System)
			{
				SystemReport source = this.Source = Optional.Value(SystemReport.Items.Find(this.id));

				content.Name = source.Name;
				content.Description = source.Description;
				content.CategoryId = source.Category.Id;
			}

			// Runs after the overrides, so the base initializes from the values taken from the
			// system report.
			base.OnInitialize(content);
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public AdhocReportLayoutCollection AdhocLayouts
		{
			[System.Diagnostics.DebuggerStepThrough]
			get => this.SubEntityManager.AdhocLayout.ResolveCollection(this);
		}
	}
}
