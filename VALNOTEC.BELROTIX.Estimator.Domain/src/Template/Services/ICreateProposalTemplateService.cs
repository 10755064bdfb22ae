/*
 * Declares one async factory taking a TemplateName and a StandardText description and yielding a
 * ProposalTemplate.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Services
{
    public interface ICreateProposalTemplateService
    {
        Task<ProposalTemplate> CreateAsync(TemplateName name, StandardText description);
    }
}
