/*
 * Gives a data buffer a readable and writable parent Folder reference.
 */
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    internal interface IFolderItemDataBuffer
    {
        Folder ParentFolder { get; set; }
    }
}
