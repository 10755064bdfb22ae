/*
 * Base class for setup commands. Subclasses get a database facade and a service provider at
 * construction, implement RunCore, and build CommandResult values with the success and exception
 * helpers. Run only forwards to RunCore. Logging does nothing until a subclass calls SetLogger.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public abstract class Command : ICommand
    {
        /// <summary>
        /// Null until SetLogger runs, so Log calls made before that are no-ops.
        /// </summary>
        private ILogger logger;

        public Command(IDatabaseFacade dbFacade, IServiceProvider serviceProvider)
        {
            DbFacade = dbFacade ?? throw new ArgumentNullException(nameof(dbFacade));
            ServiceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        protected IDatabaseFacade DbFacade { get; private set; }

        protected IServiceProvider ServiceProvider { get; private set; }

        protected void SetLogger<T>()
        {
            // Resolves ILoggerFactory with GetRequiredService, so a provider without one throws
            // here.
            logger = ServiceProvider.CreateLogger<T>();
        }

        protected void Log(string text)
        {
            logger?.LogInformation(text);
        }

        protected void Log(string text, params object[] args)
        {
            logger?.LogInformation(text, args);
        }

        public CommandResult Run(CommandContext context)
        {
            return RunCore(context);
        }

        protected abstract CommandResult RunCore(CommandContext context);

        protected CommandResult SuccessResult()
        {
            return new CommandResult { Sucess = true };
        }

        protected CommandResult ExceptionResult(Exception exception, string exceptionMessage = null)
        {
            // The message falls back to the exception's own message, so exception must be non-null
            // when no message is passed.
            return new CommandResult { Sucess = false, Error = exception, Message = exceptionMessage ?? exception.Message };
        }
    }
}
