/*
 * Outcome of a command: a success flag, plus a message and an exception when it failed.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public sealed class CommandResult
    {
        public bool Sucess { get; set; }
        public string Message { get; set; }
        public Exception Error { get; set; }
    }
}
