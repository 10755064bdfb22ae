/*
 * Sharing state of a case, with 0 reserved for Unknown before Normal and Invalid.
 */
namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 分享状态
    /// </summary>
    public enum CaseShareStatus
    {
        Unknown = 0,
        Normal = 1,
        Invalid = 2
    }
}
