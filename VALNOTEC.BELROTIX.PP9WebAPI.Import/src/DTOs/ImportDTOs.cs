/*
 * Describes the proposal content returned for an import: ImportDTO gathers flat arrays of entries
 * such as PBS, tasks, estimates, resources and calendars, and entries point at one another through
 * Guid fields rather than nested objects, apart from travel expenses and attachments. Every entry
 * type except ProposalReportSettingsDTO gets its Guid Id from BaseDTO. The proposal info,
 * defaults, general, report and travel-info types are not members of ImportDTO; they are used by
 * the full-proposal payload, and ProposalInfoDTO also by ProposalInfoResponse. Nothing here checks
 * that a referenced Guid matches any entry's Id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs
{
    /// <summary>
    /// Every array except DiscreteEstimates is required, so a sender must include each member, but
    /// its value may still be null; a reader cannot assume the arrays it receives are non-null.
    /// </summary>
    [DataContract]
    public class ImportDTO
    {
        [DataMember(IsRequired = true)]
        public PBSDTO[] PBS;
        [DataMember(IsRequired = true)]
        public AliasDTO[] Alias;
        [DataMember(IsRequired = true)]
        public TravelDTO[] Travels;
        [DataMember(IsRequired = true)]
        public TaskDTO[] Tasks;
        [DataMember(IsRequired = true)]
        public EstimateDTO[] Estimates;
        [DataMember(IsRequired = false)]
        public DiscreteEstimateDTO[] DiscreteEstimates;
        [DataMember(IsRequired = true)]
        public ResourceDTO[] Resources;
        [DataMember(IsRequired = true)]
        public BurdenPoolDTO[] BurdenPools;
        [DataMember(IsRequired = true)]
        public RateBandDTO[] RateBands;
        [DataMember(IsRequired = true)]
        public AccountingCalendarDTO[] AccountingCalendars;
        [DataMember(IsRequired = true)]
        public DestinationDTO[] Destinations;
        [DataMember(IsRequired = true)]
        public CurveDTO[] Curves;
        [DataMember(IsRequired = true)]
        public CustomResourceFieldValueDTO[] CustomResourceFieldValues;
        [DataMember(IsRequired = true)]
        public CustomTaskFieldValueDTO[] CustomTaskFieldValues;
    }

    [DataContract]
    public class AccountingCalendarDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;

        /// <summary>
        /// The field name keeps its lower-case first letter, and with no Name given it becomes the
        /// member name on the wire, so renaming the field changes the payload. Each tuple pairs a
        /// date with a double, and the list allows repeated dates.
        /// </summary>
        [DataMember(IsRequired = true)]
        public List<Tuple<DateTime, double>> accountingHours;
    }

    [DataContract]
    public class AliasDTO : BaseDTO
    {
        /// <summary>
        /// PBS and Resource are plain Guids and always carry a value; BurdenPool, RateBand and
        /// AccountingCalendar are nullable, so an alias may lack them, yet each member must still
        /// be sent.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid PBS;
        [DataMember(IsRequired = true)]
        public Guid Resource;
        [DataMember(IsRequired = true)]
        public Guid? BurdenPool;
        [DataMember(IsRequired = true)]
        public Guid? RateBand;
        [DataMember(IsRequired = true)]
        public Guid? AccountingCalendar;
        /// <summary>
        /// These are arrays of pairs rather than dictionaries, so the wire form keeps their order
        /// and does not stop two pairs from sharing a key; CustomFields has the same Guid-to-Guid
        /// shape.
        /// </summary>
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] ExternalCustomFields;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] CustomFields;
        [DataMember(IsRequired = true)]
        public string AliasName;
        [DataMember(IsRequired = true)]
        public byte ResourceIdType;
    }
    [DataContract]
    public class BurdenPoolDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;
    }

    /// <summary>
    /// Declares the Id that every derived DTO inherits; as the base data contract, its member is
    /// serialized with each derived type, so an Id is required in every entry built on it.
    /// </summary>
    [DataContract]
    public class BaseDTO
    {
        [DataMember(IsRequired = true)]
        public Guid Id;
    }
    [DataContract]
    public class CurveDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;
        [DataMember(IsRequired = true)]
        public string Type;
        [DataMember(IsRequired = true)]
        public double[] Weights;
    }

    [DataContract]
    public class CustomResourceFieldValueDTO : BaseDTO
    {
        /// <summary>
        /// Definition is a Guid here, while ResourceFieldValueDTO holds its Definition as a string,
        /// so the two value types are not interchangeable.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid Definition;
        [DataMember(IsRequired = true)]
        public string Value;
        [DataMember(IsRequired = true)]
        public string Description;
    }

    [DataContract]
    public class CustomTaskFieldValueDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public Guid Definition;
        [DataMember(IsRequired = true)]
        public string Value;
        [DataMember(IsRequired = true)]
        public string Description;
    }

    [DataContract]
    public class DestinationDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;
    }
    [DataContract]
    public class DiscreteEstimateDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public Guid PBS;
        [DataMember(IsRequired = true)]
        public Guid Task;
        [DataMember(IsRequired = true)]
        public Guid Owner;
        /// <summary>
        /// Each pair holds an int key and a double value; as an array it may repeat keys, and it is
        /// required even though the DiscreteEstimates array that holds these entries is optional.
        /// </summary>
        [DataMember(IsRequired = true)]
        public KeyValuePair<int, double>[] Values;
        [DataMember(IsRequired = true)]
        public string OwnerType;
        [DataMember(IsRequired = true)]
        public bool IsEquivalentHeads;
        /// <summary>
        /// Nullable yet required: the member must be present, and null is allowed as its value.
        /// </summary>
        [DataMember(IsRequired = true)]
        public double? Fee;
    }

    [DataContract]
    public class EstimateDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public Guid PBS;
        [DataMember(IsRequired = true)]
        public Guid Task;
        [DataMember(IsRequired = true)]
        public Guid Owner;
        [DataMember(IsRequired = true)]
        public string OwnerType;
        [DataMember(IsRequired = true)]
        public Guid? Curve;
        [DataMember(IsRequired = true)]
        public string Method;
        [DataMember(IsRequired = true)]
        public double Amount;
        [DataMember(IsRequired = true)]
        public int Offset;
        [DataMember(IsRequired = true)]
        public int Duration;
        [DataMember(IsRequired = true)]
        public bool IsEquivalentHeads;
        [DataMember(IsRequired = true)]
        public double? Fee;
    }

    /// <summary>
    /// DefaultAccountHours is an Int16, which caps it at 32767, and the length and precision
    /// settings are bytes limited to 0 through 255; a value outside those ranges cannot be carried.
    /// </summary>
    [DataContract]
    public class ProposalDefaultsDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string TaskIdName;
        [DataMember(IsRequired = true)]
        public string TaskSortOrder;
        [DataMember(IsRequired = true)]
        public string TaskCustomFieldTextLink;
        [DataMember(IsRequired = true)]
        public string PBSSortOrder;
        [DataMember(IsRequired = true)]
        public string PBSName;
        [DataMember(IsRequired = true)]
        public string FeeBase;
        [DataMember(IsRequired = true)]
        public Int16 DefaultAccountHours;
        [DataMember(IsRequired = true)]
        public byte TaskIdLength;
        [DataMember(IsRequired = true)]
        public byte ProposalResourceDecimalPrecision;
        [DataMember(IsRequired = true)]
        public byte EquivalentHeadDecimalPrecision;
    }

    [DataContract]
    public class ProposalGeneralInfoDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Manager;
        [DataMember(IsRequired = true)]
        public string Number;
        [DataMember(IsRequired = true)]
        public string CustomerRFQ;
        [DataMember(IsRequired = true)]
        public string BusinessUnit;
        [DataMember(IsRequired = true)]
        public string AccountingCalendar;
        [DataMember(IsRequired = true)]
        public string ContractType;
        [DataMember(IsRequired = true)]
        public double? ProfitFee;
        [DataMember(IsRequired = true)]
        public double? TargetPrice;
        [DataMember(IsRequired = true)]
        public byte Timescale;
        [DataMember(IsRequired = true)]
        public byte FiscalStartMonth;
        [DataMember(IsRequired = true)]
        public byte FiscalYearDefinition;
        [DataMember(IsRequired = true)]
        public byte DateType;
    }

    [DataContract]
    public class ProposalInfoDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Version;
        [DataMember(IsRequired = true)]
        public string Description;
        [DataMember(IsRequired = true)]
        public int Duration;
        [DataMember(IsRequired = true)]
        public DateTime StartDate;
        [DataMember(IsRequired = true)]
        public DateTime EndDate;
        [DataMember(IsRequired = true)]
        public DateTime DueDate;
        [DataMember(IsRequired = true)]
        public bool IsLocked;
    }

    /// <summary>
    /// Not built on BaseDTO, so it has no Id; it appears as ProposalReportSettingsInfo in
    /// ImportFullProposalDTO.
    /// </summary>
    [DataContract]
    public class ProposalReportSettingsDTO
    {
        [DataMember(IsRequired = true)]
        public string ReportFooter;
        [DataMember(IsRequired = true)]
        public string[] HeadLines;
    }

    [DataContract]
    public class ProposalTravelInfoDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public byte PeoplePerCar;
        [DataMember(IsRequired = true)]
        public string MiscQtyFormula;
        [DataMember(IsRequired = true)]
        public double PerDiemSingleDayPercent;
        [DataMember(IsRequired = true)]
        public double PerDiemFirstDayPercent;
        [DataMember(IsRequired = true)]
        public double PerDiemLastDayPercent;
    }
    /// <summary>
    /// Sealed, and holds both Definition and Value as strings, unlike the Guid-keyed custom value
    /// types; ImportFullProposalDTO.ResourceFieldValues uses it.
    /// </summary>
    [DataContract]
    public sealed class ResourceFieldValueDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Definition;
        [DataMember(IsRequired = true)]
        public string Value;
    }
    [DataContract]
    public class PBSAttachmentDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string FileName;
        [DataMember(IsRequired = false)]
        public long? Size;
        /// <summary>
        /// Size and Content are optional, so an attachment may travel as a file name only; Content
        /// starts null and stays null unless bytes are assigned, and Size is set independently of
        /// Content.
        /// </summary>
        [DataMember(IsRequired = false)]
        public byte[] Content = null;
    }
    [DataContract]
    public class PBSDTO : BaseDTO
    {
        /// <summary>
        /// Parent holds another PBS entry's Id or null, and Level is a byte, so its values run from
        /// 0 to 255; nothing here ties Level to the Parent chain.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid? Parent;
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;
        [DataMember(IsRequired = true)]
        public byte Level;
        [DataMember(IsRequired = true)]
        public string SOW;
        [DataMember(IsRequired = true)]
        public string BOE;
        /// <summary>
        /// Declared as IEnumerable, so the sender may assign any sequence; the sequence is
        /// enumerated when serialized, so a deferred query runs at that moment, and a null or
        /// omitted member means no attachments were sent.
        /// </summary>
        [DataMember(IsRequired = false)]
        public IEnumerable<PBSAttachmentDTO> SOWAttachments;
        [DataMember(IsRequired = false)]
        public IEnumerable<PBSAttachmentDTO> BOEAttachments;
    }
    [DataContract]
    public class RateBandDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;
        [DataMember(IsRequired = true)]
        public string RateType;
    }

    [DataContract]
    public class ResourceDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;
        [DataMember(IsRequired = true)]
        public string Type;
        [DataMember(IsRequired = true)]
        public string Class;
        [DataMember(IsRequired = true)]
        public string RateType;
    }

    [DataContract]
    public class TaskAttachmentDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string FileName;
        [DataMember(IsRequired = false)]
        public long? Size;
        [DataMember(IsRequired = false)]
        public byte[] Content = null;
    }
    [DataContract]
    public class TaskDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public Guid PBS;
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string Description;
        [DataMember(IsRequired = true)]
        public int Offset;
        [DataMember(IsRequired = true)]
        public int Duration;
        [DataMember(IsRequired = true)]
        public string SOW;
        [DataMember(IsRequired = true)]
        public string BOE;
        [DataMember(IsRequired = true)]
        public double? Fee;
        [DataMember(IsRequired = true)]
        public int Quantity;
        [DataMember(IsRequired = false)]
        public IEnumerable<TaskAttachmentDTO> SOWAttachments;
        [DataMember(IsRequired = false)]
        public IEnumerable<TaskAttachmentDTO> BOEAttachments;
        /// <summary>
        /// CustomTextFields maps a Guid to a Guid and CustomDateFields maps a Guid to a DateTime;
        /// both are required pair arrays that may repeat keys.
        /// </summary>
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] CustomTextFields;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, DateTime>[] CustomDateFields;
    }
    [DataContract]
    public class TravelDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public Guid PBS;
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public Guid Destination;
        [DataMember(IsRequired = true)]
        public Guid Resource;
        [DataMember(IsRequired = true)]
        public Guid? BurdenPool;
        [DataMember(IsRequired = true)]
        public Guid? RateBand;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] ExternalCustomFields;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] CustomFields;
        [DataMember(IsRequired = true)]
        public string Comment;
        /// <summary>
        /// People is an Int16, so at most 32767, while Days is a double and may be fractional.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Int16 People;
        [DataMember(IsRequired = true)]
        public double Days;
        [DataMember(IsRequired = true)]
        public TravelExpenseDTO[] Expenses;
    }

    /// <summary>
    /// Holds up to three quantity and rate slots: the first quantity is a plain double that always
    /// carries a value, the second and third quantities and all three rates are nullable, and each
    /// rate has its own bool override flag beside it.
    /// </summary>
    [DataContract]
    public class TravelExpenseDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public double Quantity;
        [DataMember(IsRequired = true)]
        public bool RateOverriden;
        [DataMember(IsRequired = true)]
        public double? Rate;
        [DataMember(IsRequired = true)]
        public double? Quantity2;
        [DataMember(IsRequired = true)]
        public bool Rate2Overriden;
        [DataMember(IsRequired = true)]
        public double? Rate2;
        [DataMember(IsRequired = true)]
        public double? Quantity3;
        [DataMember(IsRequired = true)]
        public bool Rate3Overriden;
        [DataMember(IsRequired = true)]
        public double? Rate3;
        [DataMember(IsRequired = true)]
        public Guid Resource;
        [DataMember(IsRequired = true)]
        public Guid? BurdenPool;
        [DataMember(IsRequired = true)]
        public Guid? RateBand;
        [DataMember(IsRequired = true)]
        public double? Fee;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] ExternalCustomFields;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] CustomFields;
    }
}
