/*
 * Maps one proposal to report values by field name, and gives each proposal a row key. ReadValue
 * and CreateKeyCore share no state and can be called in any order. Dates, text and numbers pass
 * through unchanged. A few fields are derived: the id as text, a duration flag, joined rate table
 * names and a text link label.
 */
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    /// <summary>
    /// Proposals are keyed by name and version together, so versions of one proposal stay separate
    /// rows.
    /// </summary>
    [DataGroupReaderNameAttribute("Proposal")]
    public class ProposalDataGroupReader
        : EstimatorDataGroupReader<Proposal>
    {
        public ProposalDataGroupReader(DataGroup group) : base(group)
        {
        }

        /// <summary>
        /// A null proposal reads as Empty; a field name not listed here reads as Undetermined so
        /// derived readers can add their own fields. The effective dates start as the proposal's
        /// own dates; estimate readers widen them to the dates of the rows they read.
        /// </summary>
        protected override DataValue ReadValue(DataField field, Proposal source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            switch (field.Name)
            {
                case "ProposalId":
                    // The id is converted to text, so this field always holds a string rather than
                    // the id's own type.
                    return source.Id.ToString();
                case "ProposalName":
                    return source.Name;
                case "ProposalVersion":
                    return source.Version;
                case "ProposalFullName":
                    return source.GetFullName();
                case "ProposalDescription":
                    return source.Description;
                case "ProposalStartDate":
                // The effective start date shares the plain start date's value here; the effective
                // end date does the same below.
                case "ProposalEffectiveStartDate":
                    return source.StartDate;
                case "ProposalEndDate":
                case "ProposalEffectiveEndDate":
                    return source.EndDate;
                // The flag is derived rather than stored: a duration of 3 gives true, while 0 or
                // any negative duration gives false.
                case "ProposalIsDuration":
                    return source.Duration > 0;
                case "ProposalDuration":
                    return source.Duration;
                case "ProposalManager":
                    return source.Manager;
                case "ProposalCustomRFQ":
                    return source.RFQ;
                case "ProposalRateTableNames":
                    // Direct then burden table names are joined, skipping any that
                    // StringUtils.HasValue rejects. Names "A" and "B" give "A, B"; "A" with an
                    // empty burden name gives "A"; neither gives an empty string.
                    return string.Join(", ", new[] { source.DirectRateTableName, source.BurdenRateTableName }.Where(n => StringUtils.HasValue(n)));
                case "ProposalNumber":
                    return source.Number;
                case "ProposalDecimalPrecision":
                    return source.DecimalPrecision;
                case "ProposalEquivalentHeadDecimalDisplay":
                    return source.EquivalentHeadDecimalDisplay;
                case "ProposalPBSLabel":
                    return source.PBSLabel;
                case "ProposalTaskLabel":
                    return source.TaskLabel;
                case "ProposalTextLink":
                    // Only the PBS constant maps to the PBS label; every other TextLink value,
                    // including unknown ones, shows the task label.
                    return source.TextLink == DataConsts.Proposal.TextLinkPBS ? DataConsts.Proposal.TextLinkPBSName : DataConsts.Proposal.TextLinkTaskName;
                case "ProposalReportFooter":
                    return source.ReportFooter;
                case "CompanyName":
                    return source.CompanyName;
                case "ProposalDateType":
                    return source.DateType;
            }

            return DataValue.Undetermined;
        }

        protected override GroupKey CreateKeyCore(Proposal source, EstimatorDataRuntimeContext context)
        {
            // Reads source without a null check, so unlike ReadValue this expects a non-null
            // proposal.
            return new ProposalGroupKey(source.Name, source.Version);
        }
    }
}
