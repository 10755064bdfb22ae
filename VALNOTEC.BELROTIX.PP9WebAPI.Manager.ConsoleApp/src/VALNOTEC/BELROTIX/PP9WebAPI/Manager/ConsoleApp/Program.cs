/*
 * Entry point that builds a controller and returns its Run result as the process exit code.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Manager.ConsoleApp
{
    class Program
    {
        static int Main(string[] args)
        {
            ConsoleApplicationController app = new ConsoleApplicationController();
            return app.Run(args);
        }
    }
}
