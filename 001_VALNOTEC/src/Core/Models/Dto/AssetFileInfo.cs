namespace VALNOTEC.Core.Models.Dto
{
    /// <summary>
    /// A file resource of an asset library directory.
    /// </summary>
    public class AssetFileInfo
    {
    }
}
