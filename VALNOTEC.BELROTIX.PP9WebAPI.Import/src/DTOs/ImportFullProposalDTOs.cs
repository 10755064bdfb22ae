/*
 * Shapes the payload of the full-proposal import: ImportFullProposalDTO holds the same kinds of
 * arrays as ImportDTO and adds optional proposal-level sections, the custom field definitions and
 * string-keyed resource field values. Its alias and travel entries are variants of the ImportDTO
 * ones that add a Task Guid and a Fee, all three variants key ExternalCustomFields by string, and
 * the expense variant drops the rate override flags. The other entry types are shared with
 * ImportDTO.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs
{
    /// <summary>
    /// Compared with AliasDTO, it adds Task and a nullable Fee, and its ExternalCustomFields is
    /// keyed by string instead of Guid, while CustomFields keeps Guid keys.
    /// </summary>
    [DataContract]
    public class FullProposalAliasDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public Guid Task;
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
        [DataMember(IsRequired = true)]
        public double? Fee;
        [DataMember(IsRequired = true)]
        public KeyValuePair<string, Guid>[] ExternalCustomFields;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] CustomFields;
        [DataMember(IsRequired = true)]
        public string AliasName;
        [DataMember(IsRequired = true)]
        public byte ResourceIdType;
    }

    /// <summary>
    /// Like TravelDTO, with an added Task Guid and a nullable Fee; its expenses use
    /// FullProposalTravelExpenseDTO, and its external custom fields are string-keyed.
    /// </summary>
    [DataContract]
    public class FullProposalTravelDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public Guid Task;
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
        public KeyValuePair<string, Guid>[] ExternalCustomFields;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] CustomFields;
        [DataMember(IsRequired = true)]
        public string Comment;
        [DataMember(IsRequired = true)]
        public Int16 People;
        [DataMember(IsRequired = true)]
        public double Days;
        [DataMember(IsRequired = true)]
        public double? Fee;
        [DataMember(IsRequired = true)]
        public FullProposalTravelExpenseDTO[] Expenses;
    }

    /// <summary>
    /// Has the same quantity and rate slots as TravelExpenseDTO but without the override flags, so
    /// only the nullable rate values are carried.
    /// </summary>
    [DataContract]
    public class FullProposalTravelExpenseDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public double Quantity;
        [DataMember(IsRequired = true)]
        public double? Rate;
        [DataMember(IsRequired = true)]
        public double? Quantity2;
        [DataMember(IsRequired = true)]
        public double? Rate2;
        [DataMember(IsRequired = true)]
        public double? Quantity3;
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
        public KeyValuePair<string, Guid>[] ExternalCustomFields;
        [DataMember(IsRequired = true)]
        public KeyValuePair<Guid, Guid>[] CustomFields;
    }

    /// <summary>
    /// The five proposal-level sections are optional and may arrive null, while every array except
    /// DiscreteEstimates is required; it carries the custom field definitions next to the values
    /// that point at them.
    /// </summary>
    [DataContract]
    public class ImportFullProposalDTO
    {
        [DataMember(IsRequired = false)]
        public ProposalInfoDTO ProposalInfo;
        [DataMember(IsRequired = false)]
        public ProposalDefaultsDTO ProposalDefaults;
        [DataMember(IsRequired = false)]
        public ProposalGeneralInfoDTO ProposalGeneralInfo;
        [DataMember(IsRequired = false)]
        public ProposalReportSettingsDTO ProposalReportSettingsInfo;
        [DataMember(IsRequired = false)]
        public ProposalTravelInfoDTO ProposalTravelInfo;
        [DataMember(IsRequired = true)]
        public PBSDTO[] PBS;
        [DataMember(IsRequired = true)]
        public FullProposalAliasDTO[] Alias;
        [DataMember(IsRequired = true)]
        public FullProposalTravelDTO[] Travels;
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
        /// <summary>
        /// String-keyed values held in ResourceFieldValueDTO, kept apart from the Guid-keyed
        /// CustomResourceFieldValues below.
        /// </summary>
        [DataMember(IsRequired = true)]
        public ResourceFieldValueDTO[] ResourceFieldValues;
        /// <summary>
        /// Each definition's Id has the same type as the Definition Guid in a custom value entry,
        /// but nothing here checks that they match.
        /// </summary>
        [DataMember(IsRequired = true)]
        public CustomResourceFieldDefinitionDTO[] CustomResourceFieldDefinitions;
        [DataMember(IsRequired = true)]
        public CustomResourceFieldValueDTO[] CustomResourceFieldValues;
        [DataMember(IsRequired = true)]
        public CustomTaskFieldDefinitionDTO[] CustomTaskFieldDefinitions;
        [DataMember(IsRequired = true)]
        public CustomTaskFieldValueDTO[] CustomTaskFieldValues;
    }

    [DataContract]
    public class CustomResourceFieldDefinitionDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string SortOrder;
    }

    [DataContract]
    public class CustomTaskFieldDefinitionDTO : BaseDTO
    {
        [DataMember(IsRequired = true)]
        public string Name;
        [DataMember(IsRequired = true)]
        public string DataType;
        [DataMember(IsRequired = true)]
        public string SortOrder;
        [DataMember(IsRequired = true)]
        public bool Required;
    }
}
