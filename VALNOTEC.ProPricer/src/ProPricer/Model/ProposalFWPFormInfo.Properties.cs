/*
 * Defines the shared descriptors that ProposalFWPFormInfo's accessors, its milestone views and its
 * Descriptor use to read and write the form's data buffer. Each of the six plain text fields has
 * one static instance, returned by GetDescriptor. The two milestone descriptors each keep a static
 * array of twenty instances, one per slot, whose ids are the base id indexed by slot number.
 * Getters hand back the buffer field, and setters store value.Value. The milestone descriptors
 * work on Item1 (name) or Item2 (proposed) of the buffer entry at their Index.
 */
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.PropertyIds;

namespace VALNOTEC.ProPricer.Model
{
	partial class ProposalFWPFormInfo
	{
		/// <summary>
		/// Each descriptor is a single shared instance, so it must hold no per-form state; values
		/// are read from and written to the component's data buffer.
		/// </summary>
		public abstract new class Properties : FWPFormInfo.Properties
		{
			/// <summary>
			/// Abstract with a private protected constructor, so it is never instantiated; it only
			/// groups the nested descriptors, each of which hides the inherited type of the same
			/// name.
			/// </summary>
			private protected Properties() { }

			/// <summary>
			/// Hiding the base type with new makes
			/// Properties.HeadquartersProgramManagerNameProperty resolve to this
			/// ProposalFWPFormInfo-typed descriptor.
			/// </summary>
			public sealed new class HeadquartersProgramManagerNameProperty : BOPlainTextPropertyDescriptor<ProposalFWPFormInfo>
			{
				/// <summary>
				/// Built once and shared by every form, which is why the get and set methods take
				/// the component as an argument.
				/// </summary>
				private static readonly HeadquartersProgramManagerNameProperty sharedDescriptor = new HeadquartersProgramManagerNameProperty();

				public new static HeadquartersProgramManagerNameProperty GetDescriptor() => sharedDescriptor;

				/// <summary>
				/// Private, so the shared instance is the only one; its id is the one Descriptor
				/// compares against.
				/// </summary>
				private HeadquartersProgramManagerNameProperty() :
					base(FWPFormHeadquartersProgramManagerName)
				{
				}

				/// <summary>
				/// Returns whatever the buffer holds, including null after the Info defaults have
				/// cleared this field.
				/// </summary>
				protected override BOPropertyValue<string> CoreGetValue(ProposalFWPFormInfo component) => component.dataBuffer.HeadquartersProgramManagerName;

				/// <summary>
				/// Only value.Value reaches the buffer field.
				/// </summary>
				protected override void CoreSetValue(ProposalFWPFormInfo component, BOPropertyValue<string> value) => component.dataBuffer.HeadquartersProgramManagerName = value.Value;
			}

			/// <summary>
			/// Same pattern as the name descriptor above; the Info defaults clear this field to
			/// null.
			/// </summary>
			public sealed new class HeadquartersProgramManagerPhoneNumberProperty : BOPlainTextPropertyDescriptor<ProposalFWPFormInfo>
			{
				private static readonly HeadquartersProgramManagerPhoneNumberProperty sharedDescriptor = new HeadquartersProgramManagerPhoneNumberProperty();

				public new static HeadquartersProgramManagerPhoneNumberProperty GetDescriptor() => sharedDescriptor;

				private HeadquartersProgramManagerPhoneNumberProperty() :
					base(FWPFormHeadquartersProgramManagerPhoneNumber)
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(ProposalFWPFormInfo component) => component.dataBuffer.HeadquartersProgramManagerPhoneNumber;

				protected override void CoreSetValue(ProposalFWPFormInfo component, BOPropertyValue<string> value) => component.dataBuffer.HeadquartersProgramManagerPhoneNumber = value.Value;
			}

			/// <summary>
			/// The Info defaults fill this field from the proposal's Manager rather than clearing
			/// it.
			/// </summary>
			public sealed new class ContractorWorkProposalManagerNameProperty : BOPlainTextPropertyDescriptor<ProposalFWPFormInfo>
			{
				private static readonly ContractorWorkProposalManagerNameProperty sharedDescriptor = new ContractorWorkProposalManagerNameProperty();

				public new static ContractorWorkProposalManagerNameProperty GetDescriptor() => sharedDescriptor;

				private ContractorWorkProposalManagerNameProperty() :
					base(FWPFormContractorWorkProposalManagerName)
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(ProposalFWPFormInfo component) => component.dataBuffer.ContractorWorkProposalManagerName;

				protected override void CoreSetValue(ProposalFWPFormInfo component, BOPropertyValue<string> value) => component.dataBuffer.ContractorWorkProposalManagerName = value.Value;
			}

			/// <summary>
			/// The Info defaults clear this field to null.
			/// </summary>
			public sealed new class ContractorWorkProposalManagerPhoneNumberProperty : BOPlainTextPropertyDescriptor<ProposalFWPFormInfo>
			{
				private static readonly ContractorWorkProposalManagerPhoneNumberProperty sharedDescriptor = new ContractorWorkProposalManagerPhoneNumberProperty();

				public new static ContractorWorkProposalManagerPhoneNumberProperty GetDescriptor() => sharedDescriptor;

				private ContractorWorkProposalManagerPhoneNumberProperty() :
					base(FWPFormContractorWorkProposalManagerPhoneNumber)
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(ProposalFWPFormInfo component) => component.dataBuffer.ContractorWorkProposalManagerPhoneNumber;

				protected override void CoreSetValue(ProposalFWPFormInfo component, BOPropertyValue<string> value) => component.dataBuffer.ContractorWorkProposalManagerPhoneNumber = value.Value;
			}

			/// <summary>
			/// The Info defaults fill this field from the proposal's Description.
			/// </summary>
			public sealed new class ProposalDescriptionProperty : BOPlainTextPropertyDescriptor<ProposalFWPFormInfo>
			{
				private static readonly ProposalDescriptionProperty sharedDescriptor = new ProposalDescriptionProperty();

				public new static ProposalDescriptionProperty GetDescriptor() => sharedDescriptor;

				private ProposalDescriptionProperty() :
					base(FWPFormProposalDescription)
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(ProposalFWPFormInfo component) => component.dataBuffer.ProposalDescription;

				protected override void CoreSetValue(ProposalFWPFormInfo component, BOPropertyValue<string> value) => component.dataBuffer.ProposalDescription = value.Value;

				/// <summary>
				/// Description and reporting requirements are limited to 2000 characters; the other
				/// text fields use the base limit.
				/// </summary>
				protected override int CoreGetMaxLength(IComponentContext context) => 2000;
			}

			/// <summary>
			/// Cleared to null when the ReportingRequirements default group is applied.
			/// </summary>
			public sealed new class ReportingRequirementsProperty : BOPlainTextPropertyDescriptor<ProposalFWPFormInfo>
			{
				private static readonly ReportingRequirementsProperty sharedDescriptor = new ReportingRequirementsProperty();

				public new static ReportingRequirementsProperty GetDescriptor() => sharedDescriptor;

				private ReportingRequirementsProperty() :
					base(FWPFormReportingRequirements)
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(ProposalFWPFormInfo component) => component.dataBuffer.ReportingRequirements;

				protected override void CoreSetValue(ProposalFWPFormInfo component, BOPropertyValue<string> value) => component.dataBuffer.ReportingRequirements = value.Value;

				/// <summary>
				/// Same 2000-character cap as ProposalDescriptionProperty.
				/// </summary>
				protected override int CoreGetMaxLength(IComponentContext context) => 2000;
			}

			#region Milestone collection

			/// <summary>
			/// Indexed descriptor with one instance per milestone slot, reached by slot number or
			/// by an indexed property id.
			/// </summary>
			public sealed new class MilestoneNameProperty : BOPlainTextPropertyDescriptor<ProposalFWPFormInfo>
			{
				/// <summary>
				/// Throws IndexOutOfRangeException for an index outside 0 to 19.
				/// </summary>
				public static new MilestoneNameProperty GetDescriptor(int index) => sharedDescriptors[index];

				/// <summary>
				/// Returns false with a null value for an id whose base differs or that carries no
				/// index, so Descriptor.GetPropertyDescriptor falls through to the next check.
				/// </summary>
				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
				{
					// An id with the right base but an index of 20 or more makes the array access
					// throw instead of returning false.
					if ((propertyId.Base == BaseId) && propertyId.TryGetIndex(out int index))
					{
						// For example, an id built as BaseId.Indexed(3) yields index 3 and the
						// fourth milestone's descriptor, the same instance that GetDescriptor(3)
						// returns.
						value = sharedDescriptors[index];
						return true;
					}
					value = null;
					return false;
				}

				/// <summary>
				/// Static fields initialize in textual order, so this must stay above
				/// sharedDescriptors; the constructors read it, and moving it below would leave it
				/// uninitialized when they run.
				/// </summary>
				public new static readonly BOCorePropertyId BaseId = FWPFormMilestoneName;
				/// <summary>
				/// One descriptor per milestone slot, 0 to 19; this count must match the twenty
				/// items in MilestoneCollection and the length of the milestone buffer.
				/// </summary>
				private static readonly MilestoneNameProperty[] sharedDescriptors = Algorithms.ToArray(Enumerable.Range(0, 20).Select(i => new MilestoneNameProperty(i)));

				/// <summary>
				/// Each slot gets a distinct id from BaseId.Indexed(index), which Index later reads
				/// back.
				/// </summary>
				private MilestoneNameProperty(int index) :
					base(BaseId.Indexed(index))
				{
				}

				/// <summary>
				/// The index is read back from the property id, so it always equals the index the
				/// descriptor was built with.
				/// </summary>
				public int Index => Id.GetIndexOfType<int>();

				/// <summary>
				/// Item1 of the milestone entry holds the name; Item2 holds the proposed value used
				/// by MilestoneProposedProperty.
				/// </summary>
				protected override BOPropertyValue<string> CoreGetValue(ProposalFWPFormInfo component) => component.dataBuffer.Milestones[Index].Item1;

				/// <summary>
				/// Writes the first tuple element of the buffer entry in place, which needs the
				/// buffer entry to be a mutable element rather than a copy.
				/// </summary>
				protected override void CoreSetValue(ProposalFWPFormInfo component, BOPropertyValue<string> value) => component.dataBuffer.Milestones[Index].Item1 = value.Value;
			}

			/// <summary>
			/// Mirrors MilestoneNameProperty for the proposed value stored in Item2 of each
			/// milestone entry.
			/// </summary>
			public sealed new class MilestoneProposedProperty : BOPlainTextPropertyDescriptor<ProposalFWPFormInfo>
			{
				/// <summary>
				/// Same 0 to 19 range; any other index throws from the array access.
				/// </summary>
				public static new MilestoneProposedProperty GetDescriptor(int index) => sharedDescriptors[index];

				/// <summary>
				/// Checked after the name lookup in Descriptor.GetPropertyDescriptor, with the same
				/// false-and-null result for ids that do not match.
				/// </summary>
				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
				{
					if ((propertyId.Base == BaseId) && propertyId.TryGetIndex(out int index))
					{
						// An id with this base and an index of 20 or more throws here instead of
						// returning false.
						value = sharedDescriptors[index];
						return true;
					}
					value = null;
					return false;
				}

				/// <summary>
				/// As with MilestoneNameProperty, this must stay above sharedDescriptors so it is
				/// set before the constructors use it.
				/// </summary>
				public new static readonly BOCorePropertyId BaseId = FWPFormMilestoneProposed;
				/// <summary>
				/// Twenty slots, the same count as MilestoneNameProperty.
				/// </summary>
				private static readonly MilestoneProposedProperty[] sharedDescriptors = Algorithms.ToArray(Enumerable.Range(0, 20).Select(i => new MilestoneProposedProperty(i)));

				private MilestoneProposedProperty(int index) :
					base(BaseId.Indexed(index))
				{
				}

				/// <summary>
				/// Read back from Id, so slot 7's descriptor reports Index 7.
				/// </summary>
				public int Index => Id.GetIndexOfType<int>();

				protected override BOPropertyValue<string> CoreGetValue(ProposalFWPFormInfo component) => component.dataBuffer.Milestones[Index].Item2;

				/// <summary>
				/// Writes Item2 in place, so, as with the name setter, the buffer entry must be an
				/// element of the array and not a copy.
				/// </summary>
				protected override void CoreSetValue(ProposalFWPFormInfo component, BOPropertyValue<string> value) => component.dataBuffer.Milestones[Index].Item2 = value.Value;
			}
			#endregion
		}
	}
}
