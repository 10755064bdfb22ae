/*
 * One value of a resource field, held as a number and as text, with a description.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ResourceFieldValueDTO
    {
        public double NumericValue { get; set; }
        public string TextValue { get; set; }
        public string Description { get; set; }
    }
}
