/*
 * Value object for report layout: a footer plus a fixed array of four headline slots. The slots
 * are filled by the constructor or by index, and GetSnapshot produces the raw values for
 * persistence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class ReportSettings : ValueObject<ReportSettings>
	{
		private ReportFooter reportFooter;
		/// <summary>
		/// Always holds four slots, and unused ones stay null.
		/// </summary>
		private readonly HeadLine[] headLines = new HeadLine[4];

		public ReportSettings(ReportFooter footer, HeadLine[] headLines)
		{
			// A null array is treated as no headlines, and more than four throws. The given
			// headlines fill slots from index 0, so two lines leave slots 2 and 3 null.
			if (headLines == null)
				headLines = new HeadLine[] { };

			if (headLines.Length > 4)
				throw new IndexOutOfRangeException(nameof(headLines));

			this.reportFooter = footer;

			for (int i = 0; i < headLines.Length; i++)
				this.headLines[i] = headLines[i];
		}

		public ReportFooter ReportFooter => reportFooter;

		public void UpdateFooter(string reportFooter)
		{
			this.reportFooter = reportFooter;
		}

		/// <summary>
		/// Returns the internal array itself, so writes to it change these settings.
		/// </summary>
		public HeadLine[] HeadLines => headLines;

		public void UpdateHeadLine(int line, HeadLine text)
		{
			if (line < 0 || line > 3)
				throw new IndexOutOfRangeException(nameof(line));
			this.headLines[line] = text;
		}

		/// <summary>
		/// Equality uses only the footer, so two settings with different headlines compare equal.
		/// </summary>
		protected override IEnumerable<object> GetValueObjectAttributes()
		{
			return new List<object>
			{
				this.reportFooter
			};
		}

		/// <summary>
		/// Reads every headline's value; a null slot gives a null entry.
		/// </summary>
		public ReportSettingsSnapshot GetSnapshot()
		{
			var snapshot = new ReportSettingsSnapshot
			{
				ReportFooter = this.reportFooter.Value,
				HeadLines = this.headLines.Select(x => x?.Value).ToArray()
			};
			return snapshot;
		}
	}
}
