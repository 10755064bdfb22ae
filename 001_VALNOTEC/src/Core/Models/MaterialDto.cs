using Newtonsoft.Json;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 素材基类; MaterialDtoSerializer reads each material as the subclass its type names.
    /// </summary>
    [JsonConverter(typeof(MaterialDtoSerializer))]
    public class MaterialDto
    {
        /// <summary>
        /// 素材类型
        /// </summary>
        public MaterialType Type { get; set; }
    }
}
