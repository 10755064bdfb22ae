/*
 * Summary field definition with its type, sort type and required flag, and a value list whose
 * entries each map to their info.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class SummaryFieldDefinitionDTO
    {
        public string Name;
        public string DataType;
        public string SortType;
        public bool Required;
        public Dictionary<string, SummaryFieldInfoDTO> ValueList;
    }
}
