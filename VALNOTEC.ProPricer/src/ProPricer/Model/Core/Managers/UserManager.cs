/*
 * Manages the User collection of a Workspace, binding it to the workspace's users field and
 * editing users through a plain edit context; loading and indexing come from the BMManager base.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0062 : User を扱う BO#0062 のエンティティを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class UserManager : EntityModels.BusinessEntity<Workspace, UserCollection, User, UserData, UserDataBuffer, BOEditContext<UserDataBuffer>>.BMManager
	{
		private UserManager() { }

		protected override UserCollection GetCollectionValue(Workspace parent) => parent.users;
		protected override void SetCollectionValue(Workspace parent, UserCollection value) => parent.users = value;
	}
}
