/*
 * Contract for a runnable setup step that takes a context and returns a result.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public interface ICommand
    {

        CommandResult Run(CommandContext context);
    }
}
