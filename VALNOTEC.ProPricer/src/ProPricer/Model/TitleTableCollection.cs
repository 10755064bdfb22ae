/*
 * Holds a library's title tables and adds nothing to the base collection except a private
 * constructor, which prevents creating instances with new from outside the class.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a collection of TitleTable objects.
    /// </summary>
    public sealed partial class TitleTableCollection
        : UniqueNamedEntity<Library, TitleTableCollection, TitleTable, TitleTableData, TitleTableDataBuffer, BOEditContext<TitleTableDataBuffer>>.BMCollection
    {
        private TitleTableCollection()
        {
        }
    }
}
