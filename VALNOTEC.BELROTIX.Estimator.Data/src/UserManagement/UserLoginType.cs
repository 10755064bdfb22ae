/*
 * Two login kinds, coded 0 and 1, with 0 as the default and Windows as 1.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.UserManagement
{
    public enum UserLoginType : byte
    {
        PROPRICER = 0,
        Windows = 1
    }
}
