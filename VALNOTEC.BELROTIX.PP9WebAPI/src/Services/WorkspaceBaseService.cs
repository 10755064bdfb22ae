/*
 * Holds the workspace that derived services read libraries and proposals from; it is set once, at
 * construction.
 */
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class WorkspaceBaseService
    {
        public Workspace Workspace { get; private set; }

        public WorkspaceBaseService(Workspace workspace)
        {
            Workspace = workspace;
        }
    }
}
