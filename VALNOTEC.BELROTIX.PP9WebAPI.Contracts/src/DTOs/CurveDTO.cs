/*
 * Curve name and type, and a full curve that adds a description and weights; the one-argument
 * constructor sets the type to "System".
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class CurveNameDTO
    {
        public string Name;
        public string Type;

        /// <summary>
        /// Leaves Name and Type null.
        /// </summary>
        public CurveNameDTO() { }
        public CurveNameDTO(string name)
        {
            this.Name = name;
            this.Type = "System";
        }
        public CurveNameDTO(string name, string type)
        {
            this.Name = name;
            this.Type = type;
        }
    }

    /// <summary>
    /// Has only the implicit parameterless constructor, so Type stays null unless set and does not
    /// get the "System" default.
    /// </summary>
    public sealed class CurveDTO : CurveNameDTO
    {
        public string Description;
        public double[] Weights;
    }
}
