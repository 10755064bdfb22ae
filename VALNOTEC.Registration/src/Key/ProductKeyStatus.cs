/*
 * Names product key check outcomes; the last three members reuse the Invalid or BuildMismatch
 * values.
 */
namespace VALNOTEC.Registration.Key
{
    public enum ProductKeyStatus
    {
        Invalid = 0,
        Valid = 1,
        Expired = 2,
        BuildMismatch = 3,
        MasterKey = 4,
        InvalidKey = Invalid,
        Corrupted = Invalid,
        WrongVersion = BuildMismatch
    }
}
