/*
 * Defines a statement-of-work template collection type and the template type it holds, both built
 * on the generic text template library base. Templates copy to one another through two public
 * CopyTo overloads that hand off to DoCopyTo, and through an explicit copy-processor method that
 * exports the source's content and imports it into the target.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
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

    public sealed class SOWTextTemplateLibrary :
        TextTemplateLibrary<SOWTextTemplateLibrary, SOWTextTemplate>.BMCollection
    {
        /// <summary>
        /// The constructor is private, so code outside this class cannot create the collection with
        /// new.
        /// </summary>
        private SOWTextTemplateLibrary()
        {
        }
    }

    /// <summary>
    /// A statement-of-work text template that can be copied to another template.
    /// </summary>
    public sealed class SOWTextTemplate :
        TextTemplateLibrary<SOWTextTemplateLibrary, SOWTextTemplate>.BMObject,
        ICopyable<SOWTextTemplate>,
        ICopyProcessor<SOWTextTemplate, CopyOptions>
    {
        private SOWTextTemplate()
        {
        }

        public void CopyTo(SOWTextTemplate target)
        {
            // Calling this is the same as calling the two-argument overload with
            // CopyOptions.Default.
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(SOWTextTemplate target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Content is copied only when options.Content is set. Both templates must share the same
        /// component context, which is checked before the import.
        /// </summary>
        void ICopyProcessor<SOWTextTemplate, CopyOptions>.CopyTo(SOWTextTemplate target, CopyOptions options)
        {
            if (options.Content == false)
                return;

            this.EnsureSameComponentContext(target);
            
            // The source's exported content goes straight into the target's ImportContent, with
            // CoreDataFlags.None as the flag value.
            target.ImportContent(this.ExportContent(), CoreDataFlags.None);
        }
    }
}
