/*
 * Parameterless callback; implementers receive no argument describing the change.
 */
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IProposalChangeListener
    {
        void OnProposalChanged();
    }
}
