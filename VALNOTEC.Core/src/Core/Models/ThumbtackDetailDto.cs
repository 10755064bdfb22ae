using System.Collections.Generic;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 锚点详情返回实体
    /// </summary>
    public class ThumbtackDetailDto : ThumbtackDto
    {
        /// <summary>
        /// 锚点素材关联的素材附件信息
        /// </summary>
        public List<MaterialLocationDto> MaterialLocations { get; set; }
    }
}
