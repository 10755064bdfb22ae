namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 锚点素材关联的素材附件信息
    /// </summary>
    public class MaterialLocationDto
    {
    }
}
