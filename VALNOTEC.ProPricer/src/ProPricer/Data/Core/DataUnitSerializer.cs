/*
 * Extension methods give DataUnitWriter and DataUnitReader a Write and Read overload for each enum
 * and small value type the data layer moves. Calling code can write writer.Write(x) or
 * reader.Read(out x) and let overload resolution pick the encoding. Most enums travel as their
 * numeric code at a fixed width of one, two or four bytes. Each Read must consume the same width
 * its Write partner produced, or every later field in the unit shifts. Data units, nullable units
 * and DequeBuffer collections are forwarded to the writer's and reader's unit methods, while
 * exceptions go through BinaryFormatter, with a nested binder limiting which types the reader will
 * resolve. Fields must be read in exactly the order they were written, since nothing here tags a
 * value with its type.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
    using System;
    using VALNOTEC.Core.IO;
    using VALNOTEC.Core.Collections;
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>
    /// Static so the methods act as extensions. Each pair is keyed only by the parameter type, so a
    /// new enum needs both a Write and a Read overload that agree on the width.
    /// </summary>
    internal static class DataUnitSerializer
	{
		/// <summary>
		/// Compile-time constant of 256. Code that references it has the value copied in at build
		/// time, so changing it means rebuilding those callers as well.
		/// </summary>
		internal const int MaxStringTableEntryLenngth = 256;

		/// <summary>
		/// Narrows the enum to one byte. In the default unchecked context, a value above 255 keeps
		/// only its low eight bits: 300, for example, is written as 44. Byte-width enums therefore
		/// have to stay within 0 to 255 to round-trip.
		/// </summary>
		public static void Write(this DataUnitWriter writer, LobCategory value)
		{
			writer.Write((byte)value);
		}

		/// <summary>
		/// Reads one byte and casts it back without checking that the code names a defined member,
		/// so an unknown code such as 200 arrives as an undefined LobCategory value rather than
		/// failing here.
		/// </summary>
		public static void Read(this DataUnitReader reader, out LobCategory value)
		{
			byte code;

			reader.Read(out code);

			value = (LobCategory)code;
		}

		public static void Write(this DataUnitWriter writer, ContractActionType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ContractActionType value)
		{
			byte code;

			reader.Read(out code);

			value = (ContractActionType)code;
		}

		/// <summary>
		/// Uses four bytes, unlike the byte-sized enums around it. The matching Read must take an
		/// Int32 too, since reading a single byte here would leave three bytes in front of the next
		/// field.
		/// </summary>
		public static void Write(this DataUnitWriter writer, DOEForm4620LineItemType value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out DOEForm4620LineItemType value)
		{
			Int32 code;

			reader.Read(out code);

			value = (DOEForm4620LineItemType)code;
		}

		public static void Write(this DataUnitWriter writer, FWPFormLineItemType value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out FWPFormLineItemType value)
		{
			Int32 code;

			reader.Read(out code);

			value = (FWPFormLineItemType)code;
		}

		public static void Write(this DataUnitWriter writer, LearningCurveType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out LearningCurveType value)
		{
			byte code;

			reader.Read(out code);

			value = (LearningCurveType)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceType value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceType)code;
		}

		/// <summary>
		/// PermissionSet is carried in two bytes, so up to sixteen bits survive; a bit at 0x10000
		/// or above is dropped by the Int16 cast.
		/// </summary>
		public static void Write(this DataUnitWriter writer, PermissionSet value)
		{
			writer.Write((Int16)value);
		}

		public static void Read(this DataUnitReader reader, out PermissionSet value)
		{
			short code;

			reader.Read(out code);

			value = (PermissionSet)code;
		}

		public static void Write(this DataUnitWriter writer, BasePermissionSet value)
		{
			writer.Write((Int16)value);
		}

		public static void Read(this DataUnitReader reader, out BasePermissionSet value)
		{
			short code;

			reader.Read(out code);

			value = (BasePermissionSet)code;
		}

		/// <summary>
		/// SecurityItemId takes the full four bytes, so its codes are not limited to the 0 to 255
		/// range of the byte enums.
		/// </summary>
		public static void Write(this DataUnitWriter writer, SecurityItemId value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out SecurityItemId value)
		{
			Int32 code;

			reader.Read(out code);

			value = (SecurityItemId)code;
		}

		public static void Write(this DataUnitWriter writer, SelectionCriteriaComparatorType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SelectionCriteriaComparatorType value)
		{
			byte code;

			reader.Read(out code);

			value = (SelectionCriteriaComparatorType)code;
		}

		public static void Write(this DataUnitWriter writer, SelectionCriteriaFunctionType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SelectionCriteriaFunctionType value)
		{
			byte code;

			reader.Read(out code);

			value = (SelectionCriteriaFunctionType)code;
		}

		public static void Write(this DataUnitWriter writer, SelectionCriteriaLogicalOperator value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SelectionCriteriaLogicalOperator value)
		{
			byte code;

			reader.Read(out code);

			value = (SelectionCriteriaLogicalOperator)code;
		}

		public static void Write(this DataUnitWriter writer, SelectionFieldDataType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SelectionFieldDataType value)
		{
			byte code;

			reader.Read(out code);

			value = (SelectionFieldDataType)code;
		}

		public static void Write(this DataUnitWriter writer, SelectionFieldCategory value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SelectionFieldCategory value)
		{
			byte code;

			reader.Read(out code);

			value = (SelectionFieldCategory)code;
		}

		public static void Write(this DataUnitWriter writer, TravelExpenseType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TravelExpenseType value)
		{
			byte code;

			reader.Read(out code);

			value = (TravelExpenseType)code;
		}

		public static void Write(this DataUnitWriter writer, TravelExpenseQtyFormula value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TravelExpenseQtyFormula value)
		{
			byte code;

			reader.Read(out code);

			value = (TravelExpenseQtyFormula)code;
		}

		public static void Write(this DataUnitWriter writer, TravelRateType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TravelRateType value)
		{
			byte code;

			reader.Read(out code);

			value = (TravelRateType)code;
		}

		public static void Write(this DataUnitWriter writer, RateModifierAction value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out RateModifierAction value)
		{
			byte code;

			reader.Read(out code);

			value = (RateModifierAction)code;
		}

		public static void Write(this DataUnitWriter writer, ProposalProcess value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ProposalProcess value)
		{
			byte code;

			reader.Read(out code);

			value = (ProposalProcess)code;
		}

		public static void Write(this DataUnitWriter writer, BurdenValueType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out BurdenValueType value)
		{
			byte code;

			reader.Read(out code);

			value = (BurdenValueType)code;
		}

		public static void Write(this DataUnitWriter writer, RateCardElementType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out RateCardElementType value)
		{
			byte code;

			reader.Read(out code);

			value = (RateCardElementType)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceInfoMapFieldType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceInfoMapFieldType value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceInfoMapFieldType)code;
		}

		public static void Write(this DataUnitWriter writer, SectionBInfoContractType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SectionBInfoContractType value)
		{
			byte code;

			reader.Read(out code);

			value = (SectionBInfoContractType)code;
		}

		public static void Write(this DataUnitWriter writer, TaskTextCategory value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TaskTextCategory value)
		{
			byte code;

			reader.Read(out code);

			value = (TaskTextCategory)code;
		}

		public static void Write(this DataUnitWriter writer, TaskTextType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TaskTextType value)
		{
			byte code;

			reader.Read(out code);

			value = (TaskTextType)code;
		}

		public static void Write(this DataUnitWriter writer, ThreePointEstimateFilterItemType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ThreePointEstimateFilterItemType value)
		{
			byte code;

			reader.Read(out code);

			value = (ThreePointEstimateFilterItemType)code;
		}

		public static void Write(this DataUnitWriter writer, TaskLinkType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TaskLinkType value)
		{
			byte code;

			reader.Read(out code);

			value = (TaskLinkType)code;
		}

		public static void Write(this DataUnitWriter writer, TaskLinkLagType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TaskLinkLagType value)
		{
			byte code;

			reader.Read(out code);

			value = (TaskLinkLagType)code;
		}

		/// <summary>
		/// Narrows to a byte first and then widens to Int32. Four bytes are written, but only the
		/// low eight carry data: a value of 260 goes out as 4 followed by zero bytes.
		/// </summary>
		public static void Write(this DataUnitWriter writer, WorkflowAction value)
		{
			writer.Write((Int32)(byte)value);
		}

		public static void Read(this DataUnitReader reader, out WorkflowAction value)
		{
			int code;

			reader.Read(out code);

			// The four-byte code is cut back to its low byte before the cast, mirroring Write. A
			// stream holding 0x0105 therefore yields the same WorkflowAction as code 5.
			value = (WorkflowAction)(byte)code;
		}

		/// <summary>
		/// WorkflowAllowedActions keeps all 32 bits, unlike WorkflowAction, so combinations using
		/// bits above the low byte round-trip intact.
		/// </summary>
		public static void Write(this DataUnitWriter writer, WorkflowAllowedActions value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out WorkflowAllowedActions value)
		{
			int code;

			reader.Read(out code);

			value = (WorkflowAllowedActions)code;
		}

		public static void Write(this DataUnitWriter writer, WorkflowBreakStatus value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out WorkflowBreakStatus value)
		{
			byte code;

			reader.Read(out code);

			value = (WorkflowBreakStatus)code;
		}

		public static void Write(this DataUnitWriter writer, NotificationAddressBarType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out NotificationAddressBarType value)
		{
			byte code;

			reader.Read(out code);

			value = (NotificationAddressBarType)code;
		}

		public static void Write(this DataUnitWriter writer, FolderCategory value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out FolderCategory value)
		{
			byte code;

			reader.Read(out code);

			value = (FolderCategory)code;
		}

		/// <summary>
		/// Qualified with ProPricer.Model.General so this overload binds to that namespace's
		/// CoreComponentType; the code travels in four bytes.
		/// </summary>
		public static void Write(this DataUnitWriter writer, ProPricer.Model.General.CoreComponentType value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out ProPricer.Model.General.CoreComponentType value)
		{
			Int32 code;

			reader.Read(out code);

			value = (ProPricer.Model.General.CoreComponentType)code;
		}

		public static void Write(this DataUnitWriter writer, AutogroupPosition value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out AutogroupPosition value)
		{
			byte code;

			reader.Read(out code);

			value = (AutogroupPosition)code;
		}

		public static void Write(this DataUnitWriter writer, AutogroupTaskType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out AutogroupTaskType value)
		{
			byte code;

			reader.Read(out code);

			value = (AutogroupTaskType)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceAllocationPosition value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceAllocationPosition value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceAllocationPosition)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceAllocationMethod value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceAllocationMethod value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceAllocationMethod)code;
		}

		/// <summary>
		/// Flag enums written as a byte keep only bits 0 through 7, so a combination such as 0x101
		/// would read back as 0x01. The other rate override flag types below share this one-byte
		/// layout.
		/// </summary>
		public static void Write(this DataUnitWriter writer, BandRateOverrideFlags value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out BandRateOverrideFlags value)
		{
			byte code;

			reader.Read(out code);

			value = (BandRateOverrideFlags)code;
		}

		public static void Write(this DataUnitWriter writer, BurdenRateOverrideFlags value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out BurdenRateOverrideFlags value)
		{
			byte code;

			reader.Read(out code);

			value = (BurdenRateOverrideFlags)code;
		}

		public static void Write(this DataUnitWriter writer, FactorRateOverrideFlags value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out FactorRateOverrideFlags value)
		{
			byte code;

			reader.Read(out code);

			value = (FactorRateOverrideFlags)code;
		}

		public static void Write(this DataUnitWriter writer, DirectRateOverrideFlags value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out DirectRateOverrideFlags value)
		{
			byte code;

			reader.Read(out code);

			value = (DirectRateOverrideFlags)code;
		}

		public static void Write(this DataUnitWriter writer, ScheduledRateOverrideFlags value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ScheduledRateOverrideFlags value)
		{
			byte code;

			reader.Read(out code);

			value = (ScheduledRateOverrideFlags)code;
		}

		public static void Write(this DataUnitWriter writer, TravelRateOverrideFlags value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TravelRateOverrideFlags value)
		{
			byte code;

			reader.Read(out code);

			value = (TravelRateOverrideFlags)code;
		}

		public static void Write(this DataUnitWriter writer, WorkflowStepType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out WorkflowStepType value)
		{
			byte code;

			reader.Read(out code);

			value = (WorkflowStepType)code;
		}

		public static void Write(this DataUnitWriter writer, ProposalAccessLevel value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ProposalAccessLevel value)
		{
			byte code;

			reader.Read(out code);

			value = (ProposalAccessLevel)code;
		}

		/// <summary>
		/// Uses the same two-byte width as PermissionSet, allowing up to sixteen bits.
		/// </summary>
		public static void Write(this DataUnitWriter writer, ProposalPermissionSet value)
		{
			writer.Write((Int16)value);
		}

		public static void Read(this DataUnitReader reader, out ProposalPermissionSet value)
		{
			short code;

			reader.Read(out code);

			value = (ProposalPermissionSet)code;
		}

		/// <summary>
		/// ChangeLogProcess and ChangeLogTarget both use four bytes. Read declares its local as
		/// int, which is the same type as Int32, so the widths agree.
		/// </summary>
		public static void Write(this DataUnitWriter writer, ChangeLogProcess value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out ChangeLogProcess value)
		{
			int code;

			reader.Read(out code);

			value = (ChangeLogProcess)code;
		}

		public static void Write(this DataUnitWriter writer, ChangeLogTarget value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out ChangeLogTarget value)
		{
			int code;

			reader.Read(out code);

			value = (ChangeLogTarget)code;
		}

		public static void Write(this DataUnitWriter writer, ExistingFileAction value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ExistingFileAction value)
		{
			byte code;

			reader.Read(out code);

			value = (ExistingFileAction)code;
		}

		/// <summary>
		/// ProposalDataArchiveOptions goes out as a single byte, so any code above 255 will not
		/// survive the round trip.
		/// </summary>
		public static void Write(this DataUnitWriter writer, ProposalDataArchiveOptions value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ProposalDataArchiveOptions value)
		{
			byte code;

			reader.Read(out code);

			value = (ProposalDataArchiveOptions)code;
		}

		public static void Write(this DataUnitWriter writer, LoginType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out LoginType value)
		{
			byte code;

			reader.Read(out code);

			value = (LoginType)code;
		}

		public static void Write(this DataUnitWriter writer, PasswordType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out PasswordType value)
		{
			byte code;

			reader.Read(out code);

			value = (PasswordType)code;
		}

		public static void Write(this DataUnitWriter writer, MaterialAssignmentInputMode value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialAssignmentInputMode value)
		{
			byte code;

			reader.Read(out code);

			value = (MaterialAssignmentInputMode)code;
		}

		/// <summary>
		/// MaterialAssignmentFlags is written in four bytes, so all its bits survive, while the
		/// neighbouring MaterialAssignmentInputMode uses one byte.
		/// </summary>
		public static void Write(this DataUnitWriter writer, MaterialAssignmentFlags value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialAssignmentFlags value)
		{
			Int32 code;

			reader.Read(out code);

			value = (MaterialAssignmentFlags)code;
		}

		public static void Write(this DataUnitWriter writer, ReportType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ReportType value)
		{
			byte code;

			reader.Read(out code);

			value = (ReportType)code;
		}

		public static void Write(this DataUnitWriter writer, PeriodUnit value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out PeriodUnit value)
		{
			byte code;

			reader.Read(out code);

			value = (PeriodUnit)code;
		}

		public static void Write(this DataUnitWriter writer, TimeUnit value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TimeUnit value)
		{
			byte code;

			reader.Read(out code);

			value = (TimeUnit)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceFieldDataType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceFieldDataType value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceFieldDataType)code;
		}

		public static void Write(this DataUnitWriter writer, ValueListOption value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ValueListOption value)
		{
			byte code;

			reader.Read(out code);

			value = (ValueListOption)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceFieldRuleType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceFieldRuleType value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceFieldRuleType)code;
		}

		public static void Write(this DataUnitWriter writer, SummaryFieldSortType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SummaryFieldSortType value)
		{
			byte code;

			reader.Read(out code);

			value = (SummaryFieldSortType)code;
		}

		public static void Write(this DataUnitWriter writer, SummaryFieldDataType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SummaryFieldDataType value)
		{
			byte code;

			reader.Read(out code);

			value = (SummaryFieldDataType)code;
		}

		public static void Write(this DataUnitWriter writer, SummaryFieldValueType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SummaryFieldValueType value)
		{
			byte code;

			reader.Read(out code);

			value = (SummaryFieldValueType)code;
		}

		public static void Write(this DataUnitWriter writer, SummaryFieldOption value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SummaryFieldOption value)
		{
			byte code;

			reader.Read(out code);

			value = (SummaryFieldOption)code;
		}

		public static void Write(this DataUnitWriter writer, AlgorithmFormatType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out AlgorithmFormatType value)
		{
			byte code;

			reader.Read(out code);

			value = (AlgorithmFormatType)code;
		}

		public static void Write(this DataUnitWriter writer, BurdenCostElementType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out BurdenCostElementType value)
		{
			byte code;

			reader.Read(out code);

			value = (BurdenCostElementType)code;
		}

		public static void Write(this DataUnitWriter writer, BandRateTableElementType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out BandRateTableElementType value)
		{
			byte code;

			reader.Read(out code);

			value = (BandRateTableElementType)code;
		}

		public static void Write(this DataUnitWriter writer, RateType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out RateType value)
		{
			byte code;

			reader.Read(out code);

			value = (RateType)code;
		}

		public static void Write(this DataUnitWriter writer, MaterialType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialType value)
		{
			byte code;

			reader.Read(out code);

			value = (MaterialType)code;
		}

		public static void Write(this DataUnitWriter writer, MakeBuy value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out MakeBuy value)
		{
			byte code;

			reader.Read(out code);

			value = (MakeBuy)code;
		}

		/// <summary>
		/// MaterialAssociatedCostFlag also keeps four bytes, unlike the byte-sized material enums
		/// on either side.
		/// </summary>
		public static void Write(this DataUnitWriter writer, MaterialAssociatedCostFlag value)
		{
			writer.Write((Int32)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialAssociatedCostFlag value)
		{
			Int32 code;

			reader.Read(out code);

			value = (MaterialAssociatedCostFlag)code;
		}

		public static void Write(this DataUnitWriter writer, MaterialCostSourceType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialCostSourceType value)
		{
			byte code;

			reader.Read(out code);

			value = (MaterialCostSourceType)code;
		}

		public static void Write(this DataUnitWriter writer, SpreadMethod value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SpreadMethod value)
		{
			byte code;

			reader.Read(out code);

			value = (SpreadMethod)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceAmountType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceAmountType value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceAmountType)code;
		}

		public static void Write(this DataUnitWriter writer, TaskType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TaskType value)
		{
			byte code;

			reader.Read(out code);

			value = (TaskType)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceGroupBaseFilterAction value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceGroupBaseFilterAction value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceGroupBaseFilterAction)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceGroupBaseFilterItemType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceGroupBaseFilterItemType value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceGroupBaseFilterItemType)code;
		}

		/// <summary>
		/// Delegates to ServerCommand's own static Write, so the command's layout is defined by
		/// that type rather than by a numeric cast here.
		/// </summary>
		public static void Write(this DataUnitWriter writer, ServerCommand value)
		{
			ServerCommand.Write(writer, value);
		}

		/// <summary>
		/// Returns the command instead of filling an out parameter, which lets callers read it
		/// inline; the out overload below is built on this method.
		/// </summary>
		public static ServerCommand ReadCommand(this DataUnitReader reader)
		{
			return ServerCommand.Read(reader);
		}

		/// <summary>
		/// Routes through ReadCommand so both read forms share one decoding path in
		/// ServerCommand.Read.
		/// </summary>
		public static void Read(this DataUnitReader reader, out ServerCommand value)
		{
			value = reader.ReadCommand();
		}

		/// <summary>
		/// Runs BinaryFormatter directly against the writer's Stream at whatever position it
		/// currently holds. The object graph is recorded with its runtime types, so a subclass of T
		/// is stored as that subclass. The matching read has to be Deserialize at the same point in
		/// the sequence.
		/// </summary>
		public static void Serialize<T>(this DataUnitWriter writer, T value)
		{
			// A new formatter is created on each call, so no formatter state carries over between
			// writes.
			var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			formatter.Serialize(writer.Stream, value);
		}

		/// <summary>
		/// Reads one BinaryFormatter graph from the reader's Stream and casts the root to T. The
		/// cast throws InvalidCastException if the root object is not a T.
		/// </summary>
		public static void Deserialize<T>(this DataUnitReader reader, out T value)
		{
			var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			// Each type named in the stream is resolved through RestrictedBinder, with T as the
			// expected base. A type outside the allowed set stops deserialization with a
			// SerializationException.
			formatter.Binder = new RestrictedBinder(typeof(T));
			value = (T)formatter.Deserialize(reader.Stream);
		}

		/// <summary>
		/// For each assembly-qualified type name the formatter meets, decides whether to hand back
		/// the resolved Type or reject it. It holds only the expected type and no other state, so a
		/// fresh instance per call costs little.
		/// </summary>
		internal sealed class RestrictedBinder : SerializationBinder
		{
			/// <summary>
			/// The type the caller asked for. Anything assignable to it is accepted, for example an
			/// ArgumentException when Exception is expected.
			/// </summary>
			private readonly Type _expected;

			public RestrictedBinder(Type expected)
			{
				_expected = expected;
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Joins the type and assembly names into an assembly-qualified name and resolves
				// it without throwing. A name that cannot be loaded gives null and falls through
				// to the rejection below.
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				// Arrays are judged by their innermost element type. For a string[][] the loop
				// peels two levels and checks string, but the array type itself is what gets
				// returned.
				Type element = type;
				while (element != null && element.IsArray)
					element = element.GetElementType();
				// An element type passes if it is assignable to the expected type, lives in this
				// serializer's own assembly, or is a primitive, string, decimal or DateTime. It
				// also passes if its full name starts with
				// System.Collections.ListDictionaryInternal; that type is matched by name because
				// it is internal to the framework and cannot be named with typeof.
				if (element != null && (_expected.IsAssignableFrom(element) || element.Assembly == typeof(DataUnitSerializer).Assembly || element.IsPrimitive || element == typeof(string) ||
					element == typeof(decimal) || element == typeof(DateTime) ||
					element.FullName.StartsWith("System.Collections.ListDictionaryInternal", StringComparison.Ordinal)))
					return type;
				// Reached both when the name did not resolve and when the type is outside the
				// allowed set. The message carries the type name as it appeared in the stream.
				throw new SerializationException("Type not allowed: " + typeName);
			}
		}

		/// <summary>
		/// Exceptions have no fixed layout here and go through the BinaryFormatter path, so the
		/// exception type and the objects it references must be marked serializable.
		/// </summary>
		public static void Write(this DataUnitWriter writer, Exception value)
		{
			writer.Serialize(value);
		}

		/// <summary>
		/// Type inference binds Deserialize with T as Exception, so the binder accepts any
		/// Exception subclass plus the general allowed types.
		/// </summary>
		public static void Read(this DataUnitReader reader, out Exception value)
		{
			reader.Deserialize(out value);
		}

		/// <summary>
		/// DataFlagSet travels as four bytes.
		/// </summary>
		public static void Write(this DataUnitWriter writer, DataFlagSet value)
		{
			writer.Write((Int32)value);
		}

		/// <summary>
		/// Uses ReadInt32 rather than the out form, but consumes the same four bytes that Write
		/// produced.
		/// </summary>
		public static void Read(this DataUnitReader reader, out DataFlagSet value)
		{
			value = (DataFlagSet)reader.ReadInt32();
		}

		/// <summary>
		/// Converted to string and written with the writer's string encoding. Text and NText share
		/// this layout, so nothing in the stream tells them apart.
		/// </summary>
		public static void Write(this DataUnitWriter writer, Text value)
		{
			writer.Write((string)value);
		}

		/// <summary>
		/// Rebuilds the value through an explicit conversion from string defined on Text.
		/// </summary>
		public static void Read(this DataUnitReader reader, out Text value)
		{
			value = (Text)reader.ReadString();
		}

		public static void Write(this DataUnitWriter writer, NText value)
		{
			writer.Write((string)value);
		}

		public static void Read(this DataUnitReader reader, out NText value)
		{
			value = (NText)reader.ReadString();
		}

		/// <summary>
		/// The four custom-field enums that follow each use one byte, under the same 0 to 255 limit
		/// as the other byte enums.
		/// </summary>
		public static void Write(this DataUnitWriter writer, CustomFieldType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out CustomFieldType value)
		{
			byte code;

			reader.Read(out code);

			value = (CustomFieldType)code;
		}

		public static void Write(this DataUnitWriter writer, CustomFieldDataType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out CustomFieldDataType value)
		{
			byte code;

			reader.Read(out code);

			value = (CustomFieldDataType)code;
		}

		public static void Write(this DataUnitWriter writer, CustomFieldValueType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out CustomFieldValueType value)
		{
			byte code;

			reader.Read(out code);

			value = (CustomFieldValueType)code;
		}

		public static void Write(this DataUnitWriter writer, CustomFieldOption value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out CustomFieldOption value)
		{
			byte code;

			reader.Read(out code);

			value = (CustomFieldOption)code;
		}

		/// <summary>
		/// Any IDataUnit is written through WriteUnit, so the unit controls its own layout. A more
		/// specific non-generic Write overload still wins over this one when both apply.
		/// </summary>
		public static void Write<T>(this DataUnitWriter writer, T value) where T : IDataUnit
		{
			writer.WriteUnit(value);
		}

		public static void Read<T>(this DataUnitReader reader, out T value) where T : IDataUnit
		{
			reader.ReadUnit(out value);
		}

		/// <summary>
		/// Nullable unit structs need their own overload, because Nullable&lt;T&gt; does not
		/// implement T's interfaces and so cannot satisfy the IDataUnit constraint above.
		/// </summary>
		public static void Write<T>(this DataUnitWriter writer, T? value) where T : struct, IDataUnit
		{
			writer.WriteUnit(value);
		}

		public static void Read<T>(this DataUnitReader reader, out T? value) where T : struct, IDataUnit
		{
			reader.ReadUnit(out value);
		}

		/// <summary>
		/// Hands the buffer to the writer's collection overload with a callback that writes each
		/// element as a unit, so element layout stays with the element type.
		/// </summary>
		public static void Write<T>(this DataUnitWriter writer, DequeBuffer<T> value) where T : IDataUnit
		{
			writer.Write(value, item => writer.WriteUnit(item));
		}

		public static void Read<T>(this DataUnitReader reader, out DequeBuffer<T> value) where T : IDataUnit
		{
			// The lambda spells out its parameter type because the parameter carries an out
			// modifier, which an implicitly typed lambda cannot declare. Each item is filled in by
			// ReadUnit.
			reader.Read(out value, (out T item) => reader.ReadUnit(out item));
		}

		public static void Write(this DataUnitWriter writer, LockType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out LockType value)
		{
			byte code;

			reader.Read(out code);

			value = (LockType)code;
		}

		public static void Write(this DataUnitWriter writer, BidCurrencyLevel value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out BidCurrencyLevel value)
		{
			byte code;

			reader.Read(out code);

			value = (BidCurrencyLevel)code;
		}

		public static void Write(this DataUnitWriter writer, ContractType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ContractType value)
		{
			byte code;

			reader.Read(out code);

			value = (ContractType)code;
		}

		public static void Write(this DataUnitWriter writer, ProfitType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ProfitType value)
		{
			byte code;

			reader.Read(out code);

			value = (ProfitType)code;
		}

		public static void Write(this DataUnitWriter writer, FiscalYearDefinition value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out FiscalYearDefinition value)
		{
			byte code;

			reader.Read(out code);

			value = (FiscalYearDefinition)code;
		}

		public static void Write(this DataUnitWriter writer, TravelMiscQtyFormula value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TravelMiscQtyFormula value)
		{
			byte code;

			reader.Read(out code);

			value = (TravelMiscQtyFormula)code;
		}

		public static void Write(this DataUnitWriter writer, LocationType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out LocationType value)
		{
			byte code;

			reader.Read(out code);

			value = (LocationType)code;
		}

		public static void Write(this DataUnitWriter writer, LaborResDisplay value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out LaborResDisplay value)
		{
			byte code;

			reader.Read(out code);

			value = (LaborResDisplay)code;
		}

		public static void Write(this DataUnitWriter writer, SourceType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out SourceType value)
		{
			byte code;

			reader.Read(out code);

			value = (SourceType)code;
		}

		/// <summary>
		/// CountryCode uses a signed two-byte code, giving room for values up to 32767.
		/// </summary>
		public static void Write(this DataUnitWriter writer, CountryCode value)
		{
			writer.Write((short)value);
		}

		public static void Read(this DataUnitReader reader, out CountryCode value)
		{
			short code;

			reader.Read(out code);

			value = (CountryCode)code;
		}

		public static void Write(this DataUnitWriter writer, NameType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out NameType value)
		{
			byte code;

			reader.Read(out code);

			value = (NameType)code;
		}

		public static void Write(this DataUnitWriter writer, ResourceSetElementType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out ResourceSetElementType value)
		{
			byte code;

			reader.Read(out code);

			value = (ResourceSetElementType)code;
		}

		public static void Write(this DataUnitWriter writer, FormulaDifferenceValidation value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out FormulaDifferenceValidation value)
		{
			byte code;

			reader.Read(out code);

			value = (FormulaDifferenceValidation)code;
		}

		public static void Write(this DataUnitWriter writer, TrackingStatus value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out TrackingStatus value)
		{
			byte code;

			reader.Read(out code);

			value = (TrackingStatus)code;
		}

		public static void Write(this DataUnitWriter writer, MaterialCostRuleNameType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialCostRuleNameType value)
		{
			byte code;

			reader.Read(out code);

			value = (MaterialCostRuleNameType)code;
		}

		public static void Write(this DataUnitWriter writer, MaterialCostSourceStatus value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialCostSourceStatus value)
		{
			byte code;

			reader.Read(out code);

			value = (MaterialCostSourceStatus)code;
		}

		public static void Write(this DataUnitWriter writer, MaterialCostSourceQuantityMatch value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialCostSourceQuantityMatch value)
		{
			byte code;

			reader.Read(out code);

			value = (MaterialCostSourceQuantityMatch)code;
		}

		public static void Write(this DataUnitWriter writer, MaterialCostSourcePriority value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out MaterialCostSourcePriority value)
		{
			byte code;

			reader.Read(out code);

			value = (MaterialCostSourcePriority)code;
		}

		public static void Write(this DataUnitWriter writer, CurrencyType value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out CurrencyType value)
		{
			byte code;

			reader.Read(out code);

			value = (CurrencyType)code;
		}

		public static void Write(this DataUnitWriter writer, LoginOptions value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out LoginOptions value)
		{
			byte code;

			reader.Read(out code);

			value = (LoginOptions)code;
		}

		/// <summary>
		/// As with every byte-sized pair in this class, VendorStatus is cast back without checking
		/// it against its defined members.
		/// </summary>
		public static void Write(this DataUnitWriter writer, VendorStatus value)
		{
			writer.Write((byte)value);
		}

		public static void Read(this DataUnitReader reader, out VendorStatus value)
		{
			byte code;

			reader.Read(out code);

			value = (VendorStatus)code;
		}
    }
}
