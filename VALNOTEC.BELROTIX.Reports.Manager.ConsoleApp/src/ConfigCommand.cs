/*
 * Saves the two URLs held in the context through AppSettingsManager. Any failure becomes an
 * unsuccessful CommandResult that carries the exception and its message instead of propagating.
 */
using System;


using Microsoft.Extensions.Logging;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp.Parameters;
using VALNOTEC.BELROTIX.Reports.Configuration;
using System.Security.Principal;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    internal class ConfigCommand : ICommand
    {
        public ConfigCommand(IServiceProvider serviceProvider)
        {
           }

        public CommandResult Run(ICommandContext context)
        {
            // The context first holds the stored settings and is then overwritten by any validated
            // value given for a parameter. These reads therefore return the final values.
            var appUrl = context.GetContextData<string>(AppUrlCommandParameter.Name);
            var webApiUrl = context.GetContextData<string>(WebAPIUrlCommandParameter.Name);
       
            try
            {
                var manager = new AppSettingsManager();
                manager.Update(appUrl, webApiUrl);
            }
            catch (Exception ex)
            {
                return new CommandResult { Error = ex, Message = ex.Message, Sucess = false };
            }

            return new CommandResult { Sucess = true };

        }



    }
}
