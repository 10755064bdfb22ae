/*
 * Runs async delegates to completion on a blocking call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils
{
    public static class AsyncHelper
    {
        /// <summary>
        /// The default scheduler runs the delegate on the thread pool, so its awaits do not resume
        /// on the caller's synchronization context.
        /// </summary>
        private static readonly TaskFactory _taskFactory = new TaskFactory(CancellationToken.None,
          TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
          => AsyncHelper._taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

        public static void RunSync(Func<Task> func)
          => AsyncHelper._taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
    }
}
