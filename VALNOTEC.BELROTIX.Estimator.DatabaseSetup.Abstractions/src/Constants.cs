/*
 * Shared defaults. The batch separator is the platform newline followed by GO, so it differs
 * between operating systems.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public static class Constants
    {
        public const string ScriptExtension = ".sql";
        public readonly static string SqlSplitString = Environment.NewLine + "GO";
        public const string DefaultDatabaseName = "EstimatorFLEX";
        public const string DefaultPort = "3306";
    }
}
