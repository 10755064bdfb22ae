/*
 * Extends the camera material with an optional playback window, BeginPlayTime to EndPlayTime, both
 * nullable.
 */
using System;
namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// 海康录像机回放素材
    /// </summary>
    public class HikBackDeviceMaterial : HikMaterial
    {
        public DateTime? BeginPlayTime { get; set; }

        public DateTime? EndPlayTime { get; set; }
    }
}
