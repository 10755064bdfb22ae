namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 远程更新返回数据
    /// </summary>
    public class ConfigValnotecDto
    {
        /// <summary>
        /// COS参数
        /// </summary>
        public CosOptionsDto CosOptions { get; set; }
        /// <summary>
        /// 社群网址
        /// </summary>
        public string CommunityWebSite { get; set; }
    }
}
