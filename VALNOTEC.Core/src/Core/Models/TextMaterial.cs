using System.Collections.Generic;

namespace VALNOTEC.Core.Models
{
    public class TextMaterial : MaterialDto
    {
        /// <summary>
        /// 文本素材的文字粗细
        /// </summary>
        public double FontWeight { get; set; }

        /// <summary>
        /// 文本素材的字体大小
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// 文本素材的字体的颜色
        /// </summary>
        public List<byte> Foreground { get; set; }

        /// <summary>
        /// 文本素材背景颜色
        /// </summary>
        public List<byte> Background { get; set; }

        /// <summary>
        /// 文本素材的文本
        /// </summary>
        public string Text { get; set; }
    }
}
