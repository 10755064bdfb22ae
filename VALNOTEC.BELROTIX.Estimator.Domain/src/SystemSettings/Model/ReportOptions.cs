/*
 * A value object made of one report footer and exactly four headline slots, compared by those five
 * values in order. Headlines are set per slot by index, and GetSnapshot turns the footer and
 * headlines into strings, keeping empty slots as null.
 */
using VALNOTEC.BELROTIX.Estimator.Data.SystemSettings;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model
{
    public sealed class ReportOptions :
        ValueObject<ReportOptions>
    {
        private ReportFooter reportFooter;
        private readonly HeadLine[] headLines = new HeadLine[4];

        public ReportOptions(ReportFooter footer, HeadLine[] headLines)
        {
            reportFooter = footer;
            // Copies into the object's own four-slot array. Fewer than four entries leave the
            // remaining slots null, and a fifth entry throws IndexOutOfRangeException.
            for (int i = 0; i < headLines.Length; i++)
            {
                this.headLines[i] = headLines[i];
            }
        }

        public ReportFooter ReportFooter => reportFooter;


        public void UpdateFooter(string reportFooter)
        {
            this.reportFooter = (ReportFooter)reportFooter;
        }

        /// <summary>
        /// Returns the internal array itself, so writing to one of its elements changes this
        /// object.
        /// </summary>
        public HeadLine[] HeadLines => headLines;

        public void UpdateHeadLine(int line, HeadLine text)
        {
            if (line < 0 || line > 3)
            {
                throw new IndexOutOfRangeException(nameof(line));
            }
            headLines[line] = text;
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            // Equality compares the footer and the headline values one by one.
            var attributes = new List<object> { reportFooter };
            attributes.AddRange(headLines);
            return attributes;
        }

        public ReportOptionsSnapshot GetSnapshot()
        {
            return new ReportOptionsSnapshot
            {
                ReportFooter = reportFooter.Value,
                HeadLines = headLines.Select(x => x?.Value).ToArray()
            };
        }
    }
}
