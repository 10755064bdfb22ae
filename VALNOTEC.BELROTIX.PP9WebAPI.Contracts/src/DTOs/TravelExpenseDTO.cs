/*
 * Travel expense definition with an index, a position, a type and a default quantity formula as
 * text.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TravelExpenseDTO
    {
        public int Index;
        public string Name;
        public int Position;
        public string Type;
        public string DefaultQuantityFormula;
    }
}
