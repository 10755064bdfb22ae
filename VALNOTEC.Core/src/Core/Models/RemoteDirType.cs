namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// Chooses between the in-progress, finished and asset folders on the remote side.
    /// </summary>
    public enum RemoteDirType
    {
        /// <summary>
        /// 编辑中目录
        /// </summary>
        Edit = 0,
        /// <summary>
        /// 编辑完成目录
        /// </summary>
        Pack = 1,
        /// <summary>
        /// 资源目录
        /// </summary>
        Asset = 2
    }
}
