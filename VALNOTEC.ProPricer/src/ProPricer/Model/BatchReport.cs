/*
 * Defines a batch report, which is always user-sourced, and its child elements. Each element
 * points at a regular report and carries a definition text and a position. The report's elements
 * travel with the Detail data flag: UpdateContent reads them from ReportData only when Detail is
 * set, PushContent writes them back under the same flag, and the Elements getter loads Detail on
 * demand while the field is null. Edits to the element collection mark Detail as modified.
 * Disposing or unloading drops the elements and clears the Detail flag, so a later Elements access
 * can load them again. Element validation requires a regular report and a position unique within
 * the collection.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Typed collection of batch reports; it adds only a private constructor to the generic Report
	/// base.
	/// </summary>
	public sealed class BatchReportCollection : Report<BatchReportCollection, BatchReport>.BMCollection
	{
		private BatchReportCollection()
		{
		}
	}

	public sealed class BatchReport : Report<BatchReportCollection, BatchReport>.BMObject
	{
		/// <summary>
		/// Null until a new report initializes it, a Detail update fills it, or the Elements getter
		/// loads it.
		/// </summary>
		private BatchReportElementCollection elements;

		private BatchReport()
		{
		}

		internal new BatchReportManager SubEntityManager => (BatchReportManager)base.SubEntityManager;

		/// <summary>
		/// Fixed to User, unlike RegularReport, which reports System when it is backed by a
		/// SystemReport.
		/// </summary>
		public override SourceType SourceType => SourceType.User;

		/// <inheritdoc />
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// A new report gets its element collection here, so the Elements getter finds it
			// non-null and does not try to load Detail content for an unsaved report.
			BatchReportElementCollection.Initialize(ref this.elements, this);
		}

		/// <inheritdoc />
		protected override void UpdateContent(ReportData source)
		{
			base.UpdateContent(source);

			// Updates that do not carry the Detail flag leave the current elements untouched.
			if (source.GetDataFlags(DataFlags.Detail))
			{
				var elements = source.BatchReportElements;

				// Creates the collection when the field is still null, otherwise updates the
				// existing one in place from the data.
				BatchReportElementCollection.InitializeOrUpdate(ref this.elements, this, elements);
			}
		}

		/// <inheritdoc />
		protected override void PushContent(ReportData target)
		{
			base.PushContent(target);

			if (target.GetDataFlags(DataFlags.Detail))
			{
				// Reads through the Elements getter rather than the field, so elements that are
				// not yet loaded are loaded before being copied into the target.
				target.BatchReportElements = this.Elements.GetContent();
			}
		}

		/// <inheritdoc />
		protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
		{
			// Any edit to the child element collection marks the Detail part as modified; the flag
			// is set before the base handler runs.
			this.editContext.SetModificationFlags(DataFlags.Detail, true);

			base.OnChildCollectionEdited(sender, e);
		}

		/// <inheritdoc />
		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			// Element content is deleted under the same undo context before the base class deletes
			// its own child content.
			CoreComponent.DeleteChildContent(this.elements, undoContext);

			base.DeleteChildContent(undoContext);
		}

		/// <inheritdoc />
		protected override void DisposeChildContent()
		{
			CoreComponent.Dispose(ref this.elements);
			// Clearing the Detail flag keeps the data buffer consistent with the now-null field,
			// so the Elements getter will load again.
			this.dataBuffer.dataFlags[DataFlags.Detail] = false;

			base.DisposeChildContent();
		}

		internal override void UnloadContent()
		{
			// Same reset as DisposeChildContent: the elements are dropped and Detail is marked as
			// not loaded.
			CoreComponent.Dispose(ref this.elements);
			this.dataBuffer.dataFlags[DataFlags.Detail] = false;

			base.UnloadContent();
		}

		/// <summary>
		/// Gets the elements of the report, loading them when needed.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public BatchReportElementCollection Elements
		{
			get
			{
				// The load check and the read happen inside one accessible scope, so the null
				// check and LoadContent are not split across scopes.
				using (Workspace.SynchronizationScope synchronized = this.OpenAccessibleScope())
				{
					// Returns null without loading when the field is null and CanLoadContent is
					// false.
					if (this.elements == null && this.CanLoadContent())
						this.LoadContent(DataFlags.Detail);

					return this.elements;
				}
			}
		}

		/// <inheritdoc />
		internal new sealed class DataFlags : Report<BatchReportCollection, BatchReport>.BMObject.DataFlags
		{
			/// <summary>
			/// Elements is an alias for the Detail flag, which controls loading of the element
			/// list.
			/// </summary>
			internal const CoreDataFlags Elements = CoreDataFlags.Detail;
			/// <summary>
			/// All combines Master, AccessTags and Detail, so a full load includes the elements.
			/// </summary>
			internal new const CoreDataFlags All = Master | AccessTags | Detail;

			private DataFlags()
				: base()
			{
			}
		}
	}

	/// <summary>
	/// Child collection of elements owned by a BatchReport; its permissions are derived from the
	/// parent report.
	/// </summary>
	public sealed class BatchReportElementCollection : ChildEntity<BatchReport, BatchReportElementCollection, BatchReportElement, ReportData.BatchReportElement, BatchReportElementDataBuffer, BOEditContext<BatchReportElementDataBuffer>>.BMCollection
	{
		private BatchReportElementCollection()
		{
		}

		/// <summary>
		/// Finds the <see cref="BatchReportElement"/> at the specified position in this collection, if it exists.
		/// </summary>
		/// <param name="position">The position to be found.</param>
		/// <returns>The found element, or <see langword="null"/>.</returns>
		public BatchReportElement Find(int position)
		{
			using (Workspace.SynchronizationScope synchronized = this.OpenAccessibleScope())
			{
				// Linear scan that returns the first element at that position; positions are meant
				// to be unique (UniquePositionRule), but if duplicates exist before validation,
				// the earlier item wins.
				foreach (BatchReportElement element in this.items)
				{
					if (element.Position == position)
					{
						return element;
					}
				}

				return null;
			}
		}

		/// <inheritdoc />
		protected override PermissionSet GetPermissionsCore()
		{
			PermissionSet permissions = this.Parent.GetPermissions();

			// Maps the parent's permissions to this collection. For example, a parent with Edit
			// gives Full, a parent with Access but no Edit gives Access, and a parent with neither
			// gives Empty.
			return (permissions & PermissionSet.Edit) != 0
				? PermissionSet.Full
				: (permissions & PermissionSet.Access) != 0
				? PermissionSet.Access
				: PermissionSet.Empty;
		}
	}

	[BODescriptorType(typeof(Descriptor))]
	public sealed class BatchReportElement : ChildEntity<BatchReport, BatchReportElementCollection, BatchReportElement, ReportData.BatchReportElement, BatchReportElementDataBuffer, BOEditContext<BatchReportElementDataBuffer>>.BMObject
	{
		/// <summary>
		/// Shared by every element: a regular report must be set, and the Position must be unique.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new BORequiredPropertyRule(RegularReportProperty.GetDescriptor()),
				new UniquePositionRule(PositionProperty.GetDescriptor())
			};

		private BatchReportElement()
		{
		}

		/// <inheritdoc />
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// Each new element gets a fresh id, and its Definition starts as an empty string
			// rather than null.
			this.Id = Data.EntityId.NewId();
			this.dataBuffer.Definition = String.Empty;
		}

		/// <inheritdoc />
		protected override PermissionSet GetPermissionsCore()
		{
			// An element with no referenced report yet is fully permitted; otherwise it is Full
			// only while the referenced regular report grants Access, and Empty when it does not.
			RegularReport parent = this.RegularReport;
			if (parent == null)
				return PermissionSet.Full;
			return (parent.GetPermissions() & PermissionSet.Access) != 0 ? PermissionSet.Full : PermissionSet.Empty;
		}

		/// <inheritdoc />
		protected override void UpdateContent(ReportData.BatchReportElement source)
		{
			this.Id = source.Id;
			// The stored report id is turned back into a RegularReport object through the report
			// manager.
			this.dataBuffer.Report = this.SystemEntityManager.Report.RegularReport.Resolve(source.ReportId);
			this.dataBuffer.Definition = source.Definition;
			this.dataBuffer.Position = source.Position;
		}

		/// <inheritdoc />
		protected override void PushContent(ref ReportData.BatchReportElement target)
		{
			target.Id = this.Id;
			// Only the referenced report's id is written to the data, mirroring the Resolve call
			// in UpdateContent.
			target.ReportId = this.dataBuffer.Report.Id;
			target.Definition = this.dataBuffer.Definition;
			target.Position = this.dataBuffer.Position;
		}

		/// <inheritdoc />
		protected override bool DataEquals(BatchReportElementDataBuffer x, BatchReportElementDataBuffer y)
		{
			// Compares the report by reference along with Definition and Position; Id is not part
			// of the comparison.
			return x.Report == y.Report && x.Definition == y.Definition && x.Position == y.Position;
		}

		/// <inheritdoc />
		protected override BOValidationRule[] GetValidationRules() => rules;

		/// <summary>
		/// Set from a new id on creation or from the source data on update, and pushed back in
		/// PushContent.
		/// </summary>
		public new EntityId Id { get; private set; }

		#region Class Descriptor

		/// <summary>
		/// Maps RegularReport and Position property ids to their shared descriptors; every other
		/// id, Definition included, goes to the base lookup.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.RegularReport)
				{
					return BatchReportElement.RegularReportProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Position)
				{
					return BatchReportElement.PositionProperty.GetDescriptor();
				}

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion Class Descriptor

		/// <summary>
		/// Uniqueness rule keyed on the Int32 Position value; it reports violations with the shared
		/// uniqueness message.
		/// </summary>
		public class UniquePositionRule : BOUniqueKeyRule<Int32>
		{
			internal UniquePositionRule(IBOPropertyDescriptor<Int32> nameProperty)
				: base(nameProperty)
			{
			}

			/// <inheritdoc />
			protected override String GetErrorMessage(BusinessObject component)
			{
				return BOExceptionMessage.UniquenessViolated_Name;
			}
		}

		#region Property RegularReport

		public new RegularReport RegularReport
		{
			get => RegularReportProperty.GetDescriptor().GetValue(this);
			set => RegularReportProperty.GetDescriptor().SetValue(this, value);
		}

		public sealed class RegularReportProperty : BOReferencePropertyDescriptor<BatchReportElement, RegularReport>
		{
			private RegularReportProperty()
				: base(PropertyIds.RegularReport)
			{
			}

			public static RegularReportProperty GetDescriptor() => sharedDescriptor;

			/// <inheritdoc />
			protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
			{
				// Always required, which is what the BORequiredPropertyRule in the rules array
				// checks.
				return true;
			}

			/// <inheritdoc />
			protected override BOPropertyValue<RegularReport> CoreGetValue(BatchReportElement component)
			{
				return component.dataBuffer.Report;
			}

			/// <inheritdoc />
			protected override void CoreSetValue(BatchReportElement component, BOPropertyValue<RegularReport> value)
			{
				component.dataBuffer.Report = value.Value;
			}

			/// <summary>
			/// One shared descriptor instance serves all elements and is returned by GetDescriptor.
			/// </summary>
			private static readonly RegularReportProperty sharedDescriptor = new RegularReportProperty();
		}

		#endregion Property RegularReport

		#region Property Position

		public new Int32 Position
		{
			get => PositionProperty.GetDescriptor().GetValue(this);
			set => PositionProperty.GetDescriptor().SetValue(this, value);
		}

		public sealed class PositionProperty : BOIntegerPropertyDescriptor<BatchReportElement, Int32>
		{
			private PositionProperty()
				: base(PropertyIds.Position)
			{
			}

			public static PositionProperty GetDescriptor() => sharedDescriptor;

			/// <inheritdoc />
			protected override BOPropertyValue<Int32> CoreGetValue(BatchReportElement component)
			{
				return component.dataBuffer.Position;
			}

			/// <inheritdoc />
			protected override void CoreSetValue(BatchReportElement component, BOPropertyValue<Int32> value)
			{
				component.dataBuffer.Position = value.Value;
			}

			private static readonly PositionProperty sharedDescriptor = new PositionProperty();
		}

		#endregion Property Position

		#region Property Definition

		public new String Definition
		{
			get => DefinitionProperty.GetDescriptor().GetValue(this);
			set => DefinitionProperty.GetDescriptor().SetValue(this, value);
		}

		public sealed class DefinitionProperty : BOPlainTextPropertyDescriptor<BatchReportElement>
		{
			private DefinitionProperty()
				: base(PropertyIds.Definition)
			{
			}

			public static DefinitionProperty GetDescriptor() => sharedDescriptor;

			/// <inheritdoc />
			protected override BOPropertyValue<String> CoreGetValue(BatchReportElement component)
			{
				return component.DataBuffer.Definition;
			}

			/// <inheritdoc />
			protected override void CoreSetValue(BatchReportElement component, BOPropertyValue<String> value)
			{
				component.DataBuffer.Definition = value.Value;
			}

			/// <inheritdoc />
			protected override Int32 CoreGetMaxLength(IComponentContext context)
			{
				// Maximum Definition length: 2097152 is 2 × 1024 × 1024.
				return 2097152;
			}

			private static readonly DefinitionProperty sharedDescriptor = new DefinitionProperty();
		}

		#endregion Property Definition
	}
}
