/*
 * Collection of vendors held under a material library, built on the unique-named entity collection
 * base with vendor data, vendor data buffers and edit contexts over those buffers. Its only
 * addition is ParentMaterialLibrary, which returns the inherited Parent unchanged as a
 * MaterialLibrary.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using VALNOTEC.ProPricer.Model.Operations;
    using VALNOTEC.Core.Collections;

    public sealed class VendorLibrary :
        UniqueNamedEntity<MaterialLibrary, VendorLibrary, Vendor,
           VendorData, VendorDataBuffer, BOEditContext<VendorDataBuffer>>.BMCollection,
        IMaterialLibraryComponent
    {
        #region Constructor


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage",
            "CA1811:AvoidUncalledPrivateCode",
            Justification = "Instantiated via factory")]
        VendorLibrary()
        { }

        #endregion

        #region Public Properties

        public MaterialLibrary ParentMaterialLibrary
        {
            // DebuggerStepThrough makes the debugger step over this one-line getter.
            [System.Diagnostics.DebuggerStepThrough]
            get { return Parent; }
        }

        #endregion
    }
}
