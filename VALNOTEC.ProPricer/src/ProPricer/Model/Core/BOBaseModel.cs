using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    /// <summary>
    /// The loading and locking models an entity type can follow, chosen with BOBaseModelType.
    /// The attributes of an entity type still override single settings of its model.
    /// </summary>
    internal static class BOBaseModel
    {
        /// <summary>
        /// Whole collections, loaded when first used; collections and objects are locked on
        /// their own.
        /// </summary>
        internal sealed class Default : ModelDescriptor
        {
            private Default()
            {
            }
        }

        /// <summary>
        /// Tables and other large entities: the collection loads the master data of every item;
        /// the details of an item are loaded when the item is opened.
        /// </summary>
        internal sealed class Table : ModelDescriptor
        {
            private Table()
            {
                objectSupportsPartialContent = true;
                defaultDataFlags = CoreDataFlags.Master;
            }
        }

        /// <summary>
        /// Library entities: items are loaded on demand, each with all its data.
        /// </summary>
        internal sealed class Library : ModelDescriptor
        {
            private Library()
            {
                collectionSupportsPartialContent = true;
            }
        }

        /// <summary>
        /// Elements of a table: loaded and locked together with the table that holds them.
        /// </summary>
        internal sealed class Element : ModelDescriptor
        {
            private Element()
            {
                collectionIsLockable = false;
                objectIsLockable = false;
            }
        }

        /// <summary>
        /// Small lists edited as a whole: the collection is locked, not its items.
        /// </summary>
        internal sealed class List : ModelDescriptor
        {
            private List()
            {
                objectIsLockable = false;
            }
        }

        /// <summary>
        /// Rate overrides of a proposal: loaded and locked with the proposal table they belong to.
        /// </summary>
        internal sealed class RateOverride : ModelDescriptor
        {
            private RateOverride()
            {
                collectionIsLockable = false;
                objectIsLockable = false;
            }
        }
    }
}
