using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	/// <summary>
	/// Represents a library entity replicator that replicates entities having a CustomFieldDataType property.
	/// </summary>
	/// <typeparam name="TCollection">The collection container type.</typeparam>
	/// <typeparam name="TEntity">The item and entity type.</typeparam>
	abstract class CustomFieldDefinitionReplicator<TCollection, TEntity>: LibraryEntityReplicator<Library, TEntity>
		where TEntity: CustomFieldDefinition<TCollection, TEntity>.BMObject
		where TCollection: CustomFieldDefinition<TCollection, TEntity>.BMCollection
	{
		/// <summary>
		/// Gets the typed collection container.
		/// </summary>
		/// <param name="parent">The library.</param>
		/// <returns>The typed collection.</returns>
		protected abstract TCollection GetCollectionCore(Library parent);

		protected sealed override IBusinessObjectCollection<TEntity> GetCollection(Library parent)
		{
			// NOTE: We need to cast, as IBusinessObject's Find method takes a BusinessObject which this library is not.
			return (IBusinessObjectCollection<TEntity>)GetCollectionCore(parent);
		}

		protected sealed override Library ResolveParent(Library source)
		{
			return Replicator.Target;
		}

		protected sealed override IBusinessObject FindTarget(TEntity source, Library targetParent)
		{
			return GetCollectionCore(targetParent).Find(source.Name);
		}
		
		protected sealed override void ImportContent(TEntity source, TEntity target,
			bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			var data = source.ExportContent();
			data.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);

			// CAVEAT: There exists no reference for MaterialFieldStandardValue from any other component, so we need not worry about resolvement.
			// If references are introduced, we need to take a similar approach to the SAP workaround below.
			var defaultId = data.DefaultValueId;
			data.DefaultValueId = null;

			target.ImportContent(data);

			// SAP WORKAROUND: Since data types may be incompatible between source and target in case of editable catalogs, we cannot import the default value id as we would for valid data.
			// Since data is read-only, updating the author manually is safe though.
			target.DataBuffer.DefaultValue = Services.MaterialFieldStandardValue.Resolve(defaultId);
		}

		protected sealed override bool IsCompatible(TEntity source, TEntity target, bool forSkip)
		{
			if(forSkip)
				return CanSwitch(source, target);

			return CanSwitch(target, source);
		}

		private static bool CanSwitch(TEntity from, TEntity to)
		{
			var dataType = from.DataType;

			if(dataType != to.DataType)
				return false;

			// "text", "textarea", "image"
			if(dataType.IsTextValueType())
				return from.MaxLength <= to.MaxLength;

			// "number"
			if(dataType == CustomFieldDataType.Number)
				return from.Decimals <= to.Decimals;

			// "checkbox", "standardvaluelist", "documentreference"
			return true;
		}

		protected sealed override bool IsDuplicateName(string name, TEntity source, Library parent)
		{
			return GetCollectionCore(parent).Find(name) != null;
		}

		protected sealed override int GetNameMaxLength(TEntity item)
		{
			return CustomFieldDefinition.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
		}

		// CAVEAT: The issue with inserting *new* items, no matter in which order, is that it is performed individually, component by component at the time of 
		//         Flush or Cancel/Reset (i.e. not like the copy/paste routines hooked into the StructureCollection's insertion methods).
		//         We handle this issue by re-inserting custom fields in the same order as they were inserted into the source library.
		//         This works because each type is separate and all field definitions are created at the same time (i.e. in the same transaction).
		public sealed override void Postprocess()
		{
			using(Replicator.Target.OpenSynchronizationScope())
			{
				// Build a worklist that is a subset of source indices, which identify the items to reinsert.
				// NOTE: We need only reinsert new items which are related to inserted.

				var worklist = new int[sourceSet.Count];
				var count = 0;

				for(var i = 0; i < sourceSet.Count; i++)
				{
					if(!targetInfo[i].Target.IsPersistent())
						worklist[count++] = i;
				}

				if(count < 2) return;

				// At this time (Postprocess), modificaiton's content have been updated and currentIndex positions before those modifications.
				// The main purpose of this step is to update target modification sequence (create) to the correct position as source.
				// The main logic ensure the sequence of target modifications and items(positions) are correct.
				// Two date sets need to make sure the index identical to worklist:
				//  1. dataSet modification target (create - reassemble dataset sequence time from start to end)
				//  2. targetCollection items (target collection from end contains all new items - reverse)
	
				var modifications = Replicator.Target.DataManager.ActiveTransaction.data.Modifications;
				VALNOTEC.ProPricer.Data.Core.Modification.EntityCreate<TEntity, CustomFieldDefinitionData> currentModification = null;
				// Collect all insert/create modification
				for (var i = 0; i < modifications.Count; i++)
				{
					var currentCreate = modifications[i] as VALNOTEC.ProPricer.Data.Core.Modification.EntityCreate<TEntity, CustomFieldDefinitionData>;
					if (currentCreate == null) continue;

					if (currentModification == null)
					{
						currentModification = currentCreate;
					}
					else
					{
						currentModification.dataSet.Items.AddRange(currentCreate.dataSet.Items);
						modifications.items.RemoveAt(i--);
					}
				}

				// Performance optimization: refactor the collection and dataset
				// All CF create item in targetCollection are placed at the end and order reversed
				var targetCollection = GetCollectionCore(Replicator.Target);
				var first = targetCollection.items.Count - count;
				var sources = new int[count]; // Build a source index work set that restore the source sequence
				for(var i = 0; i < sources.Length; i++)
					sources[i] = sourceSet.GetAt(worklist[i]).index;

				// Outer foreach is used to iterate all old index which "should" be inserted to new position (reassembly structure collection and dataset modification and).
				// This step is not inserting actual items into the position.
				// Especially the dataset refactoring. The dataSet in Data Modification can't be reassembled at the end because actual data is used during late update data etc.
				for (var v = 1; v < sources.Length; v++) {
					var offset = sources[v];
					var item = targetCollection.items[first + v];
					var dataRecord = currentModification.dataSet.Items[v];
					var i = v;
					// Inner for loop space all items which "should" be inserted after the old index (v) and reassembly in correct position
					for (; i > 0 && sources[i - 1] > offset; i--) {
						sources[i] = sources[i - 1];
						targetCollection.items[first + i] = targetCollection.items[first + i - 1];
						currentModification.dataSet.Items[i] = currentModification.dataSet.Items[i - 1];
					}
					// Set first inner item (where i loop break) to inserted (old) position
					if (i != v) {
						sources[i] = offset;
						targetCollection.items[first + i] = item;
						currentModification.dataSet.Items[i] = dataRecord;
					}
				}

				// Update index according to the new collection, as the class invariant (that indices are key) must be held.
				for(var i = first; i < targetCollection.items.Count; i++)
					targetCollection.items[i].index = i;
			}
		}
	}
}
