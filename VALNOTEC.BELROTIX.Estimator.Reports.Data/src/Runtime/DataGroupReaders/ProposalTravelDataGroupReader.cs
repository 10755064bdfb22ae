/*
 * Adds travel settings to the proposal reader. ReadValue asks the base proposal reader first and
 * looks at TravelInfo only when that answer is Undetermined or Undefined, so a field the base
 * handles wins over the travel cases. A proposal without travel info gives Empty for any field the
 * base did not resolve.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;


namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    [DataGroupReaderNameAttribute("ProposalTravel")]
    public class ProposalTravelDataGroupReader
        : ProposalDataGroupReader
    {
        public ProposalTravelDataGroupReader(DataGroup group) : base(group)
        {
        }

        protected override DataValue ReadValue(DataField field, Proposal source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            var dataValue = base.ReadValue(field, source, dataReaderContext, context);

            // An Empty answer from the base is a real result and is returned; only Undetermined
            // and Undefined fall through to the travel fields.
            if (!dataValue.IsUndetermined() && !dataValue.IsUndefined())
                return dataValue;

            // This comes after the base call so proposal fields still resolve when travel info is
            // missing; any other field name, even an unknown one, then reads as Empty rather than
            // Undetermined.
            if (source.TravelInfo == null)
                return DataValue.Empty;

            switch (field.Name)
            {
                // A report field must use this exact string, spelling included, to reach the rate
                // table name.
                case "ProposalTraveTravelRateTable":
                    return source.TravelInfo.TravelRateTableName;
                case "ProposalTravelDaysPerWeek":
                    // The nullable casts pick which conversion to DataValue is applied for each
                    // value type.
                    return (double?)source.TravelInfo.DaysPerWeek;
                case "ProposalTravelDaysPerMonth":
                    return (double?)source.TravelInfo.DaysPerMonth;
                case "ProposalTravelEnableWeeklyCarQty":
                    return (bool?)source.TravelInfo.EnableWeeklyRentalCarQuantity;
                case "ProposalTravelEnableWeeklyCarRate":
                    return (bool?)source.TravelInfo.EnableWeeklyRentalCarRate;
                case "ProposalTravelEnableMonthlyCarQty":
                    return (bool?)source.TravelInfo.EnableMonthlyRentalCarQuantity;
                case "ProposalTravelEnableMonthlyCarRate":
                    return (bool?)source.TravelInfo.EnableMonthlyRentalCarRate;
                case "ProposalTravelFirstDayPerDiem":
                    return (double?)source.TravelInfo.PerDiemFirstDayPercent;
                case "ProposalTravelLastDayPerDiem":
                    return (double?)source.TravelInfo.PerDiemLastDayPercent;
                case "ProposalTravelOneDayPerDiem":
                    return (double?)source.TravelInfo.PerDiemSingleDayPercent;
                case "ProposalTravelMiscQtyFormula":
                    return source.TravelInfo.MiscQtyFormula;
                case "ProposalTravelPeoplePerCar":
                    return (byte?)source.TravelInfo.PeoplePerCar;
                default:
                    break;
            }
            return DataValue.Undetermined;
        }

    }

}
