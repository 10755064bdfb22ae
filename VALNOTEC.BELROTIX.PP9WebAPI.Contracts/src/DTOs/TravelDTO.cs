/*
 * A travel given only by a name and a description.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TravelDTO
    {
        public string Name;
        public string Description;
    }
}
