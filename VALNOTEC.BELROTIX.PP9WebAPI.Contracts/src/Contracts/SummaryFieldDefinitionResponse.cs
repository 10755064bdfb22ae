/*
 * Response returning summary field definitions in their list form, which carries no value lists.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class SummaryFieldDefinitionResponse : BaseResponse
    {
        public SummaryFieldDefinitionListDTO[] SummaryFields { get; set; }
    }
}
