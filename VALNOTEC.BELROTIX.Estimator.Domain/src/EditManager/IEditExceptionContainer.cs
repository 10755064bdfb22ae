/*
 * Exposes an EditExceptionHandler to whoever holds the container.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    public interface IEditExceptionContainer
    {
        EditExceptionHandler ExceptionHandler { get; }
    }
}
