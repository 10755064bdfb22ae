/*
 * One-method strategy returning a Password for a given Password.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public interface IUserPasswordStrategy
    {
        Password Process(Password password);
    }
}
