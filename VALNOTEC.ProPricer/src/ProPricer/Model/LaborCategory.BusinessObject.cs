/*
 * Keeps one labor category of a proposal as a business object. Its data moves between a
 * LaborCategoryData record and an in-memory buffer, and the stored work schedule and resource
 * class ids are turned into objects from the proposal's library. An edit counts as a change only
 * when the buffer no longer equals the edit context's original buffer. Deleting is refused while
 * the category is still referenced; otherwise the resource info map is told first. As a resource
 * it reports fixed traits (labor, rated in hours) and takes its rate currency from the proposal.
 * Copying moves content only when the options ask for it.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.General;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model {
	[BMCollectionIsAutoLoadable(true)]
	[BODescriptorType(typeof(Descriptor))]
	public sealed partial class LaborCategory : UniqueNamedEntity<Proposal, LaborCategoryCollection, LaborCategory, LaborCategoryData, LaborCategoryDataBuffer, BOEditContext<LaborCategoryDataBuffer>>.BMObject, IBaseResource, IResourceInfoValue, ICopyProcessor<LaborCategory, CopyOptions>, ICopyable<LaborCategory>, ILibraryReferenceContainer {
		#region Constructors

		private LaborCategory() {}
		#endregion

		#region Sub-Entity Management

		/// <summary>
		/// Taken from the containing collection, whose Manager property casts the base manager to
		/// LaborCategoryManager.
		/// </summary>
		internal LaborCategoryManager SubEntityManager {
			get { return parentCollection.Manager; }
		}
		/// <summary>
		/// A new category starts with the standard buffer defaults and an empty, non-null Comments
		/// value.
		/// </summary>
		protected override void OnInitializeNew() {
			base.OnInitializeNew();

			BOStandardDataBuffer.InitializeNew(dataBuffer);
			dataBuffer.Comments = string.Empty;
		}

		/// <summary>
		/// Each id present in the record is resolved through Parent.Library into the object itself,
		/// so the buffer holds references rather than ids; a missing id leaves the reference null.
		/// The effective date is converted from the record's value to a nullable TimeFrame.
		/// </summary>
		protected override void UpdateContent(LaborCategoryData source) {
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
			dataBuffer.Comments = source.Comments;
			dataBuffer.WorkSchedule = source.WorkScheduleId.HasValue ? Parent.Library.WorkSchedules.Resolve(source.WorkScheduleId.Value) : null;
			dataBuffer.ResourceClass = source.ResourceClassId.HasValue ? Parent.Library.ResourceClasses.Resolve(source.ResourceClassId.Value) : null;
			dataBuffer.EffectiveDate = (TimeFrame?)source.EffectiveDate;
		}

		/// <summary>
		/// The reverse of UpdateContent: a reference id is written to the record only when the
		/// buffer holds that reference, and the effective date is converted back to a nullable
		/// DateTime.
		/// </summary>
		protected override void PushContent(LaborCategoryData target) {
			BOStandardDataBuffer.PushContent(dataBuffer, target);
			target.Comments = dataBuffer.Comments;
			if (dataBuffer.WorkSchedule != null) target.WorkScheduleId = dataBuffer.WorkSchedule.Id;
			if (dataBuffer.ResourceClass != null) target.ResourceClassId = dataBuffer.ResourceClass.Id;
			target.EffectiveDate = (DateTime?)dataBuffer.EffectiveDate;
		}

		/// <summary>
		/// Two buffers are equal only when the standard fields and all four category fields match;
		/// work schedule and resource class are compared with ==.
		/// </summary>
		private static bool DataEquals(LaborCategoryDataBuffer x, LaborCategoryDataBuffer y) {
			return BOStandardDataBuffer.Equals(x, y) && x.Comments == y.Comments && x.WorkSchedule == y.WorkSchedule && x.ResourceClass == y.ResourceClass && x.EffectiveDate == y.EffectiveDate;
		}

		/// <summary>
		/// Sets the Master flag whenever the current buffer differs from the snapshot kept in the
		/// edit context, so undoing an edit by hand clears the flag again.
		/// </summary>
		protected override void UpdateModificationFlags() {
			editContext.SetModificationFlags(CoreDataFlags.Master, !DataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		/// <summary>
		/// The parent is loaded before the reference check so that check sees every item. The check
		/// runs before any notification, so a rejected delete sends none; each resource-info target
		/// then gets OnDeleting with this category and the transaction before the base delete runs.
		/// </summary>
		protected override void OnDelete(Transaction transaction) {
			Parent.EnsureIsLoadedInternal();

			if (HasActiveReferences())
				throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.LaborCategory_Used, dataBuffer.Name));

			Parent.NotifyResourceInfoMap((this, transaction), (target, args) => target.OnDeleting(args.Item1, args.Item2));

			base.OnDelete(transaction);
		}
		#endregion

		#region Validation

		protected override BOValidationRule[] GetValidationRules() {
			return Rules.GetRules();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Each property reads and writes through the shared descriptor in Properties, whose
		/// CoreGetValue and CoreSetValue work on dataBuffer.
		/// </summary>
		public string Name {
			get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
			set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description {
			get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
			set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Comments {
			get { return Properties.CommentsProperty.GetDescriptor().GetValue(this); }
			set { Properties.CommentsProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Returns null whenever the data model lacks work schedule support, even if the buffer
		/// holds one; the setter does not check that support.
		/// </summary>
		public WorkSchedule WorkSchedule {
			get { return DataModel.SupportsWorkSchedule ? Properties.WorkScheduleProperty.GetDescriptor().GetValue(this) : null; }
			set { Properties.WorkScheduleProperty.GetDescriptor().SetValue(this, value); }
		}

		public ResourceClass ResourceClass {
			get { return Properties.ResourceClassProperty.GetDescriptor().GetValue(this); }
			set { Properties.ResourceClassProperty.GetDescriptor().SetValue(this, value); }
		}

		public TimeFrame? EffectiveDate {
			get { return Properties.EffectiveDateProperty.GetDescriptor().GetNullableValue(this); }
			set { Properties.EffectiveDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		/// <summary>
		/// The resource traits below are fixed for every labor category: type Labor, rate type
		/// Hours, no calendar, burden pool or own currency, and a BTL position of -1.
		/// </summary>
		public ResourceType ResourceType {
			get { return ResourceType.Labor; }
		}

		ResourceType IBaseResource.Type {
			get { return ResourceType; }
		}

		public AccountingCalendar Calendar {
			get { return null; }
		}

		public RateType RateType {
			get { return RateType.Hours; }
		}

		public BurdenPool BurdenPool {
			get { return null; }
		}

		public short BTLPosition {
			get { return -1; }
		}

		public Currency Currency {
			get { return null; }
		}

		/// <summary>
		/// Rates are in the owning proposal's currency, unlike Currency and DefaultCurrency, which
		/// are null.
		/// </summary>
		public Currency RateCurrency {
			get { return Parent.Currency; }
		}

		public Currency DefaultCurrency {
			get { return null; }
		}

		/// <summary>
		/// Value, TextValue and Text all give the Name; NumericValue throws NotSupportedException,
		/// so callers must not ask a labor category for a numeric value.
		/// </summary>
		object IResourceInfoValue.Value {
			get { return Name; }
		}

		string IResourceInfoValue.TextValue {
			get { return Name; }
		}

		double IResourceInfoValue.NumericValue {
			get { throw new NotSupportedException(); }
		}

		string IResourceInfoValue.Text {
			get { return Name; }
		}

		#endregion

		#region ICopyable<LaborCategory> Implementation

		/// <summary>
		/// Without options, the copy uses CopyOptions.Default.
		/// </summary>
		public void CopyTo(LaborCategory target) {
			this.DoCopyTo(target, CopyOptions.Default);
		}
		public void CopyTo(LaborCategory target, CopyOptions options) {
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Does nothing unless options.Content is set. Otherwise it requires the target to share
		/// this object's component context, then imports the exported content with no data flags.
		/// </summary>
		void ICopyProcessor<LaborCategory, CopyOptions>.CopyTo(LaborCategory target, CopyOptions options) {
			if (!options.Content) return;

			this.EnsureSameComponentContext(target);
			target.ImportContent(ExportContent(), CoreDataFlags.None);
		}
		#endregion

		#region ILibraryReferenceContainer Implementation

		/// <summary>
		/// Gives both library references held in the buffer to the resolver.
		/// </summary>
		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver) {
			resolver.Resolve(dataBuffer.WorkSchedule);
			resolver.Resolve(dataBuffer.ResourceClass);
		}
		#endregion
	}
}
