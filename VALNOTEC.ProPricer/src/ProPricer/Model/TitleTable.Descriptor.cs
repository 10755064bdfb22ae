/*
 * Maps property ids to the table's own descriptors for Name, Description, ParentFolder and
 * SortType, each returned as its shared instance. TitleTable's BODescriptorType attribute points
 * at this class.
 */
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleTable
    {
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.Description)
                    return DescriptionProperty.GetDescriptor();
                if (propertyId == PropertyIds.ParentFolder)
                    return ParentFolderProperty.GetDescriptor();
                if (propertyId == PropertyIds.SortType)
                    return SortTypeProperty.GetDescriptor();

                // Any other id is resolved by the base lookup.
                return base.GetPropertyDescriptor(propertyId);
            }
        }
    }
}
