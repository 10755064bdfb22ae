/*
 * Enumerates target platforms; None is zero, the default for unset values.
 */
namespace VALNOTEC
{
    /// <summary>
    /// 目标平台
    /// </summary>
    public enum AppPlatform
    {
        None = 0,
        Windows = 1,
        Andriod = 2,
        IOS = 3,
        Web = 4,
    }
}
