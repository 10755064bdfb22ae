/*
 * Collection type for roles, closed over the same generic arguments as Role. It declares only a
 * private constructor.
 */
using VALNOTEC.ProPricer.Model.Core;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;
using Data = VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Business Collection class for Roles
	/// </summary>
	public sealed class RoleCollection :
		Core.EntityModels.UniqueNamedEntity<Workspace, RoleCollection, Role, DTO.RoleData, Core.DataBuffers.RoleDataBuffer, BOEditContext<Core.DataBuffers.RoleDataBuffer>>.BMCollection
	{
		#region Construction

		private RoleCollection() { }

		#endregion
	}
}
