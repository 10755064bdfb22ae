/*
 * Lists the license kinds carried in key information; 0 means invalid and KeyValidation rejects
 * it, and the last four names are aliases of earlier values.
 */
namespace VALNOTEC.Registration.Key
{
    public enum KeyLicenseType
    {
        Invalid = 0,
        Concurrent = 6,
        PrevFormatConcurrent = 7,
        ConcurrentBuildSpecific = 12,
        Single = 8,
        PrevFormatSingle = 9,
        SingleBuildSpecific = 11,
        EvaluationInternal = 10,
        ConcurrentNew = Concurrent,
        ConcurrentPrev = PrevFormatConcurrent,
        SingleNew = Single,
        SinglePrev = PrevFormatSingle
    }
}
