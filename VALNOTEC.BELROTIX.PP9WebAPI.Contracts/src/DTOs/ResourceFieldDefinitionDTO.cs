/*
 * Resource field with its data type and a value list; the one-argument constructor creates a
 * "Text" field.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ResourceFieldDefinitionDTO
    {
        public string Name;
        public string DataType;
        public Dictionary<string, string> ValueList;

        /// <summary>
        /// Leaves Name, DataType and ValueList null.
        /// </summary>
        public ResourceFieldDefinitionDTO() { }

        public ResourceFieldDefinitionDTO(string name)
        {
            this.Name = name;
            this.DataType = "Text";
        }
    }
}
