/*
 * Holds a proposal's FWP form: contact names and phone numbers, description, reporting
 * requirements, milestones and a line-item field with its values. UpdateContent and PushContent
 * copy these fields between the data buffer and an FWPFormInfoSettings object, and DataEqualsCore
 * compares two buffers to detect changes. ApplyDefaults fills groups of fields, each chosen by a
 * flag. Most values come from the workspace's report defaults, but the contractor manager and
 * description come from the proposal. Line-item settings are remapped into the proposal's own
 * library by field name and value. InitializeDefaults wraps a full default pass in an edit
 * session.
 */
using System;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;
using static VALNOTEC.ProPricer.Model.General.Extensions;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	public sealed partial class ProposalFWPFormInfo : FWPFormInfo<Proposal, ProposalFWPFormInfo, ProposalFWPFormInfoDataBuffer>, ILibraryReferenceContainer
	{
		internal ProposalFWPFormInfo()
		{
		}

		#region Initialization

		/// <summary>
		/// Milestones is created after the base pre-initialization so the views exist before any
		/// property access.
		/// </summary>
		protected override void OnPreInitialize()
		{
			base.OnPreInitialize();
			Milestones = new MilestoneCollection(this);
		}

		#endregion Initialization

		private protected override void UpdateContent(FWPFormInfoSettings source)
		{
			dataBuffer.HeadquartersProgramManagerName = source.HeadquartersProgramManagerName;
			dataBuffer.HeadquartersProgramManagerPhoneNumber = source.HeadquartersProgramManagerPhoneNumber;
			dataBuffer.ContractorWorkProposalManagerName = source.ContractorWorkProposalManagerName;
			dataBuffer.ContractorWorkProposalManagerPhoneNumber = source.ContractorWorkProposalManagerPhoneNumber;
			dataBuffer.ProposalDescription = source.ProposalDescription;
			dataBuffer.ReportingRequirements = source.ReportingRequirements;

			// The line-item field and values are not transferred here or in PushContent; only the
			// text fields and milestones are.
			dataBuffer.Milestones = source.Milestones;
		}

		private protected override void PushContent(FWPFormInfoSettings target)
		{
			target.HeadquartersProgramManagerName = dataBuffer.HeadquartersProgramManagerName;
			target.HeadquartersProgramManagerPhoneNumber = dataBuffer.HeadquartersProgramManagerPhoneNumber;
			target.ContractorWorkProposalManagerName = dataBuffer.ContractorWorkProposalManagerName;
			target.ContractorWorkProposalManagerPhoneNumber = dataBuffer.ContractorWorkProposalManagerPhoneNumber;
			target.ProposalDescription = dataBuffer.ProposalDescription;
			target.ReportingRequirements = dataBuffer.ReportingRequirements;

			target.Milestones = dataBuffer.Milestones;
		}

		#region Content changes comparison

		/// <summary>
		/// Strings use ordinal == equality, and milestones are compared with ArrayUtils.Equals.
		/// Line-item data is not compared here.
		/// </summary>
		protected override bool DataEqualsCore(ProposalFWPFormInfoDataBuffer x, ProposalFWPFormInfoDataBuffer y)
		{
			return
				 x.HeadquartersProgramManagerName == y.HeadquartersProgramManagerName
				 && x.HeadquartersProgramManagerPhoneNumber == y.HeadquartersProgramManagerPhoneNumber
				 && x.ContractorWorkProposalManagerName == y.ContractorWorkProposalManagerName
				 && x.ContractorWorkProposalManagerPhoneNumber == y.ContractorWorkProposalManagerPhoneNumber
				 && x.ProposalDescription == y.ProposalDescription
				 && x.ReportingRequirements == y.ReportingRequirements
				 && ArrayUtils.Equals(x.Milestones, y.Milestones);
		}

		#endregion Content changes comparison

		#region Property accessors

		/// <summary>
		/// Each accessor goes through its property descriptor rather than the buffer, so reads and
		/// writes follow the descriptor's get and set logic.
		/// </summary>
		public string HeadquartersProgramManagerName
		{
			get => Properties.HeadquartersProgramManagerNameProperty.GetDescriptor().GetValue(this);
			set => Properties.HeadquartersProgramManagerNameProperty.GetDescriptor().SetValue(this, value);
		}


		public string HeadquartersProgramManagerPhoneNumber
		{
			get => Properties.HeadquartersProgramManagerPhoneNumberProperty.GetDescriptor().GetValue(this);
			set => Properties.HeadquartersProgramManagerPhoneNumberProperty.GetDescriptor().SetValue(this, value);
		}


		public string ContractorWorkProposalManagerName
		{
			get => Properties.ContractorWorkProposalManagerNameProperty.GetDescriptor().GetValue(this);
			set => Properties.ContractorWorkProposalManagerNameProperty.GetDescriptor().SetValue(this, value);
		}


		public string ContractorWorkProposalManagerPhoneNumber
		{
			get => Properties.ContractorWorkProposalManagerPhoneNumberProperty.GetDescriptor().GetValue(this);
			set => Properties.ContractorWorkProposalManagerPhoneNumberProperty.GetDescriptor().SetValue(this, value);
		}


		public string ProposalDescription
		{
			get => Properties.ProposalDescriptionProperty.GetDescriptor().GetValue(this);
			set => Properties.ProposalDescriptionProperty.GetDescriptor().SetValue(this, value);
		}


		public string ReportingRequirements
		{
			get => Properties.ReportingRequirementsProperty.GetDescriptor().GetValue(this);
			set => Properties.ReportingRequirementsProperty.GetDescriptor().SetValue(this, value);
		}


		public MilestoneCollection Milestones { get; private set; }

		#endregion Property accessors

		#region Defaults

		/// <summary>
		/// If applying defaults throws, the edit is cancelled and the exception rethrown, so the
		/// form is not left in an open edit session.
		/// </summary>
		internal void InitializeDefaults()
		{
			BeginEdit();
			try
			{
				ApplyDefaults(FWPFormInfo.Defaults.All);
				EndEdit();
			}
			catch
			{
				CancelEdit();
				throw;
			}
		}

		/// <summary>
		/// Runs the base defaults first, then applies each group whose flag is set in options.
		/// Groups whose flags are clear keep their current values.
		/// </summary>
		protected override void ApplyDefaults(FWPFormInfo.Defaults options)
		{
			base.ApplyDefaults(options);

			var defaultSettings = this.GetWorkspace().ReportDefaults.FWPFormInfo;

			// Finds a field in the current library with the default field's name and data type,
			// then copies the default values slot by slot. The copy is abandoned when no such
			// field exists.
			void ProcessLineItemInfo()
			{
				var lineItemField = defaultSettings.DataBuffer.LineItemField;
				if (lineItemField == null)
					return;

				var matchingField = lineItemField;
				var currentLibrary = this.GetLibrary();

				// A default field from another library cannot be referenced directly, so it is
				// replaced by the same-named field of this proposal's library.
				if (lineItemField.ParentLibrary != currentLibrary)
				{
					matchingField = currentLibrary.ResourceFieldDefinitions.Find(lineItemField.Name);
					if (matchingField == null || matchingField.DataType != lineItemField.DataType)
						return;
				}

				dataBuffer.LineItemField = matchingField;

				var lineItemValues = defaultSettings.DataBuffer.LineItemValues;
				for (var i = 0; i < lineItemValues.Count; i++)
				{
					var value = lineItemValues.GetValue(i);
					if (value != null)
					{
						// Suppose slot 3 holds a value owned by the other library's field. It is
						// looked up in the matching field's value list by numeric or text value.
						// If found, slot 3 gets that value; otherwise slot 3 keeps its current
						// content.
						if (value.Parent != matchingField)
						{
							// Reading the data type from lineItemField is sound, because the check
							// above ensures it matches matchingField's type.
							value = lineItemField.DataType.IsNumeric()
								? matchingField.ValueList.FindCore(value.NumericValue)
								: matchingField.ValueList.FindCore(value.TextValue);

							if (value == null)
								continue;
						}
						dataBuffer.LineItemValues.SetValue(i, value);
					}
				}
			}

			if ((options & FWPFormInfo.Defaults.LineItemInfo) != 0)
				ProcessLineItemInfo();

			// Headquarters contacts and the contractor phone number are cleared. The contractor
			// manager name and description are copied from the proposal's own data buffer.
			if ((options & FWPFormInfo.Defaults.Info) != 0)
			{
				var proposal = Parent;

				dataBuffer.HeadquartersProgramManagerName = null;
				dataBuffer.HeadquartersProgramManagerPhoneNumber = null;
				dataBuffer.ContractorWorkProposalManagerName = proposal.DataBuffer.Manager;
				dataBuffer.ContractorWorkProposalManagerPhoneNumber = null;
				dataBuffer.ProposalDescription = proposal.DataBuffer.Description;
			}

			// The milestone array is cleared in place, so the Milestone views show the reset
			// values without being rebuilt.
			if ((options & FWPFormInfo.Defaults.Milestones) != 0)
				ArrayHelper.Clear(dataBuffer.Milestones);

			if ((options & FWPFormInfo.Defaults.ReportingRequirements) != 0)
				dataBuffer.ReportingRequirements = null;
		}

		/// <summary>
		/// Hands the line-item field and every value slot to the resolver, including empty ones.
		/// Nothing is resolved when no field is set.
		/// </summary>
		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			var matchingField = dataBuffer.LineItemField;
			if (matchingField == null)
				return;

			resolver.Resolve(matchingField);

			var lineItemValues = dataBuffer.LineItemValues;
			for (var i = 0; i < lineItemValues.Count; i++)
				resolver.Resolve(lineItemValues.GetValue(i));
		}
		#endregion Defaults
	}
}
