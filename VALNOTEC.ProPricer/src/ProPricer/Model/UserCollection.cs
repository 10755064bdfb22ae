/*
 * Holds the users of a workspace and finds a user either by login name, through the base lookup,
 * or by display name.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

	public sealed class UserCollection
		: UniqueNamedEntity<Workspace, UserCollection, User, UserData, UserDataBuffer, BOEditContext<UserDataBuffer>>.BMCollection
	{
		private UserCollection()
		{
		}


		public new User Find(String loginName)
		{
			return base.Find(loginName);
		}


		public new User FindName(String name)
		{
			using (OpenAccessibleScope())
			{
				return FindNameInternal(name);
			}
		}


		/// <summary>
		/// Compares names with case-insensitive ordinal matching and returns the first hit, or null
		/// if there is none. The entry passed as ignoreItem is skipped by reference, so a user's
		/// own name does not count as a clash.
		/// </summary>
		internal User FindNameInternal(String name, User ignoreItem = null)
		{
			foreach (User item in items)
			{
				if (!ReferenceEquals(item, ignoreItem) && (String.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0))
				{
					return item;
				}
			}
			return null;
		}
	}
}
