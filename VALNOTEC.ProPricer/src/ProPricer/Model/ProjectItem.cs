/*
 * Defines an ordered collection of project items and the item that links one proposal into a
 * project. An item gets its proposal from the initialization state when created, or by resolving
 * the stored proposal id while loading, and keeps that link afterwards. Its offeror title is
 * stored as entered, while the actual title falls back to the proposal's name and version when it
 * is empty. On deletion and detachment the item tells the project's summary field, resource and
 * cost element collections to drop mappings to it, and attaching or detaching also updates the
 * proposal's link back to the item. Adding and removing items writes entries to the proposal
 * change log.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using static VALNOTEC.ProPricer.Model.Core.Extensions;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	//--------------------------------------------------------------------------

	public sealed class ProjectItemCollection
	:
	BusinessEntity
	<Project, ProjectItemCollection, ProjectItem,
		ProjectItemData, ProjectItemDataBuffer,
		BOEditContext<ProjectItemDataBuffer>>
	.BMCollection
	{
		/// <summary>
		/// The private constructor keeps creation within the entity framework.
		/// </summary>
		ProjectItemCollection() {}

		/// <summary>
		/// Asks the base collection to preserve item order, which the item's Position reports.
		/// </summary>
		protected override bool KeepItemOrder() => true;
	}

	//--------------------------------------------------------------------------

	[BOBaseModelType(typeof(BOBaseModel.Element))]
	[BODescriptorType(typeof(Descriptor))]
	public sealed class ProjectItem
	:
	BusinessEntity
	<Project, ProjectItemCollection, ProjectItem,
		ProjectItemData, ProjectItemDataBuffer,
		BOEditContext<ProjectItemDataBuffer>>
	.BMObject
	{
		public abstract class Properties : BusinessObject.Properties
		{
			protected Properties() {}

			public sealed class OfferorTitleProperty : BOPlainTextPropertyDescriptor<ProjectItem>
			{
				static readonly OfferorTitleProperty sharedDescriptor = new OfferorTitleProperty();

				public static OfferorTitleProperty GetDescriptor() => sharedDescriptor;

				OfferorTitleProperty() : base(PropertyIds.OfferorTitle) {}

				//--------------------------------------------------------------

				protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) => BOPropertyDescription.OfferorTitle.Value;

				/// <summary>
				/// Caps stored titles at 255 characters.
				/// </summary>
				protected override int CoreGetMaxLength(IComponentContext context) => 255;

				//--------------------------------------------------------------

				protected override bool CoreSupportsActualValue() => true;

				/// <summary>
				/// Whether the title is undefined depends on each component, answered by the
				/// overload below.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);
				/// <summary>
				/// An item without a proposal has no defined title, since the fallback needs the
				/// proposal.
				/// </summary>
				protected override bool CoreIsUndefined(ProjectItem component) => component.proposal == null;

				protected override BOPropertyValue<string> CoreGetValue(ProjectItem component) => component.DataBuffer.OfferorTitle;

				protected override BOPropertyValue<string> CoreGetActualValue(ProjectItem component)
				{
					var value = component.DataBuffer.OfferorTitle;

					// A null or empty title falls back to the proposal, for example name "Alpha"
					// and version 2 give "Alpha, Ver. 2".
					return string.IsNullOrEmpty(value) ? $"{component.Proposal.Name}, Ver. {component.Proposal.Version}" : value;
				}

				protected override void CoreSetValue(ProjectItem component, BOPropertyValue<string> value)
				{
					// Setting no value stores null, so the actual value reverts to the proposal
					// fallback.
					component.DataBuffer.OfferorTitle = value.HasValue ? value.Value : null;
				}
			}
		}

		public sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				// Only OfferorTitle is routed here; other ids use the base descriptor.
				if (propertyId == PropertyIds.OfferorTitle)
				{
					return Properties.OfferorTitleProperty.GetDescriptor();
				}
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		//----------------------------------------------------------------------
		// == Properties
		//----------------------------------------------------------------------

		public Proposal Proposal
		{
			get
			{
				using var bracket = this.OpenSynchronizationScope();

				EnsureIsAccessible();
				return this.proposal;
			}
		}

		/// <summary>
		/// Returns the actual value, including the fallback, while OfferorTitle returns only what
		/// was stored.
		/// </summary>
		public string ActualOfferorTitle => Properties.OfferorTitleProperty.GetDescriptor().GetActualPropertyValue(this).Value;

		public string OfferorTitle
		{
			get => Properties.OfferorTitleProperty.GetDescriptor().GetValue(this);
			set => Properties.OfferorTitleProperty.GetDescriptor().SetValue(this, value);
		}

		public int Position
		{
			get
			{
				using var bracket = this.OpenSynchronizationScope();

				EnsureIsAccessible();
				return index;
			}
		}

		//----------------------------------------------------------------------
		// == Fields
		//----------------------------------------------------------------------

		Proposal proposal;

		//----------------------------------------------------------------------
		// == Constructors
		//----------------------------------------------------------------------

		ProjectItem() {}

		//----------------------------------------------------------------------

		protected override void OnInitializeNew()
		{
			// A new item must be given a Proposal as its initialization state, otherwise creation
			// throws; it is set before base initialization runs.
			this.proposal = this.editContext.InitializationState as Proposal;

			if (this.proposal == null)
				throw new NotSupportedException();

			base.OnInitializeNew();
		}

		//----------------------------------------------------------------------

		protected override void UpdateContent(ProjectItemData source)
		{
			// The title is reloaded every time, but the proposal is resolved only during
			// initialization, so later reloads never change which proposal the item points to.
			this.dataBuffer.OfferorTitle = source.OfferorTitle;

			if (StateIs(StateFlags.Initializing))
			{
				this.proposal = this.ParentWorkspace.Proposals.Resolve(source.ProposalId);
			}
		}

		//----------------------------------------------------------------------

		protected override void PushContent(ProjectItemData target)
		{
			// Relies on proposal being set by creation or initial load.
			target.ProposalId = this.proposal.Id;
			target.OfferorTitle = this.dataBuffer.OfferorTitle;
		}

		//----------------------------------------------------------------------

		protected override void UpdateModificationFlags()
		{
			// Title and proposal are compared as one master part against the original buffer.
			this.editContext.SetModificationFlags
			(
				CoreDataFlags.Master, !this.dataBuffer.DataEquals(this.editContext.OriginalDataBuffer)
			);
		}

		//----------------------------------------------------------------------

		protected override void OnDelete(Transaction transaction)
		{
			// Before the base delete, each existing project collection removes its mappings to
			// this item and can record undo data on the transaction; null collections are skipped.
			var project = this.Parent;

			if (project.summaryFields != null)
				project.summaryFields.OnDeleting(this, transaction);

			if (project.resources != null)
				project.resources.OnDeleting(this, transaction);

			if (project.costElements != null)
				project.costElements.OnDeleting(this, transaction);

			base.OnDelete(transaction);
		}

		//----------------------------------------------------------------------

		internal override void OnAttached()
		{
			// The proposal is linked back to this item before the base attach runs.
			this.proposal.UpdateParentProjectItem(this);
			base.OnAttached();
		}

		internal override void OnDetached()
		{
			// Unlinks the proposal, then the project collections drop mappings to this item
			// without a transaction, so nothing is recorded for undo.
			this.proposal.UpdateParentProjectItem(null);

			var project = this.Parent;

			if (project.summaryFields != null)
				project.summaryFields.OnDetached(this);

			if (project.resources != null)
				project.resources.OnDetached(this);

			if (project.costElements != null)
				project.costElements.OnDetached(this);

			base.OnDetached();
		}

		//----------------------------------------------------------------------

		protected override void PushModificationLogEntry(Transaction transaction)
		{
			// Only newly added items log an entry, and only when a proposal change log is
			// available.
			if (!IsNew() || !GetLogger(ChangeLogTarget.Proposal, out var changeLog))
				return;

			changeLog.AddEntry(transaction, new ChangeLogEntryData(ChangeLogProcess.AddProjectItem, ChangeLogTarget.Proposal)
			{
				Name = this.proposal.GetLogName(),
				Location = this.proposal.GetLogLocation(),
				NewLocation = EntityChangeLogDescriptor.AsLogLocation(Parent)
			});
		}

		//----------------------------------------------------------------------

		protected override void PushDeleteLogEntry(Transaction transaction)
		{
			if (!GetLogger(ChangeLogTarget.Proposal, out var changeLog))
				return;

			// Logs the proposal moving from the project's location back to its parent folder.
			changeLog.AddEntry(transaction, new ChangeLogEntryData(ChangeLogProcess.RemoveProjectItem, ChangeLogTarget.Proposal)
			{
				Name = this.proposal.GetLogName(),
				Location = EntityChangeLogDescriptor.AsLogLocation(Parent),
				NewLocation = new LogLocation(null, this.proposal.DataBuffer.ParentFolder)
			});
		}

		//----------------------------------------------------------------------

		protected override BOValidationRule[] GetValidationRules() => Array<BOValidationRule>.Empty;
	}
}
