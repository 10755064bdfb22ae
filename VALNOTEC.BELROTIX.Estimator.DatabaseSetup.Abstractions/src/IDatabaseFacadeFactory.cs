/*
 * Contract for building a database facade for a database type and a context.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface IDatabaseFacadeFactory
    {
        IDatabaseFacade Create(DatabaseType type, CommandContext context);
    }
}
