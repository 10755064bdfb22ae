/*
 * One-method strategy returning a UserExternalId for a given UserExternalId.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public interface IUserExternalIdStrategy
    {
        UserExternalId Process(UserExternalId externalId);
    }
}
