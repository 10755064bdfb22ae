/*
 * Data server entry made of a name and a description.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class DataServerDTO
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
