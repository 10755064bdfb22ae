namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 马赛克点位
    /// </summary>
    public class InkPoint
    {
    }
}
