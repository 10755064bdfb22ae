/*
 * Reports a proposal template name that already exists. The name is required, and the overrides
 * give the DuplicatedException base the entity type label and the name text.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Model
{
    public sealed class DuplicatedProposalTemplateException
        : DuplicatedException
    {
        private TemplateName name;

        public DuplicatedProposalTemplateException(TemplateName name)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
        }

        protected override string GetEntityType()
        {
            return "ProposalTemplate";
        }

        protected override string GetName()
        {
            return name.Name;
        }
    }
}
