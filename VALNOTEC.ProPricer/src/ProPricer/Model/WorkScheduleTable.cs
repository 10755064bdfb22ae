/*
 * Defines uniquely named work schedule tables owned by a library, and their collection. Each table
 * keeps a name, a description, a required algorithm and an optional parent folder in a data
 * buffer. UpdateContent and PushContent move the master fields between that buffer and a data
 * record, turning algorithm and folder objects into ids and back through the parent library.
 * Property access goes through shared singleton descriptors, and the algorithm descriptor rejects
 * switches that the old algorithm cannot make safely or that the server reports as used in
 * proposals. Copying runs through DoCopyTo into the explicit ICopyProcessor method, which
 * overwrites content and merges elements keyed by work schedule.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class WorkScheduleTableCollection : UniqueNamedEntity<Library, WorkScheduleTableCollection, WorkScheduleTable, WorkScheduleTableData, WorkScheduleTableDataBuffer, BOEditContext<WorkScheduleTableDataBuffer>>.BMCollection
	{
		private WorkScheduleTableCollection()
		{ }
	}


	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Table))]
	public sealed class WorkScheduleTable : UniqueNamedEntity<Library, WorkScheduleTableCollection, WorkScheduleTable, WorkScheduleTableData, WorkScheduleTableDataBuffer, BOEditContext<WorkScheduleTableDataBuffer>>.BMObject, ITable, IFolderItem, ICopyProcessor<WorkScheduleTable, WorkScheduleTableCopyOptions>
	{
		private WorkScheduleTable()
		{ }


		/// <summary>
		/// Hides the base manager with the table-specific type; the cast throws if the collection's
		/// manager is of another type.
		/// </summary>
		internal new WorkScheduleTableManager SubEntityManager
		{
			get { return (WorkScheduleTableManager)parentCollection.Manager; }
		}


		public FolderCategory ParentFolderType
		{
			get { return FolderCategory.WorkScheduleTable; }
		}


		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			AlgorithmCollection algorithms = ParentLibrary.Algorithms;

			// A new table takes the library's current algorithm, otherwise the only algorithm when
			// exactly one exists, otherwise null. With no current algorithm and two defined, it
			// stays null until one is set.
			dataBuffer.Algorithm = algorithms.Current ?? ((algorithms.Count == 1) ? algorithms[0] : null);
		}

		protected override void UpdateContent(WorkScheduleTableData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);

			// Master fields are read only when the record carries the Master flag.
			if (source.dataFlags[CoreDataFlags.Master])
			{
				dataBuffer.Algorithm = ParentLibrary.Algorithms.Resolve(source.AlgorithmId);
				// A record without FolderId leaves the table with no parent folder.
				dataBuffer.ParentFolder = source.FolderId.HasValue ? ParentLibrary.Folders.Resolve(source.FolderId.Value) : null;
				dataBuffer.OriginalName = source.OriginalName;
			}

			base.UpdateContent(source);
		}

		protected override void PushContent(WorkScheduleTableData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);

			if (target.dataFlags[CoreDataFlags.Master])
			{
				// Dereferences the algorithm directly, so a master push expects one to be set.
				target.AlgorithmId = dataBuffer.Algorithm.Id;
				// When there is no folder, FolderId is left as the record had it rather than being
				// written.
				if (dataBuffer.ParentFolder != null) target.FolderId = dataBuffer.ParentFolder.Id;
				target.OriginalName = dataBuffer.OriginalName;
			}

			base.PushContent(target);
		}


		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

			base.UpdateModificationFlags();
		}

		private static bool MasterDataEquals(WorkScheduleTableDataBuffer x, WorkScheduleTableDataBuffer y)
		{
			// Compares the standard fields plus algorithm and folder by reference; OriginalName is
			// not part of the check.
			return BOStandardDataBuffer.Equals(x, y) && x.Algorithm == y.Algorithm && x.ParentFolder == y.ParentFolder;
		}


		protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
		{
			BusinessObject item = e.Item as BusinessObject;
			// A null item, a non-BusinessObject item or an item that is not in edit mode marks the
			// table changed; items still being edited do not.
			if (item == null || !item.IsEditing()) ContentChanged();
		}


		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}
		/// <summary>
		/// Shared by every instance: name is required and unique, and an algorithm is required.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
			new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
			new BORequiredPropertyRule(Properties.AlgorithmProperty.GetDescriptor())
		};


		public string Name
		{
			get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
			set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
			set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public Algorithm Algorithm
		{
			get { return Properties.AlgorithmProperty.GetDescriptor().GetValue(this); }
			set { Properties.AlgorithmProperty.GetDescriptor().SetValue(this, value); }
		}

		public Folder ParentFolder
		{
			get { return ParentFolderProperty.GetDescriptor().GetValue(this); }
			set { ParentFolderProperty.GetDescriptor().SetValue(this, value); }
		}


		public void CopyTo(WorkScheduleTable target)
		{
			this.DoCopyTo(target, WorkScheduleTableCopyOptions.Default);
		}

		public void CopyTo(WorkScheduleTable target, WorkScheduleTableCopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		void ICopyProcessor<WorkScheduleTable, WorkScheduleTableCopyOptions>.CopyTo(WorkScheduleTable target, WorkScheduleTableCopyOptions options)
		{
			// Content copy first prunes the target's elements, then imports this table's exported
			// content with OriginalName cleared and CoreDataFlags.None.
			if (options.Content)
			{
				EnsureCanOverwrite(target);

				if (options.Elements)
				{
					// Deletes target elements whose work schedule has no match here, or whose
					// match is rejected by the filter, so only elements about to be copied
					// survive.
					target.Elements.Delete(targetElement =>
					{
						WorkScheduleTableElement element = Elements.Find(targetElement.WorkSchedule);
						return element == null || (options.ElementFilter != null && !options.ElementFilter(element));
					});
				}
				else
				{
					target.Elements.DeleteAll();
				}

				WorkScheduleTableData data = ExportContent();
				data.OriginalName = null;
				target.ImportContent(data, CoreDataFlags.None);
			}

			// Each element to copy, after the filter, goes into the target element with the same
			// work schedule, or into a new one when there is none.
			if (options.Elements)
			{
				IEnumerable<WorkScheduleTableElement> items = Elements.ItemsToCopy();
				if (options.ElementFilter != null) items = items.Where(options.ElementFilter);

				foreach (WorkScheduleTableElement item in items)
				{
					WorkScheduleTableElement element = target.Elements.Find(item.WorkSchedule);

					if (element == null)
					{
						element = target.Elements.AddNew();
					}
					else
					{
						element.BeginEdit();
					}

					try
					{
						item.CopyTo(element);
						element.EndEdit();
					}
					catch
					{
						// A failed copy cancels that element's edit and rethrows, leaving earlier
						// elements already committed.
						element.CancelEdit();
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Both tables must share a component context, and a target must be unused before its
		/// algorithm may differ from this one's.
		/// </summary>
		private void EnsureCanOverwrite(WorkScheduleTable target)
		{
			this.EnsureSameComponentContext(target);

			if (this.dataBuffer.Algorithm != target.dataBuffer.Algorithm)
				target.EnsureIsNotUsed();
		}


		public sealed class Properties : BusinessObject.Properties
		{
			private Properties()
			{ }


			public sealed class NameProperty : BONamePropertyDescriptor<WorkScheduleTable>
			{
				public static NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private NameProperty()
				{ }


				protected override BOPropertyValue<String> CoreGetValue(WorkScheduleTable component)
				{
					return component.dataBuffer.Name;
				}

				protected override void CoreSetValue(WorkScheduleTable component, BOPropertyValue<String> value)
				{
					component.dataBuffer.Name = value.Value;
				}


				private static readonly NameProperty sharedDescriptor = new NameProperty();
			}

			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<WorkScheduleTable>
			{
				public static DescriptionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private DescriptionProperty()
				{ }


				protected override BOPropertyValue<String> CoreGetValue(WorkScheduleTable component)
				{
					return component.dataBuffer.Description;
				}

				protected override void CoreSetValue(WorkScheduleTable component, BOPropertyValue<String> value)
				{
					component.dataBuffer.Description = value.Value;
				}


				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
			}

			public sealed class AlgorithmProperty : BOReferencePropertyDescriptor<WorkScheduleTable, Algorithm>
			{
				public static AlgorithmProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private AlgorithmProperty()
					: base(PropertyIds.Algorithm)
				{ }


				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				/// <summary>
				/// Checks run in order: the base checks, then for existing tables whether the
				/// original algorithm can switch to the new one, then for persisted tables a server
				/// query about use in proposals.
				/// </summary>
				protected override void EnsureValidValue(WorkScheduleTable component, BOPropertyValue<Algorithm> value)
				{
					base.EnsureValidValue(component, value);

					if (!component.IsNew() && !component.EditContext.OriginalDataBuffer.Algorithm.CanSafeSwitchTo(value.Value, component))
						throw BOPropertyExceptions.ItemsNotEquivalent(component, this, value.Value);

					// Tables not yet persisted skip the server round trip.
					if (!component.IsPersistent())
						return;

					ServerCommand.CanChangeWorkScheduleTableAlgorithm command = new ServerCommand.CanChangeWorkScheduleTableAlgorithm(component.Id);
					if (!component.DataManager.ExecuteServerCommand(command).Value)
						throw new BOPropertyException(component, this, (string)BOPropertyExceptionMessage.CannotChangeAlgorithm_UsedInProposals);
				}

				protected override BOPropertyValue<Algorithm> CoreGetValue(WorkScheduleTable component)
				{
					return component.dataBuffer.Algorithm;
				}

				protected override void CoreSetValue(WorkScheduleTable component, BOPropertyValue<Algorithm> value)
				{
					component.dataBuffer.Algorithm = value.Value;
				}


				private static readonly AlgorithmProperty sharedDescriptor = new AlgorithmProperty();
			}
		}


		internal new sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
			/// <summary>
			/// Combines the master data and access tag flags.
			/// </summary>
			internal const CoreDataFlags All = CoreDataFlags.Master | AccessTags;
		}


		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Maps each known property id to its shared descriptor and defers other ids to the
			/// base.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return Properties.NameProperty.GetDescriptor();
				if (propertyId == PropertyIds.Description)
					return Properties.DescriptionProperty.GetDescriptor();
				if (propertyId == PropertyIds.Algorithm)
					return Properties.AlgorithmProperty.GetDescriptor();
				if (propertyId == PropertyIds.ParentFolder)
					return ParentFolderProperty.GetDescriptor();
				return base.GetPropertyDescriptor(propertyId);
			}
		}


		/* DataAccess */

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public WorkScheduleTableElementCollection Elements
		{
			// Resolved through the manager on every access instead of being read from the elements
			// field.
			get { return SubEntityManager.Element.ResolveCollection(this); }
		}


		/* DataSystem */

		public AccessTagSet AccessTags
		{
			get { return CoreGetAccessTags(); }
		}

		public void SetAccessTags(SetBuffer<AccessTag> accessTags)
		{
			CoreSetAccessTags(accessTags);
		}


		/* Core */

		internal WorkScheduleTableElementCollection elements;


		private protected override void OnAlgorithmChangedCore(BusinessObject sender, AlgorithmChangedContext context)
		{
			// A no-op while the elements field is null; otherwise the algorithm change is passed
			// on to the elements.
			elements?.OnAlgorithmChanged(this, context);
		}
	}
}
