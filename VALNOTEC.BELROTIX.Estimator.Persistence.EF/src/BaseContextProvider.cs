using System;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF
{
    /// <summary>
    /// Base class containing common DbContext interaction
    /// </summary>
    /// <typeparam name="T">Type of Entity Framework DbContext</typeparam>
    public abstract class BaseContextProvider<T> where T : DbContext
    {
        /// <summary>
        /// Constructs new <see cref="BaseContextProvider{TContext}"/> instance
        /// on given context
        /// </summary>
        public BaseContextProvider(T context)
        {
            // Rejecting null here means Context is never null in derived classes, so they can use
            // it without checks; the private setter keeps it fixed after construction.
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            Context = context;
        }

        /// <summary>
        /// Returns database context
        /// </summary>
        protected T Context { get; private set; }
    }

    /// <summary>
    /// Non-generic variant fixes the context type to EstimatorDatabaseContext, so components on the
    /// estimating database need not repeat the type argument.
    /// </summary>
    public abstract class BaseContextProvider : BaseContextProvider<EstimatorDatabaseContext>
    {
        public BaseContextProvider(EstimatorDatabaseContext context) : base(context)
        {
        }
    }
}
