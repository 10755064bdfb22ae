/*
 * Hands the arguments to the controller and returns its exit code.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    class Program
    {
        static int Main(string[] args)
        {
            return new ConsoleApplicationController().Run(args);
        }
    }
}
