namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// COS参数
    /// </summary>
    public class CosOptionsDto
    {
    }
}
