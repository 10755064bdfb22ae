/*
 * Replicates resource field standard values, which live in their parent definition's ValueList,
 * through the base library replicator's steps. The parent definition is resolved first, a target
 * is matched in that parent's list by value, and then content is imported into it.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

using static VALNOTEC.Core.Collections.Algorithms;
using static VALNOTEC.ProPricer.Data.EntityId;

namespace VALNOTEC.ProPricer.Model.Replication
{
	internal sealed class ResourceFieldStandardValueReplicator : LibraryEntityReplicator<ResourceFieldDefinition, ResourceFieldStandardValue>
    {
        protected override bool IsParentContent() => true;

        protected override IBusinessObjectCollection<ResourceFieldStandardValue> GetCollection(ResourceFieldDefinition parent)
			=> parent.ValueList;

        protected override BOManager<ResourceFieldStandardValue> GetManager(LibraryEntityManager container)
			=> container.ResourceFieldDefinition.Value;

		protected override ResourceFieldDefinition ResolveParent(ResourceFieldDefinition source)
			=> Services.ResourceFieldDefinition.Resolve(source);

        /// <summary>
        /// Matching is by the stored Value, so a source value maps to the target parent's entry
        /// that holds the same value.
        /// </summary>
        protected override IBusinessObject FindTarget(ResourceFieldStandardValue source, ResourceFieldDefinition targetParent)
			=> targetParent.ValueList.Find(source.Value);

		/// <summary>
		/// When the target already exists, its own Value is written into the exported data, so the
		/// import updates the other content without changing the value the target was matched on.
		/// </summary>
		protected override void ImportContent(ResourceFieldStandardValue source, ResourceFieldStandardValue target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
			var data = source.ExportContent();
			if (!target.IsNew())
				data.Value = target.DataBuffer.Value;
			target.ImportContent(data, CoreDataFlags.None);
        }
    }
}
