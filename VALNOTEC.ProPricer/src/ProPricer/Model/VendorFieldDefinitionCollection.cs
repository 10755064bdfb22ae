/*
 * Collection of vendor field definitions built on the shared custom field definition collection
 * base. It adds only a private constructor and a Manager property that hides the base property and
 * casts its value to the vendor field definition manager type.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.Operations;
    using Managers = Core.Managers;

    public sealed class VendorFieldDefinitionCollection : CustomFieldDefinition<
        VendorFieldDefinitionCollection, VendorFieldDefinition>.BMCollection
    {
        #region Constructor

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "Instantiated via factory")]
        private VendorFieldDefinitionCollection()
        { }

        #endregion

        #region Properties

        internal new Managers.VendorFieldDefinitionManager Manager
        {
            // The cast throws InvalidCastException if the base manager is any other type.
            get { return (Managers.VendorFieldDefinitionManager)base.Manager; }
        }

        #endregion
    }
}
