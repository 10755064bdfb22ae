using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF
{
    /// <summary>
    /// Creates a EntiryFramework DatabaseContext for testing and generating migrations
    /// This is used for doing migrations and to create an in memory context for testing
    /// </summary>
    public class DatabaseContextCreator<T>
        where T : DbContext
    {
        /// <summary>
        /// Create a new in<see cref="T"/> from file-based appsettings.json - mainly used for
        /// testing purposes.
        /// </summary>
        /// <param name="basePath">Folder containing app settings.</param>
        /// <param name="setupAction">Action to initialize the setup.</param>
        public static T Create(string basePath, Action<DbContextOptionsBuilder, string> setupAction)
        {
            // A fresh creator is built for every call, so no state is shared between calls.
            DatabaseContextCreator<T> creator = new DatabaseContextCreator<T>();
            return creator.CreateDatabaseContext(basePath, setupAction);
        }

        /// <summary>
        /// Reads appsettings.json from basePath and takes the connection string at
        /// Data:DefaultConnection:ConnectionString. A missing file or a blank value throws before
        /// any context is built.
        /// </summary>
        private T CreateDatabaseContext(string basePath, Action<DbContextOptionsBuilder, string> setupAction)
        {
            // Check parameters.
            if (string.IsNullOrEmpty(basePath))
                throw new ArgumentException("Invalid base path.");

            // This is to keep keep the design/runtime builds happy
            IConfigurationBuilder configurationBuilder = new ConfigurationBuilder();

            // Get the proper configuration.
            IConfiguration config =
                configurationBuilder
                .SetBasePath(basePath)
                .AddJsonFile("appsettings.json")
                .Build();

            // Get configured connection string.
            string connection = config["Data:DefaultConnection:ConnectionString"];
            // Whitespace-only values are rejected here as well, a stricter test than the empty
            // check that follows.
            if (string.IsNullOrWhiteSpace(connection))
                throw new InvalidOperationException("Could not find a connection string.");

            return CreateDatabaseContextCore(connection, setupAction);
        }
        

        /// <summary>
        /// Without a setupAction no provider is set, so the resulting options carry no database
        /// provider.
        /// </summary>
        private T CreateDatabaseContextCore(string connectionString, Action<DbContextOptionsBuilder, string> setupAction)
        {
            // Check parameters.
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentException("Invalid connection string.");

            // Create a new builder to set the connection.
            DbContextOptionsBuilder<T> builder = new DbContextOptionsBuilder<T>();

            // Set the context provider.
            if (setupAction != null)
            {
                // The caller chooses the provider, for example a real database or an in-memory
                // one, and receives the connection string to use.
                setupAction(builder, connectionString);
            }
            // T must have a public constructor that accepts the options object; otherwise
            // Activator throws. Since the cast uses as, a non-T result would come back as null.
            return Activator.CreateInstance(typeof(T), builder.Options) as T;
        }
    }
}
