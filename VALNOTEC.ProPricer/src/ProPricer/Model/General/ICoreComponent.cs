/*
 * Base component contract. It places a component in its workspace, library and proposal, and
 * exposes its parent, underlying CoreComponent and context. It also reports state flags, a
 * category and several Boolean status checks. DemandUserAccess is its only void member, so any
 * refusal there is not returned as a value.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Security;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface ICoreComponent: ITrackableComponent, ISecureComponent
    {
        Workspace ParentWorkspace { get; }
        Library ParentLibrary { get; }
        Proposal ParentProposal { get; }
        CoreObject Parent { get; }
        CoreComponent Component { get; }
        IComponentContext ComponentContext { get; }

        StateFlags ComponentState { get; }
        ComponentCategory ComponentCategory { get; }

        Boolean IsHidden();

        Boolean IsAccessible();
        Boolean IsUserAccessible();

        Boolean IsDisposed();
        Boolean IsDeleted();
        Boolean IsPersistent();
        Boolean IsOpened();

        void DemandUserAccess();
    }
}
