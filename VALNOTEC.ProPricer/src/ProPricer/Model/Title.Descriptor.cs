/*
 * Metadata for Title. DataFlags names the flags titles use, with All combining Master and
 * AccessTags. Descriptor maps the Name, Description and ParentTitle ids to their shared
 * descriptors and passes any other id to the base descriptor.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Title
    {
        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            /// <summary>
            /// The bitwise OR lets one value request both master content and access tags.
            /// </summary>
            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags;

            public DataFlags()
            {
            }
        }

        private sealed class Descriptor : BODescriptor
        {
            public Descriptor()
            {
            }

            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name) return NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.Description) return DescriptionProperty.GetDescriptor();
                if (propertyId == PropertyIds.ParentTitle) return ParentTitleProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }
    }
}
