/*
 * Contract for building a command by name for a given context.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface ICommandFactory
    {
        ICommand Create(string commandName, CommandContext context);
    }
}
