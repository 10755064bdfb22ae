/*
 * Resource field definition with its data type, decimals, position and two list-related flags.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ResourceFieldDTO
    {
        public string Name;
        public string DataType;
        public byte Decimals;
        public int Position;
        public bool AddToList;
        public bool PromptToAdd;
    }
}
