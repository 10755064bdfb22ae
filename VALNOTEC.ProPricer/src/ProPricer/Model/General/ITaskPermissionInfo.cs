using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides task permissions behavior.
    /// </summary>
    public interface ITaskPermissionInfo : IBusinessObject
    {
        /// <summary>
        /// Gets a value indicating whether this permission info contains a set of overrides and not.
        /// </summary>
        bool ContainsOverrides();

        /// <summary>
        /// Gets a value indicating whether this permission info contains a set of overrides for the given user or not.
        /// </summary>
        /// <param name="user">The user object for which to test the result.</param>
        bool ContainsOverrides(User user);

        /// <summary>
        /// Gets the overriden permission set for the given user.
        /// </summary>
        /// <param name="user">The user object.</param>
        PermissionSet GetPermissions(User user);

        /// <summary>
        /// Gets the actual permission set for the given user.
        /// </summary>
        /// <param name="user">The user object.</param>
        PermissionSet GetActualPermissions(User user);

        /// <summary>
        /// Tests if the calling user can set overriden permission set for the given user.
        /// </summary>
        /// <param name="user">The given user.</param>
        bool CanSetPermissions(User user);

        /// <summary>
        /// Sets a complete set of overriden permission set for the given user.
        /// </summary>
        /// <param name="user">The user object.</param>
        /// <param name="value">The overriden permission set.</param>
        void SetPermissions(User user, PermissionSet value);

        /// <summary>
        /// Sets the granularity member-type in the overriden permission set for the given user.
        /// </summary>
        /// <param name="user">The user object.</param>
        /// <param name="items">The member-type to apply the <paramref name="value"/>.</param>
        /// <param name="value">The <paramref name="items"/> value.</param>
        void SetPermissions(User user, PermissionSet items, bool value);

        /// <summary>
        /// Resets the overriden permission set for the given user.
        /// </summary>
        /// <param name="user">The user object.</param>
        void Reset(User user);

        /// <summary>
        /// Resets all user overriden permission sets.
        /// </summary>
        void Reset();
    }
}
