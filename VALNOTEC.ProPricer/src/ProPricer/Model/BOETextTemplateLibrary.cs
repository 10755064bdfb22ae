/*
 * Declares the concrete, sealed collection type for BOETextTemplate items. It closes the generic
 * BMCollection nested in TextTemplateLibrary over this collection type and its item type, and adds
 * no members of its own.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System.Diagnostics.CodeAnalysis;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Security;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using VALNOTEC.ProPricer.Model.Operations;
    using VALNOTEC.ProPricer.Registration;

    public sealed class BOETextTemplateLibrary :
        TextTemplateLibrary<BOETextTemplateLibrary, BOETextTemplate>.BMCollection
    {
        /// <summary>
        /// Private, so code outside this class cannot create an instance with new.
        /// </summary>
        private BOETextTemplateLibrary()
        {
        }
    }
}
