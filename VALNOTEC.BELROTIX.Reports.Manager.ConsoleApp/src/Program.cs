/*
 * Entry point that passes the arguments to the controller and returns its exit code.
 */
namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            var controller = new ConsoleApplicationController();

            return controller.Run(args);
        }
    }
}
