/*
 * Implemented by objects that resolve their references through a ProposalLibraryReferenceResolver.
 */
namespace VALNOTEC.ProPricer.Model.Replication
{
    internal interface ILibraryReferenceContainer
    {
        void ResolveReferences(ProposalLibraryReferenceResolver resolver);
    }
}
