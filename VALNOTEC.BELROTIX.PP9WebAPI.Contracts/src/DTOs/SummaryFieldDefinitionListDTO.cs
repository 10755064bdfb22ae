/*
 * List form of a summary field definition, which adds Validate and TitleTable but drops the value
 * list.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class SummaryFieldDefinitionListDTO
    {
        public string Name;
        public string DataType;
        public string SortType;
        public bool Required;
        public bool Validate;
        public string TitleTable;
    }
}
